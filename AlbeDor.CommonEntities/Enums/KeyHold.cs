/*
 * Bit flags, so modifiers and mouse buttons combine; Ctrl | LeftButton is 10.
 */
using System;

namespace AlbeDor.CommonEntities.Enums;

[Flags]
public enum KeyHold : byte
{
	None = 0,
	Shift = 1,
	Ctrl = 2,
	Alt = 4,
	LeftButton = 8,
	MiddleButton = 0x10,
	RightButton = 0x20,
	XButton1 = 0x40
    , XButton2 = 0x80
}
