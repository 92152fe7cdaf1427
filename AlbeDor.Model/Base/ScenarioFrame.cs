/*
 * Holds one rendered frame as raw canvas bytes and turns it into colour maps. CheckColors builds
 * Colors lazily by sampling CanvasBytes at each raster point. LampColorsMap is then built lazily
 * from Colors, giving each lamp an array of colours in the order of its projected points. Blend
 * mixes another frame's lamp map into this one, and the Lerp methods fade the point map toward
 * another frame or toward black. Both caches are built only once, so CanvasBytes or SetColors must
 * be in place before Colors or LampColorsMap is first read.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace AlbeDor.Model.Base
{
    /// <summary>
    /// Для XY
    /// </summary>
    public class ScenarioFrame
    {
        /// <summary>
        /// Bytes per pixel in CanvasBytes, stored in blue, green, red order.
        /// </summary>
        public const int ColorSize = 3;
        /// <summary>
        /// Cached lamp colour arrays keyed by lamp id. It stays null until LampColorsMap builds it.
        /// </summary>
        Dictionary<int, CompositeColor[]> _dictionary = null;
        /// <summary>
        /// A null projection list is replaced by an empty one, so GetRasterPoints then walks the
        /// whole canvas.
        /// </summary>
        public ScenarioFrame(IntPoint canvasSize, IntPoint canvasOffset, IntPoint rasterSize,
                             List<LampProjection> lampProjections, bool isPreview)
        {
            Width = canvasSize.X;
            Height = canvasSize.Y;
            OffsetX = canvasOffset.X;
            OffsetY = canvasOffset.Y;
            RasterWidth = rasterSize.X;
            RasterHeight = rasterSize.Y;
            LampProjections = lampProjections ?? new List<LampProjection>();

            // While the buffer is empty, CheckColors skips every point and yields an empty map.
            CanvasBytes = new byte[] { };
            IsPreview = isPreview;
        }

        public readonly int OffsetX;
        public readonly int OffsetY;
        /// <summary>
        /// Point-to-colour cache; null means it has not been built yet.
        /// </summary>
        Dictionary<IntPoint, CompositeColor> _colors = null;

        /// <summary>
        /// Задает начальную карту цветов кадра
        /// </summary>
        /// <param name="colors"></param>
        public void SetColors(Dictionary<IntPoint, CompositeColor> colors) =>
            _colors = colors;

        /// <summary>
        /// Карта цветов кадра (актуальная карта colorsMap-а кадра)
        /// </summary>
        public ReadOnlyDictionary<IntPoint, CompositeColor> Colors
        {
            get
            {
                CheckColors();
                // Wraps the live dictionary, so later Lerp changes show through this view.
                return new ReadOnlyDictionary<IntPoint, CompositeColor>(_colors);
            }
        }

        private void CheckColors()
        {
            if (_colors is not null)
                return;

            _colors = new Dictionary<IntPoint, CompositeColor>();

            // The canvas offset is added when previewing or when the buffer is not exactly
            // raster-sized. Otherwise the bytes are read in raster coordinates. For example, a 10
            // by 4 raster needs 120 bytes; any other length shifts points by OffsetX and OffsetY.
            var drawIfRect = IsPreview || CanvasBytes.Length != RasterHeight * RasterWidth * ColorSize;

            foreach (var point in GetRasterPoints(false))
            {
                var sx = drawIfRect ? point.X + OffsetX : point.X;
                // Points that fall outside the canvas width are skipped and get no colour.
                if (sx > Width - 1 || sx < 0)
                    continue;
                var sy = drawIfRect ? point.Y + OffsetY : point.Y;
                if (sy > Height - 1 || sy < 0)
                    continue;

                // Row-major byte index: with Width 100, point (2, 3) starts at (2 + 300) × 3 =
                // 906.
                var pix = (sx + sy * Width) * ColorSize;

                // A negative index or one past the buffer end is skipped, and that point gets no
                // colour.
                if (pix < 0) continue;
                if (pix > CanvasBytes.Length - ColorSize) continue;

                // The bytes are read blue, green, red, and CompositeColor receives them as red,
                // green, blue.
                var b = CanvasBytes[pix];
                var g = CanvasBytes[pix + 1];
                var r = CanvasBytes[pix + 2];

                _colors[point] = new CompositeColor(r, g, b);
            }
        }

        public bool IsPreview { get; }

        public IReadOnlyList<LampProjection> LampProjections { get; }
        public byte[] CanvasBytes { get; set; }
        public int Width { get; }
        public int Height { get; }
        public int RasterWidth { get; }
        public int RasterHeight { get; }
        public Dictionary<int, CompositeColor[]> LampColorsMap
        {
            get
            {
                // Stays null when there are no lamp projections. Blend relies on this to skip such
                // a source frame.
                if (_dictionary is null && LampProjections.Count > 0) 
                {
                    _dictionary = new(LampProjections.Count);
                    foreach (var lampProjections in LampProjections)
                    {
                        // If a lamp id appears twice, the later projection's colours win.
                        _dictionary[lampProjections.LampId] = GetLampColors(lampProjections.Points);
                    }
                }
                return _dictionary;
            }
        }

        /// <summary>
        /// Mixes frame2's lamp colours into this frame's lamp map in place, matching array
        /// positions. The point map Colors is left unchanged.
        /// </summary>
        public void Blend(ScenarioFrame frame2, Mixing mix, float opacity)
        {
            var lampColorsMap2 = frame2.LampColorsMap;

            if (lampColorsMap2 is null)
                return;//если ошибка формата данных, то не смешиваем

            if (LampColorsMap is null)
                _dictionary = new();

            foreach (var kv in lampColorsMap2)
            {
                if (LampColorsMap.TryGetValue(kv.Key, out var colors1)) //нашли лампу с одинаковым номером в map1 и map2.
                {
                    //прошлись по всем пикселям-точкам лампы
                    for (int i = 0; i < colors1.Length; i++)
                        colors1[i] = ColorBlending.Blend(colors1[i], kv.Value[i], mix, opacity);
                }
                else //не нашли лампу в map1, значит добавим ее в map1 из сдвигающегося кадра
                    LampColorsMap[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Moves each point colour toward frame2's colour by rel, only for points that both frames
        /// have. An already built LampColorsMap is not refreshed.
        /// </summary>
        public void LerpToMap1(ScenarioFrame frame2, float rel)
        {
            var colors2 = frame2.Colors;

            CheckColors();
            foreach (var point in _colors.Keys)
                if (colors2.TryGetValue(point, out var c2))
                    _colors[point] = CompositeColor.Lerp(_colors[point], c2, rel);
        }

        /// <summary>
        /// Fades every point colour toward black by rel through CompositeColor.Lerp. The lamp map
        /// is not rebuilt.
        /// </summary>
        public void LerpToBlack(float rel)
        {
            CheckColors();
            foreach (var point in _colors.Keys)
                _colors[point] = CompositeColor.Lerp(_colors[point], CompositeColor.BlackColor, rel);
        }
        /// <summary>
        /// Opposite direction: starts at black and moves toward each point's own colour by rel.
        /// </summary>
        public void LerpFromBlack(float rel)
        {
            CheckColors();
            foreach (var point in _colors.Keys)
                _colors[point] = CompositeColor.Lerp(CompositeColor.BlackColor, _colors[point], rel);
        }

        /// <summary>
        /// Entry i of the result belongs to points[i]. Blend depends on this when it mixes two
        /// arrays index by index.
        /// </summary>
        private CompositeColor[] GetLampColors(List<IntPoint> points) //проекции определенной лампы
        {
            var arrColors = new CompositeColor[points.Count];

            CheckColors();
            // With an empty point map, every entry keeps its default value.
            if (_colors is null || _colors.Count == 0)
                return arrColors;

            for (int i = 0; i < points.Count; i++)
            {
                if (_colors.TryGetValue(points[i], out var c))
                    arrColors[i] = c;
            }
            return arrColors;
            //если не нашли цвет, то черный

        }
        /// <summary>
        /// Заполняет карту цветов и карту цветов ламп одинаковыми цветами
        /// Например, черным или белым цветом.
        /// Для теста
        /// </summary>
        /// <param name="color"></param>
        public void SetMonoColor(CompositeColor color)
        {
            // Replaces any cached point map with one holding the given colour at every point from
            // GetRasterPoints(false).
            _colors = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in GetRasterPoints(false))
            {
                _colors[point] = color;
            }
        }

        /// <summary>
        /// With lamp projections, fullRaster walks every raster cell column by column; otherwise it
        /// yields the lamps' points, repeats included. Without projections it walks the whole
        /// canvas. For example, a 2 by 2 area yields (0,0), (0,1), (1,0), (1,1). A zero width or
        /// height yields nothing.
        /// </summary>
        public IEnumerable<IntPoint> GetRasterPoints(bool fullRaster)
        {
            if (LampProjections.Count > 0)
            {
                if (fullRaster)
                {
                    if (RasterWidth == 0 || RasterHeight == 0)
                        yield break;
                    for (int x = 0; x < RasterWidth; x++)
                        for (int y = 0; y < RasterHeight; y++)
                            yield return new IntPoint(x, y);
                }
                else
                {
                    foreach (var item in LampProjections)
                    {
                        foreach (var point in item.Points)
                        {
                            yield return point;
                        }
                    }
                }
            }
            else
            {
                if (Width == 0 || Height == 0)
                    yield break;
                for (int x = 0; x < Width; x++)
                    for (int y = 0; y < Height; y++)
                        yield return new IntPoint(x, y);
            }
        }
    }


}
