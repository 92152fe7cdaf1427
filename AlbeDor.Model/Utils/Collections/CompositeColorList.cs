using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Color;

namespace AlbeDor.Model.Utils.Collections
{
    /// <summary>
    /// Ordered list of colours an effect cycles through (a colour stack). Two lists are Equal when
    /// they hold the same colours in the same order.
    /// </summary>
    public class CompositeColorList : IEnumerable<CompositeColor>
    {
        private readonly List<CompositeColor> _colors;

        public CompositeColorList()
        {
            _colors = new List<CompositeColor>();
        }

        /// <summary>
        /// Copies the colours, so later changes of either list do not reach the other.
        /// </summary>
        public CompositeColorList(IEnumerable<CompositeColor> colors)
        {
            _colors = new List<CompositeColor>(colors);
        }

        public IReadOnlyList<CompositeColor> Get => _colors;

        public int Count => _colors.Count;

        public void Add(CompositeColor color)
        {
            _colors.Add(color);
        }

        public void InsertAt(CompositeColor color, int index)
        {
            _colors.Insert(index, color);
        }

        public void Remove(int index)
        {
            _colors.RemoveAt(index);
        }

        public void Replace(int index, CompositeColor color)
        {
            _colors[index] = color;
        }

        public CompositeColorList Clone()
        {
            return new CompositeColorList(_colors);
        }

        public override bool Equals(object obj)
        {
            return obj is CompositeColorList other && _colors.SequenceEqual(other._colors);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (var color in _colors)
            {
                hash = hash * 31 + color.GetHashCode();
            }
            return hash;
        }

        public IEnumerator<CompositeColor> GetEnumerator()
        {
            return _colors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
