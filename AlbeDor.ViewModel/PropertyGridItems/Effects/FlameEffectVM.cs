/*
 * Exposes a flame effect's height, speed, stability, floating flag and colour stack as bindable
 * properties for a property grid, and describes the editor control for each one. Setters never
 * write to the model. Each one hands all five values, with one of them replaced, to the current
 * history command builder. The model's change events then come back through handlers that raise
 * property-change notifications, so the getters, which read the model, show the new value. The
 * colour stack wrapper is built on first read, and its own change event feeds back into the same
 * command path.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects
{
    public class FlameEffectVM<T> : Base.EffectVM<T> where T : Flame
    {
        /// <summary>
        /// Null until ColorStack is first read, and null again after Model_ColorStackChanged
        /// discards a wrapper that no longer matches the model; Dispose and that handler both check
        /// for null.
        /// </summary>
        private ColorStackViewModel _colorStack;
        private readonly Services.IInteractionService _interactionService;

        public FlameEffectVM(T model, Services.IInteractionService interactionService) : base(model, interactionService)
        {
            _interactionService = interactionService;

            // Each model event maps to one handler that only raises a notification. Dispose
            // removes the same five subscriptions, because the model's events would otherwise keep
            // this view model reachable and keep calling into it.
            Model.ColorStackChanged += Model_ColorStackChanged;
            Model.FloatingChanged += Model_FloatingChanged;
            Model.HeightChanged += Model_HeightChanged;
            Model.SpeedChanged += Model_SpeedChanged;
            Model.StabilityChanged += Model_StabilityChanged;
        }

        public int Height 
        {
            get => Model.Height;
            // The setter assigns nothing here; the getter returns the new value only once the
            // model itself changes and raises HeightChanged.
            set => SetHeight(value);
        }

        public int Speed
        {
            get => Model.Speed;
            set => SetSpeed(value);
        }

        public int Stability
        {
            get => Model.Stability;
            set => SetStability(value);
        }

        public bool Floating
        {
            get => Model.Floating;
            set => SetFloating(value);
        }

        /// <summary>
        /// Created lazily on first access and cached afterwards. The wrapper keeps the collection
        /// it was built from; a model stack that differs from it discards the wrapper, so the next
        /// read rebuilds it.
        /// </summary>
        public ColorStackViewModel ColorStack
        {
            get
            {
                if (_colorStack == null)
                {
                    _colorStack = new ColorStackViewModel(Model.ColorStack, _interactionService);
                    // Edits made in the wrapper come back through SetColorStack as a whole new
                    // list, not as changes to single items.
                    _colorStack.ColorStackChanged += SetColorStack;
                }

                return _colorStack;
            }
            set { }
        }

        public override void Dispose()
        {
            base.Dispose();

            Model.ColorStackChanged -= Model_ColorStackChanged;
            Model.FloatingChanged -= Model_FloatingChanged;
            Model.HeightChanged -= Model_HeightChanged;
            Model.SpeedChanged -= Model_SpeedChanged;
            Model.StabilityChanged -= Model_StabilityChanged;

            // The wrapper exists only if ColorStack was read at least once, so it is unhooked and
            // disposed only when present.
            if (_colorStack != null)
            {
                _colorStack.ColorStackChanged -= SetColorStack;
                _colorStack.Dispose();
            }
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            List<ControlDescription> list = base.GetStandardPropertyColl();
            list.AddRange(GetOwnPropertyColl());

            return list;
        }

        protected override List<ControlDescription> GetDialogPropertyColl() 
        {
            List<ControlDescription> list = base.GetDialogPropertyColl();
            list.AddRange(GetOwnPropertyColl());

            return list;
        }

        /// <summary>
        /// Shared by the standard and dialog lists, so both show the same five editors after the
        /// base entries. The slider bounds live only here: height 20 to 100, speed 1 to 5,
        /// stability 1 to 10, all in steps of 1. The setters pass values on unchanged, so a value
        /// outside these bounds reaches the command builder as it is.
        /// </summary>
        private List<ControlDescription> GetOwnPropertyColl()
        {
            return new List<ControlDescription>
            {
                new ControlDescription
                    {
                        PropertyName = nameof(Height),
                        DisplayName = Resources.Height,
                        Control = ControlEnum.Slider,
                        Minimum = 20,
                        Maximum = 100,
                        TickFrequency = 1,
                        Mask = "g0", 
                        Category = Resources.General 
                    },
                    new ControlDescription
                    {
                        PropertyName = nameof(Speed),
                        DisplayName = Resources.Speed,
                        Control = ControlEnum.Slider,
                        Minimum = 1,
                        Maximum = 5,
                        TickFrequency = 1,
                        Mask = "g0", 
                        Category = Resources.General 
                    },
                    new ControlDescription
                    {
                        PropertyName = nameof(Stability),
                        DisplayName = Resources.Stability,
                        Control = ControlEnum.Slider,
                        Minimum = 1,
                        Maximum = 10,
                        TickFrequency = 1,
                        Mask = "g0", 
                        Category = Resources.General 
                    },
                    new ControlDescription
                    {
                        PropertyName = nameof(Floating),
                        DisplayName = Resources.Floating,
                        Control = ControlEnum.CheckBox,
                        Category = Resources.General 
                    },
                    new ControlDescription
                    {
                        PropertyName = nameof(ColorStack),
                        DisplayName = Resources.ColorStack,
                        Control = ControlEnum.ColorStackEdit,
                        Category = Resources.General 
                    },
                };

        }

        private void SetHeight(int value)
        {
            // The other fields are read back from the model, so only one value differs. For
            // example, setting Height to 60 while Speed is 3, Stability is 4 and Floating is false
            // sends 60, 3, 4, false and the current stack.
            HistoryCommandBuilder.Current.FlameEffectChange(Model, value, Speed, Stability, Floating, Model.ColorStack);
        }

        private void SetSpeed(int value)
        {
            HistoryCommandBuilder.Current.FlameEffectChange(Model, Height, value, Stability, Floating, Model.ColorStack);
        }

        private void SetStability(int value)
        {
            HistoryCommandBuilder.Current.FlameEffectChange(Model, Height, Speed, value, Floating, Model.ColorStack);
        }

        private void SetFloating(bool value)
        {
            HistoryCommandBuilder.Current.FlameEffectChange(Model, Height, Speed, Stability, value, Model.ColorStack);
        }

        private void SetColorStack(CompositeColorList newValue)
        {
            HistoryCommandBuilder.Current.FlameEffectChange(Model, Height, Speed, Stability, Floating, newValue);
        }

        private void Model_StabilityChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Stability));
        }

        private void Model_SpeedChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Speed));
        }

        private void Model_HeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Height));
        }

        private void Model_FloatingChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Floating));
        }

        private void Model_ColorStackChanged(object sender, EventArgs e)
        {
            // Compares the models behind the wrapper's items with the model stack, in order, using
            // the items' equality. An edit that leaves the same items in the same order keeps the
            // existing wrapper. Items a, b against a stack of a, b keep it; against b, a the
            // wrapper is dropped.
            if (_colorStack != null && !_colorStack.ColorItemsVm.Select(c => c.Model).SequenceEqual(Model.ColorStack))
            {
                _colorStack.ColorStackChanged -= SetColorStack;
                _colorStack.Dispose();
                _colorStack = null;
            }
            // Raised even when the wrapper is kept, so the grid reads ColorStack again; after a
            // discard, that read builds a fresh wrapper.
            NotifyPropertyChanged(nameof(ColorStack));
        }

    }
}
