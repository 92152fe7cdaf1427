/*
 * Moves or copies a selection of effects, and the transitions that join them, onto a track at a
 * drop time. The change is recorded through HistoryCommandBuilder inside one container. The
 * selection is grouped into bunches, each either an effect pair with its transition or a lone
 * effect, ordered by their start on the source track. The bunches are laid out back to back from a
 * drop time that GetValidatedTimeStart pushes past any effect it lands on, and GetShiftItems
 * pushes later the target-track items the inserted span would overlap. Copying clones effects and
 * transitions with new names and ids, while moving reuses the objects, drops their old transitions
 * and recomputes the source track's length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Entities.Playing;
using System.Windows;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;

namespace AlbeDor.ViewModel.Commands
{
    /// <summary>
    /// The parameterless Execute does nothing; the work is done by the typed overload.
    /// </summary>
    class AddEntitiesToTrackCmd : CustomCommand
    {
        /// <summary>
        /// Supplies clones, unique names and new ids for everything this command creates.
        /// </summary>
        readonly ScenarioManager _scenarioManager;

        public AddEntitiesToTrackCmd(ScenarioManager scenarioManager )
        {
            _scenarioManager = scenarioManager;
        }

        public override void Execute(object parameter)
        {
            
        }
        /// <summary>
        /// Requires entities[0] to be a PlayingEntity whose Parent is a Track, and every start time
        /// of the selection is read from that one track.
        /// </summary>
        public void Execute(Track newParent, LCObject[] entities, long dropTime, bool isCopy)
        {
            var playingEntity = entities[0] as PlayingEntity;
            if (playingEntity == null)
            {
                throw new Exception();
            }

            var oldParent = playingEntity.Parent as Track;
            // The query is deferred, so GetBunches and the sort run again each time orderedBunches
            // is enumerated, including inside the oldItems filter below.
            IOrderedEnumerable <IPlayingEntity[]> orderedBunches = GetBunches(entities).OrderBy(a => oldParent.GetStartOfPlayItem(a[0].Id));

            List<Transition> transitionsToAdd = new List<Transition>();

            Dictionary<Effect, long> oldEffects = new Dictionary<Effect, long>();
            Dictionary<Effect, long> newEffects = new Dictionary<Effect, long>();

            // Cursor for the next bunch's start; after the loops it marks the end of the inserted
            // span.
            long dropTimeValidate = GetValidatedTimeStart(newParent, dropTime);
            long newStartTime = dropTimeValidate;

            // Names chosen in this call are passed to GetNewName so clones get distinct names; the
            // clones only enter the scenario later through AddScenarioObjects.
            List<string> newNames = new List<string>();
            if (isCopy)
            {
                foreach (var bunch in orderedBunches)
                {
                    for (int i = 0; i < bunch.Count(); i++)
                    {
                        Effect? effect1 = bunch.ElementAt(i) as Effect;
                                                
                        if (effect1 != null)
                        {
                            Effect clone1 = GetCloneOfEffect(effect1, newParent, newNames);
                            newNames.Add(clone1.Name);

                            newEffects[clone1] = newStartTime;
                            continue;
                        }

                        // A bunch with a transition is laid out as [first effect, transition,
                        // second effect], so i + 1 is the second effect.
                        Transition? transition1 = bunch.ElementAt(i) as Transition;
                        if (transition1 != null)
                        {
                            Effect? effect2 = bunch.ElementAt(i + 1) as Effect;

                            if (effect2 != null && newEffects.Any())
                            {
                                Effect clone2 = GetCloneOfEffect(effect2, newParent, newNames);
                                newNames.Add(clone2.Name);

                                // Relies on newEffects.Last() being the clone just made for the
                                // bunch's first effect.
                                Transition clone = GetCloneOfTransition(transition1, newEffects.Last().Key, clone2);
                                transitionsToAdd.Add(clone);

                                // Example: a pair starting at 100 with IntersectionPoint 30 puts
                                // the second clone at 130; if the second effect lasts 50, the next
                                // bunch starts at 180.
                                newStartTime += transition1.IntersectionPoint;
                                newEffects[clone2] = newStartTime;

                                // Skips the second effect, which has already been cloned.
                                i++;
                            }
                        }
                    }
                    // bunch.Last() is the second effect of a pair or the lone effect, so the
                    // cursor lands at the end of the bunch.
                    newStartTime += bunch.Last().TotalTicks;
                }

                var shiftToStart = GetShiftItems(dropTimeValidate, newStartTime - dropTimeValidate, newParent);

                HistoryCommandBuilder.Current.OpenContainer();

                long oldMaxTicks = oldParent.TotalTicks;
                // Track length is the end of the furthest shifted item, or 100 when nothing
                // shifts, but never less than the end of the inserted content.
                long newMaxTicks = shiftToStart.Any() ? shiftToStart.Max(a => a.Key.TotalTicks + a.Value.New) : 100;
                newMaxTicks = Math.Max(newMaxTicks, newStartTime);

                // The clones are registered before the sequence change that places them on the
                // track.
                HistoryCommandBuilder.Current.AddScenarioObjects(transitionsToAdd.OfType<LCObject>().Union(newEffects.Keys).ToArray());
                HistoryCommandBuilder.Current.ChangeSequenceCommand<Effect, Track>(newParent, newEffects, null, transitionsToAdd, null, shiftToStart );
                HistoryCommandBuilder.Current.UpdateParentSequence(newParent, newMaxTicks, oldParent, oldMaxTicks);
                HistoryCommandBuilder.Current.CloseContainer(null, true, true);
            }
            else
            {
                foreach (var bunch in orderedBunches)
                {
                    for (int i = 0; i < bunch.Count(); i++)
                    {
                        Transition transition = bunch.ElementAt(i) as Transition;
                        if (transition != null)
                        {
                            transitionsToAdd.Add(transition);
                            // Moving uses the same layout as copying: meeting the transition
                            // advances the cursor, so the second effect starts IntersectionPoint
                            // ticks after the first.
                            newStartTime += transition.IntersectionPoint;
                            continue;
                        }

                        Effect effect = bunch.ElementAt(i) as Effect;
                        if (effect != null)
                        {
                            // The old start is kept so the source-track change knows where each
                            // moved effect was.
                            oldEffects[effect] = oldParent.GetStartOfPlayItem(effect.Id);
                            newEffects[effect] = newStartTime;
                        }
                    }
                    newStartTime += bunch.Last().TotalTicks;
                }

                var shiftToStart = GetShiftItems(dropTimeValidate, newStartTime - dropTimeValidate, newParent);

                HistoryCommandBuilder.Current.OpenContainer();

                long oldMaxTicks = oldParent.TotalTicks;
                long newMaxTicks = shiftToStart.Any() ? shiftToStart.Max(a => a.Key.TotalTicks + a.Value.New) : 100;
                newMaxTicks = Math.Max(newMaxTicks, newStartTime);

                List<Transition> oldTransitionToRemove = new List<Transition>();
                foreach (var effect in oldEffects)
                {
                    // Gathers every source-track transition touching a moved effect, including
                    // those moving with the selection; Union keeps each transition once.
                    oldTransitionToRemove = oldTransitionToRemove.Union(oldParent.Transitions.Where(a => a.GetFirstItemId() ==effect.Key.Id || a.GetSecondItemId() == effect.Key.Id)).ToList();
                }

                // Source-track entries not in the selection, used to compute the source track's
                // length once the moved items are gone.
                var oldItems = oldParent.StartToEntityDictionary.Where(
                    ent => orderedBunches.All
                                (coll => coll.All
                                       (item => item != ent.Value)))
                                .ToDictionary(a => a.Key, b => b.Value);


                // Replaces the earlier value with the end of the last remaining item, or 100 when
                // nothing stays.
                oldMaxTicks = oldItems.Any() ? oldItems.Max(a => a.Key + a.Value.TotalTicks) : 100;

                HistoryCommandBuilder.Current.SimpleRemoveTransitions(oldTransitionToRemove);

                // The source track loses the moved effects and both sets of transitions, then the
                // target track gets the effects, the kept transitions and the shifts.
                HistoryCommandBuilder.Current.ChangeSequenceCommand<Effect, Track>(oldParent, null, oldEffects, null, transitionsToAdd.Union(oldTransitionToRemove), null);
                HistoryCommandBuilder.Current.ChangeSequenceCommand<Effect, Track>(newParent, newEffects, null, transitionsToAdd, null, shiftToStart);
                HistoryCommandBuilder.Current.UpdateParentSequence(newParent, newMaxTicks, oldParent, oldMaxTicks);
                HistoryCommandBuilder.Current.CloseContainer(null, true, true); 
            } 
        }

        /// <summary>
        /// Example: effects A, B, C with transition T from A to B give [A, T, B] and [C]. Entities
        /// that are neither effects nor transitions are ignored.
        /// </summary>
        List<IPlayingEntity[]> GetBunches(LCObject[] entities)
        {
            List<Transition> transitions = entities.OfType<Transition>().ToList();
            List<Effect> effects = entities.OfType<Effect>().ToList();

            if ( !transitions.Any())
            {
                return effects.Select(a=> new IPlayingEntity[] { a }).ToList();
            }

            List<IPlayingEntity[]> bunchItem = new List<IPlayingEntity[]>( entities.Length );

            foreach(var transition in transitions )
            {
                var ind1 = effects.FindIndex(a => a.Id == transition.GetFirstItemId());
                var ind2 = effects.FindIndex(a => a.Id == transition.GetSecondItemId());
                if (ind1 >= 0 && ind2 >= 0)
                {
                    bunchItem.Add(new IPlayingEntity[] { effects[ind1], transition, effects[ind2] });
                    // The larger index is removed first so the smaller one still points at the
                    // right effect. A used effect cannot join a second pair, and a transition with
                    // an end outside the selection is dropped.
                    effects.RemoveAt(Math.Max(ind1, ind2));
                    effects.RemoveAt(Math.Min(ind1, ind2));
                }               
            }

            bunchItem.AddRange(effects.Select(a => new IPlayingEntity[] { a }));

            return bunchItem;
        }

        /// <summary>
        /// Returns dropTime unchanged unless it falls inside an effect on the track; then it
        /// returns the end of that effect or of the chain of overlapping effects after it.
        /// </summary>
        private long GetValidatedTimeStart(Track track, long dropTime)
        {
            var effectList = track.StartToEntityDictionary.OrderBy(a=> a.Key).ToList();

            int ind = -1;
            foreach(var effect in  effectList)
            {
                ind++;
                long start = effect.Key;
                long end = start + effect.Value.TotalTicks;
                // Both ends are inclusive, so a drop exactly at an effect's end is treated as
                // inside it.
                if (start <= dropTime && end >= dropTime)
                {
                    ind++;
                    if (effectList.Count() > ind)
                    {
                        var next = effectList.ElementAt(ind);
                        long start_next = next.Key;
                        long end_next = start_next + next.Value.TotalTicks;

                        // Follows effects that start before the current one ends, such as a pair
                        // joined by a transition, taking each one's end in turn.
                        while (start_next < end)
                        {
                            // At the last entry the walk stops with start_next still before end,
                            // so the line below picks end_next.
                            if (effectList.Count() > ind + 1 == false) break;
                            ind++;
                            end = end_next;
                            next = effectList.ElementAt(ind);
                            start_next = next.Key;
                            end_next = start_next + next.Value.TotalTicks;
                        }

                        // Example: A at 0 to 100, B at 80 to 150, C at 200; a drop at 50 walks
                        // past B and returns 150.
                        dropTime = start_next >= end ? end : end_next;

                        break;
                    }
                    else
                    {
                        dropTime = end;
                        break;
                    }
                }
            }
            return dropTime;
        }       

        Effect GetCloneOfEffect(Effect effect, Track track, List<string> usedNames)
        {
            LCObject clone = effect.Clone(_scenarioManager, track);

            // usedNames lets the name avoid clones made earlier in the same call.
            clone.Name = _scenarioManager.GetNewName(effect.Name, clone.ParentId, usedNames );
            
            return (Effect)clone;
        }      

        Transition GetCloneOfTransition(Transition transition, Effect clone1, Effect clone2)
        {
            // CreateTransition sets the parent from clone1 and a new id; its default name is then
            // replaced by one built from the original transition's name.
            Transition clone = CreateTransition(clone1, clone2, transition.IntersectionPoint, clone1);
            clone.Name = _scenarioManager.GetNewName(transition.Name, 0);
            return clone;
        }

        Transition CreateTransition(IPlayingEntity firstItem, IPlayingEntity secondItem, long intersectionPoint, Effect effect)
        {
            Transition transition = new Transition(firstItem, secondItem, intersectionPoint);
            transition.Parent = effect.Parent;
            transition.Id = _scenarioManager.GetNewCurrentId();
            transition.Name = _scenarioManager.GetNewName(nameof(Transition), effect.ParentId);
            return transition;
        }

        /// <summary>
        /// Returns old and new starts for target-track effects the inserted span would overlap.
        /// Example: from 100, shift 50 puts the cursor at 150. X at 120, 40 long, moves by 30 to
        /// 150 and the cursor goes to 190. Y at 170 then moves by 20. An effect starting after the
        /// cursor ends the scan.
        /// </summary>
        OldNewMapValues<Effect, long> GetShiftItems(long from, long shift, Track track)
        {
            //Фильтруются этфекты, что находятся в промежутке старта и сдвига
            //(сверяется старт и начло сдвига, и также чтобы ссумарный отрезок этого примежутка был меньше сдвига)

            //все эффекты в тайминге отсортированные по порядку. Начало-эффект
            //сохраняем идентификатор эффекта и время нового старта

            Dictionary<Dictionary<long, Effect>, long> totalBunchDict = new Dictionary<Dictionary<long, Effect>, long>();

            long currentShiftStart = from + shift;

            // Starts come from StartToEntityDictionary keys, so the bunch dictionaries below never
            // get two equal keys.
            var effects = track.StartToEntityDictionary.OrderBy(a=>a.Key).SkipWhile(a => a.Key < from).ToList();

            for (int i = 0; i < effects.Count; i++)
            {
                var item = effects.ElementAt(i);
                var start = item.Key;

                if (start > currentShiftStart)
                {
                    break;
                }

                // Despite its name, newStart holds the offset added to every effect of this bunch,
                // not a start time.
                long newStart = currentShiftStart - start;
                Dictionary<long, Effect> bunch = new Dictionary<long, Effect>()
                {
                    { start, item.Value }
                };

                long end = start + item.Value.TotalTicks;

                for (int j = i + 1; j < effects.Count(); j++)
                {
                    // The chain goes on while an effect starts before the previous one ends, so
                    // overlapping effects move together by one offset.
                    if (effects.ElementAt(j).Key >= effects.ElementAt(j - 1).Key + effects.ElementAt(j - 1).Value.TotalTicks)
                    {
                        break;
                    }

                    bunch.Add(effects.ElementAt(j).Key, effects.ElementAt(j).Value);
                    end = effects.ElementAt(j).Key + effects.ElementAt(j).Value.TotalTicks;
                }

                totalBunchDict[bunch] = newStart;

                // The cursor advances by the chain's length, so the next chain can start no
                // earlier than where this one now ends.
                currentShiftStart = currentShiftStart + end - start;
                // Jumps past the effects already grouped into this bunch.
                i += bunch.Count - 1;
            }


            OldNewMapValues<Effect, long> bunchOfItemToChange = new OldNewMapValues<Effect, long>();

            //защита - если равны - перебирать начиная сзади
            for (int i = totalBunchDict.Count()-1; i >= 0; i--  )
            {
                var item = totalBunchDict.ElementAt(i);
                var shift1 = item.Value;
                foreach(var subItem in item.Key)
                {
                    Effect effect = subItem.Value;
                    long start = subItem.Key;
                    // Records each effect's old start and its start plus the bunch offset.
                    bunchOfItemToChange.Add(effect, start, start + shift1);
                }
            }


            return bunchOfItemToChange;
        }

    }
}
