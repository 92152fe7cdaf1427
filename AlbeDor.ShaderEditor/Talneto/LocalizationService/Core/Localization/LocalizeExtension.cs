/*
 * XAML markup extension that turns a key, optionally prefixed by Context, into a one-way binding
 * on the current localizer's indexer.
 */
using System;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace Talneto.LocalizationService.Core.Localization;

public sealed class LocalizeExtension : MarkupExtension
{
    public LocalizeExtension(string key) => Key = key;

    public string Key { get; set; }

    public string Context { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var lookupKey = Key;

        if (!string.IsNullOrWhiteSpace(Context))
        {
            // For example, Context "Menu" and Key "Open" look up "Menu/Open". A Context that is
            // empty or only whitespace is ignored.
            lookupKey = $"{Context}/{Key}";
        }

        // The localizer is read when ProvideValue runs, so it is null if the markup is loaded
        // before LocalizationManager.Initialize.
        var binding = new ReflectionBindingExtension($"[{lookupKey}]")
        {
            Mode = BindingMode.OneWay,
            Source = LocalizationManager.Localizer
        };

        return binding.ProvideValue(serviceProvider);
    }
}
