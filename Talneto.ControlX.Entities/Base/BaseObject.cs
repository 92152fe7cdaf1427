using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Talneto.ControlX.Entities.Base;

/// <summary>
/// Base of the named entities of a controller project (rasters, devices, scenario items): an Id, a
/// Name and change notification.
/// </summary>
public abstract class BaseObject : INotifyPropertyChanged
{
    private int _id;
    private string _name = string.Empty;

    public event PropertyChangedEventHandler? PropertyChanged;

    public int Id
    {
        get { return _id; }
        set
        {
            if (_id != value)
            {
                _id = value;
                OnPropertyChanged();
            }
        }
    }

    public string Name
    {
        get { return _name; }
        set
        {
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged();
            }
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
