/*
 * Extends the base name entry in the property grid with an IP address field and a read-only
 * protocol combo box. The address is written straight to the model rather than through
 * HistoryCommandBuilder.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Enums;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using UI_Strings = AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.PropertyGridItems.Addressing;

public class ArtNetAddressDeviceVM<T>(T model) : TreeVM<T>(model) where T : LCArtNetAddressDevice
{
  public string IpAddress
  {
    get => Model.IpAddress;
    set => SetIpAddress(value);
  }

  public ProtocolType Protocol
  {
    get => Model.Protocol;
  }

  protected override List<ControlDescription> GetStandardPropertyColl()
  {
    var list = base.GetStandardPropertyColl();
    list.Add(new ControlDescription
    {
      PropertyName = nameof(IpAddress),
      DisplayName = UI_Strings.Resources.IpAddress,
      Category = UI_Strings.Resources.General,
      Control = ControlEnum.TextEditorWithMask,
      Mask = @"([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}",
      MaskType = MaskEnum.RegEx,
      IsEnabled = true
    });

    // Protocol has only a getter, and its combo box is disabled.
    list.Add(new()
    {
      PropertyName = nameof(Protocol),
      DisplayName = UI_Strings.Resources.Protocol,
      Control = ControlEnum.ComboBoxEnum,
      ItemSource = Helper.GetEnumValues<ProtocolType>(),
      Category = UI_Strings.Resources.General,
      IsEnabled = false
    });

    return list;
  }

  private void SetIpAddress(string ipAddress)
  {
    Model.IpAddress = ipAddress;
  }
}
