using System;
using Avalonia.Controls;

namespace AlbeDor.ShaderEditor.ViewLocator;

/// <summary>
/// A view locator that is told, per view model type, how to build its view.
/// </summary>
public interface IStaticViewLocator
{
    void AddView<TType>(Func<Control> activator);
}
