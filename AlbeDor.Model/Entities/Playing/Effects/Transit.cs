/*
 * Fills the whole frame with one colour per tick, scaled by level. GetColor splits TotalTicks into
 * equal fades of offset ticks and picks the pair of ColorStack entries that the tick falls
 * between, wrapping past the last entry back to the first. With an empty stack the frame is black,
 * and with one entry it stays that colour.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// One colour over the whole raster that passes smoothly through the colours of ColorStack,
    /// the last one back into the first. The effect's length is split into ColorStack.Count *
    /// Speed - 1 fades.
    /// </summary>
    public class Transit : Effect
    {
        public event EventHandler ColorStackChanged;
        public event EventHandler SpeedChanged;
        public event EventHandler RepeatChanged;

        private List<CompositeColor> _colorStack;
        private int _speed = 1;
        private int _repeat = 1;

        public Transit()
        {
            _colorStack = [CompositeColor.RedColor, CompositeColor.BlueColor];
        }

        [SaveLoad]
        public List<CompositeColor> ColorStack
        {
            get => _colorStack;
            set => SetAndRaise(ref _colorStack, value ?? [], ColorStackChanged);
        }

        [SaveLoad]
        public int Speed
        {
            get => _speed;
            set => SetAndRaise(ref _speed, value, SpeedChanged);
        }

        [SaveLoad]
        public int Repeat
        {
            get => _repeat;
            set => SetAndRaise(ref _repeat, value, RepeatChanged);
        }

        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            frame = CreateFrame(isPreview);
            frame.SetMonoColor(GetColor(ticks) * level);
            return true;
        }

        private CompositeColor GetColor(long ticks)
        {
            int count = _colorStack.Count;
            switch (count)
            {
                case 0:
                    return CompositeColor.BlackColor;
                case 1:
                    return _colorStack[0];
                default:
                    // With 3 colours, Speed 1 and a length of 1000, each fade takes 1000 / 2 = 500
                    // ticks.
                    int lastColorIndex = count * Math.Max(_speed, 1) - 1;
                    // This is integer division. When TotalTicks is less than the fade count,
                    // offset is 0, and the first colour is shown instead of dividing by zero.
                    long offset = TotalTicks / lastColorIndex;
                    if (offset <= 0)
                        return _colorStack[0];
                    // With 3 colours, Speed 2 and a length of 1000, there are 5 fades of 200
                    // ticks. Tick 500 gives 500 / 200 = 2, so colour 2 fades into colour 0, and it
                    // is halfway there since 500 % 200 = 100.
                    int startColorIndex = (int)(ticks / offset % count);
                    int endColorIndex = (startColorIndex + 1) % count;
                    return CompositeColor.Lerp(_colorStack[startColorIndex], _colorStack[endColorIndex], ticks % offset / (float)offset);
            }
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            // The stack is copied into a new list, so editing the clone's colours leaves the
            // source's list alone.
            return new Transit
            {
                Parent = parent,
                Name = Name,
                TotalTicks = TotalTicks,
                ColorStack = new List<CompositeColor>(_colorStack),
                Speed = _speed,
                Repeat = _repeat,
            };
        }
    }
}
