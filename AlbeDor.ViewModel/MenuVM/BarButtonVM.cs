/*
 * Toolbar button view model that forwards its caption, icon and command to ButtonVM and adds an
 * enum Value that this class never sets.
 */
using System;
using System.Windows.Input;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM
{
  public class BarButtonVM : ButtonVM
  {
    public BarButtonVM(string caption, ToolbarIcons sg, ICommand com) : base(caption, sg, com)
    {
      
    }

    public BarButtonVM(string caption, System.Enum icon, ICommand com) : base(caption, icon, com)
    {
    }

    public System.Enum Value { get; set; }
  }
}
