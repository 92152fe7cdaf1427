/*
 * Builds the GizmoArgs that give a gizmo its position, orientation, size and extra handle data for
 * the current selection. The constructor fills a table that maps each manipulation type and
 * reference system to a builder method. GetParameters first stores the object under the gizmo,
 * then reads the current room's reference system and runs the matching builder. The translate,
 * rotate and scale builders read that stored object, so it must be set before they run; the
 * cluster builders read the selection instead. Scale and all four cluster manipulations map every
 * reference system to one builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Rooms;

namespace AlbeDor.Model.Tools
{
	public class GizmoParametersPreparer
	{
		/// <summary>
		/// Two-level lookup: the outer key is the manipulation type, the inner key is the reference
		/// system, and the value builds the arguments on demand.
		/// </summary>
		private readonly Dictionary<ManipulationTypes, Dictionary<ReferenceSystems, Func<GizmoArgs>>> _funcDict;
		private readonly ISelection _selection;
		private readonly IRoomManager _roomManager;
		/// <summary>
		/// Replaced on every GetParameters call and read by the translate-based builders; it may be
		/// null when nothing is passed and the selection has no transformation objects.
		/// </summary>
		private LCSceneObject? _sceneObjectUnderGizmo;

		public GizmoParametersPreparer(ISelection selection, IRoomManager roomManager)
		{
			_selection = selection ?? throw new ArgumentNullException(nameof(selection));
			_roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
			_funcDict = new();
			_funcDict[ManipulationTypes.Translate] = new();
			_funcDict[ManipulationTypes.Rotate] = new();
			// This manipulation gets an empty inner table, so GetParameters throws for it in any
			// reference system.
			_funcDict[ManipulationTypes.TranslationWithRotation] = new();
			_funcDict[ManipulationTypes.Scale] = new();
			_funcDict[ManipulationTypes.ClusterDimension] = new();
			_funcDict[ManipulationTypes.ClusterScale] = new();
			_funcDict[ManipulationTypes.ClusterRadius] = new();
			_funcDict[ManipulationTypes.ClusterAngle] = new();

			_funcDict[ManipulationTypes.Translate][ReferenceSystems.Local] = LocalTranslate;
			_funcDict[ManipulationTypes.Translate][ReferenceSystems.Parent] = ParentTranslate;
			_funcDict[ManipulationTypes.Translate][ReferenceSystems.World] = WorldTranslate;

			_funcDict[ManipulationTypes.Rotate][ReferenceSystems.Local] = LocalRotate;
			_funcDict[ManipulationTypes.Rotate][ReferenceSystems.Parent] = ParentRotate;
			_funcDict[ManipulationTypes.Rotate][ReferenceSystems.World] = WorldRotate;

			_funcDict[ManipulationTypes.Scale][ReferenceSystems.Local] = LocalScale;
			// Scale ignores the reference system and always uses the local orientation and scale.
			_funcDict[ManipulationTypes.Scale][ReferenceSystems.Parent] = LocalScale;
			_funcDict[ManipulationTypes.Scale][ReferenceSystems.World] = LocalScale;

			_funcDict[ManipulationTypes.ClusterDimension][ReferenceSystems.Local] = DimensionsLocal;
			_funcDict[ManipulationTypes.ClusterDimension][ReferenceSystems.Parent] = DimensionsLocal;
			_funcDict[ManipulationTypes.ClusterDimension][ReferenceSystems.World] = DimensionsLocal;

			_funcDict[ManipulationTypes.ClusterScale][ReferenceSystems.Local] = SizeLocal;
			_funcDict[ManipulationTypes.ClusterScale][ReferenceSystems.Parent] = SizeLocal;
			_funcDict[ManipulationTypes.ClusterScale][ReferenceSystems.World] = SizeLocal;

			_funcDict[ManipulationTypes.ClusterRadius][ReferenceSystems.Local] = RadiusLocal;
			_funcDict[ManipulationTypes.ClusterRadius][ReferenceSystems.Parent] = RadiusLocal;
			_funcDict[ManipulationTypes.ClusterRadius][ReferenceSystems.World] = RadiusLocal;

			_funcDict[ManipulationTypes.ClusterAngle][ReferenceSystems.Local] = AngleLocal;
			_funcDict[ManipulationTypes.ClusterAngle][ReferenceSystems.Parent] = AngleLocal;
			_funcDict[ManipulationTypes.ClusterAngle][ReferenceSystems.World] = AngleLocal;
		}

		public GizmoArgs GetParameters(ManipulationTypes gt, LCSceneObject? sceneObjectUnderGizmo)
		{
			// An explicitly passed object takes priority over the selection's first transformation
			// object.
			_sceneObjectUnderGizmo = sceneObjectUnderGizmo ?? _selection.TransformationObjects.FirstOrDefault();
			var referenceSystem = _roomManager.CurrentRoom.RoomState.ReferenceSystem;
			// Throws when either the manipulation type or the room's reference system has no
			// registered builder.
			if (!_funcDict.ContainsKey(gt) || !_funcDict[gt].ContainsKey(referenceSystem))
			{
				throw new Exception("Unsupported parameters in GizmoParametersPreparer");
			}
			return _funcDict[gt][referenceSystem].Invoke();
		}

		private GizmoArgs LocalTranslate()
		{
			Transforms transforms;
			// The selection transforms are used only when the room centers on the selection and
			// the pivot is not selected; otherwise the pivot's global transforms are used.
			if (_roomManager.CurrentRoom.RoomState.TransformationCenter == TransformationCenterTypes.CenterSelection && !_roomManager.CurrentRoom.RoomState.IsPivotSelected)
			{
				transforms = _sceneObjectUnderGizmo.GetSelectionTransforms();
			}
			else
			{
				transforms = _sceneObjectUnderGizmo.GetPivotGlobalTransforms();
			}
			// Unlike the parent and world builders, this one passes the object's scale and sets
			// both flags to true.
			return new GizmoArgs(transforms.Position, transforms.Orientation, transforms.Scale, true, true);
		}

		private GizmoArgs ParentTranslate()
		{
			// A root object with no parent falls back to the identity orientation, which gives
			// world-aligned axes.
			var parentOrientation = _sceneObjectUnderGizmo.Parent?.GetPivotGlobalTransforms().Orientation ?? Quaternion.Identity;
			Vector3 position;
			if (_roomManager.CurrentRoom.RoomState.TransformationCenter == TransformationCenterTypes.CenterSelection && !_roomManager.CurrentRoom.RoomState.IsPivotSelected)
			{
				position = _sceneObjectUnderGizmo.GetSelectionTransforms().Position;
			}
			else
			{
				position = _sceneObjectUnderGizmo.GetPivotGlobalTransforms().Position;
			}
			return new GizmoArgs(position, parentOrientation, false, false);
		}

		private GizmoArgs WorldTranslate()
		{
			if (_roomManager.CurrentRoom.RoomState.TransformationCenter == TransformationCenterTypes.CenterSelection && !_roomManager.CurrentRoom.RoomState.IsPivotSelected)
			{
				// In world space the gizmo is always axis-aligned; when centering on the selection
				// it uses the whole selection's center rather than the single object's transforms.
				return new GizmoArgs(_selection.GetCenter(), Quaternion.Identity, false, false);
			}
			return new GizmoArgs(_sceneObjectUnderGizmo.GetPivotGlobalTransforms().Position, Quaternion.Identity, false, false);
		}

		/// <summary>
		/// Rotation places and orients the gizmo exactly as translation does in the same reference
		/// system.
		/// </summary>
		private GizmoArgs LocalRotate() => LocalTranslate();

		private GizmoArgs ParentRotate() => ParentTranslate();

		private GizmoArgs WorldRotate() => WorldTranslate();

		private GizmoArgs WorldScale() => WorldTranslate();

		private GizmoArgs ParentScale() => ParentTranslate();

		private GizmoArgs LocalScale() => LocalTranslate();

		private GizmoArgs DimensionsLocal()
		{
			// Dimension handles depend on what is selected; anything other than a cluster or a
			// standalone object falls back to the selection's overall bounds.
			switch (_selection.Type)
			{
				case SelectionType.Cluster:
					var cluster = _selection.GetSingleObject<LCCartesianCluster>();
					// Only Cartesian clusters are accepted here; a selected cluster of another
					// type throws.
					if (cluster == null)
					{
						throw new Exception("Unsuported cluster type");
					}					
					return GetClusterDimensionsLocalArgs(cluster);
				case SelectionType.StandaloneSceneObject:
					var sceneObject = _selection.GetSingleObject<LCSceneObject>();
					var transforms = sceneObject.GetSelectionTransforms();
					// The last argument is half the scale, e.g. a scale of (2,4,6) gives an offset
					// of (1,2,3).
					return new GizmoArgs(transforms.Position, transforms.Orientation, transforms.Scale, false, false, transforms.Scale / 2f);
				default:
					return GetDefaultArgs();
			}
		}

		/// <summary>
		/// The gizmo takes the cluster's oriented pivot and total size, and its offset comes from
		/// the first instance, so an empty or null instance list throws.
		/// </summary>
		private static GizmoArgs GetClusterDimensionsLocalArgs(LCBaseCluster cluster)
		{
			var orientation = cluster.OrientationWithPivot;
			var position = cluster.GetSelectionTransforms().Position;
			var instances = cluster.GetInstances();
			if (instances == null || !instances.Any())
			{
				throw new Exception("Cluster is empty");
			}
			// Half of the first instance's size, e.g. an instance size of (1,1,2) gives
			// (0.5,0.5,1).
			var unitOffset = instances[0].GetSize() * 0.5f;
			return new GizmoArgs(position, orientation, cluster.GetSize(), false, false, unitOffset);
		}

		/// <summary>
		/// Uses the combined center, orientation and size of the whole selection, with half the
		/// size as the offset.
		/// </summary>
		private GizmoArgs GetDefaultArgs() => new(_selection.GetCenter(), _selection.GetTransforms.Orientation, _selection.GetSize(), false, false, _selection.GetSize() / 2f);

		private GizmoArgs SizeLocal()
		{
			if (_selection.Type != SelectionType.Cluster)
			{
				// Non-cluster selections get the default scale arguments.
				return ScaleGizmoArgs.Default();
			}
			var cluster = _selection.GetSingleObject<LCCartesianCluster>();
			var orientation = cluster.OrientationWithPivot;
			var position = cluster.GetSelectionTransforms().Position;
			// An axis handle is enabled only when the cluster's Dimensions component on that axis
			// exceeds 1, e.g. (3,1,2) enables X and Z but not Y.
			var isXEnabled = cluster.Dimensions.X > 1;
			var isYEnabled = cluster.Dimensions.Y > 1;
			var isZEnabled = cluster.Dimensions.Z > 1;
			return new ScaleGizmoArgs(position, orientation, cluster.GetSize(), cluster.GetMinSize(), isXEnabled, isYEnabled, isZEnabled);
		}

		private GizmoArgs RadiusLocal()
		{
			if (_selection.Type != SelectionType.Cluster)
			{
				return GizmoArgs.Default();
			}
			// Any cluster type is read through the base type, and its minimum size is passed as
			// the last argument.
			var cluster = _selection.GetSingleObject<LCBaseCluster>();
			return new GizmoArgs(
				cluster.PositionWithPivot,
				cluster.OrientationWithPivot,
				cluster.GetSize(),
				false,
				false,
				cluster.GetMinSize());
		}

		private GizmoArgs AngleLocal()
		{
			if (_selection.Type != SelectionType.Cluster)
			{
				return GizmoArgs.Default();
			}
			// Angle handles need a radial cluster's start and sweep angles; any other cluster type
			// throws.
			var cluster = _selection.GetSingleObject<LCRadialCluster>();
			if (cluster == null)
			{
				throw new Exception("Unsuported cluster type");
			}
			return new RadialGizmoArgs(cluster.PositionWithPivot, cluster.OrientationWithPivot, cluster.GetSize(), cluster.StartAngle, cluster.SweepAngle, false);
		}
	}
}
