/*
 * Mirrors the room manager's ambient and directional light switch as a checkable toolbar button:
 * the constructor reads the current state into IsChecked and subscribes to the manager's change
 * event, and the command writes IsChecked back to the manager.
 */
using UI_Strings = AlbeDor.UI.Strings;
using AlbeDor.Model.Rooms;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM;

public class AmbientLightButtonVM : CheckButtonVM
{
  private readonly IRoomManager _roomManager;
  public AmbientLightButtonVM(IRoomManager roomManager) : base(UI_Strings.Resources.AmbientDirectionalLight, MainToolbarIcons.AmbientLight)
  {
    _roomManager = roomManager;
    Command = new RelayCommand(AmbientAndDirectionalLightChanged);
    UpdateIsChecked();
    _roomManager.AmbientAndDirectionalLightOnOffChanged += UpdateIsChecked;
  }

  private void UpdateIsChecked()
  {
    // Any state other than On shows as unchecked.
    IsChecked = _roomManager.AmbientAndDirectionalLightOnOff == AmbientAndDirectionalLight.On;
  }

  private void AmbientAndDirectionalLightChanged(object obj)
  {
    _roomManager.AmbientAndDirectionalLightOnOff = IsChecked
      ? AmbientAndDirectionalLight.On
      : AmbientAndDirectionalLight.Off;
  }
}
