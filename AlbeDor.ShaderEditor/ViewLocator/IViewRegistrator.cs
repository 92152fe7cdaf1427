namespace AlbeDor.ShaderEditor.ViewLocator;

/// <summary>
/// Registers the application's views with a view locator.
/// </summary>
public interface IViewRegistrator
{
    void RegisterViews(IStaticViewLocator viewLocator);
}
