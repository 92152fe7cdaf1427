/*
 * Base for report objects with a Visible flag, which starts false. Setting a different value
 * stores it and raises VisibilityChanged, while assigning the same value raises nothing.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Entities.Base;
using System;

namespace AlbeDor.Model.Entities.Report;
public abstract class LCBaseReportObject : LCObject
{
    protected LCBaseReportObject() : base()
    {
    }

    public event Action VisibilityChanged;

    [SaveLoad]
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
