/*
 * View model for one entry in the recent projects list. Most setters raise PropertyChanged only
 * when the value changes; ObjectAddress raises it on every set. Image shows the first entry of
 * Images. OpenProjectCommand asks the project manager whether the file can be opened and, if so,
 * starts it through LCApplication.
 */
using AlbeDor.Model;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace AlbeDor.ViewModel.Utils
{
    public class RecentProjectItem : Notifier
    {
        string _fullName;
        string _name;
        string _lastModified;
        private CompanyInfo _assembledBy;
        private CompanyInfo _customer;
        string _description;
        string _objectAddress;
        IProjectManager _projectManager;
        /// <summary>
        /// Setting Images raises no notification, and neither does the derived Image property.
        /// </summary>
        public IEnumerable<string> Images { get; set; }

        public RecentProjectItem(IProjectManager projectManager)
        {
            _projectManager = projectManager;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                if (value != _fullName)
                {
                    _fullName = value;
                    NotifyPropertyChanged(nameof(FullName));
                }
            }
        }

        public string LastModified
        {
            get
            {
                return _lastModified;
            }
            set
            {
                if (value != _lastModified)
                {
                    _lastModified = value;
                    NotifyPropertyChanged(nameof(LastModified));
                }
            }
        }

        public CompanyInfo AssembledBy
        {
            get
            {
                return _assembledBy;
            }
            set
            {
                if (value != _assembledBy)
                {
                    _assembledBy = value;
                    NotifyPropertyChanged(nameof(AssembledBy));
                }
            }
        }

        public CompanyInfo Customer
        {
            get
            {
                return _customer;
            }
            set
            {
                if (value != _customer)
                {
                    _customer = value;
                    NotifyPropertyChanged(nameof(Customer));
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value != _description)
                {
                    _description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }

        public string ObjectAddress
        {
            get
            {
                return _objectAddress;
            }
            // This setter has no equality check, so it notifies even when the value is unchanged.
            set
            {
                _objectAddress = value;
                NotifyPropertyChanged(nameof(ObjectAddress));
            }
        }

        public string Image
        {
            get
            {
                // Returns an empty string when Images is null or empty.
                if (Images != null && Images.Any())
                    return Images.FirstOrDefault();
                return string.Empty;
            }
        }
        // Команда открытия
        public ICommand OpenProjectCommand
        {
            get
            {
                // A new command is created on every read, so each binding gets its own instance.
                return new RelayCommand(OpenProject);
            }
        }

        /// <summary>
        /// FullName is read when the command runs, not when it was created, and the command
        /// parameter is ignored.
        /// </summary>
        void OpenProject(object obj)
        {
            if (!_projectManager.CanOpenFile(FullName))
                return;
            LCApplication.Instance.StartProject(FullName);
        }
    }
}
