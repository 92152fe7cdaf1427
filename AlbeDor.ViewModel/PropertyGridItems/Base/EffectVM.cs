/*
 * Exposes an Effect model's canvas settings, duration and effect type to a property grid, building
 * the rows the grid shows and turning every edit into a command on HistoryCommandBuilder.Current
 * instead of writing the model directly. It builds on EntityToPlayVM, which supplies the dimming,
 * rise, fade and duration properties and calls this class's SetDuration override when Duration is
 * edited. The effect-type row opens a dialog through the interaction service, and its callback
 * first applies the chosen effect's length and then replaces the effect. The parent track is read
 * once in the constructor and used for every duration change.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Mathematics;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Res = AlbeDor.UI.Strings.Resources;
using Helper = AlbeDor.Global.Helper;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;

namespace AlbeDor.ViewModel.PropertyGridItems.Base
{
    public abstract class EffectVM<T> : EntityToPlayVM<T> where T : Effect
    {
        private readonly IInteractionService _interactionService;
        private Track _track;

        protected EffectVM(T model, IInteractionService interactionService) : base(model)
        {
            _interactionService = interactionService;
            // Null when the parent is not a Track; it is captured once, so a later change of
            // parent is not picked up.
            _track = Model.Parent as Track;
            EffectTypeVM = new EffectTypeVM(model);
        }

        public IntPoint CanvasSize
        {
            get => Model.CanvasSize;
            set
            {
                // Only a changed value issues a command, so reassigning the same size adds nothing
                // to the history.
                if (Model.CanvasSize != value)
                {
                    HistoryCommandBuilder.Current.ChangeEffectCanvasSize(Model, value);
                }
            }
        }

        public IntPoint CanvasOffset
        {
            get => Model.CanvasOffset;
            set
            {
                if (Model.CanvasOffset != value)
                {
                    HistoryCommandBuilder.Current.ChangeEffectCanvasOffset(Model, value);
                }
            }
        }

        public bool UseRasterSizeForCanvas
        {
            get => Model.UseRasterSizeForCanvas;
            set
            {
                if (Model.UseRasterSizeForCanvas != value)
                {
                    HistoryCommandBuilder.Current.ChangeEffectUseRasterSize(Model, value);
                }
            }
        }

        /// <summary>
        /// Turns on the Duration row that EntityToPlayVM leaves disabled by default.
        /// </summary>
        protected override bool CanChangeDuration => true;

        public EffectTypeVM EffectTypeVM { get; set; }

        public string RasterName => Model.Raster?.DisplayName;

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            List<ControlDescription> propertyColl = base.GetStandardPropertyColl();

            // Inserted at index 0 so the effect-type row comes before every row the base classes
            // added; its button runs DoShowChangeEffectDialog.
            propertyColl.Insert(0, new ControlDescription()
            {
                PropertyName = nameof(EffectTypeVM),
                Control = ControlEnum.LabelWithButton,
                DisplayName = Res.EffectType,
                ActionTitle = Res.Select,
                Category = Res.General,
                Action = new Action(DoShowChangeEffectDialog)
            });

            // The raster name is shown read-only, and it is null when the effect has no raster.
            propertyColl.Add(new ControlDescription()
            {
                PropertyName = nameof(RasterName),
                Control = ControlEnum.TextEdit,
                IsEnabled = false,
                DisplayName = Res.Entity_Raster,
                Category = Res.General
            });

            return propertyColl;
        }

        protected override List<ControlDescription> GetDialogPropertyColl()
        {
            List<ControlDescription> propertyColl = base.GetDialogPropertyColl();

            // Snapshot of the current duration: the rise and fade sliders are capped at it when
            // the map is built and keep that cap until the map is built again.
            float maxDuration = Duration;

            var propDuration = new ControlDescription
            {
                PropertyName = nameof(Duration),
                DisplayName = Res.Duration_s,
                Control = ControlEnum.TextEditorWithMask,
                Mask = $"{Helper.FormatGeneral}{_decimalDigits}",
                MaskType = MaskEnum.Numeric,
                Category = Res.General,
                IsEnabled = this.CanChangeDuration
            };

            var propDimmingLevel = new ControlDescription
            {
                PropertyName = nameof(DimmingLevel),
                DisplayName = Res.Dimming,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = 1,
                TickFrequency = 0.01f,
                Mask = $"{Helper.FormatGeneral}2",
                Category = Res.General
            };
            var propRiseTime = new ControlDescription
            {
                PropertyName = nameof(RiseTime),
                DisplayName = Res.Rise_sec,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = maxDuration,
                TickFrequency = 0.1f,
                Mask = $"{Helper.FormatGeneral}1",
                Category = Res.General
            };
            var propFadeTime = new ControlDescription
            {
                PropertyName = nameof(FadeTime),
                DisplayName = Res.Fade_sec,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = maxDuration,
                TickFrequency = 0.1f,
                Mask = $"{Helper.FormatGeneral}1",
                Category = Res.General
            };
            // The name can be edited unless the model is an LCSceneEntity whose ParentId is above
            // zero.
            var propName = new ControlDescription
            {
                PropertyName = nameof(Name),
                DisplayName = Res.Name,
                Control = ControlEnum.TextEdit,
                IsEnabled = !(Model is LCSceneEntity scene) || scene.ParentId <= 0,
                Category = Res.General
            };
            // Dialog order after the base rows is name, duration, dimming, rise, fade.
            propertyColl.Add(propName);
            propertyColl.Add(propDuration);
            propertyColl.Add(propDimmingLevel);
            propertyColl.Add(propRiseTime);
            propertyColl.Add(propFadeTime);

            return propertyColl;
        }

        private void DoShowChangeEffectDialog()
        {
            _interactionService.ShowChangeEffectType(Model, effect =>
            {
                // The new effect's length is applied through SetDuration before the effect itself
                // is changed, and only when it differs from the current one.
                if (Model.TotalTicks != effect.TotalTicks) SetDuration(effect.TotalTicks);

                HistoryCommandBuilder.Current.ChangeEffect(Model, effect);
            });
        }

        protected override void SetDuration(long newValue)
        {
            // Raises anything below Helper.MinEffectDuration to that value, while the upper bound
            // of long.MaxValue leaves larger values alone.
            newValue = LCMath.Clamped(newValue, Helper.MinEffectDuration, long.MaxValue);
            HistoryCommandBuilder.Current.ChangeEffectDuration(_track, Model, newValue);
            // Refresh lets listeners rebuild the grid, whose rise and fade slider maximums are
            // read from Duration at build time.
            DoRefresh();
            NotifyPropertyChanged(nameof(Duration));
        }

        public override void Dispose()
        {
            base.Dispose();
            // Drops the track reference after the base class has unsubscribed from the model.
            _track = null;
        }
    }
}
