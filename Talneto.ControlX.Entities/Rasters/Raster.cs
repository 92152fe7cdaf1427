/*
 * Holds a raster's size, its lamps and the list of pixel points each lamp covers. Each property
 * setter raises a change notification only when the value differs. AddLamp keeps the projection
 * and the lamp list in step.
 */
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.Lamps;
using System.Collections.Generic;

namespace Talneto.ControlX.Entities.Rasters;

public class Raster : BaseObject
{
    #region Поля


    /// <summary>
    /// Keyed by Lamp.Id, not by position in the lamp list.
    /// </summary>
    private Dictionary<int, List<CxPoint>> _projection;

    private int _width;
    private int _height;
    private List<Lamp> _lamps;

    #endregion

    #region Свойства
    public int Height
    {
        get { return _height; }
        set
        {
            if (_height != value)
            {
                _height = value;
                OnPropertyChanged();

            }
        }
    }

    public int Width
    {
        get { return _width; }
        set
        {
            if (_width != value)
            {
                _width = value;
                OnPropertyChanged();

            }
        }
    }


    /// <summary>
    /// Для каждый лампы объекта карта пикселей
    /// </summary>
    public Dictionary<int, List<CxPoint>> Projection
    {
        get { return _projection; }
        set
        {
            if (_projection != value)
            {
                _projection = value;
                OnPropertyChanged();

            }
        }
    }


    /// <summary>
    /// Список ламп в данном растре
    /// </summary>
    public List<Lamp> Lamps
    {
        get { return _lamps; }
        set
        {
            if (_lamps != value)
            {
                _lamps = value;
                OnPropertyChanged();

            }
        }
    }


    #endregion

    #region Методы

    /// <summary>
    /// Replaces any earlier points for the same Id. The lamp is appended only if no listed lamp has
    /// that Id, so re-adding a lamp updates its map without duplicating it.
    /// </summary>
    public void AddLamp(Lamp lamp, List<CxPoint> points)
    {
        Projection[lamp.Id] = points;
        if (Lamps.Find(l => l.Id == lamp.Id) == null)
            Lamps.Add(lamp);
    }
    #endregion

    #region Инициализация

    /// <summary>
    /// A new raster starts with no lamps, an empty projection and a size of 0 by 0.
    /// </summary>
    public Raster() : base()
    {
        _projection = [];
        _lamps = [];
        _width = 0;
        _height = 0;
    }

    #endregion
}
