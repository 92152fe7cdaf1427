/*
 * Base for composite components that own a list of visual components. Assigning Visible stores the
 * value and calls SetVisible, which by default applies it to every owned component.
 */
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL;

public abstract class VclComponent
{
    protected readonly List<VisualComponent> _components = new();

    #region Visible
    
    private bool _visible;
    public bool Visible
    {
        get => _visible;
        set
        {
            _visible = value;
            SetVisible(value);
        }
    }
    
    protected virtual void SetVisible(bool visibleValue)
    {
        foreach (var component in _components)
            component.Visible = visibleValue;
    }

    #endregion

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<VisualComponent> GetComponents() 
    {
        return _components;
    }
}
