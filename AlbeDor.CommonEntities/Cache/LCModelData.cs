namespace AlbeDor.CommonEntities.Cache
{
    /// <summary>
    /// Класс хранит данные для отрисовки 3D-моделей.
    /// Включает в себя узел чертежа в наборе узлов <see cref="LCModelData.RootNode"/> и два списка:
    /// <list>
    /// <item><see cref="LCModelData.Materials"/></item>
    /// <item><see cref="LCModelData.Meshes"/></item>
    /// </list>
    /// </summary>
public class LCModelData
	{
		/// <summary>
		/// The root node, meshes and materials are plain settable members; nothing here fills them
		/// or checks that they agree.
		/// </summary>
		public LCDrawingDataNode RootNode { get; set; }
		public List<LCMesh> Meshes { get; set; }
		public List<LCMaterial> Materials { get; set; }
	}
}
