namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// The message that the set of enabled scenarios was edited; its receiver takes the newly
    /// enabled and the previously enabled scenario names.
    /// </summary>
    public class EnableDisableScenariosMessage
    {
    }
}
