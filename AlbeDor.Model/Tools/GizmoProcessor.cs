/*
 * Turns transform-gizmo output into undoable history commands that move, rotate, rescale,
 * re-dimension or re-angle the current selection. The constructor fills a two-level lookup from
 * manipulation type and reference system to a handler, and ProcessGizmoOut stamps the type onto
 * the arguments and calls the matching handler. Handlers read the current room's state (whether
 * the pivot is selected, and the transformation center), the selection's transformation objects
 * and the per-object initial values carried in the arguments. They compute new local transforms
 * and submit them to HistoryCommandBuilder.Current, usually as one batch per gizmo event. Only
 * translate and rotate vary with the reference system; every other type maps all three systems to
 * one handler.
 */
namespace AlbeDor.Model.Tools
{
    using AlbeDor.CommonEntities;
    using AlbeDor.CommonEntities.Enums;
    using AlbeDor.Mathematics;
    using AlbeDor.Model.Entities.Base;
    using AlbeDor.Model.Entities.Drawable;
    using AlbeDor.Model.Entities.Nondrawable;
    using AlbeDor.Model.Entities.Nondrawable.Cluster;
    using AlbeDor.Model.Enums;
    using AlbeDor.Model.LT;
    using AlbeDor.Model.Rooms;
    using AlbeDor.Model.Services.CommandBuilder;
    using AlbeDor.UI.Strings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;

    /// <summary>
    /// Stateless apart from the injected services and the dispatch table, so the same instance
    /// serves every gizmo event; each handler rebuilds its result from the arguments and the live
    /// selection.
    /// </summary>
    public class GizmoProcessor : IGizmoProcessor
    {
        /// <summary>
        /// Dispatch table filled once in the constructor; a type/system pair with no entry makes
        /// ProcessGizmoOut throw instead of silently ignoring the event.
        /// </summary>
        private readonly Dictionary<ManipulationTypes, Dictionary<ReferenceSystems, Action<ManipulationArgs>>> _actDict;
        private readonly ISelection _selection;
        private readonly ILayerManager _layerManager;
        /// <summary>
        /// Main 3D view tree, fetched once at construction; it is only passed to new Cartesian
        /// clusters in CreateCartesianCluster.
        /// </summary>
        private readonly SceneManager _logicalTree;
        private readonly IRoomManager _roomManager;

        public GizmoProcessor(
            ISelection selection,
            ILayerManager layerManager,
            ILogicalTreeService logicalTreeService,
            IRoomManager roomManager)
        {
            this._selection = selection ?? throw new ArgumentNullException(nameof(selection));
            this._layerManager = layerManager ?? throw new ArgumentNullException(nameof(layerManager));
            this._roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            // Checked separately because the service is not stored: it is dereferenced at once to
            // fetch the tree.
            if (logicalTreeService == null)
            {
                throw new ArgumentNullException(nameof(logicalTreeService));
            }
            this._logicalTree = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);

            _actDict = new Dictionary<ManipulationTypes, Dictionary<ReferenceSystems, Action<ManipulationArgs>>>();
            // Every inner dictionary must exist before the indexer assignments below, which would
            // otherwise throw KeyNotFoundException.
            _actDict[ManipulationTypes.ClusterDimension] = new Dictionary<ReferenceSystems, Action<ManipulationArgs>>();
            _actDict[ManipulationTypes.ClusterScale] = new Dictionary<ReferenceSystems, Action<ManipulationArgs>>();
            _actDict[ManipulationTypes.RoomSizeChange] = new Dictionary<ReferenceSystems, Action<ManipulationArgs>>();
            _actDict[ManipulationTypes.ClusterAngle] = new Dictionary<ReferenceSystems, Action<ManipulationArgs>>();
            _actDict[ManipulationTypes.Rotate] = new Dictionary<ReferenceSystems, Action<ManipulationArgs>>();
            _actDict[ManipulationTypes.Translate] = new Dictionary<ReferenceSystems, Action<ManipulationArgs>>();
            _actDict[ManipulationTypes.Scale] = new Dictionary<ReferenceSystems, Action<ManipulationArgs>>();

            // Dimensions
            _actDict[ManipulationTypes.ClusterDimension][ReferenceSystems.Local] = LocalDimension;
            // All three systems share LocalDimension, so dimension edits ignore the room's
            // reference system.
            _actDict[ManipulationTypes.ClusterDimension][ReferenceSystems.World] = LocalDimension;
            _actDict[ManipulationTypes.ClusterDimension][ReferenceSystems.Parent] = LocalDimension;

            // Cluster Resize
            _actDict[ManipulationTypes.ClusterScale][ReferenceSystems.Local] = LocalSizeChange;
            // RoomSizeChange below reuses this handler, which requires a Cluster selection even
            // for room size changes.
            _actDict[ManipulationTypes.ClusterScale][ReferenceSystems.World] = LocalSizeChange;
            _actDict[ManipulationTypes.ClusterScale][ReferenceSystems.Parent] = LocalSizeChange;

            // Room Size Change
            _actDict[ManipulationTypes.RoomSizeChange][ReferenceSystems.Local] = LocalSizeChange;
            _actDict[ManipulationTypes.RoomSizeChange][ReferenceSystems.World] = LocalSizeChange;
            _actDict[ManipulationTypes.RoomSizeChange][ReferenceSystems.Parent] = LocalSizeChange;

            // Cluster Angles Change
            _actDict[ManipulationTypes.ClusterAngle][ReferenceSystems.Local] = AnglesChange;
            _actDict[ManipulationTypes.ClusterAngle][ReferenceSystems.World] = AnglesChange;
            _actDict[ManipulationTypes.ClusterAngle][ReferenceSystems.Parent] = AnglesChange;

            // Move Translation
            _actDict[ManipulationTypes.Translate][ReferenceSystems.Local] = LocalTranslate;
            // Translation is the first of two types whose handler depends on the reference system;
            // each one then branches again on whether the pivot is selected.
            _actDict[ManipulationTypes.Translate][ReferenceSystems.World] = WorldTranslate;
            _actDict[ManipulationTypes.Translate][ReferenceSystems.Parent] = ParentTranslate;

            // Scale
            _actDict[ManipulationTypes.Scale][ReferenceSystems.Local] = LocalScale;
            // Scale always goes to LocalScale, so the gizmo delta is measured in the gizmo's
            // initial frame whatever system is active.
            _actDict[ManipulationTypes.Scale][ReferenceSystems.World] = LocalScale;
            _actDict[ManipulationTypes.Scale][ReferenceSystems.Parent] = LocalScale;

            // Rotation
            _actDict[ManipulationTypes.Rotate][ReferenceSystems.Local] = LocalRotate;
            // Rotation branches on the reference system, the pivot selection and the
            // transformation center, giving nine paths.
            _actDict[ManipulationTypes.Rotate][ReferenceSystems.World] = WorldRotate;
            _actDict[ManipulationTypes.Rotate][ReferenceSystems.Parent] = ParentRotate;
        }

        /// <summary>
        /// Takes the reference system from the current room, so a room must be current before gizmo
        /// events arrive.
        /// </summary>
        public void ProcessGizmoOut(ManipulationTypes manipulationType, ManipulationArgs args)
        {
            ProcessGizmoOut(manipulationType, args, _roomManager.CurrentRoom.RoomState.ReferenceSystem);
        }

        public void ProcessGizmoOut(ManipulationTypes manipulationType, ManipulationArgs args, ReferenceSystems referenceSystem)
        {
            // Mutates the caller's args so handlers and later consumers see which manipulation
            // produced them.
            args.ManipulationType = manipulationType;

            // Only pairs not registered in the constructor reach this throw.
            if (!_actDict.ContainsKey(manipulationType) || !_actDict[manipulationType].ContainsKey(referenceSystem))
            {
                throw new Exception("Unsupported parameters in ProcessGizmoOut");
            }

            _actDict[manipulationType][referenceSystem](args);
        }

        /// <summary>
        /// World translation: the pivot-selected branch moves the pivot alone and leaves the object
        /// in place; the other branch moves the object with its pivot.
        /// </summary>
        private void WorldTranslate(ManipulationArgs args)
        {
            if (_roomManager.CurrentRoom.RoomState.IsPivotSelected)
            {
                // Incremental delta between successive gizmo events. On the first event there is
                // no previous value, so the delta is zero and nothing moves. Example: previous
                // (1,0,0), new (3,0,0) gives (2,0,0).
                var delta = args.GizmoPreviousValue == null ? Vector3.Zero : args.GizmoNewValue.Position - args.GizmoPreviousValue.Position;
                WorldPivotTranslate(delta, _selection.TransformationObjects);
            }
            else
            {
                WorldObjectTranslate(args);
            }
        }

        /// <summary>
        /// Moves each object's pivot by a world-space delta and re-expresses the object relative to
        /// the moved pivot so the object stays where it is in the world.
        /// </summary>
        private void WorldPivotTranslate(Vector3 delta, List<LCSceneObject> transformationObjects)
        {
            var newState = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>();
            foreach (var sceneObject in transformationObjects)
            {
                var parentGlobalTransformations = sceneObject.GetParentGlobalTransformation();
                // Clearing the translation leaves only rotation and scale, so the inverse maps a
                // direction vector instead of a point.
                parentGlobalTransformations.Position = Vector3.Zero;
                // Converts the world delta into the parent's axes and adds it to the pivot's
                // parent-space position; for an unrotated, unscaled parent the delta passes
                // through unchanged.
                var newObjPosition = sceneObject.PivotPoint.Position + Vector3.Transform(delta, LCMath.Inverse(parentGlobalTransformations.GetMatrix()));
                // The pivot keeps its orientation but its scale is reset to one.
                var newPivotTransforms = new Transforms(newObjPosition, sceneObject.PivotPoint.Orientation, Vector3.One);
                var oldGlobalPivot = sceneObject.GetPivotGlobalTransforms();
                // The new world pivot is the old one shifted by the same world delta, keeping its
                // orientation and scale.
                var newPivotPosition = oldGlobalPivot.Position + delta;
                var newGlobalPivot = new Transforms(newPivotPosition, oldGlobalPivot.Orientation, oldGlobalPivot.Scale);
                // The object's unchanged world position measured from the moved pivot gives its
                // new pivot-local position, which cancels the pivot shift.
                var newLocalPosition = TransformHelper.GetLocalPosition(sceneObject.GetGlobalTransforms().Position, newGlobalPivot);
                var newObjectTransforms = new Transforms(newLocalPosition, sceneObject.Orientation, sceneObject.Scale);
                // Tuple order is (object transforms, pivot transforms), the same order as every
                // other call to TransformObjectAndPivot here.
                newState.Add(sceneObject, new (newObjectTransforms, newPivotTransforms));
            }
            // One command for the whole selection, so a single gizmo step undoes as a unit.
            HistoryCommandBuilder.Current.TransformObjectAndPivot(newState);
        }

        /// <summary>
        /// Moves objects by writing new pivot-point transforms through MovePivotPoint, using the
        /// same parent-space conversion as WorldPivotTranslate; the object-to-pivot offset is not
        /// touched.
        /// </summary>
        private void WorldObjectTranslate(ManipulationArgs args)
        {
            var delta = args.GizmoPreviousValue == null ? Vector3.Zero : args.GizmoNewValue.Position - args.GizmoPreviousValue.Position;

            var newStates = new Dictionary<LCSceneObject, Transforms>();
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();
                parentGlobalTransformations.Position = Vector3.Zero;

                var newPosition = lcObject.PivotPoint.Position + Vector3.Transform(delta, LCMath.Inverse(parentGlobalTransformations.GetMatrix()));
                // Orientation is kept from the current pivot and scale is forced to one.
                newStates.Add(lcObject, new Transforms(newPosition, lcObject.PivotPoint.Orientation, Vector3.One));
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// Local translation. Both transformation centers end in
        /// LocalObjectTranslateByCenterSelection.
        /// </summary>
        private void LocalTranslate(ManipulationArgs args)
        {
            if (_roomManager.CurrentRoom.RoomState.IsPivotSelected)
            {
                LocalPivotTranslate(args);
                return;
            }

            switch (_roomManager.CurrentRoom.RoomState.TransformationCenter)
            {
                case TransformationCenterTypes.CenterPivot:
                    LocalObjectTranslateByCenterSelection(args);
                    break;
                default:
                    LocalObjectTranslateByCenterSelection(args);
                    break;
            }
        }

        /// <summary>
        /// Absolute rather than incremental: each event recomputes the position from the object's
        /// stored initial value, so successive events do not accumulate error.
        /// </summary>
        private void LocalObjectTranslateByCenterSelection(ManipulationArgs args)
        {
            // Measured from the gizmo's initial position. Example: initial (5,0,0), new (7,0,0)
            // gives (2,0,0). With no previous value, the new position itself is used as the delta.
            var delta = args.GizmoPreviousValue == null ? args.GizmoNewValue.Position : args.GizmoNewValue.Position - args.InitGizmoValue.Position;

            var newStates = new Dictionary<LCSceneObject, Transforms>();
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();
                parentGlobalTransformations.Position = Vector3.Zero;

                // With the parent's translation cleared, GetLocalPosition expresses the delta
                // along the parent's rotated and scaled axes.
                var localPositionDelta = TransformHelper.GetLocalPosition(delta, parentGlobalTransformations);
                // LcObjectInitValues must hold an entry for every selected object's Id, or the
                // lookup throws KeyNotFoundException.
                var newPosition = args.LcObjectInitValues[lcObject.Id].Position + localPositionDelta;
                newStates.Add(lcObject, new Transforms(newPosition, lcObject.PivotPoint.Orientation, Vector3.One));
            }

            // Skips issuing a command when the selection has no transformation objects.
            if (newStates.Any())
            {
                HistoryCommandBuilder.Current.MovePivotPoint(newStates);
            }
        }

        /// <summary>
        /// Turns the delta into world space with the gizmo's initial orientation, then into each
        /// object's initial local frame with the inverse of that object's initial orientation, and
        /// adds it to the initial position.
        /// </summary>
        private void LocalObjectTranslateByCenterPivot(ManipulationArgs args)
        {
            var delta = args.GizmoPreviousValue == null ? args.GizmoNewValue.Position : args.GizmoNewValue.Position - args.InitGizmoValue.Position;

            var newStates = new Dictionary<LCSceneObject, Transforms>();

            var parentDeltaGlobal = Vector3.Transform(delta, args.InitGizmoValue.Orientation);
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentDeltaInitObject = Vector3.Transform(parentDeltaGlobal, Quaternion.Inverse(args.LcObjectInitValues[lcObject.Id].Orientation));
                var newPosition = args.LcObjectInitValues[lcObject.Id].Position + parentDeltaInitObject;
                newStates.Add(lcObject, new Transforms(newPosition, lcObject.PivotPoint.Orientation, Vector3.One));
            }

            if (newStates.Any())
            {
                HistoryCommandBuilder.Current.MovePivotPoint(newStates);
            }
        }

        /// <summary>
        /// Pivot-only local move. The pivot position is derived absolutely from its initial value,
        /// while the object's offset is measured against a pivot placed exactly at the gizmo's new
        /// world position.
        /// </summary>
        private void LocalPivotTranslate(ManipulationArgs args)
        {
            var delta = args.GizmoPreviousValue == null ? args.GizmoNewValue.Position : args.GizmoNewValue.Position - args.InitGizmoValue.Position;

            var newState = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>();
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();
                parentGlobalTransformations.Position = Vector3.Zero;

                var localPositionDelta = TransformHelper.GetLocalPosition(delta, parentGlobalTransformations);
                var newPivotPosition = args.LcObjectInitValues[lcObject.Id].Position + localPositionDelta;
                var newObjTransforms = new Transforms(newPivotPosition, lcObject.PivotPoint.Orientation, Vector3.One);

                var oldGlobalPivot = lcObject.GetPivotGlobalTransforms();
                // Uses the gizmo position directly as the new world pivot, keeping the old pivot's
                // orientation and scale.
                var newGlobalPivot = new Transforms(args.GizmoNewValue.Position, oldGlobalPivot.Orientation, oldGlobalPivot.Scale);
                var newLocalPosition = TransformHelper.GetLocalPosition(lcObject.GetGlobalTransforms().Position, newGlobalPivot);
                var newObjectTransforms = new Transforms(newLocalPosition, lcObject.Orientation, lcObject.Scale);
                // The first tuple item is the object relative to the new pivot; the second is the
                // pivot in parent space.
                newState.Add(lcObject, new(newObjectTransforms, newObjTransforms));
            }
            HistoryCommandBuilder.Current.TransformObjectAndPivot(newState);
        }

        /// <summary>
        /// Parent translation: the pivot-selected branch moves the pivot alone; the other branch
        /// moves the object with its pivot.
        /// </summary>
        private void ParentTranslate(ManipulationArgs args)
        {
            if (_roomManager.CurrentRoom.RoomState.IsPivotSelected)
            {
                ParentPivotTranslate(args);
                return;
            }

            ParentObjectTranslate(args);
        }

        /// <summary>
        /// Incremental like WorldPivotTranslate for the pivot's parent-space position, but the
        /// object's offset is measured against a pivot at the gizmo's new position rather than the
        /// old pivot plus delta.
        /// </summary>
        private void ParentPivotTranslate(ManipulationArgs args)
        {
            var delta = args.GizmoPreviousValue == null ? Vector3.Zero : args.GizmoNewValue.Position - args.GizmoPreviousValue.Position;

            var newState = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>();
            foreach (var sceneObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = sceneObject.GetParentGlobalTransformation();
                parentGlobalTransformations.Position = Vector3.Zero;

                var newObjPosition = sceneObject.PivotPoint.Position + Vector3.Transform(delta, LCMath.Inverse(parentGlobalTransformations.GetMatrix()));
                var newPivotTransforms = new Transforms(newObjPosition, sceneObject.PivotPoint.Orientation, Vector3.One);

                var oldGlobalPivot = sceneObject.GetPivotGlobalTransforms();
                var newGlobalPivot = new Transforms(args.GizmoNewValue.Position, oldGlobalPivot.Orientation, oldGlobalPivot.Scale);
                var newLocalPosition = TransformHelper.GetLocalPosition(sceneObject.GetGlobalTransforms().Position, newGlobalPivot);
                var newObjectTransforms = new Transforms(newLocalPosition, sceneObject.Orientation, sceneObject.Scale);
                newState.Add(sceneObject, new(newObjectTransforms, newPivotTransforms));
            }
            HistoryCommandBuilder.Current.TransformObjectAndPivot(newState);
        }

        /// <summary>
        /// Same computation as WorldObjectTranslate: the world delta is mapped through the inverse
        /// parent rotation and scale and added to the current pivot position.
        /// </summary>
        private void ParentObjectTranslate(ManipulationArgs args)
        {
            var delta = args.GizmoPreviousValue == null ? Vector3.Zero : args.GizmoNewValue.Position - args.GizmoPreviousValue.Position;

            var newStates = new Dictionary<LCSceneObject, Transforms>();
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();
                parentGlobalTransformations.Position = Vector3.Zero;

                var newPosition = lcObject.PivotPoint.Position + Vector3.Transform(delta, LCMath.Inverse(parentGlobalTransformations.GetMatrix()));
                newStates.Add(lcObject, new Transforms(newPosition, lcObject.PivotPoint.Orientation, Vector3.One));
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// World rotation dispatch: pivot-only rotation, rotation about each pivot, or rotation
        /// about the selection pivot carried in args.
        /// </summary>
        private void WorldRotate(ManipulationArgs args)
        {
            if (_roomManager.CurrentRoom.RoomState.IsPivotSelected)
            {
                WorldPivotRotate(args);
                return;
            }

            switch (_roomManager.CurrentRoom.RoomState.TransformationCenter)
            {
                case TransformationCenterTypes.CenterPivot:
                    {
                        WorldObjectRotateByCenterPivot(args);
                        break;
                    }
                default:
                    {
                        WorldObjectRotateByCenterSelection(args);
                        break;
                    }
            }
        }

        /// <summary>
        /// Rotates each object in place about its own pivot, applying the gizmo's world rotation to
        /// the stored initial orientation.
        /// </summary>
        private void WorldObjectRotateByCenterPivot(ManipulationArgs args)
        {
            var newStates = new Dictionary<LCSceneObject, Transforms>();
            // Only X is tested; a NaN there leaves the selection unchanged for this event because
            // no command is issued.
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();
                // Wrapping the gizmo rotation between the inverse parent orientation and the
                // parent orientation re-expresses a world rotation in the parent's frame before it
                // is combined with the initial local orientation.
                var rotationDelta = Quaternion.Inverse(parentGlobalTransformations.Orientation) * args.GizmoNewValue.Orientation * parentGlobalTransformations.Orientation * args.LcObjectInitValues[lcObject.Id].Orientation;
                // The position stays at the current pivot position, so the objects turn without
                // moving.
                newStates.Add(lcObject, new Transforms(lcObject.PivotPoint.Position, rotationDelta, Vector3.One));
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// Orbits each object around the shared selection pivot in args, starting from its initial
        /// transform so the result is absolute for the whole drag.
        /// </summary>
        private void WorldObjectRotateByCenterSelection(ManipulationArgs args)
        {
            var newStates = new Dictionary<LCSceneObject, Transforms>();
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();

                // Initial local matrix times the parent's global matrix gives the object's initial
                // world transform under the System.Numerics row-vector convention.
                var objectGlobal = new Transforms(args.LcObjectInitValues[lcObject.Id].GetMatrix() * parentGlobalTransformations.GetMatrix());

                var pivotGlobal = args.SelectionPivot.GetTransforms();

                // The object expressed in the pivot's frame, so the rotation below turns it around
                // the pivot's origin.
                var objectPivot = TransformHelper.GetLocalTransform(objectGlobal, pivotGlobal);

                // Rotating the pivot-relative matrix moves both the object's offset from the pivot
                // and its orientation.
                var newObjOr = Matrix4x4.Transform(objectPivot.GetMatrix(), args.GizmoNewValue.Orientation);
                var newObjTr = new Transforms(newObjOr);

                // This line and the next map the rotated pivot-relative result back to world
                // orientation and position.
                var localGlOr = TransformHelper.GetOrientationInParentCoordinate(newObjTr.Orientation, pivotGlobal.Orientation);

                var localGlPos = TransformHelper.GetPositionInParentCoordinate(newObjTr.Position, pivotGlobal);

                // Converts the world result into the parent's space, which is what MovePivotPoint
                // stores; scale is written as one.
                var newObjectTransforms = TransformHelper.GetLocalTransform(new Transforms(localGlPos, localGlOr, Vector3.One), parentGlobalTransformations);
                newStates.Add(lcObject, newObjectTransforms);
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// Rotates the pivot alone. The pivot moves to the gizmo position and takes the new
        /// orientation, and the object is re-expressed relative to it so its world transform is
        /// unchanged.
        /// </summary>
        private void WorldPivotRotate(ManipulationArgs args)
        {
            var newState = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>();
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }
            foreach (var sceneObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = sceneObject.GetParentGlobalTransformation();

                var newLocalPosition = TransformHelper.GetLocalPosition(args.GizmoNewValue.Position, parentGlobalTransformations);
                // The same parent-frame conjugation as WorldObjectRotateByCenterPivot, applied to
                // the initial orientation.
                var newLocalRot = Quaternion.Inverse(parentGlobalTransformations.Orientation) * args.GizmoNewValue.Orientation * parentGlobalTransformations.Orientation * args.LcObjectInitValues[sceneObject.Id].Orientation;
                var newObjectTransforms = new Transforms(newLocalPosition, newLocalRot, Vector3.One);

                var newPivotPosition = args.GizmoNewValue.Position;
                // The pivot's new world orientation, needed to measure the object against it.
                var newGlobalOrientation = parentGlobalTransformations.Orientation * newLocalRot;
                var newPivotTransforms = new Transforms(newPivotPosition, newGlobalOrientation, Vector3.One);

                var globalTransforms = sceneObject.GetGlobalTransforms();
                var newPivotLocalPosition = TransformHelper.GetLocalPosition(globalTransforms.Position, newPivotTransforms);
                // The inverse of the new pivot orientation times the object's world orientation
                // leaves the object's orientation relative to the pivot, so its world orientation
                // is preserved.
                var newPivotLocalOr = Quaternion.Inverse(newGlobalOrientation) * globalTransforms.Orientation;
                var newObjPivotTransforms = new Transforms(newPivotLocalPosition, newPivotLocalOr, Vector3.One);

                // First item: the object relative to the new pivot; second: the pivot in parent
                // space.
                newState.Add(sceneObject, new(newObjPivotTransforms, newObjectTransforms));
            }
            HistoryCommandBuilder.Current.TransformObjectAndPivot(newState);
        }

        /// <summary>
        /// Local rotation dispatch, with the same three paths as WorldRotate.
        /// </summary>
        private void LocalRotate(ManipulationArgs args)
        {
            if (_roomManager.CurrentRoom.RoomState.IsPivotSelected)
            {
                LocalPivotRotate(args);
                return;
            }

            switch (_roomManager.CurrentRoom.RoomState.TransformationCenter)
            {
                case TransformationCenterTypes.CenterPivot:
                    LocalObjectRotateByCenterPivot(args);
                    break;
                default:
                    LocalObjectRotateByCenterSelection(args);
                    break;
            }
        }

        /// <summary>
        /// Local counterpart of WorldPivotRotate. It differs only in how the new local rotation is
        /// composed.
        /// </summary>
        private void LocalPivotRotate(ManipulationArgs args)
        {
            var newState = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>();

            foreach (var sceneObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = sceneObject.GetParentGlobalTransformation();

                var newLocalPosition = TransformHelper.GetLocalPosition(args.GizmoNewValue.Position, parentGlobalTransformations);
                // With the initial orientation on the left, the gizmo rotation is applied about
                // the object's own axes; the Parent variants reverse the order to turn about the
                // parent's axes.
                var newLocalRot = args.LcObjectInitValues[sceneObject.Id].Orientation * args.GizmoNewValue.Orientation;
                var newObjectTransforms = new Transforms(newLocalPosition, newLocalRot, Vector3.One);

                var newPivotPosition = args.GizmoNewValue.Position;
                var newGlobalOrientation = parentGlobalTransformations.Orientation * newLocalRot;
                var newPivotTransforms = new Transforms(newPivotPosition, newGlobalOrientation, Vector3.One);

                var globalTransforms = sceneObject.GetGlobalTransforms();
                var newPivotLocalPosition = TransformHelper.GetLocalPosition(globalTransforms.Position, newPivotTransforms);
                var newPivotLocalOr = Quaternion.Inverse(newGlobalOrientation) * globalTransforms.Orientation;
                var newObjPivotTransforms = new Transforms(newPivotLocalPosition, newPivotLocalOr, Vector3.One);

                newState.Add(sceneObject, new(newObjPivotTransforms, newObjectTransforms));
            }
            HistoryCommandBuilder.Current.TransformObjectAndPivot(newState);
        }

        /// <summary>
        /// Rotates each object about its own pivot and own axes; the position stays at the current
        /// pivot position.
        /// </summary>
        private void LocalObjectRotateByCenterPivot(ManipulationArgs args)
        {
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }
            var newStates = new Dictionary<LCSceneObject, Transforms>();
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var localRotation = args.LcObjectInitValues[lcObject.Id].Orientation * args.GizmoNewValue.Orientation;
                newStates.Add(lcObject, new Transforms(lcObject.PivotPoint.Position, localRotation, Vector3.One));
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// Rotates each object around its own stored initial center from LcObjectInitCenter, using
        /// the object's world orientation as the pivot frame so the turn follows the object's own
        /// axes.
        /// </summary>
        private void LocalObjectRotateByCenterSelection(ManipulationArgs args)
        {
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }

            var newStates = new Dictionary<LCSceneObject, Transforms>();
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();

                var objectGlobal = new Transforms(args.LcObjectInitValues[lcObject.Id].GetMatrix() * parentGlobalTransformations.GetMatrix());
                var pivotGlobal = args.LcObjectInitCenter[lcObject.Id];
                // Scale is forced to one so the pivot frame does not rescale the object during the
                // round trip through pivot space.
                pivotGlobal.Scale = Vector3.One;
                // Aligning the pivot frame with the object is what distinguishes this local
                // variant from the parent one below.
                pivotGlobal.Orientation = objectGlobal.Orientation;

                var objectPivot = TransformHelper.GetLocalTransform(objectGlobal, pivotGlobal);

                var newObjOr = Matrix4x4.Transform(objectPivot.GetMatrix(), args.GizmoNewValue.Orientation);
                var newObjTr = new Transforms(newObjOr);

                var localGlOr = TransformHelper.GetOrientationInParentCoordinate(newObjTr.Orientation, pivotGlobal.Orientation);

                var localGlPos = TransformHelper.GetPositionInParentCoordinate(newObjTr.Position, pivotGlobal);

                var newObjectTransforms = TransformHelper.GetLocalTransform(new Transforms(localGlPos, localGlOr, Vector3.One), parentGlobalTransformations);
                newStates.Add(lcObject, newObjectTransforms);
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// Parent rotation dispatch, with the same three paths as WorldRotate.
        /// </summary>
        private void ParentRotate(ManipulationArgs args)
        {
            if (_roomManager.CurrentRoom.RoomState.IsPivotSelected)
            {
                ParentPivotRotate(args);
                return;
            }

            switch (_roomManager.CurrentRoom.RoomState.TransformationCenter)
            {
                case TransformationCenterTypes.CenterPivot:
                    {
                        ParentObjectRotateByCenterPivot(args);
                        break;
                    }
                default:
                    {
                        ParentObjectRotateByCenterSelection(args);
                        break;
                    }
            }
        }

        /// <summary>
        /// The gizmo rotation on the left of the initial orientation turns each object about its
        /// parent's axes, in place at its pivot.
        /// </summary>
        private void ParentObjectRotateByCenterPivot(ManipulationArgs args)
        {
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }

            var newStates = new Dictionary<LCSceneObject, Transforms>();
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var localRotation = args.GizmoNewValue.Orientation * args.LcObjectInitValues[lcObject.Id].Orientation;
                newStates.Add(lcObject, new Transforms(lcObject.PivotPoint.Position, localRotation, Vector3.One));
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// Like LocalObjectRotateByCenterSelection, but the per-object center frame takes the
        /// parent's orientation, so the orbit follows the parent's axes.
        /// </summary>
        private void ParentObjectRotateByCenterSelection(ManipulationArgs args)
        {
            var newStates = new Dictionary<LCSceneObject, Transforms>();
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }
            foreach (var lcObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = lcObject.GetParentGlobalTransformation();

                var objectGlobal = new Transforms(args.LcObjectInitValues[lcObject.Id].GetMatrix() * parentGlobalTransformations.GetMatrix());

                var pivotGlobal = args.LcObjectInitCenter[lcObject.Id];
                pivotGlobal.Orientation = parentGlobalTransformations.Orientation;
                pivotGlobal.Scale = Vector3.One;

                var objectPivot = TransformHelper.GetLocalTransform(objectGlobal, pivotGlobal);

                var newObjOr = Matrix4x4.Transform(objectPivot.GetMatrix(), args.GizmoNewValue.Orientation);
                var newObjTr = new Transforms(newObjOr);

                var localGlOr = TransformHelper.GetOrientationInParentCoordinate(newObjTr.Orientation, pivotGlobal.Orientation);

                var localGlPos = TransformHelper.GetPositionInParentCoordinate(newObjTr.Position, pivotGlobal);

                var newObjectTransforms = TransformHelper.GetLocalTransform(new Transforms(localGlPos, localGlOr, Vector3.One), parentGlobalTransformations);
                newStates.Add(lcObject, newObjectTransforms);
            }
            HistoryCommandBuilder.Current.MovePivotPoint(newStates);
        }

        /// <summary>
        /// Parent counterpart of WorldPivotRotate, composing the gizmo rotation on the left of the
        /// initial orientation.
        /// </summary>
        private void ParentPivotRotate(ManipulationArgs args)
        {
            var newState = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>();
            if (float.IsNaN(args.GizmoNewValue.Orientation.X))
            {
                return;
            }
            foreach (var sceneObject in _selection.TransformationObjects)
            {
                var parentGlobalTransformations = sceneObject.GetParentGlobalTransformation();

                var newLocalPosition = TransformHelper.GetLocalPosition(args.GizmoNewValue.Position, parentGlobalTransformations);
                var newLocalRot = args.GizmoNewValue.Orientation * args.LcObjectInitValues[sceneObject.Id].Orientation;
                var newObjectTransforms = new Transforms(newLocalPosition, newLocalRot, Vector3.One);

                var newPivotPosition = args.GizmoNewValue.Position;
                var newGlobalOrientation = parentGlobalTransformations.Orientation * newLocalRot;
                var newPivotTransforms = new Transforms(newPivotPosition, newGlobalOrientation, Vector3.One);

                var globalTransforms = sceneObject.GetGlobalTransforms();
                var newPivotLocalPosition = TransformHelper.GetLocalPosition(globalTransforms.Position, newPivotTransforms);
                var newPivotLocalOr = Quaternion.Inverse(newGlobalOrientation) * globalTransforms.Orientation;
                var newObjPivotTransforms = new Transforms(newPivotLocalPosition, newPivotLocalOr, Vector3.One);

                newState.Add(sceneObject, new(newObjPivotTransforms, newObjectTransforms));
            }
            HistoryCommandBuilder.Current.TransformObjectAndPivot(newState);
        }

        private void WorldScale(ManipulationArgs args) { }

        private void ParentScale(ManipulationArgs args) { }

        /// <summary>
        /// Converts the gizmo handle's movement into a per-axis size change in the gizmo's initial
        /// frame and adds it to each object's user scale.
        /// </summary>
        private void LocalScale(ManipulationArgs args)
        {
            var initTransform = args.InitGizmoValue;

            var newPos = args.GizmoNewValue.Position;

            // Incremental: the difference between the new and previous handle positions, both
            // measured in the initial gizmo frame. On the first event the whole offset from that
            // frame's origin is used.
            var diff = args.GizmoPreviousValue == null ? TransformHelper.GetLocalPosition(newPos, initTransform) : TransformHelper.GetLocalPosition(newPos, initTransform) - TransformHelper.GetLocalPosition(args.GizmoPreviousValue.Position, initTransform);
            // Values that LCMath.IsZero treats as zero are snapped to exactly zero so noise cannot
            // trigger the paired-axis rule below.
            var diffX = LCMath.IsZero(diff.X) ? 0 : diff.X;
            var diffY = LCMath.IsZero(diff.Y) ? 0 : diff.Y;
            var diffZ = LCMath.IsZero(diff.Z) ? 0 : diff.Z;

            // When two axes move together, both take the larger signed value so a plane handle
            // scales evenly. Pairs are checked in XY, XZ, ZY order and only the first match
            // applies. Example: (0.3, 0.1, 0) becomes (0.3, 0.3, 0); (-0.2, -0.5, 0) becomes
            // (-0.2, -0.2, 0).
            if (!LCMath.IsZero(diffX) && !LCMath.IsZero(diffY))
            {
                if (diffX > diffY)
                {
                    diff.X = diffX;
                    diff.Y = diffX;
                }
                else
                {
                    diff.X = diffY;
                    diff.Y = diffY;
                }
            }
            else if (!LCMath.IsZero(diffX) && !LCMath.IsZero(diffZ))
            {
                if (diffX > diffZ)
                {
                    diff.X = diffX;
                    diff.Z = diffX;
                }
                else
                {
                    diff.X = diffZ;
                    diff.Z = diffZ;
                }
            }
            else if (!LCMath.IsZero(diffZ) && !LCMath.IsZero(diffY))
            {
                if (diffZ > diffY)
                {
                    diff.Z = diffZ;
                    diff.Y = diffZ;
                }
                else
                {
                    diff.Z = diffY;
                    diff.Y = diffY;
                }
            }

            foreach (var lcObject in _selection.TransformationObjects)
            {
                // Componentwise, the change is divided by the original scale. Example: UserScale
                // (1,1,1), OriginalScale (2,2,2), diff (0.4,0,0) gives (1.2,1,1).
                var finScale = lcObject.UserScale + diff / lcObject.OriginalScale;
                // One ChangeScale command per object rather than a single batch.
                HistoryCommandBuilder.Current.ChangeScale(lcObject, finScale);
            }
        }

        /// <summary>
        /// Reads the gizmo's Scale as the requested dimensions and its Position as the new
        /// position.
        /// </summary>
        private void LocalDimension(ManipulationArgs args)
        {
            var outRotation = args.GizmoNewValue;
            var newScale = outRotation.Scale;
            var newPosition = outRotation.Position;
            var type = _selection.Type;
            switch (type)
            {
                case SelectionType.Cluster:
                    {
                        var clusterEntity = _selection.GetSingleObject<LCBaseCluster>();
                        // A cluster rebuilds its instances for the requested extent itself; no
                        // history command is built here.
                        clusterEntity.RecalculateInstances(newScale, newPosition);
                        break;
                    }
                case SelectionType.StandaloneSceneObject:
                    var sceneEntity = _selection.GetSingleObject<LCSceneEntity>();

                    // Nothing happens when no single entity is selected, or when the entity
                    // already belongs to a cluster.
                    if (sceneEntity == null || sceneEntity.Parent is LCBaseCluster)
                    {
                        return;
                    }

                    var sceneEntitySize = sceneEntity.GetSize();
                    // A new cluster is created only when some axis exceeds twice the entity's
                    // size. Example: size (1,1,1), new scale (2.5,1,1): X exceeds 2, so a cluster
                    // is created.
                    if (newScale.X <= sceneEntitySize.X * 2f
                        && newScale.Y <= sceneEntitySize.Y * 2f
                        && newScale.Z <= sceneEntitySize.Z * 2f)
                    {
                        return;
                    }

                    CreateCartesianCluster(sceneEntity);
                    break;
                default:
                    // Any other selection type cannot be re-dimensioned and throws.
                    throw new Exception("Dimensions change can be only in Selection types Cluser and StandaloneSceneObject");
            }
        }

        /// <summary>
        /// Wraps a standalone entity in a Cartesian cluster whose step equals the entity's size,
        /// with identity orientation.
        /// </summary>
        private void CreateCartesianCluster(LCSceneEntity sceneEntity)
        {
            var cluster = new LCCartesianCluster(sceneEntity, _logicalTree, Quaternion.Identity) { Step = sceneEntity.GetSize() };
            var layer = this._layerManager.GetObjectLayer(sceneEntity);
            // The container groups the replacement and the reselection so they undo as one entry,
            // labelled with the Resources.CreateCartesianCluster string.
            HistoryCommandBuilder.Current.OpenContainer();
            // Swaps the entity for the cluster plus its first instance in the entity's own layer.
            HistoryCommandBuilder.Current.ReplaceObjectsInLayer(layer, new LCSceneObject[] { sceneEntity }, new LCSceneObject[] { cluster, cluster.GetInstances().First() });
            // Selects the new cluster so later dimension events take the Cluster branch of
            // LocalDimension.
            HistoryCommandBuilder.Current.SelectObjects(new LCSceneObject[] { cluster }, false);
            HistoryCommandBuilder.Current.CloseContainer(Resources.CreateCartesianCluster, true, true);
        }

        /// <summary>
        /// Handles both cluster scale and room size changes: the gizmo's Scale is read as the new
        /// step and its Position as the new size.
        /// </summary>
        private void LocalSizeChange(ManipulationArgs args)
        {
            if (_selection.Type != SelectionType.Cluster)
            {
                throw new Exception("Selection type should be Cluster");
            }

            var clusterEntity = _selection.GetSingleObject<LCBaseCluster>();
            var newStep = args.GizmoNewValue.Scale;
            var newSize = args.GizmoNewValue.Position;
            clusterEntity.SetStep(newStep, newSize);
        }

        /// <summary>
        /// Passes the start and sweep angles from args to the selected radial cluster; any
        /// selection type other than Cluster throws.
        /// </summary>
        private void AnglesChange(ManipulationArgs args)
        {
            if (_selection.Type != SelectionType.Cluster)
            {
                throw new Exception("Selection type should be Cluster");
            }

            var clusterEntity = _selection.GetSingleObject<LCRadialCluster>();
            clusterEntity.SetStartAndSweepAngles(args.StartAngle, args.SweepAngle);
        }
    }
}
