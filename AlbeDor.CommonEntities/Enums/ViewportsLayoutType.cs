namespace AlbeDor.CommonEntities.Enums;

/// <summary>
/// Fourteen layouts, 0 to 13; OnePane is the default.
/// </summary>
public enum ViewportsLayoutType : byte
{
	OnePane,
	FourPanes,
	TwoPanesHorizontal,
	TwoPanesVertical,
	TreePanes2Top,
	TreePanes2Left,
	TreePanes2Bottom,
	TreePanes2Right,
	FourPanes3Top,
	FourPanes3Left,
	FourPanes3Bottom,
	FourPanes3Right,
	SingleScene2D,
	SingleInformationAndMesh,
}
