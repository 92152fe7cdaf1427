/*
 * Backs an error-report dialog where the user gives a message, name and email. The send command
 * becomes executable only when the message is non-empty and the email passes the pattern check.
 * Changes to Message and Email re-raise the command's CanExecuteChanged, so bound buttons follow
 * the input. Sending only sets DialogResult to true and leaves the caller to read the properties.
 */
using System;
using AlbeDor.ViewModel.Base;
using NLog;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class ErrorReportDialogVM : BaseDialogViewModel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private string _message;
        private string _name;
        private string _email;

        private Command _sendReport;
        public ErrorReportDialogVM() {
            _sendReport = new Command(DoSendReport, CanSendReport);
        }
        public string Message {
            get {return _message;}
            set {
                if(_message != value) { 
                    _message = value;
                    NotifyPropertyChanged("Message");
                    OnMessageChanged();
                }
            }
        }
        public string Name {
            get {return _name;} 
            set{_name = value; NotifyPropertyChanged("Name");}
        }

        public string Email {
            get {return _email;} 
            set { if(_email != value) {
                    _email = value;
                    NotifyPropertyChanged("Email");
                    OnEmailChanged();
                    // This runs after the new value is stored and notifications have fired, so an
                    // invalid address stays in the property even though the setter throws. Null or
                    // empty also fails here.
                    if(!ValidateEmail(Email))
                        throw new ArgumentException("Email is not correct");
                }
            }
        }
        
        bool ValidateEmail(string email)
        {
            if(string.IsNullOrEmpty(email)) return false;
            var regex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,}$");
            return regex.IsMatch(email);
        }


        #region Commands

        public ICommand SendReportCommand => _sendReport;
        #endregion
        void DoSendReport() {
            DialogResult = true;
        }

        /// <summary>
        /// Both conditions must hold. For example, a message of "crash" with an empty Email returns
        /// false, because ValidateEmail rejects null or empty input.
        /// </summary>
        private bool CanSendReport(object obj) {            
            return !string.IsNullOrEmpty(Message) && ValidateEmail(Email);
        }

        private void OnMessageChanged() {
            _sendReport.OnCanExecuteChanged();
        }

        private void OnEmailChanged() {
            _sendReport.OnCanExecuteChanged();
        }
    }
}
