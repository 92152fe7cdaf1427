namespace AlbeDor.Hardware.Data.Interfaces
{
    /// <summary>
    /// Marks the containers of the DMX map: map, device, universe.
    /// </summary>
    public interface ILCContainer
    {
    }
}
