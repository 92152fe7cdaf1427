/*
 * Behavior for a DevExpress SpinEdit that, on Enter, drops keyboard focus, focuses the editor
 * again and selects its whole text, so a new number can be typed at once.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Behaviors
{
    public class SpinEditEnterKeyUpdateBehavior : Microsoft.Xaml.Behaviors.Behavior<DevExpress.Xpf.Editors.SpinEdit>
    {

        protected override void OnAttached()
        {
            if (this.AssociatedObject is not null)
            {
                base.OnAttached();
                // The handler is attached only when there is an associated object; OnDetaching
                // removes it under the same check before calling the base.
                this.AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            }
        }

        protected override void OnDetaching()
        {
            if (this.AssociatedObject is not null)
            {

                this.AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
                base.OnDetaching();
            }
        }
        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            var editor = sender as DevExpress.Xpf.Editors.TextEdit;
            if (editor is not null && e.Key == Key.Enter)
            {
                Keyboard.ClearFocus();
                editor.Focus();
                editor.SelectAll();
            }
        }

    }
}
