/*
 * Binding validation rule that accepts a value only if it is a non-empty string matching an
 * address pattern; every failure returns the same message.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
namespace AlbeDor.UI.Desktop.WPF.Validation
{
    public class EmailValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value passes this cast and is rejected below, while a value of any other type
            // makes the cast throw.
            string inputValue = (string)value;

            if (string.IsNullOrEmpty(inputValue))
            {
                return new ValidationResult(false, "Email is incorrect");
            }

            Regex regex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");

            return new ValidationResult(
                regex.IsMatch(inputValue),
                "Email is incorrect");
        }
    }
}
