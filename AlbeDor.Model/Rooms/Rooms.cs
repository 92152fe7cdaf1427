/*
 * Identifies the application's rooms, from the start screen through documentation.
 */
namespace AlbeDor.Model.Rooms
{
    public enum Rooms
    {
        Start,
        Scene,
        Scenario,
        Raster,
        Player,
        Engineering,
        Documentation
    }
}
