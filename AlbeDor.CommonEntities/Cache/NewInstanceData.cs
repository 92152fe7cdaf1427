/*
 * Per-instance scene data in two forms. NewInstanceData is a class that holds an instance's
 * transform, bounds, mesh and material ids, and its flags as bools. ShaderInstanceData is a struct
 * that stores the same flags as 0 or 1 floats next to the transform and the indices. It can be
 * built from another ShaderInstanceData, from InstanceData or from NewInstanceData.
 * CopyChangedFieldsFromInstanceData then refreshes only part of it, and Cleanup resets a slot to
 * an empty state.
 */
using AlbeDor.CommonEntities.RenderTool;
using System.Numerics;

namespace AlbeDor.CommonEntities.Cache;

public class NewInstanceData
{
	public readonly int Id;
	public Matrix4x4 Transform;
	public Quaternion Orientation;
	public readonly AlbeDor.Mathematics.BoundingBox BoundingBox;
	public bool Visible;
	public readonly bool Pickable;
	public readonly bool Illuminable;
	public bool Selected;
	public bool Highlighted;
	public readonly bool Transparent;
	/// <summary>
	/// Set to 0 in the constructor and readonly, so on this class it stays 0.
	/// </summary>
	public readonly int InstanceIndex;
	/// <summary>
	/// Starts at 0. This field and SelectionIndex are the indices that
	/// CopyChangedFieldsFromInstanceData copies into the struct.
	/// </summary>
	public int LightSourceColorIndex;
	public int SelectionIndex;
	public readonly int MeshId;
	public readonly int MaterialId;

	/// <summary>
	/// Unlike the other fields, InstanceIndex, LightSourceColorIndex and SelectionIndex start at 0
	/// and don't come from the arguments.
	/// </summary>
	public NewInstanceData(int id, Matrix4x4 transform, Quaternion orientation, AlbeDor.Mathematics.BoundingBox boundingBox, int meshId, int materialId, bool visible, bool pickable, bool illuminable, bool selected, bool highlighted, bool transparent)
	{
		Id = id;
		Transform = transform;
		Orientation = orientation;
		BoundingBox = boundingBox;
		MeshId = meshId;
		MaterialId = materialId;
		Visible = visible;
		Pickable = pickable;
		Illuminable = illuminable;
		Selected = selected;
		Highlighted = highlighted;
		Transparent = transparent;
		InstanceIndex = 0;
		LightSourceColorIndex = 0;
		SelectionIndex = 0;
	}
}

public struct ShaderInstanceData
{
	public Matrix4x4 Transform;

	public Quaternion Orientation;

	public float InstanceIndex;

	public float LightSourceColorIndex;

	public float SelectionIndex;

	public float Visible;

	public float Illuminable;

	public float Selected;

	public float Highlighted;

	public float Transparent;

	public Vector3 Position;

	public Vector3 Scale;

	public ShaderInstanceData(ShaderInstanceData shaderInstanceData)
	{
		Transform = shaderInstanceData.Transform;
		Orientation = shaderInstanceData.Orientation;
		InstanceIndex = shaderInstanceData.InstanceIndex;
		LightSourceColorIndex = shaderInstanceData.LightSourceColorIndex;
		SelectionIndex = shaderInstanceData.SelectionIndex;
		Visible = shaderInstanceData.Visible;
		Illuminable = shaderInstanceData.Illuminable;
		Selected = shaderInstanceData.Selected;
		Highlighted = shaderInstanceData.Highlighted;
		Transparent = shaderInstanceData.Transparent;
		Position = shaderInstanceData.Position;
		Scale = shaderInstanceData.Scale;
	}

	/// <summary>
	/// Empty-slot state: InstanceIndex and LightSourceColorIndex become -1 and not 0, every flag
	/// becomes 0, both rotations become identity, and Scale becomes zero.
	/// </summary>
	public void Cleanup()
	{
		Transform = Matrix4x4.Identity;
		Orientation = Quaternion.Identity;
		InstanceIndex = -1f;
		LightSourceColorIndex = -1f;
		SelectionIndex = 0f;
		Visible = 0f;
		Illuminable = 0f;
		Selected = 0f;
		Highlighted = 0f;
		Transparent = 0f;
		Position = Vector3.Zero;
		Scale = Vector3.Zero;
	}

	public ShaderInstanceData(InstanceData instanceData)
	{
		Transform = instanceData.Transform;
		Orientation = instanceData.Orientation;
		InstanceIndex = instanceData.InstanceIndex;
		LightSourceColorIndex = instanceData.LightSourceColorIndex;
		SelectionIndex = instanceData.SelectionIndex;
		// Each bool flag is mapped to 1f when true and to 0f when false.
		Visible = (instanceData.Visible ? 1f : 0f);
		Illuminable = (instanceData.Illuminable ? 1f : 0f);
		Selected = (instanceData.Selected ? 1f : 0f);
		Highlighted = (instanceData.Highlighted ? 1f : 0f);
		Transparent = (instanceData.Transparent ? 1f : 0f);
		Position = instanceData.Position;
		Scale = instanceData.Scale;
	}

	public ShaderInstanceData(NewInstanceData instanceData)
	{
		Transform = instanceData.Transform;
		Orientation = instanceData.Orientation;
		InstanceIndex = instanceData.InstanceIndex;
		LightSourceColorIndex = instanceData.LightSourceColorIndex;
		SelectionIndex = instanceData.SelectionIndex;
		Visible = (instanceData.Visible ? 1f : 0f);
		Illuminable = (instanceData.Illuminable ? 1f : 0f);
		Selected = (instanceData.Selected ? 1f : 0f);
		Highlighted = (instanceData.Highlighted ? 1f : 0f);
		Transparent = (instanceData.Transparent ? 1f : 0f);
		// NewInstanceData has no position or scale, so these default to the origin and to a unit
		// scale.
		Position = Vector3.Zero;
		Scale = Vector3.One;
	}

	/// <summary>
	/// Selected, Highlighted, Transparent, InstanceIndex, Position and Scale keep their current
	/// values.
	/// </summary>
	public void CopyChangedFieldsFromInstanceData(NewInstanceData instanceData)
	{
		Transform = instanceData.Transform;
		Orientation = instanceData.Orientation;
		// This is the same true-to-1f mapping as in the constructors, written with a negation.
		Visible = ((!instanceData.Visible) ? 0f : 1f);
		Illuminable = ((!instanceData.Illuminable) ? 0f : 1f);
		LightSourceColorIndex = instanceData.LightSourceColorIndex;
		SelectionIndex = instanceData.SelectionIndex;
	}
}
