/*
 * Keeps a row of timeline items in step with a sequence model and turns drags on that row into
 * undoable history commands. The constructor builds one item per entry of the model's
 * start-to-entity map and subscribes to model and item events. OnSequenceChanged and Refresh later
 * reconcile the items with the model, and Dispose removes those subscriptions. Whole-row moves go
 * through Move. Border drags go through StopMovingBorder, which either shifts starts and effect
 * durations or, when transitions are allowed, creates, retimes or deletes the transition between
 * the dragged item and its neighbour. Each commit sits between OpenContainer and CloseContainer so
 * it forms one history step, and for a Track it also reports the new row duration to the parent
 * sequence.
 */
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;
using System.Collections.ObjectModel;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;

/// <summary>
/// Представляет трек в таймлайне
/// </summary>
public abstract class SequenceTimeline<T, V> : TimeLine
    where T : PlayingEntity
    where V : Sequence<T>
{
    /// <summary>
    /// Row items, kept in step with TimeLineItems: every add and remove in OnSequenceChanged
    /// touches both, and items are matched to model entities by Id.
    /// </summary>
    private readonly List<TimelineItem> _items;
    protected readonly V _model;

    protected SequenceTimeline(
        V model,
        ScenarioManager scenarioManager,        
        int magnifyItemId = -1)
        : base(model, scenarioManager, model.Parent.Id)
    {
        _model = model;
        // Each map entry gives the start as Key and the entity as Value; only the item whose
        // entity Id equals magnifyItemId is created selected.
        _items = model.StartToEntityDictionary
            .Select(pair => CreateItem(pair.Value, pair.Key, pair.Value.Id == magnifyItemId))
            .ToList();
        // Item interval changes are forwarded to the row; Dispose detaches this handler again, and
        // items added later are subscribed when they are created.
        _items.ForEach(i => i.IntervalChanged += I_IntervalChanged);
        TimeLineItems = new ObservableCollection<ITimelineItem>(_items);

        // Dispose detaches these same four handlers; until then the model's events keep a
        // reference to this row.
        _model.SequenceChanged += OnSequenceChanged;
        _model.TotalTicksChanged += OnTotalTicksChanged;
        _model.RiseTimeChanged += OnRiseTimeChanged;
        _model.FadeTimeChanged += OnFadeTimeChanged;
    }

    /// <summary>
    /// Relays an interval change of any item as one row-level notification, without passing which
    /// item changed.
    /// </summary>
    private void I_IntervalChanged(object sender, EventArgs e)
    {
        OnIntervalChanged();
    }

    public override void Dispose()
    {
        base.Dispose();
        _model.SequenceChanged -= OnSequenceChanged;
        _model.TotalTicksChanged -= OnTotalTicksChanged;
        _model.RiseTimeChanged -= OnRiseTimeChanged;
        _model.FadeTimeChanged -= OnFadeTimeChanged;
        foreach (TimelineItem item in _items)
        {
            item.IntervalChanged -= I_IntervalChanged;
            item.Dispose();
        }
    }

    public override void StopMovingBorder(ITimelineItem item, bool isRight, bool canCreateTransition)
    {
        // First throws if no model entity has the dragged item's Id.
        T entity = _model.Entities.First(a => a.Id == item.Id);
        // New duration from the dragged bounds: Start 200 and Finish 700 give 500 ticks.
        long newTotalTicks = item.Finish - item.Start;

        Dictionary<Effect, long> changeEffectsDuration;
        if (canCreateTransition)
        {
            // Ticks are whole numbers, so this returns only when the duration is unchanged, and no
            // history step is made; the shift path below has no such check.
            if (Math.Abs(newTotalTicks - entity.TotalTicks) < 1)
            {
                return;
            }
            changeEffectsDuration = GetChangeEffectsDuration(entity, newTotalTicks);
            // A left-border drag (isRight false) counts as a start change and pairs the item with
            // the one before it; a right-border drag pairs it with the one after.
            CommitOverlayOfEntity(entity, item, changeEffectsDuration, !isRight);
        }
        else
        {
            // Without transitions the drag only records changed starts and effect durations.
            Dictionary<Effect, long> changeDuration = GetChangeEffectsDuration(entity, newTotalTicks);
            CommitShiftOfEntity(entity, changeDuration);
        }
    }

    public override void Select(IEnumerable<ITimelineItem> items)
    {
        // Only a selection of exactly two items is examined, and their Ids are passed in selection
        // order as the left and right side of the lookup.
        if (items.Count() == 2
            && _model.TryGetTransition(items.ElementAt(0).Id, items.ElementAt(1).Id, out Transition? transition))
        {
            HistoryCommandBuilder.Current.SelectObjects(new[] { transition }, false);
        }

    }

    public override void CancelMove()
    {
        // Discards dragged positions by putting every item back at the start and duration the
        // model holds.
        Refresh();
    }

    public override void Move()
    {
        // Unlike CommitShiftOfEntity, every item is recorded here, including items whose start did
        // not change.
        OldNewMapValues<T, long> oldStarts = [];

        foreach (TimelineItem item in _items)
        {
            long oldStart = _model.GetStartOfPlayItem(item.Id);
            oldStarts.Add((T)item.Model, oldStart, item.Start);
        }

        HistoryCommandBuilder.Current.OpenContainer();
        HistoryCommandBuilder.Current.ChangeSequenceCommand<T, V>(_model, null, null, null, null, oldStarts);
        // For a Track the row's new end from GetDuration is sent to the parent sequence inside the
        // same container.
        if (_model is Track track)
        {
            HistoryCommandBuilder.Current.UpdateParentSequence(new Dictionary<Track, long>()
            {
                { track, GetDuration() }
            });
        }
        HistoryCommandBuilder.Current.CloseContainer(null, true, true);
    }

    protected long GetDuration()
    {
        // An empty row still reports 100 ticks; otherwise the latest finish counts, so items
        // ending at 300 and 500 give 500.
        if (!_items.Any())
        {
            return 100;
        }
        return _items.Max(a => a.Finish);
    }    

    protected List<ITimelineItem> GetOrderItems()
    {
        // Sorting by start lets CommitOverlayOfEntity treat the entries at index minus one and
        // plus one as the items just before and after.
        return _items.OrderBy(a => a.Start).ToList<ITimelineItem>();
    }

    protected abstract Dictionary<Effect, long> GetChangeEffectsDuration(T entity, long newDuration);
    protected abstract TimelineItem CreateItem(T value, long start, bool isSelected = false);

    /// <summary>
    /// Обновляет координаты иконок сущностей.
    /// </summary>
    private void OnTotalTicksChanged(object? sender, EventArgs e)
    {
        Refresh();
    }

    private void Refresh()
    {
        foreach (TimelineItem item in _items)
        {
            // The loop returns at the first item the model no longer holds, so items after it in
            // _items keep their old bounds.
            if (!_model.TryGetPlayItem(item.Id, out IPlayingEntity? playingEntity, out long start))
            {
                return;
            }
            item.UpdateStartFinish(start, playingEntity.TotalTicks);
        }
    }

    /// <summary>
    /// Обновляет список юнитов.
    /// Для новых конструирует новые таймлайн-айтемы.
    /// </summary>
    private void OnSequenceChanged(object? sender, EventArgs e)
    {
        // ToDictionary needs unique item Ids; a repeated Id throws.
        Dictionary<int, TimelineItem> itemsById
            = _items.ToDictionary(a => a.Id, b => b);

        List<int> actualIds = new();

        foreach (var (Start, Value) in _model.StartToEntityDictionary)
        {
            int id = Value.Id;
            actualIds.Add(id);

            // Known items are updated in place so TimeLineItems keeps the same objects; only
            // unknown Ids get a new item, which is subscribed and added to both collections.
            if (itemsById.ContainsKey(id))
            {
                itemsById[id].UpdateStartFinish(Start, Value.TotalTicks);
            }
            else
            {
                itemsById[id] = CreateItem(Value, Start);
                itemsById[id].IntervalChanged += I_IntervalChanged;
                _items.Add(itemsById[id]);
                TimeLineItems.Add(itemsById[id]);
            }
        }

        // actualIds holds every Id seen in the loop above, so this drops only items whose entity
        // has left the model.
        foreach (TimelineItem idForDelete in itemsById.Values.Where(a => !actualIds.Contains(a.Id)))
        {
            _items.Remove(idForDelete);
            TimeLineItems.Remove(idForDelete);
        }
    }

    private Transition CreateTransition(IPlayingEntity firstItem, IPlayingEntity secondItem, long intersectionPoint)
    {
        // Each transition gets a fresh Id and a generated name from ScenarioManager, and belongs
        // to this sequence model.
        Transition result = new Transition(firstItem, secondItem, intersectionPoint)
        {
            Parent = _model,
            Id = ScenarioManager.GetNewCurrentId(),
            Name = ScenarioManager.GetNewName(Resources.Entity_Transition, _model.Id)
        };

        return result;
    }

    private void CommitShiftOfEntity(
        T entity,
        Dictionary<Effect, long> changeDuration)
    {
        OldNewMapValues<T, long> changedSequence = new(); //Сохраняем изменившийся сиквенс

        foreach (TimelineItem item in _items)
        {
            long oldStart = _model.GetStartOfPlayItem(item.Id);//Получаем старый старт
            // Only items whose start differs from the model are recorded, so an unmoved row adds
            // no sequence command.
            if (oldStart != item.Start)
            {
                changedSequence.Add((T)item.Model, oldStart, item.Start);
            }
        }

        // If neither durations nor starts changed, no container is opened and no history step is
        // made.
        if (changeDuration.Any() || changedSequence.Any())
        {
            HistoryCommandBuilder.Current.OpenContainer();
            foreach (var (effect, duration) in changeDuration)
            {
                HistoryCommandBuilder.Current.ChangeTotalTicksInEffect(effect, duration);
            }

            if (changedSequence.Any())
            {
                HistoryCommandBuilder.Current.ChangeSequenceCommand<T, V>(_model, null, null, null, null, changedSequence);
            }

            if (_model is Track track)
            {
                HistoryCommandBuilder.Current.UpdateParentSequence(new Dictionary<Track, long>()
                {
                    { track, GetDuration() }
                });
            }

            HistoryCommandBuilder.Current.CloseContainer(null, true, true);
        }
    }

    private void CommitOverlayOfEntity(
        T entity,
        ITimelineItem item,
        Dictionary<Effect, long> changeEffectsDuration,
        bool isStartBorderChanged)
    {
        ITimelineItem? left;
        ITimelineItem? right;
        T? leftModel;
        T? rightModel;
        left = null;
        right = null;
        leftModel = null;
        rightModel = null;

        // Neighbours are found by start order, not by position in _items.
        List<ITimelineItem> orderItems = GetOrderItems();
        int itemIndex = orderItems.IndexOf(item);
        OldNewMapValues<T, long> changedSequence = new(); //Сохраняем изменившийся сиквенс
        List<Transition> newTransitions = new();
        List<Transition> deletedTransitions = new();


        // The entity's start is recorded from the model's old value to the item's new one. The
        // item becomes the right side of a pair with the item before it; the first item has no
        // left neighbour, so no pair forms.
        if (isStartBorderChanged)
        {
            changedSequence.Add(entity, _model.GetStartOfPlayItem(entity.Id), item.Start);

            if (itemIndex > 0)
            {
                TimelineItem? leftItem = (TimelineItem?)orderItems.ElementAt(itemIndex - 1);
                left = leftItem;
                right = item;
                leftModel = (T)leftItem.Model;
                rightModel = entity;
            }
        }
        else
        {
            // An end-border drag records no start change and makes the item the left side of a
            // pair with the next item; the last item has none.
            if (itemIndex + 1 < orderItems.Count)
            {
                TimelineItem? rightItem = (TimelineItem?)orderItems.ElementAt(itemIndex + 1);

                left = item;
                right = rightItem;
                leftModel = entity;
                rightModel = (T)rightItem.Model;
            }
        }


        //Стартуем контейнер. Обернуной транзакцию
        HistoryCommandBuilder.Current.OpenContainer();
        // Effect duration changes join the same container as the start and transition changes.
        foreach (var (effect, duration) in changeEffectsDuration)
        {
            HistoryCommandBuilder.Current.ChangeTotalTicksInEffect(effect, duration);
        }

        if (isStartBorderChanged && right != null)
        {
            right.Start = changedSequence[rightModel!].New;// новый старт второго элемента
        }


        if (left != null && right != null)
        {
            Transition? oldTransition;
            bool transitionExists = _model.TryGetTransition(left.Id, right.Id, out oldTransition);
            // Items overlap when the left finish passes the right start: left 0 to 500 with right
            // starting at 400 overlaps, and a right start of 500 does not.
            bool isOverlay = left.Finish > right.Start;//Пересекаются ли?

            if (transitionExists)
            {
                if (isOverlay)
                {
                    //Если пересекаются и есть переход, то нужно модернизировать переход
                    if (isStartBorderChanged)
                    {
                        // The intersection point is an offset from the left item's start: with
                        // left at 100 and right now at 400 it becomes 300.
                        HistoryCommandBuilder.Current.ChangeIntersectionPointInTransition(oldTransition!, right.Start - left.Start);
                    }
                    else
                    {
                        //Если изменение конца, то ничего не делаем
                    }
                }
                else
                {
                    //Если не пересекаются и есть переход, то удаляем переход
                    deletedTransitions.Add(oldTransition!);
                }
            }
            else
            {
                //Если не пересекаются перехода нет, то ничего не делаем
                if (isOverlay)
                {
                    //Если пересекаются и нет перехода, то создаем переход
                    if (leftModel == null || rightModel == null)
                    {
                        throw new Exception();
                    }
                    // Same offset rule as for retiming: right start minus left start.
                    long intersectionPoint = right.Start - left.Start;
                    // strategy переход всегда между начальным и конечным состоянием элементов
                    oldTransition = CreateTransition(leftModel, rightModel, intersectionPoint);
                    newTransitions.Add(oldTransition);
                }
            }
        }


        //Сохраняем в стек, если что-то от транзакции поменялось
        bool needOperation = newTransitions.Any() || deletedTransitions.Any();
        // A sequence command is recorded only if a transition was created or deleted or a start
        // changed; ReplaceScenarioObjects runs only when the transition set itself changed.
        if (needOperation || changedSequence.Any())
        {
            HistoryCommandBuilder.Current.ChangeSequenceCommand<T, V>(_model, null, null, newTransitions, deletedTransitions, changedSequence);
            if (needOperation)
            {
                HistoryCommandBuilder.Current.ReplaceScenarioObjects(deletedTransitions, newTransitions);
            }
        }

        // The parent update and CloseContainer run even when nothing above was recorded.
        if (_model is Track track)
        {
            HistoryCommandBuilder.Current.UpdateParentSequence(new Dictionary<Track, long>()
            {
                { track, GetDuration() }
            });
        }
        HistoryCommandBuilder.Current.CloseContainer(null, true, true);
    }
}
