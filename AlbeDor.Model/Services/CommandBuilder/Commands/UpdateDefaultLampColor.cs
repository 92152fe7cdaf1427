/*
 * Sets one light color on a group of lamps with undo support. After each change, it passes the
 * lamps that are switched on to IColorsMap.UpdateDefaultLampColor.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class UpdateDefaultLampColor(CommonEntities.Color.CompositeColor newColor,
        IColorsMap colorsMap, params LCLamp[] lamps) : IAppCommand
    {
        private readonly IColorsMap _colorsMap = colorsMap;
        private readonly LCLamp[] _lamps = lamps;
        private readonly CommonEntities.Color.CompositeColor _newColor = newColor;

        /// <summary>
        /// The snapshot is taken at construction. ToDictionary throws if the same lamp is passed
        /// twice.
        /// </summary>
        private readonly Dictionary<LCLamp, CommonEntities.Color.CompositeColor> _oldColors = lamps.ToDictionary(x => x, x => x.LightColor);

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; } = Resources.Cmd_ChangeLuminariesColor;

        public void Execute()
        {
            _lamps.ForEach(x =>
            {
                x.LightColor = _newColor;
            });
            // Lamps that are off are left out of the colors-map update, both here and in Undo.
            _colorsMap.UpdateDefaultLampColor([.. _lamps.Where(x => x.IsLightOn)]);
        }

        public void Undo()
        {
            _oldColors.ForEach(x =>
            {
                x.Key.LightColor = x.Value;
            });

            _colorsMap.UpdateDefaultLampColor([.. _lamps.Where(x => x.IsLightOn)]);
        }
    }
}
