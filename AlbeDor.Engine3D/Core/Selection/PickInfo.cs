/*
 * Holds one ray pick result; Default is the no-hit value with Id -1, no instance or face, a zero
 * point, maximum distance and CameraHit.Missing.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Entities.Enums;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Core.Selection;

public readonly record struct PickInfo(
    int Id,
    NewInstanceData? Instance,
    System.Numerics.Vector3 Point,
    Triangle? Face,
    float Distance,
    CameraHit CameraHit)
{
    public static PickInfo Default;

    static PickInfo()
    {
        Default = new PickInfo(-1, null, 
            System.Numerics.Vector3.Zero, null, float.MaxValue, CameraHit.Missing);
    }
}
