/*
 * Holds one rendered frame as colors per lamp, plus optional DMX stream data, and offers in-place
 * operations on it: blending a second frame in, filling with one color and scaling all colors.
 * Each operation changes the frame's own arrays rather than copying them.
 */
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Scenarios.Effects;
using Talneto.ControlX.Entities.Utils;
using System;
using System.Collections.Generic;

namespace Talneto.ControlX.Entities.Scenarios
{
    [Serializable]
    public class ScenarioFrame
    {
        /// <summary>
        /// Keyed by lamp Id, each array holding one color per pixel of that lamp.
        /// </summary>
        private Dictionary<int, CompositeColor[]> _colorsByLamp;

        public Dictionary<int, CompositeColor[]> ColorsByLamp { get => _colorsByLamp; set => _colorsByLamp = value; }

        public DmxStreamResult UniverseStreamData { get; set; }
        public ScenarioFrame()
        {
            _colorsByLamp = new Dictionary<int, CompositeColor[]>();
        }
        public ScenarioFrame(Dictionary<int, CompositeColor[]> colorsByLamp)
        {
            // Stores the given dictionary itself, so changes through this frame show in any other
            // holder of it.
            _colorsByLamp = colorsByLamp;
        }
    }

    public class DmxStreamResult
    {
        public Dictionary<int,short> UniverseLengthById { get; set; }

        public ReadOnlyMemory<byte> Data { get; set; }
    }

    public static class ScenarioFrameExtensions
    {
        /// <summary>
        /// Changes first in place and returns it; lamps present only in second are added by
        /// reference to second's array, not copied.
        /// </summary>
        public static ScenarioFrame Blend(this ScenarioFrame first, ScenarioFrame second, MixingType mixingType, float opacity)
        {
            foreach(var pair in second.ColorsByLamp)
            {
                if(first.ColorsByLamp.TryGetValue(pair.Key, out var target))
                {
                    // Loops over target's length and indexes second's array with the same i, so
                    // second's array for that lamp must be at least as long.
                    for (int i = 0; i < target.Length; i++)
                    {
                        ref CompositeColor targetRef = ref target[i];
                        targetRef = ColorBlending.Blend(targetRef, pair.Value[i], mixingType, opacity);
                    }
                }
                else
                {
                    first.ColorsByLamp[pair.Key] = pair.Value;
                }    
            }

            return first;
        }

        public static void FillByColor(this ScenarioFrame frame, CompositeColor color)
        {
            foreach (var pair in frame.ColorsByLamp)
            {
                for (int i = 0; i < pair.Value.Length; i++)
                {
                    pair.Value[i] = color;
                }
            }
        }

        public static void Multiply(this ScenarioFrame frame, float multiplier)
        {
            foreach (var colors in frame.ColorsByLamp.Values)
            {
                for (int i = 0; i < colors.Length; i++ )
                {
                    colors[i].Multiply(multiplier);
                }
            }
        }
    }
}
