/*
 * Byte-backed primitive topologies, with None (0) meaning no topology.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum PrimitiveTypes : byte
{
	None,
	PointList,
	LineList,
	TriangleList,
	TriangleStrip
}
