/*
 * Wraps one timeline row. It mirrors the view-model timeline's item collection as child controls,
 * forwards editing commands (move, drop, border moves, selection) to that view model, and draws
 * the row's items onto a shared canvas. UpdateVisibleItems must run before drawing: it stores the
 * row's screen position and the list of items inside the ruler's From–To window, which
 * DefaultRender, GetVisibleItemsWithBounds and name clipping all use. Times become pixels through
 * the ruler. Each item is drawn as a trapezoid whose slopes come from its rise and fade times, and
 * overlaps between neighbours are painted as transitions.
 */
using AlbeDor.Global;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline;
internal class Timeline : TimelineItemControl {
    const double TimelineMarginTop = 2.5;
    const float Epsilon = 0.000001f;

    /// <summary>
    /// Height in pixels of each drawn item band; the band sits TimelineMarginTop below the row's
    /// top.
    /// </summary>
    readonly double _pathHeight = 16;
    readonly IRuler _ruler;
    readonly ITimeline _timeLine;
    readonly Canvas _canvas;  
    /// <summary>
    /// Subset of Children that overlaps the ruler window, rebuilt by UpdateVisibleItems and kept in
    /// step by Add and Remove; it stays empty until the first UpdateVisibleItems call.
    /// </summary>
    List<TimelineItemControl> _visibleItems;
    /// <summary>
    /// Top-left of the row on screen, added to every X from the ruler and to every Y when drawing.
    /// </summary>
    Point _location;
    /// <summary>
    /// Clip area for item names; it stays Rect.Empty until UpdateVisibleItems, so names clip to
    /// nothing before then.
    /// </summary>
    Rect _visibleRectangle;

    public Timeline(Canvas canvas, ITimeline item, TimelineItemControl parent, IRuler ruler) : base(item, parent, canvas) {
        _canvas = canvas;
        _ruler = ruler;
        _timeLine = item;
        _timeLine.TimeLineItems.CollectionChanged += TimeLineItems_CollectionChanged;
        _timeLine.IntervalChanged += OnTimeLineIntervalChanged;
        _visibleItems = new List<TimelineItemControl>();
        _visibleRectangle = Rect.Empty;
    }

    private void OnTimeLineIntervalChanged(object sender, System.EventArgs e) {
        // An interval change moves every item on screen, so the whole canvas is redrawn rather
        // than a single item.
        _canvas.InvalidateVisual();
    }

    public void CalculateMinMaxForStart(TimelineItemControl path, out long minStart, out long maxStart) {
        _timeLine.CalculateMinMaxForStart(path.Context, out minStart, out maxStart);
    }

    public void CalculateMinMaxForFinish(TimelineItemControl path, out long minFinish, out long maxFinish) {
        _timeLine.CalculateMinMaxForFinish(path.Context, out minFinish, out maxFinish);
    }

    public void UnsubscribeFromEvents() {
        Unsubscribe();
        // Only the items currently in the visible list are unsubscribed here, along with the row's
        // own handlers.
        _visibleItems?.ForEach(x => x.Unsubscribe());
        _timeLine.TimeLineItems.CollectionChanged -= TimeLineItems_CollectionChanged;
        _timeLine.IntervalChanged -= OnTimeLineIntervalChanged;
    }

    public void CancelMove() {
        _timeLine.CancelMove();
    }

    public void StopMovingBorder(TimelineItemControl itemControl, bool isRight, bool withOverlay) {
        _timeLine.StopMovingBorder(itemControl.Context, isRight, withOverlay);
    }

    public void Drop(IEnumerable<TimelineItemControl> dragItems, int newParentId, IReadOnlyList<TimelineItemControl> newRow) {
        _timeLine.Drop(dragItems.Select(a => a.Context), newParentId, newRow.Select(a => a.Context));
    }

    public void Drop(object item, long time, bool isCopy) {
        // The drop time first passes through the ruler's ValidateTime, and the returned value is
        // what the view model receives.
        time = _ruler.ValidateTime(time);
        _timeLine.Drop(item, time, isCopy);
    }

    public void Move() {
        _timeLine.Move();
    }

    public void SelectChildren(TimelineItemControl[] items) {
        _timeLine.Select(items.Select(a => a.Context));
    }

    public TimelineItemControl GetNextItem(long time, bool next) {
        // With next false this returns the last child in Children order that starts strictly
        // before time; with next true, the first that starts strictly after it; null when there is
        // none.
        if (!next) {
            return Children.LastOrDefault(a => a.Start < time);
        }

        return Children.FirstOrDefault(a => a.Start > time);
    }

    public TimelineItemControl[] GetItems(long time) {
        // Both ends are inclusive, so an item ending exactly at time and one starting exactly
        // there are both returned.
        return Children
            .Where(h => h.Start <= time && h.Finish >= time)
            .ToArray();
    }

    public void UpdateVisibleItems(Point location) {
        _location = location;
        // SkipWhile and TakeWhile cut one contiguous run out of Children, so the result matches
        // the From–To window only when Children are in time order; an item ending exactly at From
        // is kept.
        _visibleItems = Children
            .SkipWhile(h => h.Finish < _ruler.From)
            .TakeWhile(h => h.Start < _ruler.To).ToList();
        // The rectangle spans the ruler window in screen X at the row's Y and is one LineHeight
        // tall; for example, From at 40 px and To at 840 px give X 40 and width 800.
        double x = _ruler.GetScreenX(_ruler.From);
        double visibleWidth = _ruler.GetScreenX(_ruler.To) - x;
        _visibleRectangle = new Rect(x, _location.Y, visibleWidth, TimelineItemControl.LineHeight);
    }

    public override void Add(params TimelineItemControl[] items) {
        base.Add(items);
        if(items != null) {
            // New items go to the end of the visible list under the same window test, without
            // being sorted into place.
            _visibleItems.AddRange(items
                .SkipWhile(h => h.Finish < _ruler.From)
                .TakeWhile(h => h.Start < _ruler.To));
        }
    }

    public override void Remove(params TimelineItemControl[] items) {
        base.Remove(items);
        if(items != null) {
            items.ForEach(timeLineItem => _visibleItems.Remove(timeLineItem));
        }
    }

    public Dictionary<TimelineItemControl, Rect> GetVisibleItemsWithBounds(long time) {
        // This hit test covers visible items only, is inclusive at both ends, and pairs each hit
        // with its screen rectangle.
        return _visibleItems
            .Where(path => path.Start <= time && path.Finish >= time)
            .ToDictionary(a => a, b => GetRect(b));
    }

    /// <summary>
    /// Collects the chain of children that overlap the given one, directly or through neighbours,
    /// by scanning outward from its index, and throws when the control is not a child. With A 0–10,
    /// B 5–20, C 15–30 and D 30–40, starting from B: the left scan takes A (10 &gt; 5), and the
    /// right scan takes C (15 &lt; 20) and stops at D (30 &gt;= 30), giving A, B, C.
    /// </summary>
    public List<TimelineItemControl> GetIntersectItems(TimelineItemControl itemControl) {
        List<TimelineItemControl> paths = Children;
        int startIndex = paths.IndexOf(itemControl);

        if(startIndex < 0) {
            throw new System.Exception();
        }

        TimelineItemControl startPath = itemControl;
        var items = new List<TimelineItemControl>(paths.Count) { startPath };

        //поиск слева
        for(int i = startIndex - 1; i >= 0; i--) {
            TimelineItemControl currentPath = paths[i];

            // Items that only touch (Finish equal to Start) do not count as overlapping, and the
            // scan stops at the first gap even if an item further out would overlap.
            if(currentPath.Finish <= startPath.Start) {
                break;
            }

            // Inserting at 0 keeps the result in Children order; startPath moves left so the next
            // test compares against the chain's new left end.
            items.Insert(0, currentPath);
            startPath = currentPath;
        }

        //поиск справа
        TimelineItemControl prev = itemControl;

        for(int i = startIndex + 1; i < paths.Count; i++) {
            TimelineItemControl currentPath = paths[i];

            if(currentPath.Start >= prev.Finish) {
                break;
            }

            items.Add(currentPath);
            prev = currentPath;
        }

        return items;
    }

    /// <summary>
    /// Returns the bounding rectangle of all given items. The array must be non-empty because
    /// element 0 is read unconditionally, and empty rectangles from zero-width items add nothing to
    /// the union.
    /// </summary>
    public Rect GetRect(TimelineItemControl[] children) {
        Rect rect = GetRect(children[0]);

        for(int i = 1; i < children.Length; i++) {
            rect.Union(GetRect(children.ElementAt(i)));
        }

        return rect;
    }

    public void DefaultRender(DrawingContext dc) {
        Render(dc, _visibleItems);
    }

    /// <summary>
    /// Отображение перемещанмых элементов
    /// </summary>
    /// <param name="dc"></param>
    /// <returns>Возвращает первый отрендерированный элемент</returns>
    public Rect RenderDragItems(DrawingContext dc, TimelineItemControl[] draggedItems) {
        return RenderInStartOrder(dc, draggedItems);
    }

    /// <summary>
    /// Draws each item's outline, then the overlap transitions, then the names clipped to the
    /// visible rectangle; names come last so they sit on top.
    /// </summary>
    void Render(DrawingContext dc, List<TimelineItemControl> items) {
        var dragRenders = new Dictionary<TimelineItemControl, Rect>();
        foreach(TimelineItemControl timelineItemControl in items) {
            Rect rect = GetRect(timelineItemControl);
            // p1 to p4 trace the bottom at Start, the top at Start plus RiseTime, the top at
            // Finish minus FadeTime, and the bottom at Finish, which forms the item's trapezoid.
            Point p1 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Start), _location.Y + TimelineMarginTop + _pathHeight);
            Point p2 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Start + timelineItemControl.Context.RiseTime), _location.Y + TimelineMarginTop);
            Point p3 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Finish - timelineItemControl.Context.FadeTime), _location.Y + TimelineMarginTop);
            Point p4 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Finish), _location.Y + TimelineMarginTop + _pathHeight);
            timelineItemControl.DrawPolyline(dc, p1, p2, p3, p4, PathType.Origin);

            // A zero rise time draws a background-pen line along the rectangle's left edge, and a
            // zero fade time does the same on the right edge below.
            if(timelineItemControl.Context?.RiseTime == 0) {
                dc.DrawLine(DrawingInstruments.BackgroundPen, rect.TopLeft, rect.BottomLeft);
            }

            if(timelineItemControl.Context?.FadeTime == 0) {
                dc.DrawLine(DrawingInstruments.BackgroundPen, rect.TopRight, rect.BottomRight);
            }

            dragRenders[timelineItemControl] = rect;
        }

        //рисуем переходы
        for(int i = 0; i < dragRenders.Count - 1; i++) {
            Rect rect1 = dragRenders.ElementAt(i).Value;
            Rect rect2 = dragRenders.ElementAt(i + 1).Value;
            Rect transitionRect = Rect.Intersect(rect1, rect2);

            // Rect.Intersect returns Rect.Empty when the rectangles don't meet, and its Width is
            // negative infinity, so non-overlapping neighbours fail this test.
            if(transitionRect.Width > Epsilon) {
                dc.DrawRectangle(DrawingInstruments.TransitionBrush, DrawingInstruments.TransitionPen, transitionRect);

                double half = transitionRect.Width / 2;
                TimelineItemControl item = dragRenders.ElementAt(i).Key;
                dragRenders[item] = new Rect(rect1.Left, rect1.Top, rect1.Width - half, rect1.Height);
                TimelineItemControl item2 = dragRenders.ElementAt(i + 1).Key;
                dragRenders[item2] = new Rect(rect2.Left + half, rect2.Top, rect2.Width - half, rect2.Height);
            }
        }

        foreach((TimelineItemControl key, Rect value) in dragRenders) {
            Rect rect = value;
            key.DrawName(dc, Rect.Intersect(rect, _visibleRectangle));
        }
    }

    /// <summary>
    /// Draws the same way as Render, except that items are sorted by Start first, transitions get
    /// rounded corners, names are not drawn, and the trimmed rectangle of the earliest item is
    /// returned.
    /// </summary>
    Rect RenderInStartOrder(DrawingContext dc, IEnumerable<TimelineItemControl> items) {
        var dragRenders = new Dictionary<TimelineItemControl, Rect>();
        foreach(TimelineItemControl timelineItemControl in items.OrderBy(a => a.Start)) {
            Rect rect = GetRect(timelineItemControl);
            Point p1 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Start), _location.Y + TimelineMarginTop + _pathHeight);
            Point p2 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Start + timelineItemControl.Context.RiseTime), _location.Y + TimelineMarginTop);
            Point p3 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Finish - timelineItemControl.Context.FadeTime), _location.Y + TimelineMarginTop);
            Point p4 = new(_location.X + _ruler.GetScreenX(timelineItemControl.Finish), _location.Y + TimelineMarginTop + _pathHeight);
            timelineItemControl.DrawPolyline(dc, p1, p2, p3, p4, PathType.Origin);

            if(timelineItemControl.Context?.RiseTime == 0) {
                dc.DrawLine(DrawingInstruments.BackgroundPen, rect.TopLeft, rect.BottomLeft);
            }

            if(timelineItemControl.Context?.FadeTime == 0) {
                dc.DrawLine(DrawingInstruments.BackgroundPen, rect.TopRight, rect.BottomRight);
            }

            dragRenders[timelineItemControl] = rect;
        }

        //рисуем переходы
        for(int i = 0; i < dragRenders.Count - 1; i++) {
            Rect rect1 = dragRenders.ElementAt(i).Value;
            Rect rect2 = dragRenders.ElementAt(i + 1).Value;
            Rect transitionRect = Rect.Intersect(rect1, rect2);

            if(transitionRect.Width > Epsilon) {
                dc.DrawRoundedRectangle(DrawingInstruments.TransitionBrush, DrawingInstruments.TransitionPen, transitionRect, 3, 3);

                double half = transitionRect.Width / 2;
                TimelineItemControl item = dragRenders.ElementAt(i).Key;
                dragRenders[item] = new Rect(rect1.Left, rect1.Top, rect1.Width - half, rect1.Height);
                TimelineItemControl item2 = dragRenders.ElementAt(i + 1).Key;
                dragRenders[item2] = new Rect(rect2.Left + half, rect2.Top, rect2.Width - half, rect2.Height);
            }
        }

        // With no items this returns default(Rect), a zero-size rectangle at the origin, not
        // Rect.Empty.
        return dragRenders.FirstOrDefault().Value; //возвращаем первый элемент
    }

    /// <summary>
    /// Draws the rise and fade edges as separate lines. For a positive rise time it draws a
    /// vertical line at Start plus RiseTime and a slope up to it from the bottom at Start; the fade
    /// edges mirror this at Finish.
    /// </summary>
    void RenderRiseAndFade(DrawingContext dc, TimelineItemControl timelineItemControl) {
        //RiseTime
        double leftOrigin = _location.X + _ruler.GetScreenX(timelineItemControl.Start);
        double leftСhange = _location.X + _ruler.GetScreenX(timelineItemControl.Start + timelineItemControl.Context.RiseTime);
        double topChange = _location.Y + TimelineMarginTop;
        double bottom = _location.Y + TimelineMarginTop + _pathHeight;
        Point pointOrigin = new(leftOrigin, bottom);
        Point changeTop = new(leftСhange, topChange);
        Point changeBottom = new(leftСhange, bottom);

        if(timelineItemControl.Context.RiseTime > 0) {
            timelineItemControl.DrawLine(dc, changeTop, changeBottom);
            timelineItemControl.DrawLine(dc, pointOrigin, changeTop);
        }

        //FadeTime
        double middleРремя = _location.X + _ruler.GetScreenX(timelineItemControl.Finish - timelineItemControl.Context.FadeTime);
        double rightTime = _location.X + _ruler.GetScreenX(timelineItemControl.Finish);
        Point changeRight = new(middleРремя, topChange);
        Point changeLeft = new(middleРремя, bottom);
        Point origin = new(rightTime, bottom);

        if(timelineItemControl.Context.FadeTime > 0) {
            timelineItemControl.DrawLine(dc, changeRight, changeLeft);
            timelineItemControl.DrawLine(dc, changeRight, origin);
        }
    }

    /// <summary>
    /// Returns the item's band rectangle offset by the row location; a zero or negative pixel
    /// width, such as Finish not after Start, gives Rect.Empty.
    /// </summary>
    Rect GetRect(TimelineItemControl path) {
        double leftX = _ruler.GetScreenX(path.Start);
        double rightX = _ruler.GetScreenX(path.Finish);
        if(rightX - leftX <= 0) {
            return Rect.Empty;
        }

        return new Rect(_location.X + leftX, _location.Y + TimelineMarginTop, rightX - leftX, _pathHeight);
    }

    void TimeLineItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        // Only Add and Remove actions are handled, and only the first entry of NewItems or
        // OldItems; any other action leaves the children unchanged.
        if(e.Action == NotifyCollectionChangedAction.Add) {

            if(e.NewItems != null && e.NewItems.Count > 0) {
                var timelineItem = new TimelineItemControl(e.NewItems[0] as ITimelineItem, this, _canvas);
                Add(timelineItem);
            }
        } else if(e.Action == NotifyCollectionChangedAction.Remove) {

            if(e.OldItems != null && e.OldItems.Count > 0) {
                ITimelineItem timeline = e.OldItems[0] as ITimelineItem;

                // Every child whose Context compares equal to the removed item under == is
                // removed, so duplicates wrapping the same item all go.
                Remove(Children
                    .Where(a => a.Context == timeline)
                    .ToArray());
            }
        }
    }
}
