/*
 * Render task states from Unknown (0) through New and InProgress to Completed (5).
 */
namespace AlbeDor.CommonEntities.RenderTool
{
	public enum RenderTaskState
	{
		Unknown,
		Creation,
		New,
		Catched,
		InProgress,
		Completed
	}
}
