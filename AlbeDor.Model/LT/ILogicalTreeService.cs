/*
 * Names the views that own a scene tree and returns the SceneManager for a view, using Default
 * when none is given.
 */
namespace AlbeDor.Model.LT;

public enum LogicalTreeType
{
    Default,
    Main3DViewSingleton,
    ObjectWindow,
    LuminaryWindow,
    CustomLuminaryWindow,
    ImportObjectWindow
}

public interface ILogicalTreeService
{
    SceneManager GetLogicalTree(LogicalTreeType type = LogicalTreeType.Default);
}
