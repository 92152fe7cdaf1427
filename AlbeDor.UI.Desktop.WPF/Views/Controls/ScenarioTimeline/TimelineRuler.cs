/*
 * Maps a visible time window, in milliseconds, to the horizontal pixels of a ruler and prepares
 * the tick lines and labels it draws. Every change to the window or to the size goes through
 * UpdateFromTo or UpdateActualSize, which rebuild the cached lines, label geometries and
 * pixel-snapping guidelines that Render replays. The tick step is chosen from the window length
 * and width so that minor ticks stay more than 4 px apart, and every tenth tick is major and
 * labelled. Wheel zoom keeps the time under the cursor in place and stays within 0 and
 * MaxDuration; panning and rewinding shift the window without clamping.
 */
using AlbeDor.Mathematics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    /// <summary>
    /// Линейка, можно скролить мышкой, помещая под курсор значение. Не поддерживает перекрёст/лупу, отличается выделением мажорных делений.
    /// </summary>
    class TimelineRuler: IRuler
    {
        #region CONSTS



        //Зум, на который будут расширять или сужать линейку за 1 секунду вращений мыши.
        //Отличие для всех линеек. Линейки времени неудобно скроллить быстро. 
        private const float ScaleStep = 0.2f;
        #endregion

        #region  FIELDS

        /// <summary>
        /// Upper bound that TryScale keeps To under; starts at Max (600000 ms) and can be changed
        /// through MaxDuration.
        /// </summary>
        private long _maxDuration = Max;
        /// <summary>
        /// Shortest window TryScale allows, and the window ToDefault shows.
        /// </summary>
        private const long MinDuration = 1000;
        private const long Min = 0;
        private const long Max = 600000;

        private GuidelineSet _guidelines;
        /// <summary>
        /// Rebuilt on every recalculation; Render draws whatever the last one produced.
        /// </summary>
        private List<(Point point1, Point point2)>? _drawLines;
        private List<Geometry>? _drawTexts;

        /// <summary>
        /// Minor ticks must be more than this many pixels apart for GetScale to choose a scale.
        /// </summary>
        private const double MinUnitSize = 4;
        private Size _actualSize;
        private ScaleType _scaleType;
        private int _step;
        private Thickness _margin;
        /// <summary>
        /// Full ruler height before margins; TryGetWorkingRect subtracts the vertical margins from
        /// it.
        /// </summary>
        private const int _height = 40;

        private readonly Dictionary<ScaleType, string> _scaleNames;
        private readonly Array _scaleTypes;
        #endregion

        public long MaxDuration
        {
            get { return _maxDuration; }
            set { _maxDuration = value; }
        }

        public int Height => _height;

        //Отображаемые крайние показания линейки времени.
        // Время указывается в миллисекундах.
        public long From { get; private set; }
        public long To { get; private set; }

        /// <summary>
        /// Each value is the length of one major division in ms, and the minor step is a tenth of
        /// it: Seconds gives 100 ms ticks with a major every 1 s, and Minutes10 gives 60 s ticks
        /// with a major every 10 min.
        /// </summary>
        enum ScaleType
        {
            Seconds = 1000 ,
            Seconds10 = Seconds * 10  ,
            Minutes =  Seconds * 60,
            Minutes10 = Minutes * 10,
            Hours = Minutes * 60,
        };

        public TimelineRuler(Thickness margin)
        {
            _margin = margin;
            // Enum.GetValues returns the scales in ascending order of value, which GetScale relies
            // on to try the finest scale first.
            _scaleTypes =  Enum.GetValues(typeof(ScaleType));
            _scaleNames = new Dictionary<ScaleType, string>(_scaleTypes.Length)
            {
                { ScaleType.Seconds, "s"},
                { ScaleType.Seconds10, "s" },
                { ScaleType.Minutes, "m" },
                { ScaleType.Minutes10, "m" },
                { ScaleType.Hours, "h" }
            };

            ToDefault();
        }

        public void UpdateActualSize(Size size)
        {
            _actualSize = size;
            RecalculateDrawingItems();
        }

        public void UpdateFromTo(long from, long to)
        {
            From = from;
            To = to;
            RecalculateDrawingItems();
        }

        public void ToDefault()
        {
            UpdateFromTo(0, MinDuration);
        }

        public bool TryRewind(long time, long playback)
        {
            // A window that already contains the time is left alone. Otherwise a window of the
            // same length is centred on it, e.g. window 0 to 1000 and time 5000 give 4500 to 5500.
            // The result is not clamped, so From can go below 0.
            if (time >= From && time <= To)
                return false;

            long halfDuration = GetDuration() / 2;
            long from = time - halfDuration;
            long to = time + halfDuration;

            UpdateFromTo(from, to);
            return true;
        }

        public void Update(double fromX)
        {
            long duration = GetDuration();
            // fromX is a pixel offset along the whole virtual ruler, the inverse of GetPosition:
            // duration 2000, width 1000 and fromX 250 give From 500 and To 2500.
            long from = (long)(duration * fromX / _actualSize.Width);
            long to = from + duration;

            UpdateFromTo(from, to);
        }

        public bool TryScale(int wheelStep, Point mousePosition)
        {
            // A positive wheel step makes scale negative and narrows the window. The change is
            // split by the cursor's share of the width, so the time under the cursor stays close
            // to it. Example: window 0 to 10000, width 1000, cursor at 250, step 1 give scale
            // -2000, From 500 and To 8500. Both ends are clamped to 0 and MaxDuration, and a
            // result shorter than MinDuration is refused.
            double mouseRatio = mousePosition.X / _actualSize.Width;
            float scale = ScaleStep * GetDuration() * -wheelStep;

            long newFrom = Math.Max(From - (long) (scale * mouseRatio), Min);
            long newTo = Math.Min(To + (long) (scale * (1 - mouseRatio)), _maxDuration);

            if (newTo - newFrom < MinDuration)
                return false;

            UpdateFromTo(newFrom, newTo);
            return true;
        }

        public void Move(double step)
        {
            // Подгонка. Изначально сдвиг составлял 1% от размера линейки, что было слишком быстро для таймлайна.
            // 0,1% выглядит более разумно.
            long ms = (long)(step * GetDuration() * 0.001f);

            // Both ends shift equally with no clamping, e.g. step 5 on a 10000 ms window moves the
            // window by 50 ms.
            long newFrom = From + ms;
            long newTo = To + ms;

            UpdateFromTo(newFrom, newTo);
        }

        //Позиция координаты горизонтальной оси X в бесконечной виртуальной линейке.
        public double GetScreenX(long time)
        {
            // Returns x relative to the working area's left edge, and RecalculateDrawingItems adds
            // rect.Left; GetTimeFromX instead takes an x that includes the left margin.
            return ((time - From) / (double)GetDuration() * (_actualSize.Width - _margin.GetHorizontal()));
        }

        //Это число в милисекундах, которому соответствует x в бесконечной вертуальной линейке.
        public long GetTimeFromX(double x)
        {
            double relativeX = x - _margin.Left;
            double size = _actualSize.Width - _margin.GetHorizontal();
             return (long)Math.Round(From + (relativeX / size * GetDuration()));
        }

        public double GetFromPosition()
        {
            // GetPosition measures from time 0 across the full control width, so this and
            // GetMaxPosition give the scroll offset and total extent of the virtual ruler; Update
            // converts an offset back into a window.
            return GetPosition(From);
        }

        public double GetMaxPosition()
        {
            return GetPosition(_maxDuration);
        }

        public string GetStringTime(long time)
        {
            // Uses the step from the last recalculation, rounded to one decimal: with Seconds
            // (step 100), 2500 ms gives 2.5s; with Seconds10 (step 1000), 25000 ms gives 25s.
            float runtime = time / (float)_step;

            // Пара высот текста для милисекунд не отличается от секунд.
            if (_scaleType != ScaleType.Seconds10 && _scaleType != ScaleType.Minutes10)
                runtime /= 10f;

            return Math.Round(runtime, 1).ToString(CultureInfo.InvariantCulture) + _scaleNames[_scaleType];
        }

        public void Render(DrawingContext dc)
        {
            // The guideline set snaps the thin tick lines to device pixels; Pop removes it after
            // drawing.
            dc.PushGuidelineSet(_guidelines);

            foreach (var l in _drawLines)
            {
                var p1 = l.point1;
                var p2 = l.point2;
                dc.DrawLine(DrawingInstruments.RulerPen, p1, p2);
            }

            foreach (var t in _drawTexts)
            {
                dc.DrawGeometry(DrawingInstruments.RulerLineBrush, null, t);
            }

            dc.Pop();
        }

        /// <summary>
        /// Требуется для ползунка, т.к. значения в милисекундах нельзя менять, чтобы не было накопления ошибок
        /// </summary>
        public long ValidateTime(long time)
        {
            // Rounds to the nearest 100 ms, with halves going up for non-negative times: 1249
            // gives 1200 and 1250 gives 1300.
            time = (long)Math.Floor(time + 50d);
            time -= time % 100;
            return time;
        }

        /// <summary>
        /// Линейка хранить в себе все данные, чтобы постоянно не выводить их во время отрисовку.
        /// Загружаются данные здесь, в RecalculateDrawingItems()
        /// </summary>
        private void InitDrawingItems()
        {
            _guidelines = new GuidelineSet();
            _drawLines = new List<(Point point1, Point point2)>();
            _drawTexts = new List<Geometry>();
        }

        /// <summary>
        /// Перерасчёт данных
        /// </summary>
        private void RecalculateDrawingItems()
        {
            // Starting from empty lists means a failed working rect leaves nothing to draw.
            InitDrawingItems();

            if (TryGetWorkingRect(out var rect))
            {
                // Pixels per DIP for the label text come from the main window; without one, a
                // fixed value is passed.
                double pixel=  System.Windows.Application.Current.MainWindow == null  ? 90 :
                     VisualTreeHelper.GetDpi(System.Windows.Application.Current.MainWindow).PixelsPerDip;

                _scaleType = GetScale(rect.Width);
                _step = (int)_scaleType / 10;

                // First multiple of the step at or after From, e.g. From 250 and step 100 give
                // 300.
                int startPoint = From % _step == 0 ? (int)(From / _step) * _step : ((int)(From / _step) * _step) + _step;
                var dict = new Dictionary<int, double>();
                // Guidelines are offset by half the pen thickness so that each line lies on whole
                // device pixels.
                _guidelines.GuidelinesY.Add(rect.Bottom - (DrawingInstruments.RulerPen.Thickness / 2));

                while (startPoint <= To)
                {
                    double x = GetScreenX(startPoint);
                    _guidelines.GuidelinesX.Add(rect.Left + x - DrawingInstruments.RulerPen.Thickness / 2);
                    dict.Add(startPoint, x);
                    startPoint += _step;
                }

                foreach (var (uintSize, pxPosition) in dict)
                {
                    Point from;
                    double textBounds;

                    // Tick index counted from time 0: every tenth is major and labelled, every
                    // fifth is mid-length and the rest are short. Example with Seconds: 3000 ms is
                    // index 30, a major tick labelled 3s.
                    int size = uintSize / _step;

                    // Выделение мажорных делений
                    if (size % 10 == 0)               
                    {
                        from = new Point(rect.Left + pxPosition, rect.Bottom  - 10);
                        var text = new FormattedText(GetUnitText(size, _scaleType), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, DrawingInstruments.RulerTypeface, 10, Brushes.Black, pixel);
                       
                        // The label is centred on the tick and sits 2 px above the 10 px major
                        // tick.
                        var geometry = text.BuildGeometry(new Point(rect.Left + pxPosition - (text.Width / 2), rect.Bottom - 10 - 2 - text.Height));
                        geometry.Freeze();
                        _drawTexts!.Add(geometry);
                    }
                    else if (size % 5 == 0)
                    {
                        from = new Point(rect.Left + pxPosition, rect.Bottom - 7);
                    }
                    else
                    {
                        from = new Point(rect.Left + pxPosition, rect.Bottom - 4);
                    }

                    var to = new Point(rect.Left + pxPosition, rect.Bottom - 1);

                    _drawLines!.Add((to, from));
                }

                // Горизонтальная линия внизу
                _drawLines!.Add((new Point(rect.Left, rect.Bottom - 1), new Point(rect.Right, rect.Bottom - 1)));
            }
        }

        private long GetDuration() => To - From;

        // Абсолютная позиция координаты в линейкой коорэинат.
        private double GetPosition(long time)
        {
            return time * _actualSize.Width / GetDuration();
        }

        private bool TryGetWorkingRect(out Rect rect)
        {
            // The working area is the width minus the horizontal margins and the fixed 40 px
            // height minus the vertical margins, cut down when the control is shorter. Example:
            // margins of 10 and a size of 500 by 100 give a 480 by 20 rect at (10, 10). Fails when
            // either side is not positive.
            double height = _actualSize.Height;
            double width = _actualSize.Width;
            rect = Rect.Empty;

            double left = _margin.Left;
            double top = _margin.Top;
            double w = width - _margin.GetHorizontal();
            double h = _height - _margin.GetVertical();

            if (height < top + h)
            {
                h = height - top;
            }

            if (w > 0 && h > 0)
            {
                rect = new Rect(left, top, w, h);
                return true;
            }

            return false;
        }

        //Масштабирование с авторасчётом столбцов. Код умножения столбцов не критичен, т.к. вызывается 1 раз.
        private ScaleType GetScale(double width)
        {
            // Returns the finest scale whose minor ticks land more than MinUnitSize apart. Example
            // with width 1001 and a 600000 ms window: Seconds gives 0.17 px, Seconds10 1.7 px and
            // Minutes 10 px, so Minutes is chosen. Falls back to Hours.
            var w = width - 1;

            foreach (ScaleType scale in _scaleTypes)
            {
                if (w * (int)scale / 10 / GetDuration() > MinUnitSize)
                    return scale;
            }

            return ScaleType.Hours;
        }

        private string GetUnitText(int val, ScaleType scale)
        {
            // The index counts tenths of the unit, except for Seconds10 and Minutes10, where one
            // tick already equals one unit; the other scales divide by 10 with integer division.
            switch (scale)
            {
                case ScaleType.Seconds10:
                case ScaleType.Minutes10:
                    break;
                default:
                    val /= 10;
                    break;

            }

            return $"{val}{_scaleNames[scale]}";
        }

        private void ValidateFromTo(ref long from, ref long to)
        {
            long duration = (to - from).Clamped(MinDuration, Max);

            if (from < Min)
            {
                from = Min;
                to = from + duration;
            }

            if (to > Max)
            {
                to = _maxDuration;
                from = to - duration;
            }
        }
    }
}
