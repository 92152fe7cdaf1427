/*
 * Luminaire values: intensity, inner and outer angles, four jagged float LOD tables and integer
 * dims.
 */
using System.Numerics;

namespace AlbeDor.CommonEntities.Drawable
{
	public struct LumData
	{
		public float intensity;
		public float innerAngle;
		public float outerAngle;

		public float[][] LOD1;
		public float[][] LOD2;
		public float[][] LOD3;
		public float[][] LOD4;
		public int[][] dims;
	}
}
