/*
 * Abstracts a window for view models: its data context, owner, modal or modeless display, closing
 * and a Closed event.
 */
using DevExpress.Mvvm;
using System;

namespace AlbeDor.ViewModel.Base
{
    public interface IWindow
    {
        string WindowName { get; }

        object DataContext { get; }

        void SetDataContext(object dataContext);

        void SetOwner(IWindow owner);

        event EventHandler Closed;

        void ShowDialog();

        void Close();

        void Show();
        /// <summary>
        /// The default returns null, so implementers without a notification service need not
        /// override it.
        /// </summary>
        INotificationService GetNotificationService() => null;
    }
}
