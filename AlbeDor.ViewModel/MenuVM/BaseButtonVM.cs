/*
 * Holds the shared, bindable state of menu and toolbar buttons: caption, large and small glyph,
 * command, enabled flag, visibility, attention flag and child items. Each setter stores its value
 * and raises a property change so bound views refresh, and most skip the notification when the
 * value is unchanged. Subclasses pick which glyph to fill by choosing a constructor, and every
 * constructor chains to the caption one, so SubItems always starts as an empty collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM
{
  public abstract class BaseButtonVM : Notifier
  {
    private string _caption;
    /// <summary>
    /// Defaults to MainToolbarIcons.None, so a button built without an icon still has a non-null
    /// Glyph.
    /// </summary>
    private System.Enum _glyph = MainToolbarIcons.None;
    private ToolbarIcons _smallGlyph;
    /// <summary>
    /// Starts at Visibility.Visible, the zero value of the WPF enum.
    /// </summary>
    private Visibility _visible;
    private bool _staysOpenOnClick;
    private bool _isAttention;
    private bool _isEnabled = true;

    protected BaseButtonVM(string caption)
    {
      Caption = caption;
      SubItems = new ObservableCollection<BaseButtonVM>();
    }

    protected BaseButtonVM(string caption, System.Enum icon) : this(caption)
    {
      Glyph = icon;
    }

    protected BaseButtonVM(string caption, ToolbarIcons sg) : this(caption)
    {
      SmallGlyph = sg;
    }

    public virtual System.Collections.ObjectModel.ObservableCollection<BaseButtonVM> SubItems { get; set; }
  
    public ICommand Command { get; set; }

    public bool IsAttention
    {
      get { return _isAttention; }
      set
      {
        if (_isAttention != value)
        {
          _isAttention = value;
          NotifyPropertyChanged();
        }
      }
    }

    public bool StaysOpenOnClick
    {
      get => _staysOpenOnClick;
      // Unlike the other setters, this one notifies even when the value is unchanged.
      set
      {
        _staysOpenOnClick = value;
        NotifyPropertyChanged();
      }
    }

    public int SeparatorId { get; set; }

    public string Caption
    {
      get { return _caption; }
      set 
      { 
        if(_caption != value)
        {
          _caption = value; 
          NotifyPropertyChanged();
        }
      }
    }

    public System.Enum Glyph
    {
      get { return _glyph; }
      set
      {
        if (_glyph != value)
        {
          _glyph = value;
          NotifyPropertyChanged();
        }
      }
    }

    public ToolbarIcons SmallGlyph
    {
      get { return _smallGlyph; }
      set
      {
        if (_smallGlyph != value)
        {
          _smallGlyph = value;
          NotifyPropertyChanged();
        }
      }
    }
    
    /// <summary>
    /// IsEnabled and Visible raise their change through NotifyPropertyChangedOnUI rather than
    /// NotifyPropertyChanged.
    /// </summary>
    public bool IsEnabled
    {
      get => _isEnabled;
      set
      {
        if (_isEnabled != value)
        {
          _isEnabled = value;
          NotifyPropertyChangedOnUI();
        }
      }
    }

    public Visibility Visible
    {
      get => _visible;
      set
      {
        if (_visible != value)
        {
          _visible = value;
          NotifyPropertyChangedOnUI();
        }
      }
    }

  }
}
