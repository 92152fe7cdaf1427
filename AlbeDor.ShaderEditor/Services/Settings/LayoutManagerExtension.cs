/*
 * XAML markup extension that turns a property name into a two-way reflection binding on the shared
 * LayoutManager, with an optional converter, so views read and write layout values directly.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using System;

namespace AlbeDor.ShaderEditor.Services.Settings;

public class LayoutManagerExtension : MarkupExtension
{
	public LayoutManagerExtension(string key)
	{
		Key = key;
	}

	public string Key { get; set; }
	public IValueConverter Converter { get; set; }

	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		return new ReflectionBindingExtension(Key ?? "")
		{
			Mode = BindingMode.TwoWay,
			Source = LayoutManager.Instance,
			Converter = Converter,
		}.ProvideValue(serviceProvider);
	}
}
