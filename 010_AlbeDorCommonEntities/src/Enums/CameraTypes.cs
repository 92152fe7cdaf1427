namespace AlbeDor.CommonEntities.Enums
{
	/// <summary>
	/// Camera3DFps is 0 and therefore the default value.
	/// </summary>
	public enum CameraTypes : byte
	{
		Camera3DFps,
		Camera3DCrystalBall,
		Camera2D,
		Fps = Camera3DFps,
		FPS = Camera3DFps,
		CrystalBall = Camera3DCrystalBall,
		ThreeDimensionalCrystalBall = Camera3DCrystalBall,
		Rotatable3D = Camera3DCrystalBall,
		Perspective = Camera3DCrystalBall,
		Pespective = Camera3DCrystalBall,
		Target = Camera3DCrystalBall,
		Crystal2D = Camera2D,
		TwoDimensional = Camera2D,
		Orthogonal2D = Camera2D,
		Orthogonal = Camera2D,
	}
}
