namespace AlbeDor.CommonEntities.Enums;

/// <summary>
/// Fourteen layouts, 0 to 13, the rest being other names of these; OnePane is the default.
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
	One = OnePane,
	OnePerspective = OnePane,
	SingleMaximized = OnePane,
	Left = OnePane,
	Four = FourPanes,
	fourViews = FourPanes,
	TwoHorisontal = TwoPanesHorizontal,
	two2DScene1HorizontalSplit = TwoPanesHorizontal,
	TwoVertical = TwoPanesVertical,
	two2DScene1VerticalSplit = TwoPanesVertical,
	threeViewsRotated = TreePanes2Top,
	threeViewsLeftRotatedSplit = TreePanes2Left,
	threeViewsRightRotatedSplit = TreePanes2Right,
	multiView2D3DHorizontalSplit = FourPanes3Top,
	multiView2D3DVerticalSplit = FourPanes3Left,
	MultiView2D = FourPanes3Bottom,
}
