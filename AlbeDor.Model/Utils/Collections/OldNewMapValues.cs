using System.Collections.Generic;

namespace AlbeDor.Model.Utils.Collections
{
    /// <summary>
    /// Old and new value per key, as commands record a change to undo and redo it: Value.Old is
    /// what Undo restores, Value.New what Execute applies.
    /// </summary>
    public class OldNewMapValues<TKey, TValue> : Dictionary<TKey, Pair<TValue>>
    {
        /// <summary>
        /// Throws, as Dictionary.Add does, when the key is already there.
        /// </summary>
        public void Add(TKey key, TValue oldValue, TValue newValue)
        {
            Add(key, new Pair<TValue>(oldValue, newValue));
        }
    }
}
