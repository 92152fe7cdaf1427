/*
 * Fill styles; only the first three carry Description keys, and HiddenLine and Textured have none.
 */
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums;

public enum FillMode : byte
{
	[Description("FillMode_Solid")]
	Solid,
	[Description("FillMode_Wireframe")]
	Wireframe,
	[Description("FillMode_SolidAndWireframe")]
	SolidAndWireframe,
	HiddenLine,
	Textured,
}
