/*
 * Edits a project's descriptive information, keeping a private copy of each field so edits stay
 * local until they are accepted. The constructor reads every value from the project's ProjectInfo
 * into backing fields, and the bound properties only change those fields and raise change
 * notifications. Accept, reached through AcceptCommand or DoApprove, writes all fields back and
 * sets DialogResult to true, so closing the dialog any other way leaves the project untouched.
 * OpenCoordinates hands the coordinates text to Google Maps through the system's default URL
 * handler.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.Settings.ProjectInfo;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class ProjectInfoDialogVM : BaseDialogViewModel
    {
        /// <summary>
        /// Project being edited; it is read once in the constructor and written only by Accept.
        /// </summary>
        private readonly Project _project;

        #region Data

        private string _title;
        private DateTime _date;
        private string _assembledByName;
        private string _assembledByCompany;
        private string _assembledByAddress;
        private string _assembledByPhone;
        private string _assembledByEmail;
        private string _customerName;
        private string _customerCompany;
        private string _customerAddress;
        private string _customerPhone;
        private string _customerEmail;
        private string _description;
        private string _objectAddress;
        private string _objectCoordinates;

        public ProjectStatisticViewModel StatisticViewModel { get; set; }
        #endregion Data

        /// <summary>
        /// Takes the project directly; the public constructor supplies the project manager's
        /// current project. Values are copied rather than bound, so the project keeps its own
        /// values until Accept. ObjectCoordinates is set through its property and so raises a
        /// change notification, unlike the other fields.
        /// </summary>
        protected ProjectInfoDialogVM(Project project)
        {
            _project = project;

            // Sets Date to the current local time, time of day included, through the property so
            // the view updates.
            TodayCommand = new Command(() => Date = DateTime.Now);
            AcceptCommand = new Command(Accept);
            OpenCoordinatesCommand = new Command(OpenCoordinates);

            _title = _project.ProjectInfo.Title;
            _date = _project.ProjectInfo.Date;
            _assembledByName = _project.ProjectInfo.AssembledBy.Name;
            _assembledByCompany = _project.ProjectInfo.AssembledBy.Company;
            _assembledByAddress = _project.ProjectInfo.AssembledBy.Address;
            _assembledByPhone = _project.ProjectInfo.AssembledBy.Phone;
            _assembledByEmail = _project.ProjectInfo.AssembledBy.Email;
            _customerName = _project.ProjectInfo.Customer.Name;
            _customerCompany = _project.ProjectInfo.Customer.Company;
            _customerAddress = _project.ProjectInfo.Customer.Address;
            _customerPhone = _project.ProjectInfo.Customer.Phone;
            _customerEmail = _project.ProjectInfo.Customer.Email;
            _description = _project.ProjectInfo.Description;
            _objectAddress = _project.ProjectInfo.ObjectAddress;
            ObjectCoordinates = _project.ProjectInfo.ObjectCoordinates;
        }        

        /// <summary>
        /// The statistics view model is assigned after the chained constructor has copied the
        /// project fields.
        /// </summary>
        public ProjectInfoDialogVM(IProjectManager projectManager, ProjectStatisticViewModel projectStatisticViewModel)
            : this(projectManager.CurrentProject)
        {
            StatisticViewModel = projectStatisticViewModel;
        }

        public ICommand TodayCommand { get; }
        public ICommand OpenCoordinatesCommand { get; }
        public ICommand AcceptCommand { get; }

        /// <summary>
        /// Setters notify on every assignment, even when the value is unchanged; nothing reaches
        /// the project until Accept.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                NotifyPropertyChanged();
            }
        }
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                NotifyPropertyChanged();
            }
        }
        public string AssembledByName
        {
            get => _assembledByName;
            set
            {
                _assembledByName = value;
                NotifyPropertyChanged();
            }
        }
        public string AssembledByCompany
        {
            get => _assembledByCompany;
            set
            {
                _assembledByCompany = value;
                NotifyPropertyChanged();
            }
        }
        public string AssembledByAddress
        {
            get => _assembledByAddress;
            set
            {
                _assembledByAddress = value;
                NotifyPropertyChanged();
            }
        }
        public string AssembledByPhone
        {
            get => _assembledByPhone;
            set
            {
                _assembledByPhone = value;
                NotifyPropertyChanged();
            }
        }
        public string AssembledByEmail
        {
            get => _assembledByEmail;
            set
            {
                _assembledByEmail = value;
                NotifyPropertyChanged();
            }
        }
        public string CustomerName
        {
            get => _customerName;
            set
            {
                _customerName = value;
                NotifyPropertyChanged();
            }
        }
        public string CustomerCompany
        {
            get => _customerCompany;
            set
            {
                _customerCompany = value;
                NotifyPropertyChanged();
            }
        }
        public string CustomerAddress
        {
            get => _customerAddress;
            set
            {
                _customerAddress = value;
                NotifyPropertyChanged();
            }
        }
        public string CustomerPhone
        {
            get => _customerPhone;
            set
            {
                _customerPhone = value;
                NotifyPropertyChanged();
            }
        }
        public string CustomerEmail
        {
            get => _customerEmail;
            set
            {
                _customerEmail = value;
                NotifyPropertyChanged();
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                NotifyPropertyChanged();
            }
        }
        public string ObjectAddress
        {
            get => _objectAddress;
            set
            {
                _objectAddress = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Free text that OpenCoordinates passes on and Accept stores back unchanged.
        /// </summary>
        public string ObjectCoordinates
        {
            get => _objectCoordinates;
            set
            {
                _objectCoordinates = value;
                NotifyPropertyChanged(nameof(ObjectCoordinates));
            }
        }

        private bool IsValidCoordinates(string text)
        {
            return false;
        }

        /// <summary>
        /// Copies each field back in the order it was read, then sets DialogResult to true. The
        /// values are not checked, so empty or null strings are written as they are.
        /// </summary>
        private void Accept()
        {
            _project.ProjectInfo.Title = Title;
            _project.ProjectInfo.Date = Date;
            _project.ProjectInfo.AssembledBy.Name = AssembledByName;
            _project.ProjectInfo.AssembledBy.Company = AssembledByCompany;
            _project.ProjectInfo.AssembledBy.Address = AssembledByAddress;
            _project.ProjectInfo.AssembledBy.Phone = AssembledByPhone;
            _project.ProjectInfo.AssembledBy.Email = AssembledByEmail;
            _project.ProjectInfo.Customer.Name = CustomerName;
            _project.ProjectInfo.Customer.Company = CustomerCompany;
            _project.ProjectInfo.Customer.Address = CustomerAddress;
            _project.ProjectInfo.Customer.Phone = CustomerPhone;
            _project.ProjectInfo.Customer.Email = CustomerEmail;
            _project.ProjectInfo.Description = Description;
            _project.ProjectInfo.ObjectAddress = ObjectAddress;
            _project.ProjectInfo.ObjectCoordinates = ObjectCoordinates;
            DialogResult = true;
        }

        /// <summary>
        /// Does nothing for null or empty text. Otherwise the text is URL-escaped before being
        /// appended, so "48.1, 11.5" becomes "48.1%2C%2011.5". UseShellExecute makes the operating
        /// system open the URL with its default handler instead of starting it as a program.
        /// </summary>
        private void OpenCoordinates()
        {
            if (string.IsNullOrEmpty(ObjectCoordinates))
            {
                return;
            }

            var psi = new ProcessStartInfo("https://www.google.com/maps/place/" + Uri.EscapeDataString(ObjectCoordinates))
            {
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(psi);
        }

        /// <summary>
        /// Approval takes the same path as AcceptCommand.
        /// </summary>
        protected override void DoApprove()
        {
            Accept();
        }
    }
}
