/*
 * Property grid view model for an address universe group, showing only the base name entry from
 * TreeVM.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems.Addressing;

public class UniverseGroupVM<T>(T model) : TreeVM<T>(model) where T : LCAddressUniverseGroup
{
    protected override List<ControlDescription> GetStandardPropertyColl()
    {
        return base.GetStandardPropertyColl();
    }
}
