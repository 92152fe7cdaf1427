/*
 * Icon keys for tree nodes, stored as a byte. Scene and addressing icons come first, then
 * scenario, unit, task, track and effect icons.
 */
using System.Threading.Tasks;

namespace AlbeDor.ViewModel.Enums;

public enum TreeIcons : byte
{
    None,
    Cluster,
    ClusterLock,
    Camera,
    Lamp,
    LampOff,
    RadialCluster,
    Sensor,
    Spline,
    Group,
    GroupLock,
    StoredSelection,
    SceneEntity,
    Path,
    Person,
    Raster,
    AddressGroups,
    AddressLamp,
    Layer,
    ActiveLayer,
    Document,

    Scenario,
    Unit,
    Task,
    Track,
    Effect,
}
