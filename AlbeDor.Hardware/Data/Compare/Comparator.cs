/*
 * Static helpers that hash and compare lists and dictionaries by their contents rather than by
 * reference. The hash helpers fold each entry into a running value by multiplying it by 31 and
 * adding the entry's hash. The equality helpers compare counts first and then compare the entries.
 */
using System;
using System.Collections.Generic;

namespace AlbeDor.Hardware.Data.Compare
{
    public static class Comparator
    {
        public static int GetHashCode<T>(IList<T> list)
        {
            int hashCode = 757602046;
            foreach (var item in list)
            {
                // Null items count as 0, and order matters, so [1, 2] and [2, 1] hash differently.
                hashCode = hashCode * 31 + (item == null ? 0 : item.GetHashCode());
            }
            return hashCode;
        }

        public static bool Equals<T>(IList<T> first, IList<T> second)
        {
            if (first.Count != second.Count)
                return false;

            for (var i = 0; i != first.Count; i++)
            {
                if (!first[i].Equals(second[i])) return false;
            }

            return true;
        }

        public static int GetHashCode<TK,TV>(IDictionary<TK, TV> dict)
        {
            int hashCode = 757602046;
            foreach (var k in dict.Keys)
            {
                hashCode = hashCode * 31 + k.GetHashCode();
                hashCode = hashCode * 31 + dict[k].GetHashCode();
            }
            return hashCode;
        }

        public static bool Equals<TK, TV>(IDictionary<TK, TV> first, IDictionary<TK, TV> second)
        {
            if (first.Count != second.Count)
                return false;


            // With equal counts, finding every key of first in second with an equal value means
            // both hold the same pairs.
            foreach (TK k in first.Keys)
            {
                if (second.TryGetValue(k, out TV? val))
                {
                    if (!first[k].Equals(val)) return false;
                }
                else return false;
            }

            return true;
        }

        public static bool EqualsOperator<T>(T lhs, T rhs)
        {
            // When lhs is null, the pair is equal only if rhs is null too.
            if (lhs is not null)
                return lhs.Equals(rhs);
            return rhs is null;
        }

    }
}
