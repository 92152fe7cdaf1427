/*
 * Shows an exception's message and full text in two text controls and lets the user either close
 * the window or send both as an error report through MailHelper. Assigning ExceptionObject fills
 * the controls; the send handler later reads the text back from those same controls, so the report
 * carries whatever they hold at click time. Sending always ends by closing the window, whether or
 * not it succeeded.
 */
using AlbeDor.CommonEntities.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using NLog;
using System.Windows.Interop;
using AlbeDor.Global;
using AlbeDor.UI.ResourcesEmbedded;
using AlbeDor.Model;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    public partial class ExceptionInfoWindow : ModalWindow, IExceptionInfoWindow {
        private const string blockName = "ExceptionInfoWindow";
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private const int x = 85;

        private Exception _exceptionObject;

        public ExceptionInfoWindow() : base("ExceptionInfoWindow") {
            InitializeComponent();
        }


        public ExceptionInfoWindow(object dataContext) : base("ExceptionInfoWindow") {
            DataContext = dataContext;
            InitializeComponent();
        }

        /// <summary>
        /// The value must not be null, because the setter immediately calls ToString and reads
        /// Message on it.
        /// </summary>
        public Exception ExceptionObject {
            get => _exceptionObject;
            set {
                _exceptionObject = value;
                // Exception.ToString includes the type, message, stack trace and any inner
                // exceptions, so this box shows more than the stack alone.
                StackTrace = _exceptionObject.ToString();
                Message = _exceptionObject.Message;
            }
        }

        /// <summary>
        /// Backed by the text control rather than a field, so reading it returns the text currently
        /// shown.
        /// </summary>
        private string Message {
            get => exceptionMessage.Text;
            set {
                exceptionMessage.Text = value;
            }
        }

        private string StackTrace {
            get => stackTrace.Text;
            set {
                stackTrace.Text = value;
            }
        }

        private void OnSendButtonClick(object sender, RoutedEventArgs e) {
            try {
                StringBuilder body = new StringBuilder();
                body.AppendLine("Exception message: ");
                // Each section ends with a blank line, because AppendLine adds a line break after
                // the appended NewLine.
                body.Append(Message).AppendLine(Environment.NewLine);
                body.AppendLine("Exception stacktrace: ");
                body.Append(StackTrace).AppendLine(Environment.NewLine);
                // The subject joins the product name, the running application version and the
                // exception message.
                string subjectString = "AlbeDor " + LCApplication.Instance.ApplicationInfo.ApplicationVersion +
                    " ERROR REPORT: " + Message;

                // Line breaks become %0d%0A, the percent-encoded carriage return and line feed
                // used in mail links; for example "a\r\nb" turns into "a%0d%0Ab".
                MailHelper.SendReport(body.ToString().Replace(Environment.NewLine, "%0d%0A"), subjectString);
            }
            catch (Exception ex) {
                _logger.Error(ex.Message);
            }
            Close();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
