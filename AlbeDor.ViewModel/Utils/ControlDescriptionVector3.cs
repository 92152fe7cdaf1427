/*
 * Extends ControlDescription with separate enable flags for the X, Y and Z fields. Each flag
 * raises PropertyChanged on every set, so bound editors for single axes can be switched at
 * runtime.
 */
using JetBrains.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlbeDor.ViewModel.Utils
{
    public class ControlDescriptionVector3 : ControlDescription, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The flags start false, so all three axis fields are disabled until they are set.
        /// </summary>
        bool _isXFieldEnabled;
        bool _isYFieldEnabled;
        bool _isZFieldEnabled;

        public bool IsXFieldEnabled
        {
            get { return _isXFieldEnabled; }
            set
            {
                // There is no equality check, so PropertyChanged fires even when the value does
                // not change.
                _isXFieldEnabled = value;
                OnPropertyChanged(nameof(IsXFieldEnabled));
            }
        }

        public bool IsYFieldEnabled
        {
            get { return _isYFieldEnabled; }
            set
            {
                _isYFieldEnabled = value;
                OnPropertyChanged(nameof(IsYFieldEnabled));
            }
        }

        public bool IsZFieldEnabled
        {
            get { return _isZFieldEnabled; }
            set
            {
                _isZFieldEnabled = value;
                OnPropertyChanged(nameof(IsZFieldEnabled));
            }
        }

        /// <summary>
        /// Setters pass their names explicitly; when the name is omitted, CallerMemberName fills in
        /// the caller's member name.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
