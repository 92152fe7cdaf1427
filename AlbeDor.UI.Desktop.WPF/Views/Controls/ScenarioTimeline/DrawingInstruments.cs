/*
 * Shared, pre-built WPF drawing resources for rendering the scenario timeline: typefaces and font
 * sizes for the ruler and grid, plus pens and brushes for rows, selection, transitions and
 * markers. The static constructor creates each pen and brush and freezes it. Frozen Freezables
 * cannot be changed and can be used from any thread, so every renderer can share the same
 * instances. CreateGridBrush builds a tiled cross-hatch pattern from the transition pen, and
 * GetFormattedText formats grid labels with the grid typeface.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    internal static class DrawingInstruments
    {
        public const double RulerFontSize = 10;
        /// <summary>
        /// Ruler labels use regular weight, while grid labels use semibold at a larger size.
        /// </summary>
        public static readonly Typeface RulerTypeface = new(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Regular, FontStretches.Normal);

        public static readonly Typeface GridTypeface = new(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);
        public const double GridFontSize = 12;

        public static readonly Pen RulerPen;

        public static readonly Brush RulerLineBrush = Brushes.White;

        public static readonly Pen ListPen;

        public static readonly Pen PathArrowPen;

        public static readonly Brush PathArrowBrush = Brushes.White;

        public static readonly Pen PlaybackSelectedMarkerPen;

        public static readonly Brush BackgroundBrush;
        public static readonly Pen BackgroundPen;

        public static readonly Brush BlueBrush;
        public static readonly Pen BluePen;

        public static readonly Brush OrangeBrush;
        public static readonly Pen OrangePen;

        public static readonly Brush SelectedBrush;
        public static readonly Pen SelectedPen;

        public static readonly Brush TransitionBrush;
        public static readonly Pen TransitionPen;

        private static readonly Brush PathTextBrush;

        public static readonly Pen RiseAndFadePen;

        /// <summary>
        /// Static field initializers run before this body, so the ruler and arrow brushes end up
        /// holding the values assigned here.
        /// </summary>
        static DrawingInstruments()
        {
            RulerLineBrush = Brushes.White;
            RulerPen = new Pen(RulerLineBrush, thickness: 1.0);
            RulerPen.Freeze();

            ListPen = new Pen(Brushes.LightGray, 1.0);
            ListPen.Freeze();

            PathArrowBrush = Brushes.White;
            PathArrowPen = new Pen(PathArrowBrush, thickness: 1.0);
            PathArrowPen.Freeze();

            // The marker brush is frozen before the pen is built on it, so the pen wraps an
            // immutable brush.
            var selectedMarkerBrush = new SolidColorBrush(Color.FromRgb(255, 219, 147));
            selectedMarkerBrush.Freeze();
            PlaybackSelectedMarkerPen = new Pen(selectedMarkerBrush, thickness: 1.0);
            selectedMarkerBrush.Freeze();

            BackgroundBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));
            BackgroundBrush.Freeze();
            BackgroundPen = new Pen(BackgroundBrush, thickness: 1.0);
            BackgroundPen.Freeze();

            BlueBrush = new SolidColorBrush(Color.FromRgb(116, 166, 226));
            BlueBrush.Freeze();
            BluePen = new Pen(BlueBrush, thickness: 1.0);
            BluePen.Freeze();

            OrangeBrush = new SolidColorBrush(Color.FromRgb(252, 159, 12));
            OrangeBrush.Freeze();
            OrangePen = new Pen(OrangeBrush, thickness: 1.0);
            OrangePen.Freeze();

            // An alpha of 150 makes the selection fill translucent over the items beneath it.
            SelectedBrush = new SolidColorBrush(Color.FromArgb(150, 116, 166, 226));
            SelectedBrush.Freeze();
            SelectedPen = new Pen(Brushes.Black, thickness: 1.0);
            SelectedPen.Freeze();

            TransitionPen = new Pen(
                new SolidColorBrush(Color.FromArgb(120, 0xFF, 0xFF, 0xFF)),
                thickness: 1.0);
            TransitionPen.Freeze();

            // TransitionPen must already exist here, because CreateGridBrush draws its pattern
            // with that pen.
            TransitionBrush = CreateGridBrush(new Size(10, 10));
            TransitionBrush.Freeze();

            RiseAndFadePen = new Pen(
                new SolidColorBrush(Color.FromArgb(120, 0xFF, 0x00, 0x00)),
                thickness: 1.0);
            RiseAndFadePen.Freeze();

            PathTextBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));
            PathTextBrush.Freeze();
        }

        /// <summary>
        /// Each call creates a new, unfrozen white brush for the text, using invariant culture and
        /// left-to-right flow.
        /// </summary>
        public static FormattedText GetFormattedText(string text)
        {
            return new FormattedText(
                    text,
                    CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    GridTypeface,
                    GridFontSize,
                    new SolidColorBrush(Colors.White));
        }

        /// <summary>
        /// Builds a brush that tiles an X formed by the tile's two diagonals. For example, a 10×10
        /// tile repeats every 10 units.
        /// </summary>
        private static Brush CreateGridBrush(Size tileSize)
        {
            var tileBounds = new Rect(tileSize);

            // An absolute viewport with no stretching keeps the tile at its given size whatever
            // area is filled.
            var brush = new DrawingBrush
            {
                Stretch = Stretch.None,
                TileMode = TileMode.Tile,
                Viewport = tileBounds,
                ViewportUnits = BrushMappingMode.Absolute,
            };

            // Both diagonals share one pen within a single GeometryDrawing, so each tile is drawn
            // in one pass.
            brush.Drawing = new GeometryDrawing
            {
                Pen = TransitionPen,
                Geometry = new GeometryGroup
                {
                    Children = new GeometryCollection
                    {
                        new LineGeometry(tileBounds.TopLeft, tileBounds.BottomRight),
                        new LineGeometry(tileBounds.BottomLeft, tileBounds.TopRight),
                    },
                },
            };

            brush.Freeze();
            return brush;
        }
    }
}
