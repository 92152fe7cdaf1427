namespace AlbeDor.UI.Desktop.WPF.Annotations
{
    /// <summary>
    /// The condition that AssertionConditionAttribute says an assertion method checks.
    /// </summary>
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }
}
