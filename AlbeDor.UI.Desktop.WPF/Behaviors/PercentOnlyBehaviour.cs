/*
 * Restricts a Control's text input to whole numbers from 1 to 200 while the IsEnabled attached
 * property is true. OnValueChanged subscribes or unsubscribes three handlers. Typed text and
 * pasted text are each spliced into the current TextBox text at the selection and checked by
 * IsValueValid, and the Space key is swallowed. Input that would make the resulting text invalid
 * is blocked before it reaches the control.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Behaviors
{
    using Control = System.Windows.Controls.Control;
    public static class PercentOnlyBehaviour
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                typeof(bool),
                typeof(PercentOnlyBehaviour),
                new UIPropertyMetadata(false, OnValueChanged));

        public static void SetIsEnabled(Control o, bool value)
        {
            o.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(Control o)
        {
            return (bool)o.GetValue(IsEnabledProperty);
        }

        private static void OnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = dependencyObject as Control;
            if (control is null)
                return;

            // The callback runs only when the value actually changes, so assigning true again
            // doesn't add duplicate handlers.
            if (e.NewValue is bool b && b)
            {
                control.PreviewTextInput += OnTextInput;
                control.PreviewKeyDown += OnPreviewKeyDown;
                DataObject.AddPastingHandler(control, OnPaste);
            }
            else
            {
                control.PreviewTextInput -= OnTextInput;
                control.PreviewKeyDown -= OnPreviewKeyDown;
                DataObject.RemovePastingHandler(control, OnPaste);
            }
        }

        private static void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            string value = null;
            var textBox = e.OriginalSource as TextBox;

            if (textBox is not null)
            {
                // Builds the text as it would read after the input replaces the selection. For
                // example, "15" with the caret at the end plus a typed "0" gives "150", which is
                // accepted, while one more "0" gives "1500", which is rejected.
                value = textBox.Text.Substring(0, textBox.SelectionStart);
                value += e.Text;
                value += textBox.Text.Substring(textBox.SelectionStart + textBox.SelectionLength);
            }
            else
            {
                value = e.Text;
            }

            e.Handled = !IsValueValid(value);
        }

        private static bool IsValueValid(string value)
        {
            // Rejecting non-digits first rules out the signs and surrounding spaces that
            // int.TryParse would otherwise accept. An empty string passes this check but then
            // fails TryParse.
            if (value.Any(c => !char.IsDigit(c)))
                return false;

            int number;
            // Digit strings too large for an int fail here, so overflow counts as invalid.
            if(!int.TryParse(value, out number))
                return false;

            if (number < 1 || number > 200)
                return false;

            return true;
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private static void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Data that isn't text cancels the paste outright. Text is trimmed, then goes through
            // the same splice and range check as typed input.
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                string value = System.Convert.ToString(e.DataObject.GetData(DataFormats.Text)).Trim();
                string text = null;
                var textBox = e.OriginalSource as TextBox;

                if (textBox is not null)
                {
                    text = textBox.Text.Substring(0, textBox.SelectionStart);
                    text += value;
                    text += textBox.Text.Substring(textBox.SelectionStart + textBox.SelectionLength);
                }
                else
                {
                    text = value;
                }

                if (!IsValueValid(text))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
