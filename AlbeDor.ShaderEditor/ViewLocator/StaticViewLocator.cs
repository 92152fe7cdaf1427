/*
 * Maps view model types to factories that build Avalonia controls, keyed by the type's full name.
 * Registration fills the dictionary first; Match and Build then look up the runtime type of the
 * data, and Build calls the factory on each request, so every request gets a new control.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using DialogHostAvalonia;
using AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;
using AlbeDor.ShaderEditor.ViewModels;
using Splat;

namespace AlbeDor.ShaderEditor.ViewLocator;

public class StaticViewLocator : IDataTemplate, IStaticViewLocator
{
    private IDictionary<string, Func<Control>> _container =
        new Dictionary<string, Func<Control>>();

    public void AddView<TType>(Func<Control> activator)
    {
        var typeName = typeof(TType).FullName;

        if (string.IsNullOrEmpty(typeName))
            return;

        // The first factory registered for a type wins; later registrations for the same type are
        // ignored.
        if (!_container.ContainsKey(typeName))
        {
            _container.Add(typeName, activator);
        }
    }

    public Control? Build(object? data)
    {
        if (data is null)
            return null;

        var viewModelTypeName = data.GetType().FullName;

        if (!string.IsNullOrEmpty(viewModelTypeName) && _container.TryGetValue(viewModelTypeName, out var activator))
        {
            return activator();
        }

        return new TextBlock() { Text = $"Not Found template for: {viewModelTypeName ?? "<empty>"}" };
    }

    public bool Match(object? data)
    {
        if (data is not null)
            return _container.TryGetValue(data.GetType()?.FullName ?? "", out _);

        return false;
    }
}
