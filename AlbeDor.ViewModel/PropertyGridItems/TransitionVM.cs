/*
 * Property-grid view model for a transition between effects on a parent track. Besides a type
 * combo box, it lets the duration be edited. SetDuration clamps the requested length between a
 * fixed minimum and a limit derived from the neighbouring effects. Then, inside one history
 * container, it moves the transition's intersection point and shifts the start of every later
 * effect by the same amount. The inherited fade time and rise time fields are removed from the
 * grid.
 */
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class TransitionVM<T> : EntityToPlayVM<T> where T : Transition
    {
        private readonly Track _parent;

        public TransitionVM(T model) : base(model)
        {
            _parent = Model.Parent as Track;
            model.TransitionTypeChanged += Model_TransitionTypeChanged;
        }
        public TransitionType Type
        {
            get { return Model.TransitionType; }
            set 
            { 
                Model.TransitionType = value;
                NotifyPropertyChanged(nameof(Type));
            }
        }

        protected override bool CanChangeDuration => true;

        public override void Dispose()
        {
            base.Dispose();
            Model.TransitionTypeChanged -= Model_TransitionTypeChanged;
        }
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var properties = base.GetStandardPropertyColl();
            properties.AddRange(
                [
                    new()
                {
            PropertyName = nameof(Type),
            DisplayName = Resources.Type,
            Control = ControlEnum.ComboBoxEnum,
            ItemSource =  Helper.GetEnumValues<TransitionType>(),
            Category = Resources.General
            }
            ]);
            // Calling Remove with null is a no-op that returns false, so a list without a FadeTime
            // or RiseTime entry passes through unchanged.
            properties.Remove(properties.FirstOrDefault(x => x.PropertyName == nameof(Model.FadeTime)));
            properties.Remove(properties.FirstOrDefault(x => x.PropertyName == nameof(Model.RiseTime)));
            return properties;
        }
        protected override void SetDuration(long newValue)
        {
            if (_parent == null)
            {
                return;
            }

            var sequence = _parent.StartToEntityDictionary;
            // Finds the matching effect by its position in the dictionary's enumeration order. The
            // later ElementAt calls use this index and its neighbours, so both depend on that same
            // order.
            var itemIndex = sequence.Values.ToList().FindIndex(b => b.Id == Model.GetFirstItemId());
            if (itemIndex < 0)
            {
                throw new Exception();
            }

            var transitionMin = 100L;
            var propsMax = GetMaxPossibleIncreaseFromStart(sequence, itemIndex, transitionMin);
            var margins = GetMaxPossibleIncreaseFromFinish(sequence, itemIndex, transitionMin);
            // Taking the smaller of the two limits keeps both the gap before the next start and
            // the next effect's finish from shrinking below the minimum.
            var max = Math.Min(propsMax, margins);

            var totalTicks = Model.TotalTicks;
            var maxDuration = totalTicks + max;

            // For example, with TotalTicks of 300 and max of 200, maxDuration is 500, so a request
            // of 50 becomes 100 and a request of 800 becomes 500.
            newValue = LCMath.Clamped(newValue, transitionMin, maxDuration);

            // When the length is unchanged, the method returns before the history container is
            // opened, so nothing is recorded.
            if (newValue == totalTicks)
            {
                return;
            }

            // Lengthening by delta moves the intersection point and every later start earlier by
            // delta. For example, going from 300 to 450 gives a delta of 150, so a later start of
            // 2000 becomes 1850.
            var delta = newValue - totalTicks;

            OldNewMapValues<Effect, long> effectToStartMap = new();

            HistoryCommandBuilder.Current.OpenContainer();
            HistoryCommandBuilder.Current.ChangeIntersectionPointInTransition(Model, Model.IntersectionPoint - delta);

            // The loop starts after itemIndex, so the effect the transition begins at keeps its
            // start while every effect after it is shifted.
            for (int i = itemIndex + 1; i < sequence.Count; i++)
            {
                var (start, effect) = sequence.ElementAt(i);
                {
                    effectToStartMap.Add(effect, start, start - delta);
                }
            }

            if (effectToStartMap.Any())
            {
                HistoryCommandBuilder.Current.ChangeSequenceCommand(_parent, null, null, null, null, effectToStartMap);
            }
            HistoryCommandBuilder.Current.CloseContainer();
        }

        /// <summary>
        /// Room between this effect's start and the next start, minus the minimum and minus the
        /// overlap of any transition into this effect. For example, starts of 0 and 1000, a
        /// minimum of 100 and an incoming overlap of 200 give 700.
        /// </summary>
        private long GetMaxPossibleIncreaseFromStart(IReadOnlyDictionary<long, Effect> sequence, int index, long transitionMinDuration)
        {
            var current = sequence.ElementAt(index);
            var next = sequence.ElementAt(index + 1);

            var start = current.Key;

            var max = next.Key - start - transitionMinDuration;
            if (index > 0)
            {
                if (_parent.TryGetTransition(sequence.ElementAt(index - 1).Value.Id, current.Value.Id, out var transition))
                {
                    max -= transition.TotalTicks;
                }
            }

            return max;
        }
        /// <summary>
        /// Room between this effect's finish and the next effect's finish, minus the minimum and
        /// minus the overlap of the transition from the next effect to the one after it.
        /// </summary>
        private long GetMaxPossibleIncreaseFromFinish(IReadOnlyDictionary<long, Effect> sequence, int index, long transitionMinDuration)
        {
            var current = sequence.ElementAt(index);
            var next = sequence.ElementAt(index + 1);

            var start = current.Key;
            var finish = next.Key;

            // For example, a current effect starting at 0 with 500 ticks and a next effect
            // starting at 400 with 600 ticks finish at 500 and 1000. With a minimum of 100, that
            // leaves 400 before any outgoing transition is subtracted.
            var currentFinish = start + current.Value.TotalTicks;

            var nextFinish = finish + next.Value.TotalTicks;
            var max = nextFinish - currentFinish - transitionMinDuration;

            if (index + 2 < sequence.Count)
            {
                if (_parent.TryGetTransition(next.Value.Id, sequence.ElementAt(index + 2).Value.Id, out var transition))
                {
                    max -= transition.TotalTicks;
                }
            }

            return max;
        }

        private void Model_TransitionTypeChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Type));
        }
    }
}
