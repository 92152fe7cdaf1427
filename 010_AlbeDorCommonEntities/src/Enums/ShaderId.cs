namespace AlbeDor.CommonEntities.Enums
{
	/// <summary>
	/// 54 members, None 0 through SelectionThickness 53, within the byte limit of 256; inserting
	/// one renumbers everything after it.
	/// </summary>
	public enum ShaderId : byte
	{
		None,
		Default,
		DefaultTextured,
		Depth,
		TransparentDepth,
		Decor,
		Gizmo,
		Path,
		Skybox,
		SkyboxNoLight,
		TransformedSceneObject,
		TransformedEquipmentHousing,
		TransformedLumSurface,
		Moving,
		ObjectIlluminable,
		ObjectEnvironmentAndSpotLight,
		ObjectEnvironmentLightOnly,
		ObjectSpotLightOnly,
		ObjectNoLight,
		ObjectIlluminableForward,
		ObjectIlluminableFakeColors,
		/// <summary>
		/// Transparent variants repeat the opaque Object variants in order, leaving out
		/// ObjectIlluminableFakeColors.
		/// </summary>
		TransparentObjectIlluminable,
		TransparentObjectEnvironmentAndSpotLight,
		TransparentObjectEnvironmentLightOnly,
		TransparentObjectSpotLightOnly,
		TransparentObjectNoLight,
		TransparentObjectIlluminableForward,
		ObjectWireframe,
		ObjectWireframeSelected,
		ObjectOutlining,
		ObjectOutliningThickness,
		BlackObject,
		LumSurfaceSpot,
		LumSurfaceDirectView,
		LumSurfaceDot,
		LumSurfaceSelfEmittingTube,
		LumSurfaceSelfEmittingTile,
		LumSurfaceFrame,
		Voxel,
		GlowRectangle,
		ShadowRectangle,
		BlackRectangle,
		OutliningRectangle,
		OutliningHorizBlur,
		OutliningVertBlur,
		OutliningCompositing,
		SimpleBlur,
		HorizBlur,
		VertBlur,
		HorizBlur7x1,
		VertBlur7x1,
		Final,
		Selection,
		SelectionThickness
	}
}
