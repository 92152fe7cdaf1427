/*
 * Lets several resource dictionaries that name the same source share one loaded copy at run time.
 * The first instance given a Uri loads it through the base Source and records itself in the static
 * map. Later instances with an equal Uri merge that recorded instance instead of loading the file
 * again. In the designer, Source passes straight through to the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Styles
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        public static Dictionary<Uri, ResourceDictionary> SharedDictionaries =
            new Dictionary<Uri, ResourceDictionary>();
        private Uri _sourceUri;
        /// <summary>
        /// Reads the default value of the designer flag's metadata, which is true only when the
        /// code runs inside a design tool.
        /// </summary>
        private static bool IsInDesignMode
        {
            get
            {
                return (bool)DependencyPropertyDescriptor.FromProperty(
                    DesignerProperties.IsInDesignModeProperty,
                    typeof(DependencyObject)).Metadata.DefaultValue;
            }
        }

        public new Uri Source
        {
            get
            {
                if (!IsInDesignMode)
                    return this._sourceUri;
                return base.Source;
            }
            set
            {
                if (IsInDesignMode)
                {
                    base.Source = value;
                    return;
                }
                this._sourceUri = value;
                ResourceDictionary dictionary;
                if (!SharedResourceDictionary.SharedDictionaries.TryGetValue(value, out dictionary))
                {
                    base.Source = value;
                    SharedResourceDictionary.SharedDictionaries.Add(value, this);
                    return;
                }
                this.MergedDictionaries.Add(dictionary);
            }
        }
    }
}
