/*
 * Picks a tree item class, icon and filter category for a scene or report entity through a
 * type-pattern switch, returning null for any entity that matches no arm. Each arm hands the
 * entity to a static creator that casts it to the matched type and constructs the item. Scene
 * entities also choose between a leaf and a group presentation from their own state. Report
 * entities all get the Document icon and FilterType.None.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Entities.Nondrawable.Test;
using AlbeDor.Model.Entities.Report;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using System.Linq;

namespace AlbeDor.ViewModel.Controls.TreeViewModel;

internal class FactorySceneTreeItem
{
    public FactorySceneTreeItem()
    {

    }

    /// <summary>
    /// Static, so no instance is needed. The arms are tested top to bottom and the first matching
    /// type wins; if, for example, LCLamp derives from LCSceneEntity, lamps get a LampTreeItem only
    /// because their arm comes first, and moving a broader type such as LCSceneEntity or
    /// LCBaseReportChild above narrower ones would change which item those entities get. A null
    /// entity matches no type pattern and yields null.
    /// </summary>
    public static EntityTreeItem? Get(LCObject entity)
    {
        EntityTreeItem? output = entity switch
        {
            LCRadialCluster => CreateRadialClusterTreeItem(entity),
            LCCartesianCluster => CreateCartesianClusterTreeItem(entity),
            LCLamp => CreateLampItem(entity),
            LCSceneEntity => CreateSceneEntityItem(entity),
            Camera => CreateCameraItem(entity),
            StoredSelection => CreateStoredSelectionItem(entity),
            Raster => CreateRasterItem(entity),
            ReportLamp => CreateReportLampTreeItem(entity),
            LCReportVisualization => CreateReportVisualizationTreeItem(entity),
            LCReportVisualizationPage => CreateReportVisualizationPageTreeItem(entity),
            LCBaseReportChild => CreateReportChildTreeItem(entity),
            LCReport => CreateReportTreeItem(entity),
            _ => null
        };

        return output;
    }

    private static EntityTreeItem CreateDefaultItem(LCObject entity)
    {
        return new EntityTreeItem(entity, FilterType.None);
    }

    private static EntityTreeItem CreateStoredSelectionItem(LCObject entity)
    {
        return new EntityTreeItem(entity, TreeIcons.StoredSelection, FilterType.StoredSelection);
    }

    private static EntityTreeItem CreateGroupItem(LCObject entity)
    {
        return new EntityTreeItem(entity, TreeIcons.Group, FilterType.Group);
    }

    private static EntityTreeItem CreateCameraItem(LCObject entity)
    {
        return new EntityTreeItem(entity, TreeIcons.Camera, FilterType.Camera);
    }

    private static SceneEntityTreeItem CreateSensorItem(LCObject entity)
    {
        return new SceneEntityTreeItem((LCSceneEntity)entity, TreeIcons.Sensor, FilterType.Sensor);
    }

    private static LampTreeItem CreateLampItem(LCObject entity)
    {
        return new LampTreeItem((LCLamp)entity, TreeIcons.Lamp, FilterType.Lamp);
    }

    /// <summary>
    /// A scene entity is shown as a leaf when it is always fixed or has no children, and as a group
    /// otherwise. For example, an entity that is not always fixed and has three children gets the
    /// Group icon and a filter holding both the Group and SceneEntity flags, while the same entity
    /// with no children gets the SceneEntity icon and the SceneEntity filter only.
    /// </summary>
    private static SceneEntityTreeItem CreateSceneEntityItem(LCObject entity)
    {
        LCSceneEntity tree = (LCSceneEntity)entity;
        bool isEndObj = tree.IsAlwaysFixed || !tree.Children.Any();
        return new SceneEntityTreeItem(tree, isEndObj ? TreeIcons.SceneEntity : TreeIcons.Group,
            isEndObj ? FilterType.SceneEntity : FilterType.Group | FilterType.SceneEntity);
    }

    private static CartesianClusterTreeItem CreateCartesianClusterTreeItem(LCObject entity)
    {
        // Both cluster kinds share the Cluster filter but get distinct item classes, and neither
        // creator passes an icon.
        return new CartesianClusterTreeItem((LCCartesianCluster)entity, FilterType.Cluster);
    }

    private static RadialClusterTreeItem CreateRadialClusterTreeItem(LCObject entity)
    {
        return new RadialClusterTreeItem((LCRadialCluster)entity, FilterType.Cluster);
    }

    private SceneObjectTreeItem CreateClusterItem(LCObject entity)
    {
        return new SceneObjectTreeItem((LCSceneObject)entity, TreeIcons.Cluster, TreeIcons.ClusterLock,
            FilterType.Cluster);
    }

    private static EntityTreeItem CreateRasterItem(LCObject entity)
    {
        return new EntityTreeItem(entity, TreeIcons.Raster, FilterType.Raster);
    }

    private static EntityTreeItem CreatePathItem(LCObject entity)
    {
        return new EntityTreeItem(entity, TreeIcons.Path, FilterType.Path);
    }

    private static EntityTreeItem CreatePersonItem(LCObject entity)
    {
        return new EntityTreeItem(entity, TreeIcons.Person, FilterType.Person);
    }

    private static TestObjectTreeItem CreateTestObjectTreeItem(LCObject entity)
    {
        return new TestObjectTreeItem((LCTestObject)entity, TreeIcons.None, FilterType.None);
    }

    private static ReportTreeItem CreateReportTreeItem(LCObject entity)
    {
        return new ReportTreeItem((LCReport)entity, TreeIcons.Document, FilterType.None);
    }

    private static ReportChildTreeItem CreateReportChildTreeItem(LCObject entity)
    {
        return new ReportChildTreeItem((LCBaseReportChild)entity, TreeIcons.Document, FilterType.None);
    }

    private static ReportVisualizationPageTreeItem CreateReportVisualizationPageTreeItem(LCObject entity)
    {
        return new ReportVisualizationPageTreeItem((LCReportVisualizationPage)entity, TreeIcons.Document, FilterType.None);
    }

    private static ReportVisualizationTreeItem CreateReportVisualizationTreeItem(LCObject entity)
    {
        return new ReportVisualizationTreeItem((LCReportVisualization)entity, TreeIcons.Document, FilterType.None);
    }

    private static ReportLampTreeItem CreateReportLampTreeItem(LCObject entity)
    {
        return new ReportLampTreeItem((ReportLamp)entity, TreeIcons.Document, FilterType.None);
    }
}
