using AlbeDor.Model.Tools;
using System.Collections.Generic;
using System.Drawing;

namespace AlbeDor.Visualizer.Services {
    /// <summary>
    /// Fixed device colour table for the visualizer.
    /// </summary>
    public class ColorsMapV : IColorsMap
    {
        /// <summary>
        /// deviceId is used directly as the list index, so only ids 0 to 3 are valid; any other
        /// value throws ArgumentOutOfRangeException. For example, id 1 gives Yellow and id 3 gives
        /// BlueViolet.
        /// </summary>
        public Color GetDeviceColor(int deviceId) {
            List<Color> LuminaryColors = new List<Color>() {
                Color.White,
                Color.Yellow,
                Color.White,
                Color.BlueViolet,
            };
            return LuminaryColors[deviceId];
        }

        public Color GetSelectionColor() {
            return Color.White;
        }
    }
}
