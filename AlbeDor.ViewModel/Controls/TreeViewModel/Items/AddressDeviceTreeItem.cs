/*
 * Wraps an address device as a tree row. The add column is enabled, and copy, cut, drag and drop
 * are all switched off. The paste check accepts only address device groups. The row's text comes
 * from the device's ToString rather than from its DisplayName.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using System;
using System.Linq;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class AddressDeviceTreeItem : EntityTreeItem, IPasteEntity, IDrag, IDrop
    {
        public AddressDeviceTreeItem(LCAddressDevice addressDevice, FilterType filterType) : base(addressDevice, filterType)
        {
            _addressDevice = addressDevice;
        }

        public override bool EnableAddColumn => true;
        private LCAddressDevice _addressDevice;
        public override string DisplayName => _addressDevice.ToString();

        public override bool CanCopy => false;
        public override bool CanCut => CanCopy;

        #region 拖拽功能
        public bool CanDrag(bool isCopy) => false;
        #endregion

        public bool CanDrop(object entity, bool isCopy) => false;


        #region 复制粘贴功能
        /// <summary>
        /// Passes only when every pasted entity is an LCAddressDeviceGroup. An empty array also
        /// passes, because All returns true when there are no elements.
        /// </summary>
        public bool CanPaste(LCObject[] entities, bool isCopy) /* 粘贴合法性检查 */
            => entities.All(a => a is LCAddressDeviceGroup);

        public void Drop(object entity, bool isCopy, string prefix)
        {
            throw new NotImplementedException();
        }

        public void Paste(LCObject[] entities, bool isCopy)
        {
            throw new NotImplementedException();
        }


        #endregion

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _addressDevice = null;
        }
    }
}
