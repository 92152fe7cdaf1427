namespace AlbeDor.CommonEntities.Enums
{
	/// <summary>
	/// <para>LumShapes:</para>
	/// <para>Point - точечный излучательный элемент</para>
	/// <para>RectangularBox - излучающий прямоугольный параллелепипед</para>
	/// <para>Sphere - излучающая сфера</para>
	/// <para>VerticalCylinder - излучающий цилиндр вертикальный</para>
	/// <para>HorizontalCylinder - излучающий цилиндр горизонтальный</para>
	/// <para>EllipticDisk - излучающий эллиптический диск</para>
	/// </summary>
	public enum LumShapes : byte
	{
		Point,
		RectangularBox,
		Sphere,
		VerticalCylinder,
		HorizontalCylinder,
		EllipticDisk,
		Ellipsoid,
		/// <summary>
		/// OtherShape 99 and Unknown 100 sit apart from the consecutive shapes 0 to 6, leaving 7
		/// onwards free.
		/// </summary>
		OtherShape = 99,
		Unknown = 100
	}
}
