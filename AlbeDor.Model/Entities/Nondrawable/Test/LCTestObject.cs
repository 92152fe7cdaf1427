using System;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Nondrawable.Test;

/// <summary>
/// A test object in the scene tree: a name and a visibility the tree shows and sets.
/// </summary>
public class LCTestObject : LCObject
{
    public event Action VisibilityChanged;

    public bool Visible
    {
        get => _visible;
        set
        {
            if (_visible != value)
            {
                _visible = value;
                VisibilityChanged?.Invoke();
            }
        }
    }

    private bool _visible;
}
