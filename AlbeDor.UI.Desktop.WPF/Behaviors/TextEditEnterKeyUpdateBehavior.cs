/*
 * Same Enter-key handling as the SpinEdit behavior, but for any DevExpress TextEdit and built on
 * the DevExpress.Mvvm behavior base. Enter clears keyboard focus, refocuses the editor and selects
 * all of its text.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json.Bson;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;

namespace AlbeDor.UI.Desktop.WPF.Behaviors
{
    public class TextEditEnterKeyUpdateBehavior : Behavior<DevExpress.Xpf.Editors.TextEdit>
    {

        protected override void OnAttached()
        {
            if (this.AssociatedObject is not null)
            {
                base.OnAttached();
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
            // Other keys pass through untouched, and the checked cast of sender means a sender
            // that isn't a TextEdit does nothing.
            if (editor is not null && e.Key == Key.Enter)
            {
                Keyboard.ClearFocus();
                editor.Focus();
                editor.SelectAll();
            }
        }
    }
}
