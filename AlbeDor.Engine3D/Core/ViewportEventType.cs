/*
 * Kinds of viewport events; None is the zero default.
 */
namespace AlbeDor.Engine3D.Core;

#nullable enable

public enum ViewportEventType
{
        None,
        Maximized,
        Restored,
        CurrentViewportChanged,
        ActiveViewportChanged,
}
