/*
 * One flight-script step: its name, duration in milliseconds (default one second) and path.
 */
using AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera;

class CameraAction
{
    public string ActionName { get; set; }
    public float Time { get; set; } = 1000f;
    public FlyingPath FlyingPath { get; set; }
}
