namespace AlbeDor.Model.Utils.Collections
{
    /// <summary>
    /// The value of something before and after a change.
    /// </summary>
    public class Pair<T>
    {
        public Pair(T oldValue, T newValue)
        {
            Old = oldValue;
            New = newValue;
        }

        public T Old { get; }

        public T New { get; }
    }
}
