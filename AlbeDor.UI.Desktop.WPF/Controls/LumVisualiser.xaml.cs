/*
 * Draws a polar light-intensity diagram on a Canvas from the LumVisualiserViewModel set as
 * DataContext: a grid of rings and spokes, a red curve of candela values for the current azimuth
 * plane with its mirrored half, and optionally a gray curve for the orthogonal plane. A
 * DataContext change runs LoadVM to set up the slider and info text. Size changes, the ortho
 * checkbox and slider moves each call RePaint, which clears the canvas and redraws everything from
 * the view model's azimuthal angle and rotation. DrawCircles sets the shared _scaleIndex (pixels
 * per candela), so the grid must be drawn before any curve. The same scale is used in reverse to
 * turn a captured mouse position into an angle and intensity readout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using AlbeDor.ViewModel.Controls;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;
using Vector = System.Windows.Vector;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;
using WFPoint = System.Windows.Point;
using Path = System.Windows.Shapes.Path;

namespace AlbeDor.UI.Desktop.WPF.Controls
{
    /// <summary>
    /// Interaction logic for LumVisualiser.xaml
    /// </summary>
    public partial class LumVisualiser : UserControl
    {
        /// <summary>
        /// Keeps the azimuth controls hidden until a view model loads. It takes the brushes from
        /// resources, falling back to DimGray, and creates the hover label once so it can be
        /// reused.
        /// </summary>
        public LumVisualiser()
        {
            InitializeComponent();
            AzimutSlider.Visibility = CheckOrtho.Visibility = AzimutLabel.Visibility = Visibility.Collapsed;
            _pathBrush = TryFindResource("EditorBorderBrushNew") as Brush ?? Brushes.DimGray;
            _toolTipBackgroundBrush = TryFindResource("BackgroundBrushNew") as Brush ?? Brushes.DimGray;
            _currentPosText = new Label()
            {
                Background = _toolTipBackgroundBrush,
                Padding = new Thickness(12, 2, 4, 2),
                BorderBrush = _pathBrush,
                BorderThickness = new Thickness(1)
            };
        }
        /// <summary>
        /// Pixels per candela, written by DrawCircles. It stays 0 until a grid is drawn, which
        /// makes SetPositionText skip the readout.
        /// </summary>
        private double _scaleIndex = 0.0;

        private readonly Label _currentPosText;
        private readonly Brush _pathBrush;
        private readonly Brush _toolTipBackgroundBrush;
        /// <summary>
        /// True from mouse enter until the pointer leaves the canvas bounds; it gates the hover
        /// readout.
        /// </summary>
        private bool _isMouseCaptured;

        /// <summary>
        /// Copies the azimuth angles into slider ticks; the first and last angles become the slider
        /// range. An empty array makes First() throw.
        /// </summary>
        private void LoadVM(LumVisualiserViewModel vm)
        {
            double[] angles = new double[vm.AzimutAngles.Length];
            for (int i = 0; i < angles.Length; i++)
            {
                angles[i] = vm.AzimutAngles[i];
            }
            AzimutSlider.Ticks = new DoubleCollection(angles);
            AzimutSlider.Minimum = angles.First();
            AzimutSlider.Maximum = angles.Last();
            // Every load restarts the slider at the first azimuth.
            AzimutSlider.Value = AzimutSlider.Minimum;
            AzimutSlider.Visibility = CheckOrtho.Visibility = AzimutLabel.Visibility = Visibility.Visible;
            // cd/klm is MaxCandels scaled to 1000 lm of Flux; for example, 500 cd at 2000 lm gives
            // 250.0.
            WrapInfo.Text = $"{vm.Flux} lm, \n{vm.MaxCandels * 1000.0f / vm.Flux:0.0} cd/klm, \n{vm.Power} W";
            RePaint();
        }

        /// <summary>
        /// Shared redraw entry for every trigger; it does nothing without a view model.
        /// </summary>
        private void RePaint()
        {
            if (DataContext is not LumVisualiserViewModel vm)
                return;
            VisualizeWithAzimut(vm.AzimuthalAngle, vm.Rotation);
        }


        /// <summary>
        /// Clearing first means each redraw rebuilds everything. The grid comes first because it
        /// sets _scaleIndex, which the curves use.
        /// </summary>
        private void VisualizeWithAzimut(double currentAzimut, double rotation)
        {
            Canvas.Children.Clear();
            if ((DataContext as LumVisualiserViewModel)?.Candels == null)
                return;
            MakeGridOnCanvas();
            var currentAzimutIndex = FindAzimutIndex(currentAzimut);
            BuildDistribution(currentAzimutIndex, rotation);
            // Tries azimuth +90 and then -90. Index 0 is FindAzimutIndex's no-match result, so
            // only a nonzero index is drawn as the orthogonal plane.
            if (CheckOrtho.IsChecked != null && (bool) CheckOrtho.IsChecked)
            {
                currentAzimutIndex = FindAzimutIndex(currentAzimut +  90);
                if (currentAzimutIndex == 0)
                    currentAzimutIndex = FindAzimutIndex(currentAzimut -  90);
                if (currentAzimutIndex != 0)
                    BuildDistribution(currentAzimutIndex, rotation, true);
            }
        }
        /// <summary>
        /// The ring step is the power of ten with one digit fewer than the integer part of
        /// MaxCandels, with fewer than 4 rings doubled by halving the step. For 2350, the step is
        /// 1000 and there are ceil(2.35)=3 rings, so it becomes step 500 with 6 rings. For 7800, it
        /// is step 1000 with 8 rings.
        /// </summary>
        private void MakeGridOnCanvas()
        {
            var maxValue = (float)((LumVisualiserViewModel)DataContext).MaxCandels;
            var symbolsCount = ((int)maxValue).ToString().Length;
            var step = (int)Math.Pow(10, symbolsCount - 1);
            int circlesCount = (int)Math.Ceiling(maxValue / step);
            if (circlesCount < 4)
            {
                step = step / 2;
                circlesCount = circlesCount * 2;
            }
            DrawCircles(circlesCount, step);
            DrawRadiuses(circlesCount);
        }

        /// <summary>
        /// Draws the measured half at the given azimuth, then picks the plane for the mirrored left
        /// half from the spans of the polar and azimuth angles. When both spans are 360 there is no
        /// mirror. Polar 90 with azimuth 180 uses 360-a; polar 180 with azimuth 180 uses 180-a;
        /// polar 180 with an azimuth span over 180 uses a+180 (30 becomes 210). Any other case
        /// mirrors the same plane.
        /// </summary>
        private void BuildDistribution(int azimut, double rotation, bool isOrth = false)
        {
            if (DataContext is not LumVisualiserViewModel vm)
                return;
            var measuredAnglesDelta = vm.PolarAngles.Last() - vm.PolarAngles.First();
            var azimuthalAnglesDelta = vm.AzimutAngles.Last() - vm.AzimutAngles.First();
            DrawGoniogram(azimut, rotation, false, isOrth);
            if (Math.Abs(measuredAnglesDelta - 360.0f) < 0.000001f && Math.Abs(azimuthalAnglesDelta - 360.0f) < 0.000001f)
                return;
            if (Math.Abs(measuredAnglesDelta -  90.0f) < 0.000001f && Math.Abs(azimuthalAnglesDelta - 180.0f) < 0.000001f)
                azimut = FindAzimutIndex(360 - vm.AzimutAngles[azimut]);
            else if (Math.Abs(measuredAnglesDelta - 180.0f) < 0.000001f)
            {
                if (Math.Abs(azimuthalAnglesDelta - 180.0f) < 0.000001f)
                    azimut = FindAzimutIndex(180 - vm.AzimutAngles[azimut]);
                else if (Math.Abs(azimuthalAnglesDelta) > 180.0f)
                    azimut = FindAzimutIndex(vm.AzimutAngles[azimut] + 180);
            }
            DrawGoniogram(azimut, rotation, true, isOrth);
        }
        /// <summary>
        /// Subtracts 360 once from values above 360 (300+90=390 becomes 30); negative values are
        /// left as they are. Matching against ticks is exact, and 0 is returned when nothing
        /// matches.
        /// </summary>
        private int FindAzimutIndex(double azimutValue)
        {
            if (azimutValue > 360)
                azimutValue -= 360;
            for(int i = 0; i < AzimutSlider.Ticks.Count; i++)
            {
                if (azimutValue.Equals(AzimutSlider.Ticks[i]))
                    return i;
            }
            return 0;
        }
        /// <summary>
        /// The ring spacing is half the shorter canvas side divided by the ring count, and the
        /// scale is spacing divided by ring value. A 400 px side with 6 rings of 500 gives 33.3 px
        /// spacing and about 0.067 px/cd. Only the inner rings 1..circles-1 are drawn and labeled.
        /// The font size is side/30 truncated and clamped to 4..16.
        /// </summary>
        private void DrawCircles(int circles, int valueOfCircle)
        {
            var desiredCenterX = Canvas.ActualWidth / 2d;
            var desiredCenterY = Canvas.ActualHeight / 2d;
            var smallCanvasSide =
                Math.Min(Canvas.ActualHeight, Canvas.ActualWidth);
            var circleRelativeRadius = smallCanvasSide / (2 * circles);
            _scaleIndex = circleRelativeRadius / valueOfCircle;
            double relativeFontSize = smallCanvasSide / 30.0 < 4 ? 4 : (int)(smallCanvasSide / 30.0);
            if (relativeFontSize > 16)
                relativeFontSize = 16;
            GeometryGroup geometryGroup = new GeometryGroup();

            for (var i = 1; i < circles; i++)
            {
                var el = CreateEllipse(i * circleRelativeRadius, desiredCenterX, desiredCenterY);
                geometryGroup.Children.Add(el);
                var textBlock = new TextBlock()
                {
                    Text = (valueOfCircle * i).ToString(),
                    FontSize = relativeFontSize,
                    Margin = new Thickness(desiredCenterX + i * circleRelativeRadius, desiredCenterY, 0, 0)
                };
                Canvas.Children.Add(textBlock);
            }
            // Freezing makes the geometry unmodifiable, which lets WPF render it without tracking
            // changes.
            geometryGroup.Freeze();
            
            //create path area
            var path = new Path
            {
                Stroke = _pathBrush,
                StrokeThickness = 1,
                Data = geometryGroup
            };
            Canvas.Children.Add(path);
        }

        /// <summary>
        /// Draws spokes every 10° from the first ring out to the outer radius. Sin drives X and cos
        /// drives Y, so 0° points down (canvas Y grows downward) and 90° points right, matching
        /// DrawGoniogram.
        /// </summary>
        private void DrawRadiuses(int circles)
        {
            // With no rings there is no radius to draw to.
            if (circles == 0) return;
            var desiredCenterX = Canvas.ActualWidth / 2d;
            var desiredCenterY = Canvas.ActualHeight / 2d;
            var smallCanvasSide = Math.Min(Canvas.ActualHeight, Canvas.ActualWidth);
            var circleRelativeRadius = smallCanvasSide / (2 * circles);
            double relativeFontSize = smallCanvasSide / 30.0 < 4 ? 4 : (int)(smallCanvasSide / 30.0);
            if (relativeFontSize > 16)
                relativeFontSize = 16;
            GeometryGroup geometryGroup = new GeometryGroup();

            for (var angle = 0; angle < 360; angle+=10)
            {
                var currentAngle = LCMath.ToRadians(angle);
                var cos = Math.Cos(currentAngle);
                var sin = Math.Sin(currentAngle);
                var ln = new LineGeometry()
                {
                    StartPoint = new Point(desiredCenterX + circleRelativeRadius * sin , desiredCenterY + circleRelativeRadius * cos),
                    EndPoint = new Point(desiredCenterX + circles * circleRelativeRadius * sin, desiredCenterY + circles * circleRelativeRadius * cos),
                };
                geometryGroup.Children.Add(ln);
                // Labels go every 30°, except 90°, where the ring value labels from DrawCircles
                // already sit.
                if (angle % 30 == 0 && angle != 90)
                {
                    var textBlock = new TextBlock()
                    {
                        Text = $"{angle}'°'",
                        FontSize = relativeFontSize,
                        Margin = new Thickness(desiredCenterX + circles * circleRelativeRadius * sin, desiredCenterY + circles * circleRelativeRadius * cos, 0, 0)
                    };
                    Canvas.Children.Add(textBlock);
                }
            }
            geometryGroup.Freeze();

            //create path area
            var path = new Path
            {
                Stroke = _pathBrush,
                StrokeThickness = 1,
                Data = geometryGroup
            };
            Canvas.Children.Add(path);
        }

        /// <summary>
        /// Joins consecutive polar samples of one Candels row ([azimuth, polar]) with segments,
        /// using candela × _scaleIndex as the radius and the same 0°-down convention as the grid.
        /// The left side mirrors the angle as 360-angle, so 30° lands at 330°. A nonzero rotation
        /// turns the whole curve, in degrees clockwise, about the canvas centre.
        /// </summary>
        private void DrawGoniogram(int azimut, double rotation, bool isLeftSide = false, bool isOrt = false)
        {
            var desiredCenterX = Canvas.ActualWidth / 2d;
            var desiredCenterY = Canvas.ActualHeight / 2d;
            var geometryGroup = new GeometryGroup();
            if (DataContext is not LumVisualiserViewModel vm)
                return;
            for (var i = 1; i < vm.PolarAngles.Length; i++)
            {
                var valueBegin = (double)vm.Candels[azimut, i - 1];
                var valueEnd = (double)vm.Candels[azimut, i];
                var valueBeginRadius = valueBegin * _scaleIndex;
                var valueEndRadius = valueEnd * _scaleIndex;
                var angleBegin = vm.PolarAngles[i - 1];
                var angleEnd = vm.PolarAngles[i];
                if (isLeftSide)
                {
                    angleBegin = 360 - angleBegin;
                    angleEnd = 360 - angleEnd;
                }
                var ln = new LineGeometry()
                {
                    StartPoint = new Point(desiredCenterX + (valueBeginRadius * Math.Sin(LCMath.ToRadians(angleBegin))), desiredCenterY + valueBeginRadius * Math.Cos(LCMath.ToRadians(angleBegin))),
                    EndPoint = new Point(desiredCenterX + (valueEndRadius * Math.Sin(LCMath.ToRadians(angleEnd))), desiredCenterY + valueEndRadius * Math.Cos(LCMath.ToRadians(angleEnd))),
                };
                geometryGroup.Children.Add(ln);
            }
            geometryGroup.Freeze();
            var path = new Path
            {
                Stroke = isOrt ? Brushes.LightSlateGray : Brushes.Red,
                StrokeThickness = 3,
                Data = geometryGroup
            };
            if (isOrt)
            {
                // A z-index of 1 puts the gray orthogonal curve above children left at the default
                // 0.
                Panel.SetZIndex(path, 1);
            }
            if (rotation != 0)
            {
                RotateTransform rotateAngle = new(rotation);
                rotateAngle.CenterX = desiredCenterX;
                rotateAngle.CenterY = desiredCenterY;
                path.RenderTransform = rotateAngle;
            }
            Canvas.Children.Add(path);
        }

        private static EllipseGeometry CreateEllipse(double radius, double desiredCenterX, double desiredCenterY)
        {
            return new EllipseGeometry
            {
                Center = new Point(desiredCenterX, desiredCenterY),
                RadiusX = radius,
                RadiusY = radius
            };
        }
               
        /// <summary>
        /// Clears the drawing and hides the azimuth controls when the context is not a
        /// LumVisualiserViewModel; otherwise it loads the view model.
        /// </summary>
        private void VisualiserDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is not LumVisualiserViewModel vm)
            {
                Canvas.Children.Clear();
                AzimutSlider.Visibility = CheckOrtho.Visibility = AzimutLabel.Visibility = Visibility.Collapsed;
                return;
            }
            LoadVM(vm);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RePaint();
        }

        private void CheckOrtho_Checked(object sender, RoutedEventArgs e)
        {
            RePaint();
        }

        private void AzimutSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RePaint();
        }

        /// <summary>
        /// Capture keeps move events coming even outside the canvas, so this bounds check is what
        /// detects leaving. After MouseLeaves clears the flag, SetPositionText returns early.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseCaptured) return;
            var p = e.GetPosition(Canvas);
            if(p.X < 0 || p.Y < 0 || p.X >= Canvas.ActualWidth || p.Y >= Canvas.ActualHeight)
                MouseLeaves();
            SetPositionText(p);
        }

        /// <summary>
        /// Capturing the mouse here lets moves beyond the edge still reach Canvas_MouseMove.
        /// </summary>
        private void Canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.Capture(Canvas);
            _isMouseCaptured = true;
        }

        /// <summary>
        /// Releases capture and removes the hover label from the canvas.
        /// </summary>
        private void MouseLeaves()
        {
            Mouse.Capture(null);
            _isMouseCaptured = false;
            Canvas.Children.Remove(_currentPosText);
        }

        /// <summary>
        /// Reverses the plot mapping: the pixel offset divided by the scale gives candela units,
        /// the distance is the intensity, and Atan2(x, y) uses the same 0°-down convention, shifted
        /// into 0–360. At scale 0.1, a point 50 px right of centre reads 90.0° with intensity 500.
        /// The label sits 2 px past the pointer and flips to the other side when it would overflow.
        /// </summary>
        private void SetPositionText(WFPoint p)
        {
            if(_scaleIndex <= 0.000001f || !_isMouseCaptured)
                return;
            var desiredCenterX = Canvas.ActualWidth / 2d;
            var desiredCenterY = Canvas.ActualHeight / 2d;
            var x = (p.X - desiredCenterX) / _scaleIndex;
            var y = (p.Y - desiredCenterY) / _scaleIndex;
            var intensity = (int)Math.Sqrt(x * x + y * y);
            var angle = (float)(LCMath.ToDegrees((float)Math.Atan2(x, y)));
            if (angle < 0) angle = 360.0f + angle;
            _currentPosText.Content = $"{angle:0.0}°, {AlbeDor.UI.Strings.Resources.Intensity}: {intensity}";
            var left = p.X + 2;
            var top = p.Y + 2;
            if (left + _currentPosText.ActualWidth > Canvas.ActualWidth)
                left = p.X - _currentPosText.ActualWidth;
            if (top + _currentPosText.ActualHeight > Canvas.ActualHeight)
                top = p.Y - _currentPosText.ActualHeight;
            _currentPosText.SetValue(System.Windows.Controls.Canvas.TopProperty, top);
            _currentPosText.SetValue(System.Windows.Controls.Canvas.LeftProperty, left);
            if (!Canvas.Children.Contains(_currentPosText))
                Canvas.Children.Add(_currentPosText);
        }
    }
}
