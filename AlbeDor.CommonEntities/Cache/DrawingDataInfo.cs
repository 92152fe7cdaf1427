namespace AlbeDor.CommonEntities.Cache
{
    /// <summary>
    /// 绘图数据整体信息
    /// </summary>
    public class DrawingDataInfo
    {
        /// <summary>
        /// 网格个数
        /// </summary>
        public int MeshesCount { get; set; }

        /// <summary>
        /// 面个数
        /// </summary>
        public int FacesCount { get; set; }

        /// <summary>
        /// 纹理个数
        /// </summary>
        public int TexturesCount { get; set; }

        /// <summary>
        /// 光源个数
        /// </summary>
        public int LightsCount { get; set; }

    }
}
