/*
 * Lays out and paints a vertically scrolling stack of timeline rows on a WPF canvas, and answers
 * hit tests for the items at a given row and time. TimelineGrid builds a tree from the view-model
 * lines: a root node, one Timeline per line and an item control for each of the line's items. It
 * recomputes the visible rows, grid lines and clip whenever the size, the scroll position or the
 * lines change, and Render then draws only from that cached state. The hover row and time supplied
 * from outside drive both the selection queries and the hover overlay. When not playing, an active
 * drag or border move takes priority over the hover overlay. TimelineItemControl is the node type:
 * it holds an item's times and its children sorted by start, and provides drawing helpers.
 */
namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using AlbeDor.Global;

using ViewModel.Controls;
using ViewModel.Controls.ScenarioTimeline.Items;
using ViewModel.Controls.ScenarioTimeline.Lines;

using static AlbeDor.Global.Constants;
using static AlbeDor.Global.Helper;

/// <summary>
/// Layout is cached in fields so that Render does no calculation; any change to size, scroll or
/// masters must pass through RecalculateDrawingItems before the next Render, otherwise stale rows
/// and clip are drawn.
/// </summary>
internal class TimelineGrid
{
    #region Лента времени
    /// <summary>
    /// Length in pixels of each arrow drawn outward from the centre of a border handle; the heads
    /// sit 2.5 px back from the tip.
    /// </summary>
    private const double ArrowWidth = 8;
    /// <summary>
    /// The left and top insets place the grid's origin; the bottom inset is also added to Height.
    /// </summary>
    private readonly Thickness _margin;
    private readonly IRuler _ruler;
    private readonly IDragDropManager _dragAndDrop;
    private readonly IMoveManager _movePathBorder;

    #region Кисти пера
    private readonly Pen _gridPen;
    /// <summary>
    /// Guidelines are offset by half the pen width so that thin horizontal lines snap onto whole
    /// pixels instead of blurring across two.
    /// </summary>
    private readonly double _halfPenThickness;
    #endregion

    #region Геометрия
    /// <summary>
    /// One Timeline per row, in row order; the list index is the row number used by every row-based
    /// method, and UpdateMasters replaces the list as a whole.
    /// </summary>
    private List<Timeline> _masters;
    /// <summary>
    /// Full content height, for example 5 rows × 20 = 100 px; it caps the working rectangle's
    /// height.
    /// </summary>
    private double _gridHeight => _masters.Count * TimelineItemControl.LineHeight;

    #region Таблица истории
    //хранимый актуальный размер полотна по отношению к которому 
    //уже будут вычисляться рамки сетки и обрезки
    private Size _actualSize;

    //хранимая актуальная вертикальная прокрутка по отношению к которой 
    //уже будут вычисляться рамки сетки и обрезки
    private double _scrollVertPosition;

    //рабочая область в рамках которой будут вычисляться
    //рамки сетки и обрезки
    private Rect _workingRect;

    //направляющие линии сетки
    private GuidelineSet _gridGuidelines;

    //направляющие линии сетки для отрисовки
    private List<double> _gridLines;

    //линии, которые видны в соотвествии с вертикальной прокруткой
    private List<Timeline> _visibleTimelines;

    /// <summary>
    /// Clip shared by the row rendering and the hover outlines; it is rebuilt at the end of every
    /// recalculation.
    /// </summary>
    private RectangleGeometry _rectGeometry;

    #endregion
    #endregion

    #region выделенный путь
    /// <summary>
    /// Hover position stored by UpdateSelectedTimeAndRow and read by AnySelectedPath and the hover
    /// overlay.
    /// </summary>
    private long _selectedTime;
    private int _selectedLine;
    /// <summary>
    /// Index of the first master shown; visible-list entry i is master _from + i, so the row-based
    /// render methods subtract it to find the visible entry.
    /// </summary>
    private int _from;
    #endregion

    /// <summary>
    /// Passed to every node so that item changes can invalidate the canvas.
    /// </summary>
    private readonly System.Windows.Controls.Canvas _canvas;
    #endregion

    #region Глобальная сетка ленты времени
    /// <summary>
    /// Для рендера элементов ленты времени
    /// </summary>
    /// <param name="ruler">Линейка ленты времени</param>
    public TimelineGrid(System.Windows.Controls.Canvas canvas, IRuler ruler, IMoveManager movePathBorder, IDragDropManager dragAndDrop, Thickness margin)
    {
        _canvas = canvas;
        _ruler = ruler;

        _dragAndDrop = dragAndDrop;
        _movePathBorder = movePathBorder;

        _margin = margin;

        _masters = [];

        _gridGuidelines = new GuidelineSet();

        #region Кисти пера
        _gridPen = DrawingInstruments.ListPen;
        _halfPenThickness = _gridPen.Thickness / 2;
        #endregion

        _gridLines = [];

        _visibleTimelines = [];

        // An empty rectangle means Render draws nothing until a recalculation finds positive room.
        _workingRect = Rect.Empty;
    }
    #endregion

    /// <summary>
    /// Возвращает ориентировочную высоту ленты времени
    /// </summary>
    public double Height => _gridHeight + _margin.Bottom;


    public void UpdateActualSize(Size size)
    {
        // Size is compared by value, so the recalculation runs only when the width or height
        // actually changes.
        if (_actualSize != size)
        {
            _actualSize = size;
            RecalculateDrawingItems();
        }
    }
    public long GetStartOfMasters()
    {
        // Earliest start across all rows, or 0 when there are no rows.
        return _masters.Count > 0 ? _masters.Min(a => a.Start) : 0;
    }
    public long GetFinishOfMasters()
    {
        // Latest finish across all rows, or 0 when there are no rows.
        return _masters.Count > 0 ? _masters.Max(a => a.Finish) : 0;
    }
    public TimelineItemControl? GetNextItem(long time, bool next)
    {
        // Navigation between items is offered only when exactly one row exists; otherwise null is
        // returned.
        return _masters.Count == 1 ? _masters[0].GetNextItem(time, next) : null;
    }
    public void UnsubscribeFromEvents()
    {
        // Items are detached first; each item's Unsubscribe recurses into its own children and
        // removes its rise and fade handlers. Only after that is each master's own unsubscribe
        // called.
        _masters.SelectMany(x => x.Children).ForEach(x => x.Unsubscribe());
        _masters.ForEach(a => a.UnsubscribeFromEvents());
    }
    /// <summary>
    /// После drag n drop путей сообщает об окончании перетаскивания паттерна
    /// </summary>
    public void OnDropObject(Point p, object? obj, bool isCopy, int row)
    {
        if (row >= 0 && _masters.Count > row)
        {
            // The screen X of the drop point is converted to a time by the ruler, and that time
            // becomes the drop position in the target row.
            var dropTime = _ruler.GetTimeFromX(p.X);

            _masters[row].Drop(obj, dropTime, isCopy);
        }
    }
    /// <summary>
    /// Обновляет вертикальную позицию прокрутки
    /// </summary>
    /// <param name="value">Позиция прокрутки</param> 
    public void UpdateScrollVerticalPosition(double value)
    {
        // Any difference at all, however small, triggers a full recalculation.
        if (Math.Abs(_scrollVertPosition - value) > 0)
        {
            _scrollVertPosition = value;
            RecalculateDrawingItems();
        }
    }

    /// <summary>
    /// Only stores the values; nothing is recalculated or invalidated here, so the caller must
    /// redraw for the hover overlay to follow.
    /// </summary>
    public void UpdateSelectedTimeAndRow(int row, long time)
    {
        _selectedTime = time;
        _selectedLine = row;
    }
    public List<Timeline> UpdateMasters(System.Collections.ObjectModel.ObservableCollection<AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines.ITimeline> masterSource)
    {
        // Old items are detached before the list is cleared so that they stop invalidating the
        // canvas after they are discarded.
        UnsubscribeFromEvents();
        _masters.Clear();
        _masters = BuildTree(masterSource);

        // The new rows become visible only after this recalculation; Render alone would draw the
        // previous layout.
        RecalculateDrawingItems();

        return _masters;
    }
    /// <summary>
    /// Проверяет есть ли выделенный путь
    /// </summary>
    public bool AnySelectedPath()
    {
        // True whenever the stored hover row and time hit any item, not only an item border.
        return GetSelectedPath(_selectedLine, _selectedTime) is not null;
    }

    public TimelineItemControl? GetSelectedPath(int row, long selectedTime)
    {
        // Returns an empty array for an out-of-range row, which then yields null.
        var items = GetItems(row, selectedTime);

        if (items.Length == 0)
            return null;

        var selectedX = _ruler.GetScreenX(selectedTime);

        foreach (var path in items)
        {
            // Border zones take priority. The first item whose start or finish edge lies less than
            // 6 px inside the hover X wins; for example, a start at 100 px and a hover at 103 px
            // match its left edge. If no border matches, the first item is returned.
            if (TimelineItemControl.IsMouseAboveLeftBorder(_ruler.GetScreenX(path.Start), selectedX))
                return path;

            if (TimelineItemControl.IsMouseAboveRightBorder(_ruler.GetScreenX(path.Finish), selectedX))
                return path;
        }

        return items[0];
    }
    /// <summary>
    /// Выбор пути времени под время
    /// </summary>
    public void SelectTimelineItem(int row, long time)
    {
        var items = GetItems(row, time);

        // Several overlapping items are selected together through their row; a single item selects
        // itself; no items means no change.
        if (items.Length > 1)
        {
            _masters[row].SelectChildren(items);
        }
        else
        {
            items.FirstOrDefault()?.Select();
        }
    }

    #region методы расчета отрисовки
    /// <summary>
    /// Пересчитывает сетку
    /// </summary>
    public void RecalculateDrawingItems()
    {
        //обнуляем элементы отрисовки, 
        _workingRect = Rect.Empty;
        // A fresh guideline set is built on each pass, and the line list and visible list are
        // emptied, so nothing from the previous layout survives.
        _gridGuidelines = new GuidelineSet();
        _gridLines.Clear();
        _visibleTimelines.Clear();

        #region вычисление сетки
        //рабочая область
        if (_actualSize.Height - _margin.GetVertical() > 0 && _actualSize.Width - _margin.GetHorizontal() > 0)
        {
            //рабочая область
            _workingRect = new Rect(_margin.Left, _margin.Top,
                _actualSize.Width - _margin.GetHorizontal(),
                Math.Min(_actualSize.Height - _margin.GetVertical(), _gridHeight));

            //рассчитываем начальное смещение
            _from = (int)(_scrollVertPosition / TimelineItemControl.LineHeight);

            //рассчитываем точное смещение в рамках вычисления начального смещения
            double offset = _scrollVertPosition - (_from * TimelineItemControl.LineHeight);

            //отрисовки направляющих сетки только видимых линий
            for (double y = _workingRect.Top + TimelineItemControl.LineHeight; y <= _workingRect.Bottom; y += TimelineItemControl.LineHeight)
            {
                // Example: at a scroll of 45, _from is 2 and offset is 5, so the lines land 15,
                // 35, 55 px below the working top. Each line sits one row-height below the
                // previous one, shifted up by the partial row scrolled off.
                double realY = y - offset;

                // The guideline is placed half a pen width above the line so that the line renders
                // sharply.
                _gridGuidelines.GuidelinesY.Add(realY - _halfPenThickness);
                _gridLines.Add(realY);
            }

            //рассчитываем видимое количество путей времени
            int count = (int)Math.Ceiling(_workingRect.Height / TimelineItemControl.LineHeight);

            //отрисовываем каждый путь времени
            for (int index = 0; index < count; index++)
            {
                // Row tops also shift up by offset, so the first visible row may start above the
                // working top; the clip hides the part that sticks out.
                Point startPoint = new(_workingRect.Left, _workingRect.Top + (TimelineItemControl.LineHeight * index) - offset);

                // Count is derived from the working height, not from the remaining rows. With 5
                // rows and _from 2, indices 5 and 6 are skipped here.
                if (_masters.Count > index + _from)
                {
                    var timeline = _masters[index + _from];

                    // Each visible row lays out its own items from its top-left point before being
                    // queued for Render.
                    timeline.UpdateVisibleItems(startPoint);
                    _visibleTimelines.Add(timeline);
                }
            }
        }
        #endregion

        // Built even when the working rectangle is empty, so the clip always matches the current
        // layout.
        _rectGeometry = new RectangleGeometry(_workingRect);
    }
    /// <summary>
    /// Рендер сетки
    /// </summary>
    public void Render(DrawingContext dc, bool isPlay)
    {
        // Nothing was computed because the canvas minus its margins has no positive room.
        if (_workingRect == Rect.Empty)
            return;

        #region рендер сетки
        // Grid lines are drawn under the guideline set and outside the clip, spanning the full
        // working width.
        dc.PushGuidelineSet(_gridGuidelines);

        // рендер направляющих сетки
        foreach (var y in _gridLines)
        {
            dc.DrawLine(_gridPen, new Point(_workingRect.Left, y), new Point(_workingRect.Right, y));
        }

        dc.Pop();
        #endregion

        //устанавливаем обрезку по рабочей области
        dc.PushClip(_rectGeometry);

        #region рендер путей сетки
        //рендерим пути
        foreach (var path in _visibleTimelines)
        {
            // Rows are drawn inside the working-area clip so that partially scrolled rows do not
            // spill into the margins.
            path.DefaultRender(dc);
        }
        #endregion

        // Overlays are drawn after the clip is removed; hover outlines push the clip again
        // themselves.
        dc.Pop();

        #region отрисовка перетаскиваемых элементов
        // Overlays appear only while not playing, and only one kind at a time: drag first, then
        // border move, then hover.
        if (!isPlay)
        {
            if (_dragAndDrop.AnyDrag())
            {
                RenderDragItems(dc);
            }
            else if (_movePathBorder.AnyMove())
            {
                RenderMoveItems(dc);
            }
            else
            {
                RenderItemUnderMouse(dc);
            }
        }
        #endregion
    }

    private void RenderDragItems(DrawingContext dc)
    {
        var row = _dragAndDrop.CurrentDraggingRow;

        // The dragged row is mapped to its visible entry; nothing is drawn if that row is scrolled
        // out of view.
        if (row - _from >= 0 && row - _from < _visibleTimelines.Count)
        {
            var items = _dragAndDrop.GetDrag();

            // The row draws the dragged items and returns their rectangle; the billboard shows the
            // first dragged item's start time.
            var rect = _visibleTimelines[row - _from].RenderDragItems(dc, items);

            // A 2×2 rectangle at the top-left corner has its centre 1 px right of and 1 px below
            // that corner, which becomes the anchor of the billboard stem.
            var centerBottomPoint = new Rect(rect.Left, rect.Top, 2, 2).GetCenter();

            DrawTimeBillboard(dc, centerBottomPoint, items[0].Start);
        }
    }
    private void RenderMoveItems(DrawingContext dc)
    {
        var path = _movePathBorder.GetMoving();
        // The first moving item's parent is cast to its row's Timeline, which measures the
        // rectangle spanning all moving items.
        var parent = (Timeline)path[0].Parent!;
        var pathRect = parent.GetRect(path);

        long time;
        Rect arrowsRect;

        // A right-side move shows the last item's finish with arrows on the right. Otherwise the
        // first item's start is shown on the left, and arrows appear only for a left-side move, so
        // a whole-path move shows the billboard without arrows.
        if (_movePathBorder.IsMoveRightSide)
        {
            time = path.Last().Finish;
            arrowsRect = GetRightBorderRect(pathRect);

            DrawArrows(dc, arrowsRect);
        }
        else
        {
            time = path[0].Start;
            arrowsRect = GetLeftBorderRect(pathRect);

            if (_movePathBorder.IsMoveLeftSide)
                DrawArrows(dc, arrowsRect);
        }

        // The outline around the moving items is drawn without the working-area clip.
        DrawBorder(dc, pathRect);

        // The billboard stem starts at the top centre of the handle rectangle.
        var centerBottomPoint = arrowsRect.GetCenter() with { Y = arrowsRect.Top };

        DrawTimeBillboard(dc, centerBottomPoint, time);
    }
    private void RenderItemUnderMouse(DrawingContext dc)
    {
        // The hover overlay is drawn only if the hovered row is currently visible.
        if (_selectedLine - _from >= 0 && _selectedLine - _from < _visibleTimelines.Count)
        {
            var itemsWithBounds = _visibleTimelines[_selectedLine - _from].GetVisibleItemsWithBounds(_selectedTime);

            if (itemsWithBounds.Any())
            {
                var selectedX = _ruler.GetScreenX(_selectedTime);

                foreach (var pair in itemsWithBounds)
                {
                    var item = pair.Key;

                    // The first item whose edge is under the mouse gets a handle, arrows and time
                    // billboard, and the method stops there.
                    if (TimelineItemControl.IsMouseAboveLeftBorder(_ruler.GetScreenX(item.Start), selectedX))
                    {
                        var leftRect = GetLeftBorderRect(pair.Value);
                        DrawBorderUnderMouse(dc, pair.Value, leftRect, item.Start);
                        return;
                    }

                    if (TimelineItemControl.IsMouseAboveRightBorder(_ruler.GetScreenX(item.Finish), selectedX))
                    {
                        var rightRect = GetRightBorderRect(pair.Value);
                        DrawBorderUnderMouse(dc, pair.Value, rightRect, item.Finish);
                        return;
                    }
                }

                //общая рамка всех путей под мышью
                var border = itemsWithBounds.ElementAt(0).Value;
                // Rect is a struct, but the lambda captures the local variable itself, so each
                // Union grows that captured value into the bounds of every hovered item.
                itemsWithBounds.ForEach(a => border.Union(a.Value));

                DrawBoundedBorder(dc, border);
            }
        }
    }

    private TimelineItemControl[] GetItems(int row, long time)
    {
        // Out-of-range rows yield an empty array instead of throwing.
        if (row < 0 || row >= _masters.Count)
            return [];

        return _masters[row].GetItems(time);
    }

    public IEnumerable<TimelineItemControl> GetChildren(int row)
    {
        if (row < 0 || row >= _masters.Count)
            return Array.Empty<TimelineItemControl>();

        return _masters[row].Children;
    }

    private List<Timeline> BuildTree(IList<AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines.ITimeline> lst)
    {
        // The root node has no context, so its Start is 0 and its Finish is long.MaxValue.
        var root = new TimelineItemControl(_canvas);
        var result = new List<Timeline>();

        // A null source produces an empty row list.
        if (lst is not null)
        {
            foreach (var line in lst)
            {
                // Each row is parented to the root, and each item control is parented to its row.
                var timeline = new Timeline(_canvas, line, root, _ruler);

                var children = line.TimeLineItems.Select(item => new TimelineItemControl(item, timeline, _canvas));

                // The lazy projection is materialised once here; Add then sorts the items by
                // Start.
                timeline.Add(children.ToArray());
                result.Add(timeline);
            }

            // The rows are also added under the root, which sorts them by Start.
            root.Add(result.ToArray());
        }

        return result;
    }

    private void DrawBorderUnderMouse(DrawingContext dc, Rect border, Rect arrowsRect, long time)
    {
        DrawBoundedBorder(dc, border);
        DrawArrows(dc, arrowsRect);

        var centerBottomPoint = arrowsRect.GetCenter() with { Y = arrowsRect.Top };

        DrawTimeBillboard(dc, centerBottomPoint, time);
    }

    /// <summary>
    /// Отрисовка подписи времени над границей пути
    /// </summary>
    private void DrawTimeBillboard(DrawingContext dc, Point bottomPoint, long time)
    {
        var text = new FormattedText(_ruler.GetStringTime(time), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, DrawingInstruments.RulerTypeface, 10, DrawingInstruments.RulerLineBrush);

        var padding = new Thickness(5, 0, 5, 0);
        var minSize = new Size(20, 20);

        // Minimum box: 20 + 5 + 5 = 30 px wide and 20 px tall, placed 8 px from the top and
        // centred on the anchor X (left = X − 15).
        var billboardRect = new Rect(bottomPoint.X - minSize.Width / 2 - padding.Left, 8,
            minSize.Width + padding.GetHorizontal(),
            minSize.Height + padding.GetVertical());

        // When the text is at least 30 px wide, the box widens to the text width plus 10 and is
        // re-centred on the anchor; its top and height stay the same because the vertical padding
        // is zero.
        if (text.Width >= billboardRect.Width)
        {
            billboardRect = new Rect(bottomPoint.X - text.Width / 2 - padding.Left, billboardRect.Top - padding.Top,
                text.Width + padding.GetHorizontal(),
                billboardRect.Height + padding.GetVertical());
        }

        // The stem runs from the anchor up to the box's bottom edge, which is 28 px for the
        // default box.
        var topPoint = bottomPoint with { Y = billboardRect.Bottom };

        var pen = DrawingInstruments.OrangePen;
        var brush = DrawingInstruments.BackgroundBrush;
        var halfPenThickness = pen.Thickness / 2;

        // Guidelines on the stem and the box edges keep the orange outline pixel-aligned.
        var guidelines = new GuidelineSet();
        guidelines.GuidelinesX.Add(bottomPoint.X + halfPenThickness);
        guidelines.GuidelinesX.Add(billboardRect.Left + halfPenThickness);
        guidelines.GuidelinesX.Add(billboardRect.Right + halfPenThickness);
        guidelines.GuidelinesY.Add(billboardRect.Top + halfPenThickness);
        guidelines.GuidelinesY.Add(billboardRect.Bottom + halfPenThickness);

        dc.PushGuidelineSet(guidelines);
        dc.DrawLine(pen, bottomPoint, topPoint);
        dc.DrawRectangle(brush, pen, billboardRect);
        dc.Pop();

        // The text is centred inside the box and drawn after the guideline set is popped.
        dc.DrawText(text, new Point(billboardRect.X + (billboardRect.Width - text.Width) / 2, billboardRect.Y + (billboardRect.Height - text.Height) / 2));
    }

    private static void DrawArrows(DrawingContext dc, Rect pathRect)
    {
        var center = pathRect.GetCenter();

        // The handle is a filled rounded rectangle with a dot at its centre; the two arrows point
        // outward from that dot.
        dc.DrawRoundedRectangle(DrawingInstruments.OrangeBrush, DrawingInstruments.OrangePen, pathRect, TimelineItemControl.Radius, TimelineItemControl.Radius);
        dc.DrawEllipse(DrawingInstruments.PathArrowBrush, DrawingInstruments.PathArrowPen, center, 1, 1);

        DrawRightArrow(dc, center);
        DrawLeftArrow(dc, center);
    }

    private static void DrawBorder(DrawingContext dc, Rect rect)
    {
        // Outline only, with no fill, so the items underneath stay visible.
        dc.DrawRoundedRectangle(null, DrawingInstruments.OrangePen, rect, TimelineItemControl.Radius, TimelineItemControl.Radius);
    }

    private void DrawBoundedBorder(DrawingContext dc, Rect rect)
    {
        // The outline is clipped to the working area so that hover borders of partly scrolled rows
        // stay inside the grid.
        dc.PushClip(_rectGeometry);
        DrawBorder(dc, rect);
        dc.Pop();
    }

    private static void DrawRightArrow(DrawingContext dc, Point centR)
    {
        double startX = centR.X;
        double endX = centR.X + ArrowWidth;
        double y = centR.Y;

        dc.DrawLine(DrawingInstruments.PathArrowPen, new Point(startX, y), new Point(endX, y));
        // The two head strokes run from 2.5 px behind the tip and 1.5 px above or below it,
        // forming a small chevron.
        dc.DrawLine(DrawingInstruments.PathArrowPen, new Point(endX - 2.5, y - 1.5), new Point(endX, y));
        dc.DrawLine(DrawingInstruments.PathArrowPen, new Point(endX - 2.5, y + 1.5), new Point(endX, y));
    }

    private static void DrawLeftArrow(DrawingContext dc, Point centR)
    {
        double startX = centR.X;
        double endX = centR.X - ArrowWidth;
        double y = centR.Y;

        dc.DrawLine(DrawingInstruments.PathArrowPen, new Point(startX, y), new Point(endX, y));
        dc.DrawLine(DrawingInstruments.PathArrowPen, new Point(endX + 2.5, y - 1.5), new Point(endX, y));
        dc.DrawLine(DrawingInstruments.PathArrowPen, new Point(endX + 2.5, y + 1.5), new Point(endX, y));
    }

    private static Rect GetRightBorderRect(Rect pathRect)
    {
        // Centres a 6 px strip on the right edge; a rectangle at X 50 with width 100 gives a strip
        // from 147 to 153.
        pathRect.X = pathRect.Right - TimelineItemControl.BorderSelectionSize / 2;
        pathRect.Width = TimelineItemControl.BorderSelectionSize;
        return pathRect;
    }

    private static Rect GetLeftBorderRect(Rect pathRect)
    {
        // Centres a 6 px strip on the left edge; X 50 gives a strip from 47 to 53. Rect is a
        // struct, so the caller's value is unchanged.
        pathRect.X -= TimelineItemControl.BorderSelectionSize / 2;
        pathRect.Width = TimelineItemControl.BorderSelectionSize;
        return pathRect;
    }
    #endregion
}

/// <summary>
/// Node of the timeline tree. The root has no context and covers 0 to long.MaxValue; other nodes
/// read and write their times through their view-model item and keep their children sorted by
/// start.
/// </summary>
public class TimelineItemControl
{
	#region Const...
	/// <summary>
	/// толщина границ (левая и правая) пути времени в пикселях для идентификации их при клике мышью
	/// </summary>
	public const double BorderSelectionSize = 6;

	/// <summary>
	/// высота пути времени
	/// </summary>
	public const int LineHeight = 20;

	/// <summary>
	/// радиус закругления границ
	/// </summary>
	public const double Radius = 3;

	/// <summary>
	/// отступ слева для текста 
	/// </summary>
	private const double MarginLeftText = 3;
	#endregion


	/// <summary>
	/// Fallback times used only when Context is null, which is the case for the root.
	/// </summary>
	private readonly long _defaultStart;
	private readonly long _defaultFinish;

	private readonly List<TimelineItemControl> _children;

	private readonly System.Windows.Controls.Canvas _canvas;

	#region текст
	/// <summary>
	/// геометрия текста
	/// </summary>
	private Geometry? _geometry;

	/// <summary>
	/// хранимый прямоугольник относительно которого хранится геометрия текста
	/// </summary>
	private Rect _storedRect = Rect.Empty;
	#endregion

	/// <summary>
	/// Ctr для корневого узла. Тут ничего не требуется задавать.
	/// </summary>
	public TimelineItemControl(System.Windows.Controls.Canvas canvas)
	{
		// Every node, including item nodes created through the chained constructor, starts with an
		// empty children list.
		_canvas = canvas;
		_defaultStart = 0;
		_defaultFinish = long.MaxValue;

		_children = [];
	}
	/// <summary>
	/// Ctr для всех других видов.
	/// </summary>
	/// <param name="item">Контекст пути времени</param>
	/// <param name="parent">Ссылка на родителя для данного пути времени</param>
	public TimelineItemControl(ITimelineItem item, TimelineItemControl parent, System.Windows.Controls.Canvas canvas)
		: this(canvas)
	{
		Context = item;
		Parent = parent;

		// Rise and fade changes redraw the canvas; these handlers stay attached until Unsubscribe
		// is called.
		Context.RiseTimeChanged += OnRiseOrFadeTimeChanged;
		Context.FadeTimeChanged += OnRiseOrFadeTimeChanged;
	}

	private void OnRiseOrFadeTimeChanged(object sender, EventArgs e)
	{
		this._canvas.InvalidateVisual();
	}

	/// <summary>
	/// перед уничтожением отписываемся от событий
	/// </summary>
	public void Unsubscribe()
	{
		// Unsubscribes the whole subtree, depth first, before detaching this node's own handlers.
		_children?.ForEach(x => x.Unsubscribe());

		Context.RiseTimeChanged -= OnRiseOrFadeTimeChanged;
		Context.FadeTimeChanged -= OnRiseOrFadeTimeChanged;
	}

	public bool HasChildren => _children.Any();
	public List<TimelineItemControl> Children => _children;

	public TimelineItemControl? Parent { get; private set; }

	public AlbeDor.ViewModel.Controls.ScenarioTimeline.Items.ITimelineItem Context { get; }
	/// <summary>
	/// Without a context, IsSelected is false and Id is -1.
	/// </summary>
	public bool IsSelected => this.Context?.IsSelected ?? false;
	public int Id => this.Context?.Id ?? -1;

	public virtual void Add(params TimelineItemControl[] items)
	{
		if (items is null)
			return;

		// A null array is ignored; otherwise the items are appended and the whole list is
		// re-sorted by Start.
		_children.AddRange(items);
		SortChildren();
	}
	public virtual void Remove(params TimelineItemControl[] items)
	{
		if (items is null)
			return;

		// Iterates over a copy of the array; each item is detached before removal so it no longer
		// triggers redraws.
		items.ToList().ForEach(a =>
		{
			a.Unsubscribe();
			_children.Remove(a);
		});

		SortChildren();
	}

	/// <summary>
	/// Для выделения пути
	/// </summary>
	public void Select()
	{
		// Selection is held by the view model; the canvas is invalidated so that the selected pen
		// appears.
		Context?.Select();

		this._canvas.InvalidateVisual();
	}

	#region методы расчета отрисовки

	public long Start
	{
		get => this.Context?.Start ?? _defaultStart;
		set
		{
			// A context is required, and any value with a positive remainder modulo 100 throws;
			// for example, 300 is accepted and 250 is rejected.
			if (this.Context is null || value % 100 > 0)
				throw new();

			this.Context.Start = value;
		}
	}
	public long Finish
	{
		get => this.Context?.Finish ?? _defaultFinish;
		set
		{
			if (this.Context is null || value % 100 > 0)
				throw new();

			this.Context.Finish = value;
		}
	}

	public static bool IsMouseAboveLeftBorder(double startX, double timeX)
	{
		// True only when the time X lies strictly within 0 to 6 px to the right of the start edge;
		// hovering exactly on the edge does not count.
		return timeX - startX > 0 && timeX - startX < BorderSelectionSize;
	}

	public static bool IsMouseAboveRightBorder(double finishX, double timeX)
	{
		// Mirror of the left check: the time X must be strictly within 6 px to the left of the
		// finish edge.
		return finishX - timeX > 0 && finishX - timeX < BorderSelectionSize;
	}
	/// <summary>
	/// Отрисовка самого прямоугольника
	/// </summary>
	/// <param name="dc"></param>
	/// <param name="pathRect"></param>
	public void DrawRect(DrawingContext dc, Rect pathRect, PathType tp)
	{
		var pen = IsSelected ? DrawingInstruments.SelectedPen : DrawingInstruments.PathArrowPen;
		var brush = DrawingInstruments.BlueBrush;

		// A ghost selection overrides the fill and pen regardless of whether the item is selected.
		if (tp == PathType.GhostSelection)
		{
			brush = DrawingInstruments.SelectedBrush;
			pen = DrawingInstruments.OrangePen;
		}

		dc.DrawRoundedRectangle(brush, pen, pathRect, Radius, Radius);
	}
	/// <summary>
	/// Отрисовка наименования
	/// </summary>
	/// <param name="dc"></param>
	/// <param name="pathRect"></param>
	public void DrawName(DrawingContext dc, Rect pathRect)
	{
		if (pathRect == Rect.Empty || string.IsNullOrEmpty(Context?.Name))
			return;

		// The text geometry is cached per rectangle and rebuilt only when the rectangle changes; a
		// new name with the same rectangle keeps the old geometry.
		if (_storedRect != pathRect)
		{
			_storedRect = pathRect;

			var text = new FormattedText(Context.Name, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, DrawingInstruments.GridTypeface, 12, Brushes.White);

			// Limits the text to one line's height and to the path's width, so longer names are
			// cut to fit.
			text.MaxTextHeight = text.Height;
			text.MaxTextWidth = pathRect.Width;

			var center = pathRect.GetCenter();

			// Centres the text by its width including trailing spaces.
			Point p = new(center.X - text.WidthIncludingTrailingWhitespace / 2, center.Y - text.Height / 2);

			_geometry = text.BuildGeometry(p);
			// The frozen geometry can be reused across renders without further change tracking.
			_geometry.Freeze();
		}

		if (_geometry is not null)
		{
			dc.DrawGeometry(Brushes.White, null, _geometry);
		}
	}
	/// <summary>
	/// Риск линии
	/// </summary>
	/// <param name="dc"></param>
	/// <param name="point1"></param>
	/// <param name="point2"></param>
	public void DrawLine(DrawingContext dc, Point point1, Point point2)
	{
		// Selected items use the selection pen; all others use the rise-and-fade pen.
		var pen = IsSelected ? DrawingInstruments.SelectedPen : DrawingInstruments.RiseAndFadePen;

		dc.DrawLine(pen, point1, point2);
	}

	private void SortChildren()
	{
		// List.Sort is not stable, so items with equal starts may swap order.
		_children.Sort((a, b) => a.Start.CompareTo(b.Start));
	}

	public void DrawPolyline(DrawingContext dc, Point p1, Point p2, Point p3, Point p4, PathType origin)
	{
		// Unselected shapes have no outline; a ghost selection forces the orange outline.
		var pen = IsSelected ? DrawingInstruments.SelectedPen : null;
		var brush = DrawingInstruments.BlueBrush;

		if (origin == PathType.GhostSelection)
		{
			brush = DrawingInstruments.SelectedBrush;
			pen = DrawingInstruments.OrangePen;
		}

		var polygon = new StreamGeometry();

		using (var sgc = polygon.Open())
		{
			// Starts a filled, closed figure at p1; PolyLineTo then adds p2, p3 and p4, and
			// closing the figure returns to p1.
			sgc.BeginFigure(p1, true, true);
			sgc.PolyLineTo([p2, p3, p4], true, true);
		}

		// The geometry is frozen before drawing, as it is never changed afterwards.
		polygon.Freeze();

		dc.DrawGeometry(brush, pen, polygon);
	}
	#endregion

}
