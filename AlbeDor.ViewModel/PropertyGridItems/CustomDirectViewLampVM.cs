/*
 * Adds an editable luminous flux to the lamp view model for a custom direct-view lamp. Edits pass
 * through the history command builder, and the model's FluxChanged event refreshes both the
 * numeric and the formatted flux.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using NLog;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    /// <summary>
    /// Соответствующий класс для точечно источника света вида "город"
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CustomDirectViewLampVM<T> : LampVM<T> where T : LCCustomDirectViewLamp
    {
        public CustomDirectViewLampVM(T model, SceneManager sceneManager, IRoomManager roomManager, IColorsMap colorsMap, IInteractionService interactionService) : base(model, sceneManager, roomManager, colorsMap, interactionService)
        {
            model.FluxChanged += Model_FluxChanged;
        }

        public override void Dispose()
        {
            base.Dispose();
            Model.FluxChanged -= Model_FluxChanged;
        }

        private void Model_FluxChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Flux));
            NotifyPropertyChanged(nameof(FluxValue));
        }

        public float FluxValue
        {
            get => Model.Flux;
            set
            {
                // Differences of 0.001 or less are ignored, so no history command is recorded.
                if (Math.Abs(Model.Flux - value) > 0.001f)
                    HistoryCommandBuilder.Current.ChangeCustomLampFlux(Model, value);
            }
        }

        /// <summary>
        /// The custom format puts a literal space before the hundreds, so 1234.5 shows as 1 234.5.
        /// A value below 1000 keeps a leading space, which Trim removes. The decimal separator
        /// follows the current culture.
        /// </summary>
        public override string Flux => FluxValue.ToString("# ##0.##").Trim();

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            return base.GetStandardPropertyColl();
        }
    }
}
