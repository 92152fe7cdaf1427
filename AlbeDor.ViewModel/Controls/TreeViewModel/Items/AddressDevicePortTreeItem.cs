/*
 * Presents an addressing device port in the tree: it shows the port name with its universe id,
 * enables the add column, and refuses copy, cut, drag and drop.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using System.Linq;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class AddressDevicePortTreeItem : EntityTreeItem, IPasteEntity, IDrag, IDrop
{
    private LCAddressDevicePort? _addressDevicePort;
    public AddressDevicePortTreeItem(LCAddressDevicePort addressDevicePort, FilterType filterType) : base(addressDevicePort, filterType)
    {
        _addressDevicePort = addressDevicePort;
    }
    public override bool EnableAddColumn => true;

    public override string DisplayName
    {
        get
        {
            if (_addressDevicePort!.Universe != null)
            {
                // For a port named "Out 1" bound to a universe with UId 3 this yields "Out 1 [3]";
                // without a universe only the name is shown.
                return $@"{_addressDevicePort!.DisplayName} [{_addressDevicePort!.Universe.UId}]";
            }
            return _addressDevicePort.DisplayName;
        }
    }
    public override bool CanCopy => false;
    public override bool CanCut => CanCopy;

    #region IDrag IDrop
    public bool CanDrag(bool isCopy)
    {
        return false;
    }
    public bool CanDrop(object entity, bool isCopy)
    {
        return false;
    }
    #endregion
    #region IPasteEntity
    public bool CanPaste(Model.Entities.Base.LCObject[] entities, bool isCopy)
    {
        // All returns true for an empty array, so pasting nothing is accepted, while a single
        // non-group entity rejects the whole paste.
        return entities.All(a => a is LCAddressDeviceGroup);
    }
    public void Drop(object entity, bool isCopy, string prefix)
    {
    }
    public void Paste(Model.Entities.Base.LCObject[] entities, bool isCopy)
    {
    }
    #endregion
    public override void UnsubscribeFromAllEvents()
    {
        base.UnsubscribeFromAllEvents();
        // Clears the port reference after the base cleanup; DisplayName dereferences it, so
        // DisplayName must not be read after this call.
        _addressDevicePort = null;
    }
}
