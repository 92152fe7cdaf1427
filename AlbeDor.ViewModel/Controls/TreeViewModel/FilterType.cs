/*
 * Kinds of entity a tree can filter by. They fall into scene, scenario, addressing and other
 * groups. None is the zero value.
 */
namespace AlbeDor.ViewModel.Controls.TreeViewModel;

public enum FilterType
{
    None,

    Lamp,
    LampAddressed,
    Cluster,
    SceneEntity,
    Sensor,

    Scenario,
    ScenarioTask,
    Unit,
    Track,
    Effect,
    Transition,

    AddressGroup,
    AddressDevice,
    AddressDevicePort,
    AddressUniverseGroup,
    AddressUniverse,

    Camera,
    Group,
    StoredSelection,
    Person,
    Path,
    Raster,
    Layer,
}
