using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;

namespace AlbeDor.Visualizer.Services {
    /// <summary>
    /// Fixed device colour table for the visualizer, and the colours map of its scene: besides the
    /// players' colours it shows the colours read from Art-Net DMX input.
    /// </summary>
    public class ColorsMapV : ColorsMap
    {
        private readonly SceneManager _sceneManager;

        public ColorsMapV(ILogicalTreeService logicalTreeService, IRoomManager roomManager)
            : base(logicalTreeService, roomManager)
        {
            _sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
        }

        /// <summary>
        /// The colours come per lamp id as one mixed colour per pixel and go to the lamp's pixels
        /// from its ColorId on; Refresh shows them. Unknown lamps and pixels past the map are
        /// skipped.
        /// </summary>
        public override void SetColors(IReadOnlyDictionary<int, List<Vector4>> lampIdToColor, bool clear)
        {
            if (clear)
            {
                _colors = new Vector4[_colors.Length];
            }
            // UpdateIndexes may replace the array meanwhile on the UI thread; this call writes into
            // the one it read.
            var colors = _colors;
            foreach (var (lampId, newColors) in lampIdToColor)
            {
                if (_sceneManager.GetLCObjectById(lampId) is not LCLamp lamp) continue;
                for (int k = 0; k < newColors.Count && lamp.ColorId + k < colors.Length; k++)
                {
                    colors[lamp.ColorId + k] = newColors[k];
                }
            }
        }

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
