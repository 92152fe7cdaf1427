/*
 * Draws a polar light-intensity diagram from a luminaire's photometric data and saves it as a PNG,
 * returning the image path. SaveIesImage sets the scale and stores the descriptor and its azimuth
 * list in static fields. It then calls VisualizeWithAzimut, which goes through BuildDistribution
 * and DrawGoniogram to collect point lists for the first azimuth plane and for a plane 90 degrees
 * from it, while recording the largest intensity on each side of the center. Those maxima set the
 * ring spacing, the pixel scale and the center; rings, spokes and curves are then added to an
 * off-screen canvas and rendered. All working state lives in static fields that the finally block
 * resets, so one call must finish before the next begins.
 */
using AlbeDor.CommonEntities.Drawable;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;

namespace AlbeDor.ViewModel
{
    public static class PhotometrySaver
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Curves of the first plane, its right half and its mirrored opposite half; they are drawn
        /// red.
        /// </summary>
        private static readonly List<List<Point>> _curves1 = new();
        /// <summary>
        /// Curves of the orthogonal plane; they are drawn blue on top of the red ones.
        /// </summary>
        private static readonly List<List<Point>> _curves2 = new();
        private static LumDescriptor _descriptor;
        private static Canvas _canvas;
        /// <summary>
        /// Copy of the azimuth angles that FindAzimutIndex searches; it is null outside a
        /// SaveIesImage call.
        /// </summary>
        private static List<float> _ticks;
        private static float _size;
        private static float _centerX;
        private static float _centerY;
        private static double _sizeOfCircle;
        private static int _fontSize;
        /// <summary>
        /// Canvas pixels per scaled intensity unit, used to map curve points onto the canvas.
        /// </summary>
        private static double _scaleIndex;
        /// <summary>
        /// Running maxima of scaled intensity above the center (back) and below it (front); the
        /// finally block resets both to zero after each drawing.
        /// </summary>
        private static double _maxValueToBackDirection;
        private static double _maxValueToFrontDirection;
        private static float _factor;

        private static readonly FontFamily fontFamily = new("Segoe UI");

        /// <summary>
        /// Returns the PNG path, or an empty string when the descriptor is null, its source file is
        /// missing, or drawing fails.
        /// </summary>
        public static string SaveIesImage(LumDescriptor descriptor,
            bool projectWasSaved,
            int size = 400)
        {
            var fileName = string.Empty;
            if (descriptor is null ||
                !File.Exists(descriptor.FileName))
                return fileName;

            _size = size;
            _fontSize = 10;
            // Intensities are scaled as if the luminous flux were 1000 lm, and a flux below 1
            // counts as 1 so the factor stays finite; for example, flux 2000 gives 0.5 and flux
            // 0.2 gives 1000.
            _factor = 1000f / (descriptor.Photometry.Flux < 1f ? 1f : descriptor.Photometry.Flux);

            // After a project save the PNG is written next to the source file as its name plus
            // ".png"; otherwise it goes to the temp folder under the source file's name plus
            // ".png".
            var newFileName = projectWasSaved
                ? $"{descriptor.FileName}.png"
                : System.IO.Path.Combine(LCFileManager.TempFolder, $"{System.IO.Path.GetFileName(descriptor.FileName)}.png");

            // An existing image is returned as is, without redrawing and before any static state
            // is touched.
            if (File.Exists(newFileName)) return newFileName;

            _descriptor = descriptor;
            _ticks = new List<float>(descriptor.Photometry.AzimutAngles);

            var canvas = new Canvas()
            {
                Width = _size,
                Height = _size,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            _canvas = canvas;

            try
            {
                // The curves must be built first, because the ring layout below depends on the
                // maxima they record.
                VisualizeWithAzimut(_descriptor.Photometry.AzimutAngles[0]);

                _logger.Debug($"{_maxValueToBackDirection} - {_maxValueToFrontDirection}");

                var minValue = Math.Min(_maxValueToBackDirection, _maxValueToFrontDirection);
                var maxValue = Math.Max(_maxValueToBackDirection, _maxValueToFrontDirection);

                // The ring step is the power of ten with one digit fewer than the whole part of
                // the larger maximum; for example, 347.5 gives 347, three digits, a step of 100
                // and ceil(3.475) = 4 rings.
                var minMaxDiff = (int)maxValue;
                var intCircleLength = minMaxDiff.ToString().Length;
                var divBy = (int)Math.Pow(10, intCircleLength - 1);
                var intNumOfCircle = (int)Math.Ceiling(maxValue / divBy);

                // With fewer than four rings the step is halved and the count doubled; a maximum
                // of 250 gives 3 rings of 100, which become 6 rings of 50.
                if (intNumOfCircle < 4)
                {
                    divBy /= 2;
                    intNumOfCircle *= 2;
                }

                // The canvas height must hold the larger lobe's rings plus the smaller lobe's
                // share of them; with max 250, min 100 and six rings this is 400 / (1.4 * 6) ≈
                // 47.6 px per ring, and the scale is 47.6 / 50 ≈ 0.95 px per unit.
                _sizeOfCircle = _size / ((1 + minValue / maxValue) * intNumOfCircle);

                _scaleIndex = _sizeOfCircle / divBy;
                // The center is horizontally in the middle; with the numbers above, its vertical
                // position is 400 / 1.4 ≈ 285.7 px from the top when the back lobe is larger, or
                // 114.3 px otherwise.
                _centerX = _size / 2;
                // The center moves so the larger lobe fits on its own side and the smaller one on
                // the other; front is drawn below the center and back above it.
                _centerY = (float)(_maxValueToBackDirection > _maxValueToFrontDirection
                    ? _size / (1 + minValue / maxValue)
                    : _size - _size / (1 + minValue / maxValue));

                var geometryGroup = new GeometryGroup();

                // Rings start at i = 1 so that none has zero radius; each label shows the ring
                // value divBy * i and sits 20 px right of the center at the ring's lower edge.
                for (var i = 1; i < intNumOfCircle + 1; i++)
                {
                    var ellipseGeometry = CreateEllipse(i * _sizeOfCircle, _centerX, _centerY);

                    geometryGroup.Children.Add(ellipseGeometry);

                    var textBlock = new TextBlock
                    {
                        Text = (divBy * i).ToString(),
                        FontSize = _fontSize,
                        FontFamily = fontFamily,
                        Margin = new Thickness(_centerX + 20, _centerY + i * _sizeOfCircle, 0, 0)
                    };

                    _canvas.Children.Add(textBlock);
                }

                geometryGroup.Freeze();

                var path = new Path
                {
                    Stroke = Brushes.DarkGray,
                    StrokeThickness = 2,
                    Data = geometryGroup,
                };

                _canvas.Children.Add(path);

                // Spokes run from the first ring out to the outermost one.
                DrawRadiuses(intNumOfCircle);

                foreach (var curve in _curves1)
                {
                    path = GetPath(curve, Brushes.Red, 5);
                    _canvas.Children.Add(path);
                }

                foreach (var curve in _curves2)
                {
                    path = GetPath(curve, Brushes.Blue, 3);
                    // A Z-index of 1 keeps the blue orthogonal curves above the red ones and above
                    // the grid.
                    Panel.SetZIndex(path, 1);
                    _canvas.Children.Add(path);
                }

                // The bitmap is rendered at 96 DPI so that its pixels match canvas units one to
                // one.
                var bmp = new RenderTargetBitmap((int)_size, (int)_size, 96, 96, PixelFormats.Default);
                // The canvas is never hosted in a window, so layout is run by hand with Measure
                // and Arrange before rendering.
                _canvas.Measure(new Size(_size, _size));
                _canvas.Arrange(new Rect(0, 0, _size, _size));
                bmp.Render(_canvas);

                var encoder = new PngBitmapEncoder();

                var frame = BitmapFrame.Create(bmp);
                encoder.Frames.Add(frame);

                using (var file = File.OpenWrite(newFileName))
                    encoder.Save(file);

                return newFileName;
            }
            catch (Exception ex)
            {
                // The error is logged, and the method then falls through to the empty-string
                // return.
                LogManager.GetCurrentClassLogger().Error("Error to save IES representation to file \n" + ex.Message);
            }
            finally
            {
                // This runs on success as well as on failure and empties the curves and maxima so
                // the next call starts clean; the early returns above happen before the try block
                // and skip it.
                _ticks.Clear();
                _ticks = null;
                _curves1.ForEach(o => o.Clear());
                _curves1.Clear();
                _curves2.ForEach(o => o.Clear());
                _curves2.Clear();
                _canvas.Children.Clear();
                _canvas = null;
                _maxValueToBackDirection = 0;
                _maxValueToFrontDirection = 0;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps each point to the canvas as center + coordinate * scale and joins consecutive
        /// points with line segments; a curve with fewer than two points produces an empty
        /// geometry.
        /// </summary>
        private static Path GetPath(List<Point> curve, Brush color, int thickness)
        {
            var geometryGroup = new GeometryGroup();

            for (var i = 0; i < curve.Count - 1; i++)
            {
                var from = curve[i];
                var to = curve[i + 1];
                var lineGeometry = new LineGeometry
                {
                    StartPoint = new Point(_centerX + from.X * _scaleIndex,
                        _centerY + from.Y * _scaleIndex),
                    EndPoint = new Point(_centerX + to.X * _scaleIndex,
                        _centerY + to.Y * _scaleIndex)
                };
                geometryGroup.Children.Add(lineGeometry);
            }

            geometryGroup.Freeze();

            var path = new Path
            {
                Stroke = color,
                StrokeThickness = thickness,
                Data = geometryGroup,
            };

            return path;
        }

        /// <summary>
        /// Draws the plane at the given azimuth, then the plane at +90 degrees, or at -90 if +90 is
        /// absent. FindAzimutIndex returns 0 both for the first angle and for no match, so index 0
        /// counts as no orthogonal plane. For example, with ticks 0, 90, 180, 270 and azimuth 0,
        /// the +90 search gives index 1.
        /// </summary>
        private static void VisualizeWithAzimut(double currentAzimut)
        {
            var index = FindAzimutIndex(currentAzimut);
            BuildDistribution(index);
            index = FindAzimutIndex(currentAzimut + 90);
            if (index == 0)
                index = FindAzimutIndex(currentAzimut - 90);
            if (index != 0)
                BuildDistribution(index, true);
        }

        /// <summary>
        /// Matches by exact equality. Values above 360 are reduced once, so 450 becomes 90, while
        /// negative values are not adjusted, so -90 only matches a tick stored as -90.
        /// </summary>
        private static int FindAzimutIndex(double azimutValue)
        {
            if (azimutValue > 360)
                azimutValue -= 360;
            for (var i = 0; i < _ticks.Count; i++)
            {
                if (azimutValue.Equals(_ticks[i]))
                    return i;
            }

            return 0;
        }

        /// <summary>
        /// Draws the plane as the right half, then chooses the plane for the left half from the
        /// spans of the polar and azimuth angle lists. If both span 360, nothing more is drawn.
        /// Polar 90 with azimuth 180 uses 360 minus the azimuth, polar 180 with azimuth 180 uses
        /// 180 minus it, and polar 180 with an azimuth span over 180 uses the azimuth plus 180. Any
        /// other case mirrors the same plane. For example, polar 0–180 and azimuth 0–180 with a
        /// plane at 30° take the left half from 150°.
        /// </summary>
        private static void BuildDistribution(int azimut, bool isOrth = false)
        {
            var firstHalfRange = _descriptor.Photometry.PolarAngles.Last() - _descriptor.Photometry.PolarAngles.First();
            var secondHalfRange = _descriptor.Photometry.AzimutAngles.Last() -
                                  _descriptor.Photometry.AzimutAngles.First();
            DrawGoniogram(azimut, false, isOrth);
            if (Math.Abs(firstHalfRange - 360) < 0.000001f &&
                Math.Abs(secondHalfRange - 360) < 0.000001f)
                return;
            if (Math.Abs(firstHalfRange - 90) < 0.000001f && Math.Abs(secondHalfRange - 180) < 0.000001f)
                azimut = FindAzimutIndex(360 - _descriptor.Photometry.AzimutAngles[azimut]);
            if (Math.Abs(firstHalfRange - 180) < 0.000001f)
            {
                if (Math.Abs(secondHalfRange - 180) < 0.000001f)
                    azimut = FindAzimutIndex(180 - _descriptor.Photometry.AzimutAngles[azimut]);
                else if (Math.Abs(secondHalfRange) > 180f)
                    azimut = FindAzimutIndex(_descriptor.Photometry.AzimutAngles[azimut] + 180);
            }

            DrawGoniogram(azimut, true, isOrth);
        }

        /// <summary>
        /// For each polar angle except the last, the radius is Candels[azimut, t] * factor; the
        /// sine gives x and the cosine gives y, so 0° points down the canvas. The left side uses 2π
        /// minus the angle, which flips x. For example, 60° at 200 cd with factor 1 gives (173.2,
        /// 100), a front point.
        /// </summary>
        private static void DrawGoniogram(int azimut, bool isLeftSide = false, bool isOrt = false)
        {
            var curve = new List<Point>();
            for (var t = 0; t < _descriptor.Photometry.PolarAngles.Length - 1; t++)
            {
                var perRadius = _descriptor.Photometry.Candels[azimut, t] * _factor;
                double angle = LCMath.ToRadians(_descriptor.Photometry.PolarAngles[t]);
                if (isLeftSide)
                    angle = 2 * Math.PI - angle;
                var x = perRadius * Math.Sin(angle);
                var y = perRadius * Math.Cos(angle);

                // A point with y exactly 0, such as one at 90°, counts toward the back maximum.
                if (y > 0)
                    _maxValueToFrontDirection = Math.Max(_maxValueToFrontDirection, perRadius);
                else
                    _maxValueToBackDirection = Math.Max(_maxValueToBackDirection, perRadius);

                curve.Add(new Point(x, y));
            }

            if (isOrt)
                _curves2.Add(curve);
            else
                _curves1.Add(curve);
        }

        private static EllipseGeometry CreateEllipse(double radius, double desiredCenterX, double desiredCenterY)
        {
            return new EllipseGeometry
            {
                Center = new Point(
                    desiredCenterX,
                    desiredCenterY),
                RadiusX = radius,
                RadiusY = radius,
            };
        }

        /// <summary>
        /// Adds 36 spokes, one every 10°, using the same sine/cosine convention as the curves so
        /// that 0° points down; each spoke runs from the first ring to the given outermost ring.
        /// </summary>
        private static void DrawRadiuses(int circles)
        {
            var geometryGroup = new GeometryGroup();

            for (var i = 0; i < 360; i += 10)
            {
                var ang = LCMath.ToRadians(i);
                var cos = Math.Cos(ang);
                var sin = Math.Sin(ang);

                var lineGeometry = new LineGeometry
                {
                    StartPoint = new Point(_centerX + _sizeOfCircle * sin, _centerY + _sizeOfCircle * cos),
                    EndPoint = new Point(_centerX + circles * _sizeOfCircle * sin,
                        _centerY + circles * _sizeOfCircle * cos)
                };
                geometryGroup.Children.Add(lineGeometry);
            }

            geometryGroup.Freeze();

            var path = new Path
            {
                Stroke = Brushes.DarkGray,
                StrokeThickness = 2,
                Data = geometryGroup,
            };

            _canvas.Children.Add(path);
        }
    }
}
