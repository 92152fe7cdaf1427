/*
 * Declares a callback that is handed the viewport whose items need updating.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.CameraManagement;

#nullable enable

public delegate void UpdateViewportItemsCallback(ViewPort viewport);
