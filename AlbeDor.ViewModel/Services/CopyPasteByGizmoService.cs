/*
 * Duplicates the current selection while it is being manipulated with the gizmo, then turns that
 * manipulation into a cartesian cluster, a radial cluster or a series of separate copies.
 * StartCopyPasteSelectedObjects clones the selection into the active layer and remembers the
 * originals and the clones. EndCopyPasteSelectedObjects measures how far the first clone moved
 * from its source and opens the add-cluster dialog. The dialog's confirm and cancel callbacks
 * finish the job. Every step reads the fields set by the start call, so that call must come first
 * and only one copy operation can be in progress. Scene changes go through
 * HistoryCommandBuilder.Current, and each callback closes the history container.
 */
using DevExpress.Mvvm;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.DialogWindows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace AlbeDor.ViewModel.Services
{
    public class CopyPasteByGizmoService
    {
        private readonly ISelection _selection;
        private readonly ILayerManager _layerManager;
        private readonly SceneManager _sceneManager;
        private readonly IInteractionService _interactionService;
        private readonly IRoomManager _roomManager;
        private readonly IGizmoProcessor _gizmoProcessor;
        private readonly GizmoParametersPreparer _gizmoParametersPreparer;

        /// <summary>
        /// Gizmo mode captured at start. Scale sends the separate-copies option to
        /// CreateStandAloneInstancesByScale; any other mode is passed to the gizmo parameter
        /// preparer and the gizmo processor.
        /// </summary>
        private ManipulationTypes _manipulationType;
        /// <summary>
        /// True only when exactly one object was copied and it is an LCSceneEntity. It gates the
        /// suggested cluster sizes and is passed twice to the dialog.
        /// </summary>
        private bool _canCreateCluster;
        /// <summary>
        /// First copied object and first pasted object; offsets, scale ratios and cluster sources
        /// all come from this pair. The cartesian and radial builders may replace _copiedEntity
        /// with a detached clone.
        /// </summary>
        private LCSceneObject _copiedEntity;
        private LCSceneObject _pastedEntity;
        /// <summary>
        /// Holds one clone per copied object, in the same order as _copiedSceneObjects; instances
        /// of cloned clusters are not listed here.
        /// </summary>
        private List<LCSceneObject> _pastedSceneObjects;
        private List<LCSceneObject> _copiedSceneObjects;
        /// <summary>
        /// Selection transforms taken before cloning; their position becomes the selection pivot
        /// when CreateStandAloneInstances replays the gizmo.
        /// </summary>
        private Transforms _selectionStartTransforms;

        public CopyPasteByGizmoService(ISelection selection, ILayerManager layerManager, SceneManager sceneManager, IInteractionService interactionService, IRoomManager roomManager, IGizmoProcessor gizmoProcessor, GizmoParametersPreparer gizmoParameters)
        {
            _gizmoProcessor = gizmoProcessor;
            _gizmoParametersPreparer = gizmoParameters;
            _selection = selection;
            _layerManager = layerManager;
            _sceneManager = sceneManager;
            _interactionService = interactionService;
            _roomManager = roomManager;
        }

        /// <summary>
        /// Clones the selected objects in place and selects the clones, so the ongoing manipulation
        /// moves them instead of the originals. The ref argument is redirected to the clone of the
        /// object it pointed at. Returns null when nothing was cloned, such as for an empty
        /// selection, and then the reference fields keep their values from any earlier run.
        /// </summary>
        public List<LCSceneObject> StartCopyPasteSelectedObjects(ref LCSceneObject sceneObjectUnderGizmo, ManipulationTypes manipulationType)
        {
            _manipulationType = manipulationType;
            // Read before cloning, so it describes the original selection.
            _selectionStartTransforms = _selection.GetTransforms;
            _copiedSceneObjects = _selection.TransformationObjects;
            _pastedSceneObjects = new List<LCSceneObject>();
            // SceneObjects должны быть сортированны по иерархии - сначала родители
            CopySceneObjects(_copiedSceneObjects, ref sceneObjectUnderGizmo);

            if (!_pastedSceneObjects.Any())
                return null;

            // Selecting the clones hands them to the gizmo for the rest of the drag.
            HistoryCommandBuilder.Current.SelectObjects(_pastedSceneObjects, false);

            _copiedEntity = _copiedSceneObjects.FirstOrDefault();
            _pastedEntity = _pastedSceneObjects.FirstOrDefault();
            // A cluster needs a single entity as its source, so a multi-object copy can only make
            // separate instances.
            _canCreateCluster = _copiedSceneObjects.Count == 1 && _copiedEntity is LCSceneEntity;

            return _pastedSceneObjects;
        }

        /// <summary>
        /// Runs after the gizmo is released. It measures the first clone's offset from its source
        /// and passes that offset and suggested sizes to the add-cluster dialog. Nothing in the
        /// scene changes until the user answers.
        /// </summary>
        public void EndCopyPasteSelectedObjects(ManipulationTypes gizmoManipulationType)
        {
            if (_copiedEntity == null || _pastedEntity == null)
                return;

            var selectionSize = Vector3.One;
            var clusterSphereSize = Vector3.One;

            // In the World reference system, each position is first rotated into its own object's
            // frame by the inverse pivot orientation, so the offset is measured along the objects'
            // axes. Otherwise it is the plain difference of the selection positions. For example,
            // outside World a source at (0,0,0) and a clone at (5,0,0) give (5,0,0).
            var delta = _roomManager.CurrentRoom?.RoomState.ReferenceSystem == ReferenceSystems.World
            ? Vector3.Transform(
            _pastedEntity.GetPivotGlobalTransforms().Position,
            Quaternion.Inverse(_pastedEntity.GetPivotGlobalTransforms().Orientation))
            - Vector3.Transform(
            _copiedEntity.GetPivotGlobalTransforms().Position,
            Quaternion.Inverse(_copiedEntity.GetPivotGlobalTransforms().Orientation))
            : _pastedEntity.GetSelectionTransforms().Position - _copiedEntity.GetSelectionTransforms().Position;
            // Near-zero components are forced to exactly 0, so floating-point noise reads as no
            // movement on that axis.
            if (AlbeDor.Mathematics.LCMath.IsZero(delta.X)) delta.X = 0f;
            if (AlbeDor.Mathematics.LCMath.IsZero(delta.Y)) delta.Y = 0f;
            if (AlbeDor.Mathematics.LCMath.IsZero(delta.Z)) delta.Z = 0f;

            if (_canCreateCluster)
            {
                clusterSphereSize = _pastedEntity.GetSize();
                // Each axis of the suggested selection size is the larger of the distance moved
                // and the object's size. A delta of (-4,0,0) with size (1,2,1) gives (4,2,1).
                selectionSize = new Vector3(
                    Math.Max(Math.Abs(delta.X), clusterSphereSize.X),
                    Math.Max(Math.Abs(delta.Y), clusterSphereSize.Y),
                    Math.Max(Math.Abs(delta.Z), clusterSphereSize.Z));
            }

            var copiedSceneObject = _copiedSceneObjects.FirstOrDefault();
            if (copiedSceneObject == null)
                return;

            // The dialog calls OnAddCluster on confirm or OnCancelAddCluster on cancel; the clones
            // stay in the scene until one of them runs. The copied object's name is offered as the
            // default name.
            _interactionService.ShowAddClusterDialog(
                copiedSceneObject.Name,
                selectionSize,
                clusterSphereSize,
                delta,
                true, // по умолчанию - отдельный экземпляр
                _canCreateCluster,
                _canCreateCluster,
                gizmoManipulationType,
                OnAddCluster,
                OnCancelAddCluster);
        }

        /// <summary>
        /// Builds the option chosen in the dialog inside one scene transformation. Errors are
        /// logged, not rethrown. The finally block still ends the transformation, selects whatever
        /// was created (null if creation threw) and closes the history container under the
        /// operation's name, which stays empty if creation threw.
        /// </summary>
        private void OnAddCluster(AddClusterDialogVM clusterDialogVM)
        {
            LCLayeredObject[] newLCObjects = null;
            var containerName = string.Empty;

            try
            {
                _sceneManager.StartTransformation();

                if (clusterDialogVM.IsCartesianChecked)
                {
                    newLCObjects = CreateCartesianCluster(clusterDialogVM.CartesianCluster, clusterDialogVM.Name);
                    containerName = Resources.CreateCartesianCluster;
                }
                else if (clusterDialogVM.IsRadialChecked)
                {
                    newLCObjects = CreateRadialCluster(clusterDialogVM.RadialCluster, clusterDialogVM.Name);
                    containerName = Resources.CreateRadialCluster;
                }
                else
                {
                    // Isolated instances
                    if (_manipulationType == ManipulationTypes.Scale)
                    {
                        newLCObjects = CreateStandAloneInstancesByScale(clusterDialogVM.CopyParams, clusterDialogVM.Name);
                    }
                    else
                    {
                        newLCObjects = CreateStandAloneInstances(clusterDialogVM.CopyParams, clusterDialogVM.Name);
                    }
                    containerName = Resources.Copy;
                }
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e);
            }
            finally
            {
                _sceneManager.EndTransformation();
                HistoryCommandBuilder.Current.SelectObjects(newLCObjects, false);
                HistoryCommandBuilder.Current.CloseContainer(containerName, true, true);
            }
        }

        /// <summary>
        /// Undoes the paste: the clones are removed and the originals reselected. The
        /// transformation is then ended, and the history container is closed with a null name.
        /// </summary>
        private void OnCancelAddCluster()
        {
            try
            {
                HistoryCommandBuilder.Current.RemoveSceneObjects(_pastedSceneObjects, true);
                HistoryCommandBuilder.Current.SelectObjects(_copiedSceneObjects, false);
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e);
            }
            finally
            {
                _sceneManager.EndTransformation();
                HistoryCommandBuilder.Current.CloseContainer(null, false, true);
            }
        }

        /// <summary>
        /// Создать объекты - make cartesian cluster
        /// </summary>
        private LCLayeredObject[] CreateCartesianCluster(AddClusterDialogVM.CartesianClusterParams cartesianClusterParams, string name)
        {
            // A copied entity that sits inside a cluster is swapped for an independent clone. The
            // clone is placed at the entity's global pivot, its children are unlocked, and it is
            // added to the active layer, so the new cluster gets a free-standing source.
            var isPartOfCluster = _copiedEntity.GetAllParents().Any(x => x is LCBaseCluster);
            if (isPartOfCluster)
            {
                // Если  объект - элемент массива, разорвать связь с массивом
                var clone = (LCSceneEntity)_copiedEntity.Clone(null, true);
                _sceneManager.RegisterObject(clone);
                var globalTransform = _copiedEntity.GetPivotGlobalTransforms();
                clone.PivotPoint.Position = globalTransform.Position;
                clone.PivotPoint.Orientation = globalTransform.Orientation;
                clone.GetAllChildren<LCSceneObject>().ForEach(x => { x.IsLocked = false; });
                _copiedEntity = clone;
                HistoryCommandBuilder.Current.AddLayeredObjects(_layerManager.ActiveLayer, clone);
            }

            // Identity in World. Otherwise it is the source's global orientation, which
            // LCCartesianCluster receives as its rotation.
            Quaternion rotationClusterGlobal = Quaternion.Identity;
            if (_roomManager.CurrentRoom?.RoomState.ReferenceSystem != ReferenceSystems.World)
                rotationClusterGlobal = _copiedEntity.GetGlobalTransforms().Orientation; // глобальное значение вращения СК, чтобы не было наклона кластера на лок СК при копировании в виде гнома

            // временное масштабирование
            HistoryCommandBuilder.Current.ChangeScale(_copiedEntity, _copiedEntity.UserScale * _pastedEntity.UserScale);

            // Built from the source entity, with the per-axis step taken from the dialog.
            var cluster = new LCCartesianCluster((LCSceneEntity)_copiedEntity, _sceneManager, rotationClusterGlobal)
            {
                Step = cartesianClusterParams.Step,
            };
            cluster.Name = _sceneManager.GetNewName(name);
            if (_roomManager.CurrentRoom?.RoomState.ReferenceSystem != ReferenceSystems.World)
                cluster.PivotPoint.Orientation = Quaternion.Identity; // повернуть СК ВОКРУГ свое оси на нулевое значение

            // заменить _selektedObject на кластер в слое объекта
            var layer = _layerManager.GetObjectLayer(_copiedEntity);
            // The pasted clone is swapped out of the source's layer for the cluster and its first
            // instance.
            HistoryCommandBuilder.Current.ReplaceObjectsInLayer(
                          layer,
                          new LCSceneObject[] { _pastedEntity },
                          new[] { cluster, cluster.GetInstances().First() });

            // Вычислить размер пересечения двух кластеров и вектор переноса
            Vector3 deltaPosition;
            // Same offset as in EndCopyPasteSelectedObjects, except that pivot positions are used
            // outside World. Only the sign of each component is read below, to choose which way
            // the cluster grows on that axis.
            if (_roomManager.CurrentRoom?.RoomState.ReferenceSystem == ReferenceSystems.World)
            {
                var globalTransform = _pastedEntity.GetPivotGlobalTransforms();
                var rootTransform = _copiedEntity.GetPivotGlobalTransforms();
                deltaPosition = Vector3.Transform(globalTransform.Position,
                    Quaternion.Inverse(globalTransform.Orientation))
                - Vector3.Transform(rootTransform.Position,
                    Quaternion.Inverse(rootTransform.Orientation));
            }
            else
            {
                deltaPosition = _pastedEntity.GetPivotGlobalTransforms().Position - _copiedEntity.GetPivotGlobalTransforms().Position;
            }

            // size is the cluster's extent before any axis is expanded. The center starts at the
            // source's selection position and shifts by half an extent for each expanded axis.
            var size = cluster.GetSize();
            var newClusterCenterPosition = _copiedEntity.GetSelectionTransforms().Position;

            Vector3 xSize;
            // A dimension of 1 leaves the axis unexpanded with a zero extent, so the later axes
            // fall back to size for it.
            if (Math.Abs(cartesianClusterParams.Dimension.X - 1) < 1e-6) 
                xSize = Vector3.Zero;
            else
            {
                xSize = size; // baseboxForClusters
                // For example, Dimension.X 4 and Step.X 2.5 give an X extent of 10. The center
                // then moves 5 along the cluster's rotated X axis: forward when the clone moved in
                // +X or did not move in X, backward otherwise.
                xSize.X = cartesianClusterParams.Dimension.X * cartesianClusterParams.Step.X;

                var delta = Vector3.Transform(
                    new Vector3(xSize.X, 0, 0),
                    cluster.GetGlobalTransforms().Orientation) / 2;
                if (deltaPosition.X > 0 || Math.Abs(deltaPosition.X) < 1e-5)
                    newClusterCenterPosition += delta;
                else
                    newClusterCenterPosition -= delta;

                // Instances are regenerated after each expanded axis, so the X, Y and Z expansions
                // build on each other.
                cluster.RecalculateInstances(xSize, newClusterCenterPosition);
            }

            Vector3 ySize;
            if (Math.Abs(cartesianClusterParams.Dimension.Y - 1) < 1e-6)
                ySize = Vector3.Zero;
            else
            {
                // The Y extent keeps the wider of the X extent and the base size, so a row already
                // expanded in X keeps its width.
                ySize = new Vector3(
                    Math.Max(xSize.X, size.X),
                    cartesianClusterParams.Dimension.Y * cartesianClusterParams.Step.Y,
                    size.Z);

                var delta = Vector3.Transform(
                    new Vector3(0, ySize.Y, 0),
                    cluster.GetGlobalTransforms().Orientation) / 2;
                if (deltaPosition.Y > 0 || Math.Abs(deltaPosition.Y) < 1e-5)
                    newClusterCenterPosition += delta;
                else
                    newClusterCenterPosition -= delta;

                cluster.RecalculateInstances(ySize, newClusterCenterPosition);
            }

            if (Math.Abs(cartesianClusterParams.Dimension.Z - 1) >= 1e-6)
            {
                // The Z extent likewise keeps the widest X and Y reached so far.
                var zSize = new Vector3(
                    Math.Max(xSize.X, size.X),
                    Math.Max(ySize.Y, size.Y),
                    cartesianClusterParams.Dimension.Z * cartesianClusterParams.Step.Z);

                var delta = Vector3.Transform(
                new Vector3(0, 0, zSize.Z),
                cluster.GetGlobalTransforms().Orientation) / 2;
                if (deltaPosition.Z > 0 || Math.Abs(deltaPosition.Z) < 1e-5)
                    newClusterCenterPosition += delta;
                else
                    newClusterCenterPosition -= delta;

                cluster.RecalculateInstances(zSize, newClusterCenterPosition);
            }

            // Both the pasted clone and the source are removed; the cluster now carries the
            // instances.
            HistoryCommandBuilder.Current.RemoveSceneObjects(new List<LCSceneObject> { _pastedEntity, _copiedEntity }, true);
            return new LCLayeredObject[] { cluster };
        }

        /// <summary>
        /// Builds a radial cluster centred at the pasted clone's pivot position. Its orientation
        /// comes from the plane chosen in the dialog, and its semi-axes and instance count come
        /// from the dialog parameters.
        /// </summary>
        private LCLayeredObject[] CreateRadialCluster(AddClusterDialogVM.RadialClusterParams radialClusterParams, string name)
        {
            // Same detaching step as in the cartesian builder, for a source that is itself a
            // cluster member.
            var isPartOfCluster = _copiedEntity.GetAllParents().Any(x => x is LCBaseCluster);
            if (isPartOfCluster)
            {
                // Если  объект - элемент массива, разорвать связь с массивом
                var clone = (LCSceneEntity)_copiedEntity.Clone(null, true);
                _sceneManager.RegisterObject(clone);
                var globalTransform = _copiedEntity.GetPivotGlobalTransforms();
                clone.PivotPoint.Position = globalTransform.Position;
                clone.PivotPoint.Orientation = globalTransform.Orientation;
                clone.GetAllChildren<LCSceneObject>().ForEach(x => { x.IsLocked = false; });
                _copiedEntity = clone;
                HistoryCommandBuilder.Current.AddLayeredObjects(_layerManager.ActiveLayer, clone);
            }

            // временное масштабирование
            HistoryCommandBuilder.Current.ChangeScale(_copiedEntity, _copiedEntity.UserScale * _pastedEntity.UserScale);

            var radialCluster = new LCRadialCluster(_sceneManager);
            // Only the position of the clone's pivot is kept; the orientation is replaced by the
            // dialog's plane.
            var clusterTransforms = _pastedEntity.GetPivotGlobalTransforms();
            clusterTransforms.Orientation = radialClusterParams.GetQuaternionByPlane();
            radialCluster.Init(_copiedEntity, clusterTransforms, radialClusterParams.SemiAxis1, radialClusterParams.SemiAxis2, radialClusterParams.Count);
            radialCluster.Name = _sceneManager.GetNewName(name);
            // The cluster is registered first, then each instance under the cluster's id.
            _sceneManager.RegisterObject(radialCluster);
            radialCluster.GetInstances().ForEach(x => _sceneManager.RegisterObject(x, radialCluster.Id));

            var instances = new List<LCSceneObject> { radialCluster };
            instances.AddRange(radialCluster.GetInstances());
            var layer = _layerManager.GetObjectLayer(_copiedEntity);
            // Unlike the cartesian case, the source itself is replaced in its layer by the cluster
            // and all its instances, so only the pasted clone is left to remove.
            HistoryCommandBuilder.Current.ReplaceObjectsInLayer(
                layer,
                new LCSceneObject[] { _copiedEntity },
                instances);

            // Reapplies the cluster's own semi-axis values once the cluster is in the layer.
            radialCluster.SetSemiAxes(radialCluster.SemiAxis1, radialCluster.SemiAxis2);
            HistoryCommandBuilder.Current.RemoveSceneObjects(new List<LCSceneObject> { _pastedEntity }, true);

            return new LCLayeredObject[] { radialCluster };
        }

        /// <summary>
        /// Makes Count sets of copies by replaying the recorded gizmo manipulation. Each set is
        /// cloned from the originals and placed on them, or mirrored, before the gizmo processor
        /// moves it. The offset and rotation grow with the set's index. Returns null when either
        /// list is empty; the pasted preview clones are removed at the end.
        /// </summary>
        private LCLayeredObject[] CreateStandAloneInstances(AddClusterDialogVM.CopiesParams copiesParams, string name)
        {
            var standAloneInstances = new List<LCLayeredObject>();

            var refSceneObject = _pastedSceneObjects.FirstOrDefault();
            var copySceneObject = _copiedSceneObjects.FirstOrDefault();
            if (copySceneObject == null || refSceneObject == null)
                return null;

            // Gizmo start state for the first copied object. Its transform serves as both the
            // initial and the previous gizmo value, so every set is moved from the same starting
            // point.
            var param = _gizmoParametersPreparer.GetParameters(_manipulationType, copySceneObject);
            var manipulationArgs = new ManipulationArgs()
            {
                InitGizmoValue = param.Transform,
                GizmoPreviousValue = param.Transform,
                SelectionPivot = new Pivot() { Position = _selectionStartTransforms.Position },
            };

            // Rotation that carries the source onto the clone. In World it is the clone's pivot
            // orientation times the inverse of the source's. Otherwise both selection orientations
            // are first expressed in the gizmo frame. A clone turned 30° about Z gives a 30° Z
            // rotation.
            Quaternion SO_delta;
            if (_roomManager.CurrentRoom?.RoomState.ReferenceSystem == ReferenceSystems.World)
                SO_delta = refSceneObject.GetPivotGlobalTransforms().Orientation * Quaternion.Inverse(copySceneObject.GetPivotGlobalTransforms().Orientation);
            else
                SO_delta = Quaternion.Inverse(param.Transform.Orientation) * refSceneObject.GetSelectionTransforms().Orientation *
                    Quaternion.Inverse(Quaternion.Inverse(param.Transform.Orientation) * copySceneObject.GetSelectionTransforms().Orientation);

            // In World, the dialog interval is rotated from the source's local axes into world
            // space; otherwise it is used as given.
            var interval = copiesParams.Interval;
            if (_roomManager.CurrentRoom?.RoomState.ReferenceSystem == ReferenceSystems.World)
            {
                var transforms = _copiedEntity.GetPivotGlobalTransforms();
                interval = Vector3.Transform(copiesParams.Interval, transforms.Orientation);
            };

            // Rotation accumulated over the earlier sets; it starts at identity.
            Quaternion SO_globalOrientation = Quaternion.Identity;
            for (var i = 0; i < copiesParams.Count; i++)
            {
                var addedSceneObjects = new List<LCLayeredObject>();

                // New dictionaries for each set, because the keys are the Ids of that set's
                // clones.
                manipulationArgs.LcObjectInitValues = new();
                manipulationArgs.LcObjectInitCenter = new();

                // Отзеркаливание массивов и одиночных копий нужно выполнять относительно заранее заданного центра, чтобы предотвратить изменения координат общего пивот, когда отзеркаливаем сразу несколько объектов,
                // а также, когда массив помещен в группу.
                var selectionBoundingBox = AlbeDor.Mathematics.BoundingBox.Zero;
                // The mirror center is the box around all originals' pivot positions, so every
                // object in a set is mirrored about one shared point.
                if (copiesParams.Mirror)
                    selectionBoundingBox = new AlbeDor.Mathematics.BoundingBox(
                        _copiedSceneObjects.Select(x => x.PositionWithPivot).ToArray());

                foreach (var instance in _copiedSceneObjects)
                {
                    var instanceTransform = instance.GetSelectionTransforms();

                    var globalTransform = instance.GetPivotGlobalTransforms();

                    LCSceneObject newInstance;
                    // A cluster clone brings its instances along for the layer. Only non-cluster
                    // clones are registered here, as in CopySceneObjects.
                    if (instance is LCBaseCluster)
                    {
                        var cluster = (LCBaseCluster)instance.Clone(null, true);
                        addedSceneObjects.AddRange(cluster.GetInstances());
                        newInstance = cluster;
                    }
                    else
                    {
                        newInstance = instance.Clone(null, true);
                        _sceneManager.RegisterObject(newInstance);
                    }

                    if (copiesParams.Mirror)
                    {
                        // отзеркалить позицию и ротацию
                        newInstance.PivotPoint.Position = copiesParams.GetMirroredPosition(instance.PivotPoint.Position, selectionBoundingBox.GetCenter());
                        newInstance.PivotPoint.Orientation = copiesParams.GetMirroredOrientation(globalTransform.Orientation);
                    }
                    else
                    {
                        // новый объект сразу ставится в позицию исходного
                        newInstance.PivotPoint.Position = globalTransform.Position;
                        newInstance.PivotPoint.Orientation = globalTransform.Orientation;
                    }

                    newInstance.GetAllChildren<LCSceneObject>().ForEach(x => x.IsLocked = false);

                    // изменить имя
                    var nameParts = newInstance.Name;
                    // Increments a numeric suffix after the last '_', or appends '_1': 'Lamp_7'
                    // becomes 'Lamp_8' and 'Lamp' becomes 'Lamp_1'. With no '_', the whole name is
                    // tested, so '12' becomes '13'.
                    if (Int32.TryParse(nameParts.Substring(nameParts.LastIndexOf('_') + 1), out int num))
                    {
                        nameParts = nameParts.Remove(nameParts.LastIndexOf('_') + 1) + (num + 1);
                    }
                    else
                        nameParts = nameParts + "_1";
                    newInstance.Name = nameParts;

                    addedSceneObjects.Add(newInstance);
                    // Start transforms keyed by clone Id, the global pivot and the selection
                    // transform, for the gizmo processor to move from.
                    manipulationArgs.LcObjectInitValues.Add(newInstance.Id, globalTransform);
                    manipulationArgs.LcObjectInitCenter.Add(newInstance.Id, instanceTransform);
                }

                // Set i, counted from 0, is moved by interval*(i+1) and rotated by SO_delta
                // applied i+1 times. With an interval of (2,0,0) and a 30° delta, the third set
                // lands 6 units out, turned 90°.
                manipulationArgs.GizmoNewValue = new Transforms
                {
                    Position = manipulationArgs.GizmoPreviousValue.Position + interval * (i + 1),
                    Orientation = SO_delta * SO_globalOrientation,
                    Scale = Vector3.One
                };
                HistoryCommandBuilder.Current.AddLayeredObjects(_layerManager.ActiveLayer, addedSceneObjects.ToArray());
                //нужно выделять копию для повторного ее трансформирования
                HistoryCommandBuilder.Current.SelectObjects(addedSceneObjects, false);
                // The processor applies GizmoNewValue to the current selection, which is why the
                // set is added and selected first.
                _gizmoProcessor.ProcessGizmoOut(_manipulationType, manipulationArgs);
                // Folds this set's rotation in, so the next set turns one step further.
                SO_globalOrientation = SO_delta * SO_globalOrientation;
                standAloneInstances.AddRange(addedSceneObjects);
            }

            // The preview clones made at start are no longer needed once the sets exist.
            HistoryCommandBuilder.Current.RemoveSceneObjects(_pastedSceneObjects, true);

            return standAloneInstances.ToArray();
        }

        /// <summary>
        /// Used for scale drags. Makes Count sets of copies at the originals' global pivots, each
        /// set scaled by the clone-to-source ratio once more than the set before. A source at scale
        /// 1 and a clone at 1.5 with Count 3 give sets at 1.5, 2.25 and 3.375. Returns null when
        /// either reference entity is missing.
        /// </summary>
        private LCLayeredObject[] CreateStandAloneInstancesByScale(AddClusterDialogVM.CopiesParams copiesParams, string name)
        {
            var standAloneInstances = new List<LCLayeredObject>();

            if (_copiedEntity == null || _pastedEntity == null)
                return null;

            // Ratio of the first clone's scale to its source's scale, applied to every original.
            var deltaScale = _pastedEntity.UserScale / _copiedEntity.UserScale;

            // Scale reached so far for each original. It is advanced after each clone, so the
            // growth compounds from set to set.
            var initScaleDictionary = _copiedSceneObjects.ToDictionary(x => x, x => x.UserScale);

            for (var i = 0; i < copiesParams.Count; i++)
            {
                var instanceNumber = 0;
                foreach (var instance in _copiedSceneObjects)
                {
                    var newInstance = instance.Clone(null, true);

                    var globalTransform = instance.GetPivotGlobalTransforms();
                    newInstance.PivotPoint.Position = globalTransform.Position;
                    newInstance.PivotPoint.Orientation = globalTransform.Orientation;

                    _sceneManager.RegisterObject(newInstance);
                    newInstance.GetAllChildren<LCSceneObject>().ForEach(x => x.IsLocked = false);
                    // Named from the dialog name with a counter that restarts at 0 for every set.
                    newInstance.Name = $"{name}_{instanceNumber++}";

                    HistoryCommandBuilder.Current.ChangeScale(newInstance, initScaleDictionary[instance] * deltaScale);

                    initScaleDictionary[instance] = newInstance.UserScale;

                    HistoryCommandBuilder.Current.AddLayeredObjects(_layerManager.ActiveLayer, newInstance);

                    standAloneInstances.Add(newInstance);
                }
            }

            // Removes the preview clones; the returned sets replace them.
            HistoryCommandBuilder.Current.RemoveSceneObjects(_pastedSceneObjects, true);

            return standAloneInstances.ToArray();
        }

        /// <summary>
        /// Копирует объекты в ордере иерархии -- сначала родители
        /// </summary>
        /// <param name="originals">Список объектов для копирования с учетом иерархии</param>
        /// <param name="sceneObjectUnderGizmo">Объект под гизмо</param>
        private void CopySceneObjects(List<LCSceneObject> originals, ref LCSceneObject sceneObjectUnderGizmo)
        {
            // Collects every clone, cluster instances included, for one AddLayeredObjects call to
            // the active layer at the end.
            var addedSceneObjects = new List<LCLayeredObject>();
            foreach (var originalSceneObject in originals)
            {
                // A cluster clone goes in with its instances, but only the cluster enters
                // _pastedSceneObjects, keeping one pasted entry per original in the same order.
                if (originalSceneObject is LCBaseCluster)
                {
                    var cluster = (LCBaseCluster)originalSceneObject.Clone(null, true);
                    addedSceneObjects.Add(cluster);
                    _pastedSceneObjects.Add(cluster);
                    addedSceneObjects.AddRange(cluster.GetInstances());
                    if (originalSceneObject == sceneObjectUnderGizmo)
                        sceneObjectUnderGizmo = cluster;
                }
                else
                {
                    // Other objects are registered, placed at the original's global pivot so they
                    // appear exactly over it, and have their children's locks cleared.
                    var newSceneObject = originalSceneObject.Clone(null, true);
                    _sceneManager.RegisterObject(newSceneObject);
                    var originGlobalTransform = originalSceneObject.GetPivotGlobalTransforms();
                    newSceneObject.PivotPoint.Position = originGlobalTransform.Position;
                    newSceneObject.PivotPoint.Orientation = originGlobalTransform.Orientation;
                    newSceneObject.GetAllChildren<LCSceneObject>().ForEach(x => x.IsLocked = false);
                    addedSceneObjects.Add(newSceneObject);
                    _pastedSceneObjects.Add(newSceneObject);
                    // The gizmo reference follows its original to the clone.
                    if (originalSceneObject == sceneObjectUnderGizmo)
                        sceneObjectUnderGizmo = newSceneObject;
                }
            }
            HistoryCommandBuilder.Current.AddLayeredObjects(_layerManager.ActiveLayer, addedSceneObjects.ToArray());
        }
    }
}
