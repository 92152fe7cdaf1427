/*
 * Removes playing entities and transitions from their parent sequences and from the scenario
 * manager, and can undo this. Where a removed transition joined two entities that both stay, later
 * entries are moved to close the overlap. The constructor widens the request with every transition
 * touching a removed entity. FillDictionary then precomputes, per parent sequence, which entities
 * and transitions leave and which starts move. Execute and Undo replay these maps through
 * ChangeSequence and then remove or re-add the flattened object set.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Utils.Collections;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class RemoveChildrenInSequence<T, V> : IAppCommand
    where T : PlayingEntity
    where V : Sequence<T>
{
    #region Fields & Properties & Constructors

    private readonly ScenarioManager _scenarioManager;

    private readonly LCObject[] _removeObjects;

    /// <summary>
    /// These four lists are parallel: index i of each holds the data of one parent sequence, and
    /// FillDictionary appends to all four together.
    /// </summary>
    private readonly List<V> _parentColl;

    private readonly List<Dictionary<T, long>> _removeEntitiesColl;

    private readonly List<List<Transition>> _removeTransitionsColl;

    /// <summary>
    /// Per sequence, each entity whose start moves, with its start before and after the move.
    /// </summary>
    private readonly List<OldNewMapValues<T, long>> _changeStartsColl;

    public RemoveChildrenInSequence(ScenarioManager scenarioManager, List<T> tEntities, List<Transition> transitions)
    {
        _scenarioManager = scenarioManager;

        var ids = tEntities.Select(a => a.Id).ToList();

        var transitionCollCoincidingWithIds = _scenarioManager.GetPrimitives<Transition>(tr => ids.Contains(tr.GetFirstItemId())
            || ids.Contains(tr.GetSecondItemId()));

        // The caller's transitions list is extended in place with the transitions found.
        transitions.AddRange(transitionCollCoincidingWithIds);

        _parentColl = [];
        _removeEntitiesColl = [];
        _removeTransitionsColl = [];
        _changeStartsColl = [];

        // Union drops a transition that was both passed in and found by the query.
        var elementsToRemove = tEntities.OfType<PlayingEntity>()
            .Union(transitions).ToList();

        FillDictionary(elementsToRemove);

        var removeObjects = new List<LCObject>();

        removeObjects.AddRange(tEntities.SelectMany(a => a.GetAllChildren<LCObject>()));
        removeObjects.AddRange(tEntities);
        removeObjects.AddRange(transitions);

        _removeObjects = removeObjects.Distinct().ToArray();

        // The name shown is that of the first object, which is a child of the first entity when
        // that entity has children. If there are no objects at all, First throws
        // InvalidOperationException.
        DisplayName = string.Format(UI.Strings.Resources.Cmd_RemoveObject, _removeObjects.First().Name);
    }

    #endregion

    #region IAppCommand

    public bool CommandChangesProject => true;

    public string DisplayName { get; set; }

    public void Execute()
    {
        for (int i = 0; i < _parentColl.Count; i++)
        {
            var parent = _parentColl.ElementAt(i);
            var removeEntities = _removeEntitiesColl.ElementAt(i);
            var removeTransitions = _removeTransitionsColl.ElementAt(i);
            var changeEntityStartMap = _changeStartsColl.ElementAt(i).ToDictionary(a => a.Key, a => a.Value.New);

            parent.ChangeSequence(null, removeEntities, null, removeTransitions, changeEntityStartMap);
        }

        // The sequences are edited before the objects leave the manager. Undo likewise restores
        // the sequences first and re-adds the objects afterwards.
        _scenarioManager.RemoveObjects(_removeObjects);
    }

    public void Undo()
    {
        for (int i = 0; i < _parentColl.Count; i++)
        {
            var parent = _parentColl.ElementAt(i);
            var removeEntities = _removeEntitiesColl.ElementAt(i);
            var removeTransitions = _removeTransitionsColl.ElementAt(i);
            var changeEntityStartMap = _changeStartsColl.ElementAt(i).ToDictionary(a => a.Key, a => a.Value.Old);

            // This passes the same dictionaries in the positions Execute leaves null, with the Old
            // starts instead of the New ones.
            parent.ChangeSequence(removeEntities, null, removeTransitions, null, changeEntityStartMap);
        }

        _scenarioManager.AddObjects(_removeObjects);
    }

    #endregion Methods

    private void FillDictionary(List<PlayingEntity> elementsToRemove)
    {
        // Перебираем элементы, у которых есть различные родители, эти родители это последовательности
        foreach (var group in elementsToRemove.GroupBy(x => x.Parent))
        {
            var entities = group.OfType<T>().ToList();
            var groupTransitions = group.OfType<Transition>().ToList();
            if (!entities.Any() && !groupTransitions.Any())
            {
                continue;
            }

            // A group whose parent is not a V gets no sequence update, but its members are still
            // removed through _removeObjects.
            var parent = group.Key as V;
            if (parent == null)
            {
                continue;
            }
            
            var startToEntityDictionary = parent.StartToEntityDictionary;
            var transitions = parent.Transitions;

            var removeEntities = new Dictionary<T, long>();
            var removeTransitions = new List<Transition>();
            var changeEntityStartMap = new OldNewMapValues<T, long>();

            // Перебираем переходы, в которых находятся 
            // удаляемые объекты, определяем какие объекты сдвигать и на сколько
            foreach (var transition in groupTransitions)
            {
                int id1 = transition.GetFirstItemId();
                int id2 = transition.GetSecondItemId();

                // First throws if a transition names an id that has no start in this sequence.
                var item1 = startToEntityDictionary.First(a => a.Value.Id == id1);
                var item2 = startToEntityDictionary.First(a => a.Value.Id == id2);

                removeTransitions.Add(transition);

                // When either side of the transition is being removed anyway, that side moves into
                // removeEntities with its start, and nothing shifts.
                if (entities.Contains(item1.Value) || entities.Contains(item2.Value)
                    || removeEntities.ContainsKey(item1.Value) || removeEntities.ContainsKey(item2.Value))
                {
                    if (entities.Contains(item1.Value))
                    {
                        removeEntities.Add(item1.Value, item1.Key);
                        entities.Remove(item1.Value);
                    }

                    if (entities.Contains(item2.Value))
                    {
                        removeEntities.Add(item2.Value, item2.Key);
                        entities.Remove(item2.Value);
                    }
                }
                else
                {
                    // Both sides stay, so the entries after item1 move by the overlap the
                    // transition covered. For example, entries at 0 lasting 100 and at 80 lasting
                    // 50 give 0 + 100 - 80 = 20, which moves the second entry to 100, where the
                    // first ends.
                    long shift = item1.Key + item1.Value.TotalTicks - item2.Key;

                    var movingCollections = new List<Dictionary<long, T>>();
                    long previousEndTime = -1;
                    // Splits the entries into runs in enumeration order. An entry starting after
                    // the previous end opens a new run, and one starting at or before it joins the
                    // current run. Entries at 0 (100 ticks), 80 (50 ticks) and 200 form the runs
                    // {0, 80} and {200}. This only works if entries enumerate by ascending start.
                    for (int i = 0; i < startToEntityDictionary.Count; i++)
                    {
                        var spair = startToEntityDictionary.ElementAt(i);

                        if (spair.Key > previousEndTime)
                        {
                            movingCollections.Add(new Dictionary<long, T>(startToEntityDictionary.Count - i));
                        }

                        movingCollections.Last().Add(spair.Key, spair.Value);
                        previousEndTime = spair.Key + spair.Value.TotalTicks;
                    }

                    movingCollections = movingCollections.SkipWhile(a => !a.Values.Any(b => b.Id == id1)).ToList();
                    Dictionary<long, T> movingCollection = movingCollections[0];

                    for (int i = movingCollection.Values.ToList().IndexOf(item1.Value) + 1; i < movingCollection.Count; i++)
                    {
                        var pair = movingCollection.ElementAt(i);

                        // The first transition to move an entity decides its new start, and later
                        // transitions leave that start alone.
                        if (!changeEntityStartMap.ContainsKey(pair.Value))
                        {
                            changeEntityStartMap.Add(pair.Value, pair.Key, pair.Key + shift);
                        }

                        previousEndTime = pair.Key + shift + pair.Value.TotalTicks;
                    }

                    movingCollections.RemoveAt(0);

                    foreach (var otherCollection in movingCollections)
                    {
                        // Each later run moves just far enough to start one tick after the
                        // previous moved end. With that end at 150 and a run at 140, the shift is
                        // 150 - 140 + 1 = 11. With a run at 200, the shift is -49 and the loop
                        // stops, because the gap absorbs the move.
                        shift = previousEndTime - otherCollection.First().Key + 1;   

                        if (shift <= 0)
                        {
                            break;
                        }

                        otherCollection.ForEach(pair => changeEntityStartMap.Add(pair.Value, pair.Key, pair.Key + shift));

                        previousEndTime = otherCollection.Last().Key + shift + otherCollection.Last().Value.TotalTicks;
                    }
                }

            }

            // Entities not reached through a removed transition leave with all their transitions
            // in this sequence and keep their current start. Nothing is shifted to fill their
            // slot.
            foreach (var entity in entities)
            {
                int id = entity.Id;

                var relatedTr = transitions.Where(a => a.GetFirstItemId() == id || a.GetSecondItemId() == id);

                if (relatedTr.Any())
                {
                    removeTransitions.AddRange(relatedTr);
                }

                removeEntities.Add(entity, parent.GetStartOfPlayItem(id));
            }

            _parentColl.Add(parent);
            _removeEntitiesColl.Add(removeEntities);
            _removeTransitionsColl.Add(removeTransitions);
            _changeStartsColl.Add(changeEntityStartMap); 
        }
    }
}
