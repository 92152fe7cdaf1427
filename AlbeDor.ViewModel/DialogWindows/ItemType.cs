namespace AlbeDor.ViewModel.DialogWindows
{
    /// <summary>
    /// Which items a repository list shows.
    /// </summary>
    public enum ItemType
    {
        Lamp,
        SceneEntity,
        CustomLamps,
        RecentLamps,
        LightSensor,
        MotionSensor
    }
}
