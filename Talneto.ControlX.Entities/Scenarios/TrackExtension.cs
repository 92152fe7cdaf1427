/*
 * In-place interpolation helpers over per-lamp color arrays used by Track transitions: one moves a
 * set of colors toward another, the other two move colors toward or away from black by a fraction
 * rel.
 */
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Lamps;
using System.Collections.Generic;

namespace Talneto.ControlX.Entities.Scenarios
{
    public static class TrackExtension
    {
        /// <summary>
        /// Changes first only; lamps missing from second, or whose arrays differ in length, are
        /// left as they are.
        /// </summary>
        public static void LerpFromTo<TKey>(IDictionary<TKey, CompositeColor[]> first, 
            IReadOnlyDictionary<TKey, CompositeColor[]> second, 
            float rel)
        {
            foreach (var pair in first)
            {
                if (second.TryGetValue(pair.Key, out var value) && 
                    value.Length == pair.Value.Length)
                {
                    for (int j = 0; j < pair.Value.Length; j++)
                    {
                        pair.Value[j].Lerp(ref value[j], rel);
                    }
                }
            }
        }
        /// <summary>
        /// Rel is 0 at the start of the fade-out; Track passes rel * 2 for the first half of the
        /// overlap.
        /// </summary>
        public static void LerpToBlack<TKey>(IDictionary<TKey, CompositeColor[]> colors, float rel)
        {
            foreach (var pair in colors)
            {
                for (int j = 0; j < pair.Value.Length; j++)
                {
                    pair.Value[j].LerpToBlack(rel);
                }
            }
        }

        public static void LerpFromBlack<TKey>(IDictionary<TKey, CompositeColor[]> colors, float rel)
        {
            foreach (var pair in colors)
            {
                for (int j = 0; j < pair.Value.Length; j++)
                {
                    pair.Value[j].LerpFromBlack(rel);
                }
            }
        }
    }
}
