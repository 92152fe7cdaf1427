using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeDor.ViewModel
{
    /// <summary>
    /// Range helpers for the bound collections the view models fill (BindingList and
    /// ObservableCollection both derive from Collection).
    /// </summary>
    public static class CollectionRangeExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Add(item);
            }
        }

        public static void RemoveRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Remove(item);
            }
        }

        /// <summary>
        /// Removes the items at the given ascending indexes; the last goes first, so the earlier
        /// indexes still point at their items.
        /// </summary>
        public static void RemoveMultiple<T>(this Collection<T> collection, int[] indexes)
        {
            for (int i = indexes.Length - 1; i >= 0; i--)
            {
                collection.RemoveAt(indexes[i]);
            }
        }

        /// <summary>
        /// Puts the items in order in place with moves, so bound views keep their items; equal
        /// items keep their order.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection) where T : IComparable<T>
        {
            var sorted = collection.OrderBy(x => x).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = collection.IndexOf(sorted[i]);
                if (oldIndex != i)
                {
                    collection.Move(oldIndex, i);
                }
            }
        }
    }
}
