/*
 * Base of the scenario tree: each node has children in Items, a start time relative to its parent,
 * rise and fade lengths, a dimming level and a raster it may take from its parent. TryGetFrame
 * walks the tree, passing each child a tick made relative to this node and a level multiplied by
 * this node's rise/fade envelope, and combines the child frames by lamp. Stop is passed down to
 * every child in the same way. The JSON attributes let the tree be serialized polymorphically,
 * writing each subclass's name as its type discriminator.
 */
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios.Effects;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.Scenarios
{
    /// <summary>
    /// Only the listed types can be read back from JSON; a new subclass needs its own entry here.
    /// </summary>
    [JsonDerivedType(typeof(Scenario),typeDiscriminator:nameof(Scenario))]
    [JsonDerivedType(typeof(ScenarioTask),typeDiscriminator:nameof(ScenarioTask))]
    [JsonDerivedType(typeof(Unit),typeDiscriminator: nameof(Unit))]
    [JsonDerivedType(typeof(Track),typeDiscriminator: nameof(Track))]
    [JsonDerivedType(typeof(StaticColor),typeDiscriminator: nameof(StaticColor))]
    [JsonDerivedType(typeof(Fill),typeDiscriminator: nameof(Fill))]
    [JsonDerivedType(typeof(TransitionEffect),typeDiscriminator: nameof(TransitionEffect))]
    [JsonDerivedType(typeof(GradientEffect),typeDiscriminator: nameof(GradientEffect))]
    [JsonDerivedType(typeof(FlashEffect),typeDiscriminator: nameof(FlashEffect))]
    [JsonDerivedType(typeof(AviEffect),typeDiscriminator: nameof(AviEffect))]
    [JsonDerivedType(typeof(TextureEffect), typeDiscriminator: nameof(TextureEffect))]
    [JsonDerivedType(typeof(StarsEffect), typeDiscriminator: nameof(StarsEffect))]
    [JsonDerivedType(typeof(FlameEffect), typeDiscriminator: nameof(FlameEffect))]
    public abstract class ScenarioItem : BaseObject
    {
        protected Raster _raster;
        protected int _rasterId;
        protected bool _useParentRaster;
        protected long _rise;
        protected long _fade;
        protected float _dimming;
        /// <summary>
        /// Backing value for Duration in subclasses that store it directly; subclasses that compute
        /// Duration ignore it.
        /// </summary>
        protected long duration;
        protected ScenarioItem _parent;
        protected List<ScenarioItem> _items;
        protected long _startAt;

        public abstract long Duration { get; set; }
        public virtual List<ScenarioItem> Items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged(nameof(Items));
                }
            }
        }
        public virtual long StartAt
        {
            get => _startAt;
            set
            {
                if (_startAt != value)
                {
                    _startAt = value;
                    OnPropertyChanged(nameof(StartAt));
                }
            }
        }
        /// <summary>
        /// Parent is what Raster falls back to when UseParentRaster is set.
        /// </summary>
        public ScenarioItem Parent
        {
            get { return _parent; }
            set
            {
                if (_parent != value)
                {
                    _parent = value;
                    OnPropertyChanged(nameof(Parent));
                }
            }
        }
        public float Dimming
        {
            get { return _dimming; }
            set
            {
                if (_dimming != value)
                {
                    _dimming = value;
                    OnPropertyChanged(nameof(Dimming));
                }
            }
        }
        public long Fade
        {
            get { return _fade; }
            set
            {
                if (_fade != value)
                {
                    _fade = value;
                    OnPropertyChanged(nameof(Fade));
                }
            }
        }
        public long Rise
        {
            get { return _rise; }
            set
            {
                if (_rise != value)
                {
                    _rise = value;
                    OnPropertyChanged(nameof(Rise));
                }
            }
        }
        /// <summary>
        /// Not serialized; RasterId is the stored value.
        /// </summary>
        [JsonIgnore]
        public virtual Raster Raster
        {
            get 
            {
                // The parent's raster is copied in on first read and kept, so later changes to the
                // parent's raster do not reach this item unless Raster is set again.
                if (_raster == null && UseParentRaster && Parent != null)
                {
                    _raster = Parent.Raster;
                }
                return _raster;
            }
            set
            {
                if (_raster != value)
                {
                    _raster = value;
                    OnPropertyChanged(nameof(Raster));
                }
            }
        }

        public int RasterId
        {
            get => _rasterId;
            set
            {
                if(_rasterId != value)
                {
                    _rasterId = value;
                    OnPropertyChanged(nameof(RasterId));
                }
            }
        }
        public virtual bool UseParentRaster
        {
            get { return _useParentRaster; }
            set
            {
                if (_useParentRaster != value)
                {
                    _useParentRaster = value;
                    OnPropertyChanged(nameof(UseParentRaster));
                }
            }
        }

        public ScenarioItem()
        {
            // Full level by default, so the envelope leaves colors unscaled until Dimming is
            // lowered.
            Dimming = 1;
            _items = new List<ScenarioItem>();
        }

        /// <summary>
        /// Рекурсивно собирает участвующие в сценарии растры, включая дочерние сценарии
        /// </summary>
        public virtual IEnumerable<int> GetUsedRastersId()
        {
            List<int> list = new List<int>();
            if (Raster != null)
            {
                list.Add(Raster.Id);
            }
            IEnumerable<int> rasters = list.AsEnumerable();
            if (_items != null)
            {
                foreach (ScenarioItem item in Items)
                {
                    // Union removes duplicates, so a raster shared by several items appears once;
                    // the query is lazy and runs when enumerated.
                    rasters = rasters.Union(item.GetUsedRastersId());
                }
            }
            return rasters;
        }

        protected virtual float GetLevelByRiseAndFade(long tick)
        {
            // Rise is checked first, so when rise and fade overlap the rise ramp wins. For example
            // Rise 200, Dimming 1 and tick 50 give 50/200 = 0.25; with Fade 100 and Duration 1000,
            // tick 950 gives (1000-950)/100 = 0.5.
            if(Rise > 0 && Rise > tick)
                return (float)tick/Rise*Dimming;
            else if(Fade > 0 && Duration - Fade < tick)
                return (float)(Duration-tick)/Fade*Dimming;

            return Dimming;
        }

        public virtual bool TryGetFrame(long tick, out ScenarioFrame frame, float riseFadeLevel)
        {
            frame = null;

            List<ScenarioItem> currentItems = GetCurrentItems(tick);
            // The level passed down is the caller's level times this item's own envelope at its
            // local time.
            float currentLevel = riseFadeLevel * GetLevelByRiseAndFade(tick - StartAt);
            foreach (ScenarioItem item in currentItems)
            {
                // Ticks before this item's start produce nothing.
                if(tick - StartAt >= 0 && item.TryGetFrame(tick - StartAt, out ScenarioFrame itemFrame, currentLevel))
                {                   
                    if(itemFrame != null)
                    {
                        if(frame == null)
                        {
                            // The first child frame becomes the result itself, so later children
                            // write their lamp arrays into that frame's dictionary, replacing
                            // entries for the same lamp.
                            frame = itemFrame;
                        }
                        else
                        {
                            foreach (var pair in itemFrame.ColorsByLamp)
                            {
                                frame.ColorsByLamp[pair.Key] = pair.Value;
                            }
                        }
                    }
                }
            }
  
            return frame != null;
        }

        protected List<ScenarioItem> GetCurrentItems(long tick)
        {
            // Both ends are inclusive: an item with StartAt 100 and Duration 50 is current for
            // ticks 100 to 150.
            return Items.FindAll(x => tick >= x.StartAt && tick <= (x.StartAt + x.Duration));
        }

        public virtual void Stop()
        {
            foreach (ScenarioItem item in Items)
            {
                item.Stop();
            }
        }
    }
}
