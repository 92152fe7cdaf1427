/*
 * Groups the level-of-detail objects of one mesh in fixed slots, with lower slots searched as
 * fallbacks for missing levels. The hash code is the mesh hash given at construction.
 */
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class DxLodSet
    {
        private readonly DxLod[] _lods;
        private readonly int _id;

        public DxLodSet(int numberOfLods, int meshHash)
        {
            _lods = new DxLod[numberOfLods]; _id = meshHash;
        }

        public void SetLod(int lodIndex, DxLod lod)
        {
            if (lodIndex < 0 || lodIndex >= _lods.Length)
                return;
            _lods[lodIndex] = lod;
        }

        public int Count => _lods.Length;

        /// <summary>
        /// Walks down from lodIndex to slot 0 and returns the first non-null level, or whatever
        /// slot 0 holds. With slots [A, null, null], index 2 checks slot 2, then slot 1, then
        /// returns A. A negative index or an empty set gives null, and lodIndex must be below Count
        /// or the array access throws.
        /// </summary>
        public DxLod GetFirstNotNullLod(int lodIndex)
        {
            var count = _lods.Length;
            if (lodIndex < 0 || 0 == count)
                return null;
            if (0 == lodIndex)
                return _lods[0];
            return _lods[lodIndex] ?? GetFirstNotNullLod(lodIndex - 1);
        }

        private DxLod GetLod(int lodIndex)
        {
            var count = _lods.Length;
            if (lodIndex < 0 || 0 == count || lodIndex >= count)
                return null;
            return _lods[lodIndex];
        }

        public override int GetHashCode() => _id;

        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;
            if (!(obj is DxLodSet hashSet))
                return false;
            if (Count != hashSet.Count)
                return false;
            // Slots are compared pairwise through DxLod.Equals, so levels match by Id, and a null
            // slot matches only a null slot.
            for (var i = 0; i < Count; i++)
            {
                var a = _lods[i]; var b = hashSet.GetLod(i);
                if (null == a) { if (null != b) return false; }
                else if (!a.Equals(b)) return false;
            }
            return true;
        }
    }
}
