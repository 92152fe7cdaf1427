/*
 * Property-grid view model for a unit built from consecutive tracks, with one mixing entry for
 * each pair of adjacent tracks. GetStandardPropertyColl rebuilds the MixingItem list from the
 * model, disables the duration field, and adds the mixing editor only when at least one pair
 * exists. An item's TypeChanged is sent to the history command builder together with the pair's
 * first track. When the model raises TracksChanged, each item is reset from the model's dictionary
 * and Duration is renotified.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.PropertyGridItems.UnitVM
{    public class MixingEventArgs : EventArgs
    {
        public Mixing Mixing { get; set; }
        public int Index { get; set; }
    }
    public class MixingItem
    {
        /// <summary>
        /// Holds every Mixing enum value in one static list, and each item's Map refers to it by
        /// default.
        /// </summary>
        private static List<Mixing> _map = Helper.GetEnumValues<Mixing>();

        private string _name;
        private int _index;
        private Mixing _type;
        public List<Mixing> Map { get; set; } = _map;

        public MixingItem(string name, Mixing mixing, int index)
        {
            _name = name;
            _index = index;
            _type = mixing;
        }

        public event EventHandler<MixingEventArgs> TypeChanged;

        public Mixing Type
        {
            get => _type;
            set
            {
                // TypeChanged fires only for a different value, so resetting an item to the value
                // it already holds sends no command back to the model.
                if (_type != value)
                {
                    _type = value;
                    TypeChanged?.Invoke(this, new MixingEventArgs { Mixing = value, Index = _index });
                }
            }
        }
        public string Name { get => _name; }
    }
    public class UnitVM<T> : EntityToPlayWithRasterVM<T> where T : Unit
    {
        public UnitVM(T model, IEnumerable<Raster> rasters) : base(model, rasters)
        {
            model.TracksChanged += Model_TracksChanged;
        }

        private List<MixingItem> _mixing;
        public List<MixingItem> Mixing { get => _mixing; set => _mixing = value; }

        public override void Dispose()
        {
            base.Dispose();
            Model.TracksChanged -= Model_TracksChanged;
        }
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            // _mixing is assigned only here, so Model_TracksChanged requires this method to have
            // run first.
            _mixing = GetMixingItems();

            var baseProperties = base.GetStandardPropertyColl();
            var durationIndex = baseProperties.FindIndex(a => a.PropertyName == nameof(Duration));
            if (durationIndex >= 0)
            {
                baseProperties[durationIndex].IsEnabled = false;
            }

            if (Mixing.Any())
            {
                baseProperties.Add(new ControlDescription
                {
                    PropertyName = nameof(Mixing),
                    Category = Resources.Mixing,
                    DisplayName = Resources.Mixing,
                    Control = ControlEnum.MixingEdit
                });
            }

            return baseProperties;
        }

        private void Model_TracksChanged(object sender, EventArgs e)
        {
            var map = Model.TrackToMixingDictionary;

            for (int i = 0; i < _mixing.Count; i++)
            {
                // Item i is matched with the i-th dictionary entry by position, so the dictionary
                // must enumerate tracks in the same order as Model.Tracks for the values to line
                // up.
                _mixing[i].Type = map.ElementAt(i).Value;
            }

            NotifyPropertyChanged(nameof(Duration));
        }

        private List<MixingItem> GetMixingItems()
        {
            var items = new List<MixingItem>();
            var trackToMixingDictionary = Model.TrackToMixingDictionary;
            var tracks = Model.Tracks;
            // The loop starts at 1 so that each item covers tracks i-1 and i. For tracks A, B and
            // C, this gives "A - B" at index 0 and "B - C" at index 1, each set from the mixing
            // stored for its first track.
            for (int i = 1; i < tracks.Count; i++)
            {
                var a = tracks.ElementAt(i - 1);
                var b = tracks.ElementAt(i);

                var item = new MixingItem($"{a.Name} - {b.Name}", trackToMixingDictionary[a], i - 1);
                items.Add(item);
                item.TypeChanged += Item_TypeChanged;
            }

            return items;
        }

        private void Item_TypeChanged(object sender, MixingEventArgs e)
        {
            var track = Model.Tracks.ElementAt(e.Index);
            HistoryCommandBuilder.Current.ChangeMixingInUnit(Model, track, e.Mixing);
        }

        protected override void SetDuration(long newValue)
        {
        }
    }
}
