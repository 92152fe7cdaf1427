/*
 * Maps a CommandAddDialogType value to an icon resource taken from the ResourceDictionary assigned
 * to this converter.
 */
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow;
using System;
using System.Windows;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters.AddDialogConverters
{
    public class CommandTypeToIcon : IValueConverter
    {
        /// <summary>
        /// Must be set before any Add, Delete, Export or ToFavourites value is converted, because
        /// the lookups index it directly.
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is CommandAddDialogType type)
            {
                switch (type) 
                { 
                    case CommandAddDialogType.Add:  return ResourceDictionary["Add"];
                    case CommandAddDialogType.Delete: return ResourceDictionary["Remove"];
                    // Export is looked up under the "Import" key.
                    case CommandAddDialogType.Export: return ResourceDictionary["Import"];
                    // The ToFavourites member maps to the "Favourite" key.
                    case CommandAddDialogType.ToFavourites: return ResourceDictionary["Favourite"];
                }
            }
            // Non-enum values and unlisted members give null, meaning no icon.
            return null;
        }

        /// <summary>
        /// Conversion is one-way only; any write-back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
