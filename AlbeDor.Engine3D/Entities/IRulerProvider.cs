/*
 * Supplies a ruler's 2D end points, the viewport's corner points, and the Label drawn with it.
 */
using AlbeDor.Engine3D.Entities.GUI;
using System.Numerics;

namespace AlbeDor.Engine3D.Entities;

#nullable enable

public interface IRulerProvider
{
        Vector2 GetRulerStart();
        Vector2 GetRulerEnd();

        Vector2 GetViewportTopLeft();
        Vector2 GetViewportBottomRight();

        Label GetLabel();
}
