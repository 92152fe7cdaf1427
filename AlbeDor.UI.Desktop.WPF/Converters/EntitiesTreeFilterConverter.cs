/*
 * Builds a criteria string from a SearchTextBox filter, in the target-to-source direction only, so
 * the search box's selections become a textual filter for the entity tree. Returning itself from
 * ProvideValue lets XAML use the converter inline as a markup extension without declaring a
 * resource.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;
using AlbeDor.UI.Desktop.WPF.Views.Controls;
using AlbeDor.ViewModel.Controls.TreeViewModel;

namespace AlbeDor.UI.Desktop.WPF.Converters;

public class EntitiesTreeFilterConverter : MarkupExtension, IValueConverter
{
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is SearchTextBox.FilterCriteria filter)
        {
            const string FilterPropertyName = "FilterType";
            const string DisplayNamePropertyName = "DisplayName";
            const string FreezePropertyName = "Freeze";
            const string VisiblePropertyName = "Visible";
            
            // A null or empty type set yields a single DisplayName equality against a fixed
            // literal instead of the combined clauses.
            if (filter.Types == null || !filter.Types.Any())
                return $"[{DisplayNamePropertyName}]='viewNothingviewNothingviewNothingviewNothingviewNothing'";

            string freezeFilter = string.Empty;
            if (!filter.ShowFreezeItems)
                freezeFilter = $"[{FreezePropertyName}]='false'";

            string visibleFilter = string.Empty;
            if (!filter.ShowHiddenItems)
                visibleFilter = $"[{VisiblePropertyName}]='true'";

            StringBuilder typesFilter = new StringBuilder();
            foreach (FilterType filterType in filter.Types)
            {
                typesFilter.Append($"[{FilterPropertyName}]='{filterType.ToString()}' or ");
            }

            // Each type adds "[FilterType]='name' or ", so dropping the last four characters
            // removes the trailing " or ". Types is non-empty here, so the length never goes below
            // four.
            string types = typesFilter.ToString().Substring(0, typesFilter.ToString().Length - 4) ?? "";

            string? text = string.Empty;
            if (!string.IsNullOrEmpty(filter.Text))
            {
                // Single quotes are doubled so the text stays inside one quoted literal, e.g. O'k
                // becomes 'O''k'.
                text = $"Contains([{DisplayNamePropertyName}], '{filter.Text.Replace("'", "''")}')";
            }

            // The types group always comes last, in parentheses, so the string never ends with a
            // dangling "and". With both flags false, text X and types A and B: [Freeze]='false'
            // and [Visible]='true' and Contains([DisplayName], 'X') and ([FilterType]='A' or
            // [FilterType]='B').
            StringBuilder combinedFilter = new StringBuilder();

            if (!string.IsNullOrEmpty(freezeFilter))
                combinedFilter.Append($"{freezeFilter} and ");

            if (!string.IsNullOrEmpty(visibleFilter))
                combinedFilter.Append($"{visibleFilter} and ");

            if (!string.IsNullOrEmpty(text))
                combinedFilter.Append($"{text} and ");

            if (!string.IsNullOrEmpty(types))
                combinedFilter.Append($"({types})");

            return combinedFilter.ToString();
        }

        // Any value that is not a FilterCriteria is returned unchanged.
        return value;
    }
}
