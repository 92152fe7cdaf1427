/*
 * Property grid view model for an address device group, showing only the base name entry from
 * TreeVM.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems.Addressing;

public class DeviceGroupVM<T>(T model) : TreeVM<T>(model) where T : LCAddressDeviceGroup
{
    protected override List<ControlDescription> GetStandardPropertyColl()
    {
        return base.GetStandardPropertyColl();
    }
}
