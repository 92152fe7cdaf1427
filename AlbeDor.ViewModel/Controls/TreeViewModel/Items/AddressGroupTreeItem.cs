/*
 * Wraps an address device group as a tree row that shows the group's DisplayName. The add column
 * is enabled, while copy, cut, drag and drop are refused. CanPaste decides pasting and accepts
 * only groups.
 */
using AlbeDor.Model.Entities.Addressing;
using System;

using System.ComponentModel;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.UI.Strings;

using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Commands;
using AlbeDor.Model.Entities.Drawable;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class AddressGroupTreeItem : EntityTreeItem, IPasteEntity, IDrag, IDrop
    {
        public AddressGroupTreeItem(LCAddressDeviceGroup addressGroup, FilterType filterType) : base(addressGroup, filterType)
        {
            _addressGroup = addressGroup;
        }

        public override bool EnableAddColumn => true;
        private LCAddressDeviceGroup _addressGroup;
        public override string DisplayName => _addressGroup.DisplayName;

        /// <summary>
        /// Cut follows CanCopy, so enabling copy here would enable cut as well.
        /// </summary>
        public override bool CanCopy => false;
        public override bool CanCut => CanCopy;

        #region 拖拽功能
        public bool CanDrag(bool isCopy) => false;
        #endregion

        public bool CanDrop(object entity, bool isCopy) => false;


        #region 复制粘贴功能
        /// <summary>
        /// Each entity must be an LCAddressDeviceGroup. A single entity of another type makes the
        /// whole paste fail, while an empty array passes.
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
            _addressGroup = null;
        }
    }
}
