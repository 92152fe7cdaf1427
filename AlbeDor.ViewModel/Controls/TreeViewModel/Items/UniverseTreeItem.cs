/*
 * Represents an addressing universe in the tree. Its Info text shows how many distinct addresses
 * its lamps occupy out of its DMX size. When the universe raises UniverseChanged, the item
 * re-announces Info and DisplayName so the text is recomputed. Copying and cutting are turned off.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Enums;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class UniverseTreeItem : EntityTreeItem
    {
        LCAddressUniverse _universe;
        IAddressingManager _addressingManager;
        public UniverseTreeItem(IAddressingManager addressingManager, LCAddressUniverse universe, FilterType filterType) : base(universe, filterType)
        {
            _addressingManager = addressingManager;
            _universe = universe;
            _universe.UniverseChanged += UniverseChanged;
        }
        private void UniverseChanged()
        {
            // Info is computed on every read, so announcing the change is enough to refresh it.
            NotifyPropertyChanged(nameof(Info));
            NotifyPropertyChanged(nameof(DisplayName));
        }
        public override string Info => GetUsedAndFreeAddresses();

        public override bool CanCopy => false;

        public override bool CanCut => CanCopy;

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _universe.UniverseChanged -= UniverseChanged;
            _addressingManager = null;
            _universe = null;
        }
        private string GetUsedAndFreeAddresses()
        {
            var addresses = new HashSet<int>();
            // Each lamp claims its start address and the following footprint - 1 addresses.
            foreach (var lamp in _addressingManager.GetPrimitives<LCAddressLamp>(x => x.ParentId == _universe.Id))
            {
                var footprint = lamp.GetFootprint();
                for (int i = 0; i < footprint; i++)
                {
                    // The set counts overlapping addresses once. A lamp at 1 with footprint 3 and
                    // one at 3 with footprint 2 cover 1 to 4, which gives 4. A footprint of 0 adds
                    // nothing.
                    addresses.Add(lamp.LampAddress + i);
                }
            }
            // Produces used/size, for example "4/512" when DmxSize is 512.
            return $"{addresses.Count}/{(int)_universe.DmxSize}";
        }
    }
}
