/*
 * Render output kind: NotSet (0), Image (1) or Animation (2).
 */
namespace AlbeDor.CommonEntities.RenderTool;

public enum RenderVariant
{
    NotSet,
    Image,
    Animation
}
