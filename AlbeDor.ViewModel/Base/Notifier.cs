/*
 * Base class for property change notification, with variants that raise PropertyChanged at once or
 * queue it on the WPF application dispatcher when called from another thread.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace AlbeDor.ViewModel.Base
{
    public class Notifier : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty handler so raising the event never needs a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertiesChanged(params string[] propertyName)
        {
            foreach (var item in propertyName)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(item));
            }
        }

        protected void NotifyPropertyChangedOnUI([CallerMemberName] string propertyName = null)
        {
            // With no current Application, or when already on the dispatcher thread, the event is
            // raised synchronously.
            if(Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                NotifyPropertyChanged(propertyName);
                return;
            }

            // Otherwise it is queued at Background priority and this returns at once, so listeners
            // see the change only after the dispatcher runs higher-priority work.
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new System.Action(() => { NotifyPropertyChanged(propertyName); }));
        }

        protected void NotifyPropertiesChangedOnUI(params string[] propertyName)
        {
            // Unlike the single-property variant, this also treats a null Dispatcher as a reason
            // to raise synchronously.
            if (Application.Current == null || Application.Current.Dispatcher == null || Application.Current.Dispatcher.CheckAccess())
            {
                NotifyPropertiesChanged(propertyName);
                return;
            }

            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new System.Action(() => { NotifyPropertiesChanged(propertyName); }));
        }
    }
}
