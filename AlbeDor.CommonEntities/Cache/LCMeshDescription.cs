using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.CommonEntities.Cache
{
	/// <summary>
	/// Описание типа модели <see cref="LCMesh"/>: тип рендера и подтип светящейся поверхности.
	/// Участвует в вычислении Id модели.
	/// </summary>
	public readonly record struct LCMeshDescription(RenderType RenderType, LumSurfaceSubType LumSurfaceSubType) : IEquatable<LCMeshDescription>
	{
		/// <summary>
		/// Render type and luminous surface subtype of a mesh. Both are mixed into the mesh Id, so
		/// replacing the description changes that Id.
		/// </summary>
		public readonly RenderType RenderType = RenderType;
		public readonly LumSurfaceSubType LumSurfaceSubType = LumSurfaceSubType;

		public static readonly LCMeshDescription Default = new LCMeshDescription(RenderType.SceneObject, LumSurfaceSubType.None);
    }
}
