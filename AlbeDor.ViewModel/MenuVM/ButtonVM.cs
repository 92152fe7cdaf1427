/*
 * Concrete button view model whose constructors take either a ready ICommand or an action with an
 * optional can-execute predicate, which they wrap in a RelayCommand; it also adds selection state.
 * A ToolbarIcons argument binds to the small-glyph overloads, because that is a closer match than
 * System.Enum, and any other enum value becomes the large Glyph.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using System;
using System.Windows;
using System.Windows.Input;

namespace AlbeDor.ViewModel.MenuVM
{
  public class ButtonVM : BaseButtonVM
  {
    private bool _isSelected;
    private bool _isSelectable;
    
    public ButtonVM(string caption, ToolbarIcons smallGlyph, ICommand command) : base(caption, smallGlyph)
    {
      Command = command;
    }

    public ButtonVM(string caption, ICommand command) : this(caption, ToolbarIcons.None, command)
    {
    }

    /// <summary>
    /// When no predicate is given, the command is always executable.
    /// </summary>
    public ButtonVM(string caption, Action<object> action, Predicate<object> predicate = null) : base(caption, ToolbarIcons.None)
    {
      Command = new RelayCommand(action, predicate ?? (_ => true)); ;
    }

    public ButtonVM(string caption, ToolbarIcons sg, Action<object> action, Predicate<object> predicate = null) : base(caption, sg)
    {
      Command = new RelayCommand(action, predicate ?? (_ => true)); ;
    }

    public ButtonVM(string caption, System.Enum icon, ICommand command) : base(caption, icon)
    {
      Command = command;
    }

    public ButtonVM(string caption, System.Enum icon, Action<object> action, Predicate<object> pre = null) : base(caption, icon)
    {
      Command = new RelayCommand(action, pre ?? (_ => true)); ;
    }

    /// <summary>
    /// IsSelected and IsSelectable notify only on an actual change.
    /// </summary>
    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        if (_isSelected != value)
        {
          _isSelected = value;
          NotifyPropertyChanged();
        }
      }
    }


    public bool IsSelectable
    {
      get { return _isSelectable; }
      set
      {
        if (_isSelectable != value)
        {
          _isSelectable = value;
          NotifyPropertyChanged();
        }
      }
    }
  }
}
