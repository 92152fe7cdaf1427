/*
 * Generic From/To pair for any value type. Equals compares both ends with their own Equals, and
 * Default has both ends at default(T).
 */
namespace AlbeDor.Model.Base
{
    public struct Range<T> where T: struct
    {
        public Range(T from, T to)
        {
            From = from;
            To = to;
        }

        public static Range<T> Default => new Range<T>();

        public T From { get; set; }
        public T To { get; set; }

        public override bool Equals(object o)
        {
            if (o is null)
                return false;

            // Any object that is not a Range of the same T is unequal, even if its values match.
            if (o is not Range<T> range2)
                return false;

            if (!this.From.Equals(range2.From))
                return false;
            if (!this.To.Equals(range2.To))
                return false;

            return true;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
