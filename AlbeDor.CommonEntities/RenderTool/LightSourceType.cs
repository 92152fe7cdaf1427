/*
 * Byte-backed light source kinds: DirectView (0) or Spot (1).
 */
namespace AlbeDor.CommonEntities.RenderTool;

public enum LightSourceType : byte
{
	DirectView,
	Spot
}
