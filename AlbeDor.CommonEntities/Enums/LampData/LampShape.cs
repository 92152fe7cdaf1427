using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums.LampData
{
	/// <summary>
	/// Dot is 0 and the default. Model3D is described as "ImportModel", so its display key differs
	/// from its member name.
	/// </summary>
	public enum LampShape
	{
		/// <summary>
		/// Display this value in combo box
		/// </summary>
		[Description("Dot")]
		Dot,

		/// <summary>
		/// Display this value in combo box
		/// </summary>
		[Description("Line")]
		Line,

		/// <summary>
		/// Display this value in combo box
		/// </summary>
		[Description("Tube")]
		Tube,

		/// <summary>
		/// Display this value in combo box
		/// </summary>
		[Description("Round")]
		Round,

		/// <summary>
		/// Display this value in combo box
		/// </summary>
		[Description("Square")]
		Square,

		/// <summary>
		/// Display this value in combo box
		/// </summary>
		[Description("ImportModel")]
		Model3D
	}
}
