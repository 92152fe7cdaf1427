namespace AlbeDor.CommonEntities.Enums
{
	/// <summary>
	/// <para>Тип фигуры светящей поверхности (прикладной уровень)</para>
	/// <para>None - не определен</para>
	/// <para>Spot - источник на базе конуса VR_LightSource_SFM_Spotlight</para>
	/// <para>Dot - светящий элемент точечный VR_LightSource_SFM_IlluminatingPointsGenericModel</para>
	/// <para>Tube - светящий элемент цилиндрический VR_LightSource_SFM_IlluminatingCylindricalModel</para>
	/// <para>Tile - светящий элемент- прямоугольный параллелепипед VR_LightSource_SFM_IlluminatingBoxModel</para>
	/// <para>Frame - направленное рассеивание света  LCLightTypes.IlluminanceFrameSurface</para>
	/// </summary>
	public enum LumSurfaceSubType : byte
	{
		/// <summary>
		/// None - не определен
		/// </summary>
		None,

		/// <summary>
		/// Spot - источник на базе конуса VR_LightSource_SFM_Spotlight
		/// </summary>
		Spot,

		/// <summary>
		/// Dot - светящий элемент точечный VR_LightSource_SFM_IlluminatingPointsGenericModel
		/// </summary>
		Dot,

		/// <summary>
		/// Tube - светящий элемент цилиндрический VR_LightSource_SFM_IlluminatingCylindricalModel
		/// </summary>
		Tube,

		/// <summary>
		/// Tile - светящий элемент- прямоугольный параллелепипед VR_LightSource_SFM_IlluminatingBoxModel
		/// </summary>
		Tile,

		/// <summary>
		/// Frame - направленное рассеивание света VR_LightSource_SFM_IlluminatingBoxModel LCLightTypes.IlluminanceFrameSurface
		/// </summary>
		Frame,

		/// <summary>
		/// Возможность указать прямо в json кривую свечения
		/// </summary>
		CustomDirectView,
		Lum_ColorBySources,
		Lum_Selection_0,
		Lum_Selection_1,
		Lum_Selection_2,
		Lum_Selection_3,
	}
}
