/*
 * Render task kind: Unknown (0), Image (1) or Animation (2).
 */
namespace AlbeDor.CommonEntities.RenderTool
{
	public enum RenderTaskType
	{
		Unknown,
		Image,
		Animation
	}
}
