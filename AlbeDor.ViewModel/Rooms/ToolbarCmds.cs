/*
 * Command groups for the toolbar, from adding and importing through scenarios, tools and
 * visualization to address-map refresh and devices.
 */
namespace AlbeDor.ViewModel.Rooms;

public enum ToolbarCmds
{
    Add,
    Import,
    UndoRedo,
    GraphicMode,
    ClusterSelectionLevel,
    SelectionFunction,
    CoordinateReferenceSystem,
    RouteManager,
    Scenarios,
    ScenarioPlayer,
    Tools,
    IndustrialWorkMode,
    Visualization,
    LightState,
    RefreshAddressMap,
    Device,
}
