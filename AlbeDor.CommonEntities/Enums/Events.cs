/*
 * Mouse event kinds, stored as an int, from MouseMove (0) to MouseLeave (8).
 */
namespace AlbeDor.CommonEntities.Enums
{
    public enum Events
    {
	    MouseMove,
	    MouseLeftDown,
	    MouseLeftUp,
	    MouseRightDown,
	    MouseRightUp,
	    MouseMiddleDown,
	    MouseMiddleUp,
	    MouseWheel,
	    MouseLeave
    }
}
