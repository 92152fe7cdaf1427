/*
 * Camera kinds stored as a byte: two 3D styles and one 2D camera.
 */
namespace AlbeDor.CommonEntities.Enums
{
	public enum CameraTypes : byte
	{
		Camera3DFps,
		Camera3DCrystalBall,
		Camera2D
	}
}
