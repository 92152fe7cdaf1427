/*
 * Input kinds from None (0) to MouseHoverStart (19): buttons, keys, modifiers, commands and hover
 * events.
 */
namespace AlbeDor.CommonEntities.Input;

public enum InputEventType
{
	None,
	LeftButton,
	RightButton,
	MiddleButton,
	MouseWheel,
	MouseMove,
	XButton1,
	XButton2,
	Ctrl,
	Alt,
	Shift,
	Cancel,
	Accept,
	Key,
	CtrlMiddleButton,
	DoubleClick,
	Query,
	ExclusiveQuery,
	MouseOut,
	MouseHoverStart,
}
