/*
 * Draws a scrollable grid of RasterWidth by RasterHeight square cells, each SquareSize units wide,
 * inside a fixed 20-unit margin. It fills one cell for each point in RasterProjection and labels
 * the first and last visible column and row on all four sides. Every property change, resize or
 * drag runs Recalculate, which rebuilds the cached rectangles, lines, labels, guidelines and clip
 * and then invalidates the visual; OnRender only replays those caches. Mouse input enters through
 * the four My* methods, which store a position or step and pass an event to the nested
 * StateMachine; while a drag is in progress, each move calls MoveScreen, which shifts the scroll
 * offsets and recalculates. An optional storyboard sweeps a green line across each row in turn.
 */
using AlbeDor.Global;
using AlbeDor.ViewModel.Controls;
using AlbeDor.Model.Base;
using System.Windows.Media;
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using App = System.Windows.Application;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Windows;
using System.Globalization;
using System;
using System.Collections.Generic;


namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public class RasterCanvas:Canvas
    {
        /// <summary>
        /// A move of at least this much on either axis is passed on; dx and dy are truncated to int
        /// afterwards, so a move of 0.5 would give a zero step anyway.
        /// </summary>
        private const float Delta = 0.9999f;

        /// <summary>
        /// Routes mouse events to handlers according to whether a drag is in progress.
        /// </summary>
        private readonly StateMachine _rsm;
        /// <summary>
        /// Position of the last press or release; MyMouseMove measures its step from here and
        /// IsHitTest tests it.
        /// </summary>
        private Point _mousePosition;
        private int _wheelStep;
        /// <summary>
        /// Truncated move delta set by MyMouseMove and consumed by MoveScreen.
        /// </summary>
        private IntPoint _step;
        /// <summary>
        /// Grid area inside the margin, or Rect.Empty when nothing is visible; it serves as the
        /// clip, the border and the reference for every line and label position.
        /// </summary>
        private Rect _workingRect;
        /// <summary>
        /// Scroll offsets in units, clamped by MoveScreen and subtracted from every cell position.
        /// </summary>
        private int _fromTop;
        private int _fromLeft;
        /// <summary>
        /// Border around the grid that holds the number labels.
        /// </summary>
        private Thickness _margin;
        /// <summary>
        /// Snapping lines for the grid edges and the interior cell boundaries, each offset by half
        /// a pen width so one-unit strokes land on whole device pixels.
        /// </summary>
        private GuidelineSet _guidelines;
        /// <summary>
        /// One rectangle per RasterProjection point, in the same order.
        /// </summary>
        private Rect[] _rects;
        /// <summary>
        /// Start and end points of the gray cell-boundary lines.
        /// </summary>
        private List<KeyValuePair<Point,Point>> _lines ;
        /// <summary>
        /// Up to eight labels: the first and last index on each of the four sides.
        /// </summary>
        private List<KeyValuePair<FormattedText, Point>> _texts;
        /// <summary>
        /// Clip for the cell fills and arrows, built from _workingRect.
        /// </summary>
        private RectangleGeometry _rectGeometry;

        public RasterCanvas()
        {
            _rsm = new StateMachine(this);
            _margin = new Thickness(20);
            // Every resize rebuilds the drawing caches.
            this.SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Width of the raster in cells; together with SquareSize it fixes the canvas Width,
        /// because Recalculate sets Width to the grid width plus the margins.
        /// </summary>
        public static readonly DependencyProperty RasterWidthProperty =
            DependencyProperty.Register
            ( nameof(RasterWidth)
              , typeof(int)
              , typeof(RasterCanvas)
              , new FrameworkPropertyMetadata(0, OnRasterParamChanged)
            );

        public int RasterWidth
        {
            get => (int)GetValue(RasterWidthProperty);
            set => SetValue(RasterWidthProperty, value);
        }
        /// <summary>
        /// Height in cells; a 0 in either dimension makes Recalculate shrink the canvas to zero
        /// size and draw nothing.
        /// </summary>
        public static readonly DependencyProperty RasterHeightProperty =
            DependencyProperty.Register
            ( nameof(RasterHeight)
              , typeof(int)
              , typeof(RasterCanvas)
              , new FrameworkPropertyMetadata(0,OnRasterParamChanged)
            );

        public int RasterHeight
        {
            get => (int)GetValue(RasterHeightProperty);
            set => SetValue(RasterHeightProperty, value);
        }
        /// <summary>
        /// Side of a cell in units; it scales every position, and a 0 makes the grid size 0, so
        /// Recalculate returns before it divides by it.
        /// </summary>
        public static readonly DependencyProperty SquareSizeProperty =
            DependencyProperty.Register
            ( nameof(SquareSize)
              , typeof(int)
              , typeof(RasterCanvas)
              , new FrameworkPropertyMetadata(0,OnRasterParamChanged)
            );

        public int SquareSize
        {
            get => (int)GetValue(SquareSizeProperty);
            set => SetValue(SquareSizeProperty, value);
        }

        /// <summary>
        /// Zero-based cell coordinates to fill. The default list instance is shared by all
        /// canvases, and only assigning a different list raises the change callback; adding to the
        /// current list does not redraw.
        /// </summary>
        public static readonly DependencyProperty RasterProjectionProperty =
            DependencyProperty.Register
            ( nameof(RasterProjection)
              , typeof(IList<IntPoint>)
              , typeof(RasterCanvas)
              , new FrameworkPropertyMetadata(new List<IntPoint>(0),OnRasterParamChanged)
            );

        public IList<IntPoint> RasterProjection
        {
            get => (IList<IntPoint>)GetValue(RasterProjectionProperty);
            set => SetValue(RasterProjectionProperty, value);
        }

        /// <summary>
        /// Any raster parameter change rebuilds all caches.
        /// </summary>
        private static void OnRasterParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RasterCanvas).Recalculate();
        }
        
        /// <summary>
        /// LeftToRight starts every row's sweep at the left; Snake reverses the even-numbered rows.
        /// </summary>
        public enum AnimationTypes
        {
            LeftToRight,
            Snake
        }
        public static readonly DependencyProperty AnimationTypeProperty =
            DependencyProperty.Register
            ( nameof(AnimationType)
              , typeof(AnimationTypes)
              , typeof(RasterCanvas)
              , new FrameworkPropertyMetadata( AnimationTypes.LeftToRight, OnAnimationTypeChanged )
            );

        public AnimationTypes AnimationType
        {
            get => (AnimationTypes)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        private static void OnAnimationTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RasterCanvas)?.Recalculate();
        }
        /// <summary>
        /// When true, Recalculate also starts the row-sweep animation.
        /// </summary>
        public static readonly DependencyProperty IsAnimationVisibleProperty =
            DependencyProperty.Register
            ( nameof(IsAnimationVisible)
              , typeof(bool)
              , typeof(RasterCanvas)
              , new FrameworkPropertyMetadata( false , OnRasterParamChanged )
            );

        public bool IsAnimationVisible
        {
            get => (bool)GetValue(IsAnimationVisibleProperty);
            set => SetValue(IsAnimationVisibleProperty, value);
        }

        /// <summary>
        /// dx and dy are the old position minus the new one, and _mousePosition is not updated
        /// here, so each step is the travel since the last press. Example: press at (100,100), move
        /// to (90,95) gives the step (10,5).
        /// </summary>
        public void MyMouseMove(Point p)
        {
            var dx = (_mousePosition.X - p.X);
            var dy = (_mousePosition.Y - p.Y);

            if (Math.Abs(dx) >= Delta || Math.Abs(dy) >= Delta)
            {
                // The cast truncates toward zero: 2.7 gives 2, and -2.7 gives -2.
                _step = new IntPoint((int)dx, (int)dy);
                // Ignored unless a drag is in progress.
                _rsm.ProcessEvent(StateMachine.Events.MouseMove);
            }

        }

        /// <summary>
        /// Only the Idle state has a handler for MouseWheel, and that handler does nothing.
        /// </summary>
        public void MyMouseWheel(int step)
        {
            _wheelStep = step;
            _rsm.ProcessEvent(StateMachine.Events.MouseWheel);
        }
        
        /// <summary>
        /// The press point is recorded first because the state machine's hit test reads it to
        /// decide whether to start dragging.
        /// </summary>
        public void MyMouseDown(Point p)
        {
            _mousePosition = p;
            _rsm.ProcessEvent(StateMachine.Events.MouseDown);
        }
        
        /// <summary>
        /// Ends a drag; while Idle, the event is ignored.
        /// </summary>
        public void MyMouseUp(Point p)
        {
            _mousePosition = p;
            _rsm.ProcessEvent(StateMachine.Events.MouseUp);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // The guidelines stay pushed until the second Pop, so the lines and labels snap too.
            dc.PushGuidelineSet(_guidelines);
            // Cell fills and arrows are clipped to the grid area; when _workingRect is empty, none
            // of them shows.
            dc.PushClip(_rectGeometry);

            _rects.ForEach(rect=>
            {
                dc.DrawRectangle(
                    Instruments.FillRectBrush,
                    Instruments.FillRectPen,
                    rect);
            });

            DrawArrows(dc);


            // Removes only the clip, so the boundary lines and margin labels are not cut off.
            dc.Pop();

            _lines.ForEach(line =>
            {
                dc.DrawLine(
                    Instruments.RulerPenDashed,
                    line.Key,
                    line.Value);
            });

            _texts.ForEach(txt =>
            {
                dc.DrawText(
                    txt.Key,
                    txt.Value);
            });

            // Removes the guideline set; the border is drawn unsnapped, on top of everything else.
            dc.Pop();

            dc.DrawRectangle(
                null,
                Instruments.RulerPen,
                _workingRect);

        }

        /// <summary>
        /// Shared drawing resources, created once per process; freezing makes them immutable, so
        /// WPF can reuse them across renders without change tracking.
        /// </summary>
        private static class Instruments
        {
            public static Pen RulerPen, RulerPenDashed, FillRectPen, XLinePen, YLinePen;
            public static Brush RulerLineBrush, FillRectBrush,XLineBrush, YLineBrush;
            public static Typeface TypeFaceNumbers;
            static int TypeFaceNumbersFontSize;
            static FlowDirection Direction;
            static CultureInfo Culture;
            static Instruments()
            {
                TypeFaceNumbers = new Typeface(new FontFamily("Segoe UI"),FontStyles.Normal,FontWeights.Regular,FontStretches.Normal);
                TypeFaceNumbersFontSize = 12;
                Direction = FlowDirection.LeftToRight;
                Culture = CultureInfo.InvariantCulture;

                RulerLineBrush = new SolidColorBrush(Colors.White);
                RulerLineBrush.Freeze();
                RulerPen = new Pen(RulerLineBrush, 1);
                RulerPen.Freeze();

                FillRectBrush = new SolidColorBrush(Colors.LightGray);
                FillRectBrush.Freeze();
                FillRectPen = new Pen(FillRectBrush, 1);
                FillRectPen.Freeze();

                XLineBrush = new SolidColorBrush(Colors.Red);
                XLineBrush.Freeze();
                XLinePen = new Pen(XLineBrush, 1);
                XLinePen.Freeze();

                YLineBrush = new SolidColorBrush(Colors.Blue);
                YLineBrush.Freeze();
                YLinePen = new Pen(YLineBrush, 1);
                YLinePen.Freeze();

                RulerPenDashed = new Pen(new SolidColorBrush(Colors.Gray), 1);
                RulerPenDashed.Freeze();
            }
            /// <summary>
            /// Makes a 12-unit white label for a cell index in invariant culture, so the digits do
            /// not vary with locale.
            /// </summary>
            public static FormattedText GetFormattedText(int txt)
            {
                return new FormattedText(txt.ToString(),
                    Culture,
                    Direction,
                    TypeFaceNumbers,
                    TypeFaceNumbersFontSize,
                    RulerLineBrush);
            }
        }

        /// <summary>
        /// Draws a red X arrow pointing right and a blue Y arrow pointing down, each one SquareSize
        /// long from the center of the top-left cell, with head strokes a third of SquareSize. They
        /// ignore the scroll offsets, so they stay put while dragging. Example with SquareSize 30:
        /// the origin is (35,35); the X tip is (65,35), with heads from (55,25) and (55,45); the Y
        /// tip is (35,65), with heads from (25,55) and (45,55).
        /// </summary>
        private void DrawArrows(DrawingContext dc)
        {
            var arrowPartSize = SquareSize / 3f;
            var arrowSize = SquareSize;
            Point p = new Point(_margin.Left + SquareSize / 2D, _margin.Top + SquareSize / 2D);

            Point p1;
            p1 = new Point(p.X, p.Y);
            p1.X += arrowSize;
            var arrowRightTop = p1;
            dc.DrawLine(Instruments.XLinePen,p, arrowRightTop);

            var arrowRightMiddle = new Point(arrowRightTop.X - arrowPartSize, arrowRightTop.Y - arrowPartSize);
            dc.DrawLine(Instruments.XLinePen, arrowRightMiddle, arrowRightTop);
            
            var arrowRightBottom = new Point(arrowRightTop.X - arrowPartSize, arrowRightTop.Y + arrowPartSize);
            dc.DrawLine(Instruments.XLinePen, arrowRightBottom, arrowRightTop);

            p1 = new Point(p.X, p.Y);
            p1.Y += arrowSize;
            var arrowLeftTop = p1;
            dc.DrawLine(Instruments.YLinePen, p, arrowLeftTop);

            var arrowLeftMiddle = new Point(arrowLeftTop.X - arrowPartSize, arrowLeftTop.Y - arrowPartSize);
            dc.DrawLine(Instruments.YLinePen, arrowLeftMiddle, arrowLeftTop);

            var arrowLeftBottom = new Point(arrowLeftTop.X + arrowPartSize, arrowLeftTop.Y - arrowPartSize);
            dc.DrawLine(Instruments.YLinePen, arrowLeftBottom, arrowLeftTop);



        }



        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Recalculate();
        }


        /// <summary>
        /// Used by IdleMd to decide whether a press starts a drag, by testing the last press point
        /// against the grid area.
        /// </summary>
        private bool IsHitTest()
        {
            return _mousePosition.InRect(_workingRect);
        }


        /// <summary>
        /// Adds the drag step to the offsets and clamps each to 0..max, where max is the content
        /// size minus the grid size. A non-positive max or grid size pins the offset to 0.
        /// </summary>
        private void MoveScreen()
        {
            _fromTop += _step.Y;
            _fromLeft += _step.X;


            int gridWidth = GetGridWidth();
            int maxFromLeft = SquareSize * RasterWidth - gridWidth;
            if (gridWidth <= 0 || maxFromLeft <= 0 || _fromLeft < 0)
            {
                _fromLeft = 0;
            }
            if(_fromLeft > maxFromLeft)
            {
                _fromLeft = maxFromLeft;
            }

            int gridHeight = GetGridHeight();
            int maxFromHeight = SquareSize * RasterHeight - gridHeight;

            if (gridHeight <= 0 || maxFromHeight <= 0|| _fromTop < 0)
            {
                _fromTop = 0;
            }
            if (_fromTop > maxFromHeight)
            {
                _fromTop = maxFromHeight;
            }

            this.Recalculate();
        }

        /// <summary>
        /// Rebuilds all cached drawing data from the current properties and offsets, then
        /// invalidates the visual. It also clears Children first, removing the previous animation
        /// lines before Animate adds new ones.
        /// </summary>
        private void Recalculate()
        {
            this.Children.Clear();

            _workingRect = Rect.Empty;
            _rectGeometry = new RectangleGeometry(_workingRect);
            _guidelines = new GuidelineSet();

            // Allocated before the early return, so OnRender always finds the arrays; on an empty
            // grid they hold default zero-size rects, which the empty clip hides.
            _rects = new Rect[RasterProjection.Count];
            _lines = new List<KeyValuePair<Point, Point>>();
            _texts = new List<KeyValuePair<FormattedText, Point>>(8);

            int gridWidth = GetGridWidth();
            int gridHeight = GetGridHeight();

            // Any zero dimension collapses the control and leaves the line and label caches empty.
            if (gridHeight <= 0 || gridWidth <= 0 || RasterHeight == 0 || RasterWidth == 0)
            {
                Width = 0;
                Height = 0;

                return;
            }

            // The control is sized to the whole grid plus the margin.
            Width = gridWidth + _margin.GetHorizontal();
            Height = gridHeight + _margin.GetVertical();

            // Visible cell indices are 1-based: start is one past the cells scrolled off, and
            // finish is the last cell whose far edge fits. Example: SquareSize 20, RasterHeight 5
            // and _fromTop 0 give gridHeight 100, start 1 and finish 5.
            int startVertCellVisible = _fromTop / SquareSize + 1;
            int finishVertCellVisible = (_fromTop + gridHeight) / SquareSize;

            int startHorCellVisible = _fromLeft / SquareSize + 1;
            int finishHorCellVisible = (_fromLeft + gridWidth) / SquareSize;

            // The animation uses the unscrolled grid bounds.
            Animate(_margin.Left, _margin.Top, gridWidth + _margin.Left, gridHeight + _margin.Top);

            if (startVertCellVisible <= finishVertCellVisible && startHorCellVisible <= finishHorCellVisible)
            {
                _workingRect = new Rect(_margin.Left, _margin.Top, gridWidth, gridHeight);
                _rectGeometry = new RectangleGeometry(_workingRect);

                // Guidelines go at the top edge, at the interior boundaries start..finish-1 and at
                // the bottom edge, each minus half a pen width; in the example above, the interior
                // Y guides sit at Top+20 through Top+80.
                _guidelines.GuidelinesY.Add(_workingRect.Top - Instruments.RulerPen.Thickness / 2D);
                Enumerable.Range(startVertCellVisible, finishVertCellVisible - startVertCellVisible).ForEach(i => {
                    _guidelines.GuidelinesY.Add(_workingRect.Top + i * SquareSize - _fromTop - Instruments.RulerPenDashed.Thickness / 2D);
                });
                _guidelines.GuidelinesY.Add(_workingRect.Bottom - Instruments.RulerPen.Thickness / 2D);

                _guidelines.GuidelinesX.Add(_workingRect.Left - Instruments.RulerPen.Thickness / 2D);
                Enumerable.Range(startHorCellVisible, finishHorCellVisible - startHorCellVisible).ForEach(i => {
                    _guidelines.GuidelinesX.Add(_workingRect.Left + i * SquareSize - _fromLeft - Instruments.RulerPenDashed.Thickness / 2D);
                });
                _guidelines.GuidelinesX.Add(_workingRect.Right - Instruments.RulerPen.Thickness / 2D);

                // Shifts from cell space to canvas space: the margin moves cells in, and the
                // scroll offset moves them back.
                var translateX = _margin.Left - _fromLeft;
                var translateY = _margin.Top - _fromTop;

                for (int i = 0; i < RasterProjection.Count; i++)
                {
                    var p = RasterProjection[i];
                    // Example: point (2,3) with SquareSize 20, margin 20 and offsets 0 gives
                    // Rect(60,80,20,20); cells lying outside the grid are hidden by the clip.
                    _rects[i] = new Rect(p.X * SquareSize + translateX, p.Y * SquareSize + translateY, SquareSize, SquareSize);

                }

                // Covers one more index than the guidelines, so the last line falls on the bottom
                // edge (i=5 gives Top+100 in the example); the lines are inset one unit from each
                // side edge.
                Enumerable.Range(startVertCellVisible, finishVertCellVisible - startVertCellVisible + 1).ForEach(i =>
                {

                    var y = _workingRect.Top + i * SquareSize - _fromTop;
                    _lines.Add(new KeyValuePair<Point, Point>(
                        new Point(_workingRect.Left + 1, y),
                        new Point(_workingRect.Right - 1, y))
                    );
                });

                Enumerable.Range(startHorCellVisible, finishHorCellVisible - startHorCellVisible + 1).ForEach(i =>
                {

                    var x = _workingRect.Left + i * SquareSize - _fromLeft;
                    _lines.Add(new KeyValuePair<Point, Point>(
                        new Point(x, _workingRect.Top + 1),
                        new Point(x, _workingRect.Bottom - 1))
                        );
                });

                // Labels show the 1-based start and finish indices.
                AddWidthNumbers(startHorCellVisible, finishHorCellVisible);
                AddHeightNumbers(startVertCellVisible, finishVertCellVisible);
            }


            // OnRender will replay the new caches.
            this.InvalidateVisual();
        }

        /// <summary>
        /// Adds one green Line per row. Each line starts as a point and grows across its row over
        /// 0.5 s, and row i begins (i-1)·0.5 s after Begin, so the rows sweep in order. The lines
        /// stay in Children after finishing, until the next Recalculate clears them.
        /// </summary>
        void Animate(double startX, double startY, double finishX, double finishY)
        {


            if (!IsAnimationVisible)
                return;

            // Skipped when the raster is at most one cell in both directions.
            if (RasterWidth <= 1 && RasterHeight <= 1)
                return;

            // Row pitch, equal to SquareSize because the span is SquareSize·RasterHeight. It also
            // serves as the horizontal step, which matches only because the cells are square.
            double oneStepTranslate = (finishY - startY) / RasterHeight;
            double delta = 0.5;
            var animationDuration = new Duration(TimeSpan.FromSeconds(delta));
            Storyboard sbRas = new Storyboard();
            for (int i = 1; i <= RasterHeight; i++)
            {
                var line = new Line();
                this.Children.Add(line);
                line.Stroke = System.Windows.Media.Brushes.LimeGreen;
                line.StrokeThickness = 1;

                double x;
                // Row 1 starts one cell further right than the others, at the center of the second
                // column.
                if(i == 1)
                {
                    x = startX + oneStepTranslate * 1.5D;
                }
                else
                {
                    x = startX + oneStepTranslate / 2D;
                }
                
                // Row center: with margin 20 and SquareSize 20, row 1 is at 30 and row 2 at 50.
                // rightX is the center of the last column.
                double y = startY + oneStepTranslate * (i - 0.5);
                double rightX = finishX - oneStepTranslate / 2D;
                double rightBottomOrTopY = y;

                DoubleAnimation animationMove;
                DoubleAnimation animationMove2;

                var beginTime = TimeSpan.FromSeconds(i * delta - delta);

                // Odd rows, and every row in LeftToRight mode, grow from left to right.
                if (AnimationType == AnimationTypes.LeftToRight || i % 2 != 0)
                {

                    line.X1 = x;
                    line.Y1 = y;
                    line.X2 = x;
                    line.Y2 = y;




                    // Y2 animates between equal values, so the line stays horizontal; only X2
                    // actually moves.
                    animationMove = new DoubleAnimation(y, rightBottomOrTopY, animationDuration)
                    { 
                        BeginTime = beginTime
                    };
                    animationMove2 = new DoubleAnimation(x, rightX, animationDuration)
                    {
                        BeginTime = beginTime
                    };
                }
                else
                {
                    // Even rows in Snake mode start at the right end and grow leftward.
                    line.X1 = rightX;
                    line.Y1 = rightBottomOrTopY;
                    line.X2 = rightX;
                    line.Y2 = rightBottomOrTopY;


                    animationMove = new DoubleAnimation(rightBottomOrTopY, y, animationDuration)
                    {
                        BeginTime = beginTime
                    };
                    animationMove2 = new DoubleAnimation(rightX, x, animationDuration)
                    {
                        BeginTime = beginTime
                    };
                }



                Storyboard.SetTargetProperty(animationMove, new PropertyPath($"(Line.Y2)"));
                Storyboard.SetTargetProperty(animationMove2, new PropertyPath($"(Line.X2)"));
                Storyboard.SetTarget(animationMove, line);
                Storyboard.SetTarget(animationMove2, line);
                sbRas.Children.Add(animationMove);
                sbRas.Children.Add(animationMove2);
            }
            // All rows' animations share one storyboard and start together, staggered by their
            // BeginTime.
            sbRas.Begin();
        }

        /// <summary>
        /// Places the start and finish column numbers, each centered over its column, in both the
        /// top and bottom margins. Example: SquareSize 20, text width 8 and Left 20 give x = 20 -
        /// (8-20)/2 = 26. Vertical centering treats Top as the top margin's height, since Top
        /// equals margin.Top.
        /// </summary>
        private void AddWidthNumbers(int startX, int finishX)
        {
            var txt = Instruments.GetFormattedText(startX);
            double x = _workingRect.Left - (txt.Width - SquareSize) / 2;
            double y = (_workingRect.Top - txt.Height) / 2;
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(x, y)));
            y = _workingRect.Bottom + (_margin.Bottom - txt.Height) / 2;
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(x, y)));



            txt = Instruments.GetFormattedText(finishX);
            x = _workingRect.Right - SquareSize - (txt.Width - SquareSize) / 2;
            y = (_workingRect.Top - txt.Height) / 2;
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(x, y)));
            y = _workingRect.Bottom + (_margin.Bottom - txt.Height) / 2;
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(x, y)));
        }
        /// <summary>
        /// Places the start and finish row numbers in the left and right margins. The variable y
        /// here holds the horizontal position in the right margin, while top and bottom center each
        /// label on the first and last visible row.
        /// </summary>
        private void AddHeightNumbers(int startY, int finishY)
        {
            var txt = Instruments.GetFormattedText(startY);
            double x = (_workingRect.Left - txt.Width) / 2;
            double y = _workingRect.Right + (_margin.Right - txt.Width) / 2;
            double top = _workingRect.Top - (txt.Height - SquareSize) / 2;
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(x, top)));
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(y, top)));


            txt = Instruments.GetFormattedText(finishY);
            x = (_workingRect.Left - txt.Width) / 2;
            y = _workingRect.Right + (_margin.Right - txt.Width) / 2;
            var bottom = _workingRect.Bottom - SquareSize - (txt.Height - SquareSize) / 2;
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(x, bottom)));
            _texts.Add(new KeyValuePair<FormattedText, Point>(txt, new Point(y, bottom)));
        }

        /// <summary>
        /// Full content size, used both for sizing the control and as the visible span.
        /// </summary>
        private int GetGridWidth()
        {
            return SquareSize * RasterWidth;
        }

        private int GetGridHeight()
        {
            return SquareSize * RasterHeight;
        }

        /// <summary>
        /// Table-driven machine: _fsm is indexed [event, state], with rows in Events order and
        /// columns in States order. The enum members must therefore stay consecutive from 0, and
        /// the table must grow with them. A null cell ignores that event in that state.
        /// </summary>
        private class StateMachine
        {
            public enum States
            {
                Idle = 0,
                DragingScreen
            }
            public enum Events
            {
                MouseDown = 0,
                MouseUp,
                MouseWheel,
                MouseMove
            }

            private  States _state;
            private  Action[,] _fsm;
            private RasterCanvas _parent;
            public StateMachine(RasterCanvas parent)
            {
                _parent = parent;
                // The rows are MouseDown, MouseUp, MouseWheel and MouseMove; the columns are Idle
                // and DragingScreen. So a press while dragging, or a release while idle, does
                // nothing.
                _fsm = new Action[,]
                {
                    {IdleMd, null },

                    { null, ScreenMoveMu }
                    ,{ IdleMw, null }
                    ,{ null, ScreenMoving }
                };
            }

            public void ProcessEvent(Events theEvent)
            {
                _fsm[(int)theEvent, (int)_state]?.Invoke();
            }

            //State.Idle / Events.MouseDown 
            private void IdleMd()
            {
                // A press outside the grid keeps the machine Idle.
                if (_parent.IsHitTest())
                {
                    _state = States.DragingScreen;
                }
            }

            //State.DragingScreen / Events.MouseUp
            private void ScreenMoveMu()
            {
                _state = States.Idle;
            }
            //State.Idle / Events.MouseWheel
            private void IdleMw()
            {

            }
            //State.DragingScreen / Events.MouseMove
            private void ScreenMoving()
            {
                // The state stays DragingScreen, so every move until release scrolls.
                _parent.MoveScreen();
            }
        }

    }


}
