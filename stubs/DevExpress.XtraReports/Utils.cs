// Plain stand-in for DevExpress.Utils (not served by any registry): the small types and collection
// extensions the project's code names; no vendor code.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    public readonly struct PointFloat
    {
        public PointFloat(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }
}

namespace DevExpress.Utils.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Adds the items to the collection in order.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>The selector's result for the first item that matches, or the default when none does.</summary>
        public static TResult Find<T, TResult>(this IEnumerable<T> source, Func<T, bool> predicate, Func<T, TResult> selector)
        {
            foreach (var item in source)
                if (predicate(item))
                    return selector(item);
            return default;
        }
    }
}
