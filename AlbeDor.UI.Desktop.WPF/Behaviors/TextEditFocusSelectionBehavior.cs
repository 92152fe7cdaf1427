/*
 * Selects the entire text of a DevExpress TextEdit whenever it gets focus, including focus gained
 * by a mouse click. The mouse handler turns the first click on an unfocused editor into a plain
 * focus request, and the GotFocus handler then queues SelectAll.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Behaviors
{
    public class TextEditFocusSelectionBehavior : Behavior<TextEdit>
    {
        #region Methods

        protected override void OnAttached()
        {
            if (this.AssociatedObject is not null)
            {
                base.OnAttached();
                this.AssociatedObject.GotFocus += AssociatedObjectOnGotFocus;
                this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectOnPreviewMouseLeftButtonDown;
            }
        }

        protected override void OnDetaching()
        {
            if (this.AssociatedObject is not null)
            {

                this.AssociatedObject.GotFocus -= AssociatedObjectOnGotFocus;
                this.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectOnPreviewMouseLeftButtonDown;
                base.OnDetaching();
            }
        }

        protected void AssociatedObjectOnGotFocus(object sender,
            System.Windows.RoutedEventArgs routedEventArgs)
        {
            // SelectAll is queued at Input priority, so it runs after the current focus event has
            // finished rather than inside it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.AssociatedObject.SelectAll();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void AssociatedObjectOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the click stops it from placing the caret, which would replace the
            // selection. Once focus is inside the editor, clicks behave normally.
            if (!this.AssociatedObject.IsKeyboardFocusWithin)
            {
                this.AssociatedObject.Focus();
                e.Handled = true;
            }
        }

        #endregion Methods
    }
}
