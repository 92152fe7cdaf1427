/*
 * Mesh helpers that copy float arrays and turn the per-vertex arrays of an LCMeshLod into a list
 * of vertex attributes and an interleaved float vertex buffer. BuildVertexFormat lists only the
 * attributes whose arrays are non-empty. BuildVertexBuffer writes a fixed 15-float layout for
 * every vertex, whichever arrays are empty.
 */
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.CommonEntities.Cache;

internal static class MeshHelper
{
	/// <summary>
	/// Floats per vertex in BuildVertexBuffer: position 4, colour 4, normal 4, texture coordinate 2
	/// and colour index 1.
	/// </summary>
	private const int MaxMeshBlock = 15;

	internal static float[] GetCopy(this float[] array)
	{
		float[] destinationArray = new float[array.Length];
		// Buffer.BlockCopy counts bytes, so the element count is multiplied by 4, the size of a
		// float.
		Buffer.BlockCopy(array, 0, destinationArray, 0, array.Length * 4);
		return destinationArray;
	}

	/// <summary>
	/// The order of the checks sets the order of the list; for example, a mesh with only positions
	/// and normals gives [Position, Normal].
	/// </summary>
	internal static List<VertexFormatItem> BuildVertexFormat(this LCMeshLod mesh)
	{
		List<VertexFormatItem> VertexFormat = new(20);
		if (mesh.Positions.Length != 0)
			VertexFormat.Add(VertexFormatItem.Position);
		if (mesh.Colors.Length != 0)
			VertexFormat.Add(VertexFormatItem.Color);

		if (mesh.Normals.Length != 0)
			VertexFormat.Add(VertexFormatItem.Normal);
		if (mesh.Tangents.Length != 0)
			VertexFormat.Add(VertexFormatItem.Tangent);
		if (mesh.Bitangents.Length != 0)
			VertexFormat.Add(VertexFormatItem.Bitangent);

		if (mesh.TextureCoordinates.Length != 0)
			VertexFormat.Add(VertexFormatItem.TextureCoordinate);
		if (mesh.ColorIndices.Length != 0)
			VertexFormat.Add(VertexFormatItem.ColorIndex);

		return VertexFormat;
	}

	internal static float[] BuildVertexBuffer(this LCMeshLod mesh)
	{
		// The vertex count comes from Positions, and the colour, normal, texture-coordinate and
		// colour-index arrays are read at the same indices, so each must be at least that long.
		// Vertex i starts at float 15 * i, so vertex 2 starts at float 30.
		float[] VBuffer = new float[mesh.Positions.Length * MaxMeshBlock];
		int vBufferIndex = 0;
		for (int i = 0; i < mesh.Positions.Length; ++i)
		{
			VBuffer[vBufferIndex++] = mesh.Positions[i].X;
			VBuffer[vBufferIndex++] = mesh.Positions[i].Y;
			VBuffer[vBufferIndex++] = mesh.Positions[i].Z;
			// Positions are written with a fourth component of 1.
			VBuffer[vBufferIndex++] = 1f;
			VBuffer[vBufferIndex++] = mesh.Colors[i].X;
			VBuffer[vBufferIndex++] = mesh.Colors[i].Y;
			VBuffer[vBufferIndex++] = mesh.Colors[i].Z;
			VBuffer[vBufferIndex++] = mesh.Colors[i].W;
			VBuffer[vBufferIndex++] = mesh.Normals[i].X;
			VBuffer[vBufferIndex++] = mesh.Normals[i].Y;
			VBuffer[vBufferIndex++] = mesh.Normals[i].Z;
			// Normals are also padded to four floats with 1.
			VBuffer[vBufferIndex++] = 1f;
			VBuffer[vBufferIndex++] = mesh.TextureCoordinates[i].X;
			VBuffer[vBufferIndex++] = mesh.TextureCoordinates[i].Y;
			// The integer colour index is stored as a float in the last slot.
			VBuffer[vBufferIndex++] = mesh.ColorIndices[i];
		}
		return VBuffer;
	}

	/// <summary>
	/// Each overload writes its components at index and moves index past them; the Vector3 overload
	/// adds a trailing 1, like the position and normal writes above.
	/// </summary>
	private static void SetBuff(ref float[] buff, ref int index, Vector3 v)
	{
		buff[index++] = v.X;
		buff[index++] = v.Y;
		buff[index++] = v.Z;
		buff[index++] = 1f;
	}

	private static void SetBuff(ref float[] buff, ref int index, Vector4 v)
	{
		buff[index++] = v.X;
		buff[index++] = v.Y;
		buff[index++] = v.Z;
		buff[index++] = v.W;
	}

	private static void SetBuff(ref float[] buff, ref int index, Vector2 v)
	{
		buff[index++] = v.X;
		buff[index++] = v.Y;
	}

	private static void SetBuff(ref float[] buff, ref int index, int v)
	{
		buff[index++] = v;
	}
}
