using AlbeDor.ViewModel.Base;
using System;
using System.Windows.Media;

namespace AlbeDor.ViewModel.Utils
{
    /// <summary>
    /// Base class for objects represented by an icon and a label, for instance a file or folder.
    /// </summary>
    public abstract class FileSystemItem : Notifier
    {
        /// <summary>
        /// Raised after IsSelected changes, even when it is set to the same value.
        /// </summary>
        public event EventHandler<EventArgs> SelectionChanged;
        public FileSystemItem(string name, string fullName, ImageSource icon)
        {
            Name = name;
            FullName = fullName;
            Icon = icon;
        }

        /// <summary>
        /// Gets the descriptive name of this file system object.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the full path of this file system object.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Subclasses may override this; FileItem always reports true.
        /// </summary>
        public virtual bool IsContentLoaded { get; internal set; }
        /// <summary>
        /// Gets an image source representing the icon for this file system object.
        /// </summary>
        public ImageSource Icon { get; set; }

        /// <summary>
        /// Gets a flag indicating whether this file system object is currently selcted.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                // The property notification fires before SelectionChanged, so handlers already see
                // the new value.
                NotifyPropertyChanged(nameof(IsSelected));
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        bool isSelected;

        public abstract long Size { get; }

        public abstract string SizeTxt { get; }

        public abstract DateTime LastModified { get; }

        public abstract string LastModifiedTxt { get; }

        /// <summary>
        /// Gets a flag indicating whether this file system object is a directory.
        /// </summary>
        public abstract bool IsDirectory { get; }

        public abstract string Type { get; }
    }
}
