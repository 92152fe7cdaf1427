/*
 * Camera view presets: Free plus six axis-aligned views. Each Description holds the name of a
 * UiStrings member, not its text, and nameof keeps that name checked when compiling.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums
{
    public enum CameraViewType : byte
    {
        [Description(nameof(UiStrings.CameraViewType_Free))]
        Free,
        [Description(nameof(UiStrings.CameraViewType_Top))]
        Top,
        [Description(nameof(UiStrings.CameraViewType_Bottom))]
        Bottom,
        [Description(nameof(UiStrings.CameraViewType_Front))]
        Front,
        [Description(nameof(UiStrings.CameraViewType_Back))]
        Back,
        [Description(nameof(UiStrings.CameraViewType_Left))]
        Left,
        [Description(nameof(UiStrings.CameraViewType_Right))]
        Right
    }
}
