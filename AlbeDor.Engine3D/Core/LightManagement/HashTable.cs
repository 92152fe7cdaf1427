/*
 * Turns a map from int keys to int sets into one flat List<float> that encodes a chained hash
 * table and can be read by index alone. The constructor does all the work in a fixed order. Init
 * sizes the bucket and entry arrays to the key count. Insert adds one entry per key, and sets
 * whose arrays hash alike share one stored list. BuildPacket then writes the catalog, buckets,
 * entries and run-compressed lists. The working arrays are emptied afterwards, so the packet
 * returned by GetPacket is the only output kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Engine3D.Core.LightManagement
{
    public class HashTable
    {
        /// <summary>
        /// Each entry is written into the packet as three floats: key, list index, next entry
        /// index.
        /// </summary>
        private const int EntrySize = 3;
        private const int CatalogSize = 3;

        /// <summary>
        /// BuildPacket reads the lists block offset back out of the catalog at this position before
        /// building that block.
        /// </summary>
        private const int ListsBlockOffsetLocationInCatalog = 2;

        /// <summary>
        /// One chain node: Key is the caller's hash, Value indexes _lists, Next is the following
        /// entry in the same bucket or -1 at the chain's end.
        /// </summary>
        private struct Entry
        {
            public readonly int Key;
            public readonly int Value;
            public int Next;

            public Entry(int key, int value, int next)
            {
                Key = key;
                Value = value;
                Next = next;
            }
        }

        /// <summary>
        /// Holds the head entry index per bucket, or -1 for an empty bucket.
        /// </summary>
        private int[] _buckets;
        private Entry[] _entries;
        private List<List<int>> _lists;
        /// <summary>
        /// Maps a set's array hash to its index in _lists so that sets hashing alike share one
        /// stored list; it is not emptied after the packet is built.
        /// </summary>
        private readonly Dictionary<int, int> _stored = new Dictionary<int, int>();
        private readonly List<float> _packet;

        public HashTable(Dictionary<int, HashSet<int>> data)
        {
            Init(dataCount: data.Count);

            int entryIndex = 0;
            foreach (var (hash, list) in data)
            {
                Insert(hash, list, entryIndex++);
            }
            _packet = BuildPacket();

            // Once the packet exists these arrays and lists are no longer read, so they are
            // emptied.
            Array.Clear(_buckets, 0, _buckets.Length);
            Array.Clear(_entries, 0, _entries.Length);
            foreach (var intList in _lists)
            {
                intList.Clear();
            }
            _lists.Clear();
        }

        public List<float> GetPacket() => _packet;

        private void Init(int dataCount)
        {
            _lists = new List<List<int>>();
            // The bucket count equals the key count, a load factor of one.
            _buckets = new int[dataCount];

            for (int i = 0; i < _buckets.Length; i++)
            {
                _buckets[i] = -1;
            }

            _entries = new Entry[dataCount];
        }

        private void Insert(int hashCode, HashSet<int> dataList, int index)
        {
            // The array follows the set's enumeration order, and that order is what gets hashed
            // and compressed.
            int[] arr = dataList.ToArray();
            int arrHash = Global.Helper.GetArrayHashCode(arr);

            int listIndex;
            // An array hash seen before reuses that list index and adds nothing to _lists, so list
            // indices run 0, 1, 2 in first-seen order.
            if (_stored.TryGetValue(arrHash, out int value))
            {
                listIndex = value;
            }
            else
            {
                listIndex = _stored.Count;
                _stored.Add(arrHash, listIndex);

                List<int> zipped = ZipHashSet(arr);
                _lists.Add(zipped);
            }

            Entry newEntry = new Entry(key: hashCode, value: listIndex, next: -1);
            _entries[index] = newEntry;

            // Example: with 5 buckets, key 12 goes to bucket 2.
            int bucketIndex = hashCode % _buckets.Length;

            if (_buckets[bucketIndex] == -1)
            {
                _buckets[bucketIndex] = index;
                return;
            }

            // On a collision, walk the chain from the bucket head and link the new entry after the
            // last node, so each chain keeps insertion order.
            int next = _buckets[bucketIndex];

            while (true)
            {
                if (_entries[next].Next == -1)
                {
                    _entries[next].Next = index;
                    return;
                }
                else
                {
                    next = _entries[next].Next;
                }
            }
        }

        /// <summary>
        /// Layout: [size, 3 catalog offsets, bucket count, buckets, entry count, key/value/next
        /// triples, list count, one start position per list, then each list as its length followed
        /// by its values]. Catalog offsets are absolute packet positions of each block's leading
        /// count.
        /// </summary>
        private List<float> BuildPacket()
        {
            var catalog = GetCatalog();
            var bucketBlock = GetBucketsBlock();
            var entryBlock = GetEntriesBlock();

            // extract catalog value for lists block offset
            int listsBlockOffset = (int)catalog[ListsBlockOffsetLocationInCatalog];

            var listsBlock = GetListsBlock(listsBlockOffset: listsBlockOffset);

            // The trailing 1 counts the size slot itself, so size equals the packet's final Count.
            int size = catalog.Count + bucketBlock.Count + entryBlock.Count + listsBlock.Count + 1;

            var packet = new List<float>
            {
                size
            };

            // build full packet
            packet.AddRange(catalog);
            packet.AddRange(bucketBlock);
            packet.AddRange(entryBlock);
            packet.AddRange(listsBlock);

            return packet;
        }

        private List<float> GetCatalog()
        {
            // Index 0 is the size and 1 to 3 hold the catalog, so the buckets block begins at 4;
            // each +1 skips a block's leading count. Example: 2 buckets and 2 entries give offsets
            // 4, 7 and 14.
            int bucketOffset = CatalogSize + 1;
            int entryOffset = bucketOffset + _buckets.Length + 1;
            int listOffset = entryOffset + _entries.Length * EntrySize + 1;

            var catalog = new List<float>
            {
                bucketOffset,
                entryOffset,
                listOffset
            };

            return catalog;
        }

        private List<float> GetBucketsBlock()
        {
            var buckets = new List<float> { _buckets.Length };
            foreach (var bucket in _buckets)
            {
                buckets.Add(bucket);
            }

            return buckets;
        }

        private List<float> GetEntriesBlock()
        {
            var entries = new List<float> { _entries.Length };
            for (int i = 0; i < _entries.Length; i++)
            {
                entries.Add(_entries[i].Key);
                entries.Add(_entries[i].Value);
                entries.Add(_entries[i].Next);
            }

            return entries;
        }

        private List<float> GetListsBlock(int listsBlockOffset)
        {
            var lists = new List<float> { _lists.Count };

            var listIndices = new List<float>();
            var values = new List<float>();

            // The first list's length sits after the list count and one start slot per list.
            // Example: a block at 14 with 2 lists puts the first list at 17; if it holds 3 values,
            // the second starts at 17 + 3 + 1 = 21.
            int offset = listsBlockOffset + _lists.Count + 1;
            int accum = 0;

            foreach (var list in _lists)
            {
                List<int> intList = list.ToList();

                listIndices.Add(offset + accum);
                values.Add(intList.Count);
                foreach (var item in list)
                {
                    values.Add(item);
                }

                accum += intList.Count + 1;
            }
            lists.AddRange(listIndices);
            lists.AddRange(values);

            return lists;
        }

        /// <summary>
        /// Runs of consecutive ascending values up to three long are written out; longer runs
        /// become -1, first value, run length; other values are copied. Example: [2,3,4,5,6,9]
        /// gives [-1,2,5,9], [1,2] stays [1,2], and an empty array gives an empty list.
        /// </summary>
        private static List<int> ZipHashSet(int[] hs)
        {
            const int notInitialized = -1;

            // Starting at -1 lets a leading 0 count as continuing a run.
            int current = notInitialized;
            int step = 0;
            int arrLength = hs.Length;
            var zipped = new List<int>(arrLength);

            for (int i = 0; i < arrLength; i++)
            {
                int item = hs[i];
                // Extends the current run; the last element falls through so the run is still
                // flushed.
                if (item == current + 1)
                {
                    current = item;
                    step++;

                    // check on last element
                    if (i != arrLength - 1)
                    {
                        continue;
                    }
                }

                // Flushes the run that ended at current. Step 0 occurs only at the first element
                // when it is not 0, and then nothing is emitted.
                switch (step)
                {
                    case 1:
                        zipped.Add(current);
                        break;
                    case 2:
                        zipped.Add(current - 1);
                        zipped.Add(current);
                        break;
                    case 3:
                        zipped.Add(current - 2);
                        zipped.Add(current - 1);
                        zipped.Add(current);
                        break;
                    default:
                        if (step > 3)
                        {
                            zipped.Add(notInitialized);
                            zipped.Add(current - step + 1);
                            zipped.Add(step);
                        }
                        break;
                }

                // A last element that did not extend the run is emitted on its own after the
                // flush.
                if (current != item && i == arrLength - 1)
                {
                    zipped.Add(item);
                }

                // The item that broke the run starts a new run of length one.
                current = item;
                step = 1;
            }

            return zipped;
        }
    }
}
