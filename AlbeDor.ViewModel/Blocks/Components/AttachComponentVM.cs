/*
 * Moves a scene object or a cluster onto the surface under the mouse, shown by an orange MouseBox.
 * Setting IsVisible to true starts a scene transformation and opens a history container, and
 * setting it to false ends both, so each visible period forms one undoable unit. While visible,
 * every box change hit-tests the mouse position and moves the object's pivot there. A completed
 * change adds the object through history in add mode, or selects it otherwise, and then raises
 * SceneObjectAttached with the box transform. CurrentSceneObject must be set before showing, since
 * showing computes the transform from it.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using static AlbeDor.Global.Helper;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class AttachComponentVM
    {
        #region Fields

        private readonly MouseBox _mouseBox;
        private readonly SceneManager _sceneManager;
        private readonly IProjectManager _projectManager;

        private readonly ISelection _selection;

        /// <summary>
        /// The last mouse location from box events, used for the hit test. It stays the zero vector
        /// until the first event.
        /// </summary>
        private Vector2 _mousePos;

        private bool _isVisible;

        /// <summary>
        /// Makes sure add mode records the object only once per visible period. It is reset on
        /// every visibility change.
        /// </summary>
        private bool _isObjectAdded;

        private bool _isAddObjectState;

        #endregion Fields

        #region Constructors

        public AttachComponentVM(SceneManager sceneManager,
                                    ISelection selection,
                                    IProjectManager projectManager)
        {
            _sceneManager = sceneManager;
            _selection = selection;
            _projectManager = projectManager;
            _mouseBox = new MouseBox(false);
            _sceneManager.Engine.RegisterVcl(_mouseBox);
            _mouseBox.Transform = Transforms.Identity();
            _mouseBox.Color = new System.Numerics.Vector4(1, 0.5f, 0, 1);
            _mouseBox.Changed += AttachToSurfaceBoxOnChanged;
        }

        #endregion Constructors

        #region Properties

        public VclComponent VclComponent => _mouseBox;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Acts only on a real change, so setting the same value twice never opens or
                // closes a second container.
                if (_isVisible != value)
                {
                    _isVisible = value;

                    if (IsVisible) // Set Visible = true
                    {
                        _mouseBox.Transform = AttachToSurface();
                        // Removing before adding leaves exactly one handler attached, even though
                        // the constructor already added it.
                        _mouseBox.Changed -= AttachToSurfaceBoxOnChanged;
                        _mouseBox.Changed += AttachToSurfaceBoxOnChanged;
                        _mouseBox.Activate();

                        _sceneManager.StartTransformation();
                        HistoryCommandBuilder.Current.OpenContainer();

                    }
                    else
                    {
                        // Hiding drops the current object, so the next show needs a new one.
                        CurrentSceneObject = null;

                        _mouseBox.Changed -= AttachToSurfaceBoxOnChanged;
                        _mouseBox.Deactivate();

                        _sceneManager.EndTransformation();
                        HistoryCommandBuilder.Current.CloseContainer();
                    }
                    _isObjectAdded = false;
                    _mouseBox.Visible = IsVisible;
                }
            }
        }

        public bool IsAddObjectState
        {
            get { return _isAddObjectState; }
            set
            {
                _isAddObjectState = value;
                // The value is inverted: add mode does not skip the first mouse-up, and other
                // modes do.
                _mouseBox.SetSkipFirstMouseUp(!_isAddObjectState);
            }
        }


        public LCSceneObject CurrentSceneObject { get; set; }

        #endregion Properties

        #region Events
        public event Action<Transforms> SceneObjectAttached;
        #endregion

        #region Methods

        private void AttachToSurfaceBoxOnChanged(object sender, AlbeDor.Engine3D.VCL.Selection.ContainerBoxChangedEventArgs e)
        {
            if (!IsVisible) return;
            // A completed change ends the attach. Add mode clears ObjectToAdd and records the add
            // and the selection through history, at most once. Other modes clear AttachObject and
            // select the object directly through ISelection.
            if (e.Completed)
            {
                if (IsAddObjectState)
                {
                    if (_isObjectAdded == false)
                    {
                        _sceneManager.ObjectToAdd = null;
                        _isObjectAdded = true;
                        HistoryCommandBuilder.Current.AddAttachedSceneObject(CurrentSceneObject);
                        HistoryCommandBuilder.Current.SelectObjects(new LCObject[] { CurrentSceneObject });
                    }
                }
                else
                {
                    _sceneManager.AttachObject = null;
                    _selection.Update(new LCObject[] { CurrentSceneObject }, SelectionOption.New);
                }

                SceneObjectAttached?.Invoke(_mouseBox.Transform);
                return;
            }
            // A change that is not complete only follows the mouse: it stores the location and
            // moves the box to the new surface transform.
            _mousePos = e.MouseLocation;
            _mouseBox.Transform = AttachToSurface();
        }

        private Transforms AttachToSurface()
        {
            // Clusters need their own offset and ignore list, so they take the overload that sizes
            // by Step.
            if (CurrentSceneObject is LCBaseCluster)
                return GetAttachTransforms(CurrentSceneObject as LCBaseCluster);
            else
                return GetAttachTransforms(CurrentSceneObject);
        }

        private Transforms GetAttachTransforms(LCSceneObject obj)
        {
            List<int> ignoredInstances = new List<int>();
            if (obj is LCSceneEntity entity)
            {
                // The entity's instance Ids go to the engine as its ignore list. Null means
                // nothing was hit.
                ignoredInstances.AddRange(entity.GetAllInstanceIds());
            }
            Transforms transform = _sceneManager.Engine.GetAttachTransform(_mousePos, _projectManager.SceneWidth, _projectManager.SceneLength, ignoredInstances);
            if (transform == null)
                return null;

            // Lifts the object by half its height unless it sits at the origin. The lift is
            // rotated by the surface orientation. Example: size Y 2 gives offset (0,1,0) before
            // rotation.
            Vector3 center = obj.Position.Equals(Vector3.Zero) ? Vector3.Zero
                : new Vector3(0, obj.GetSize().Y / 2, 0);

            transform.Scale = obj.GetSize();
            transform.Position += Vector3.Transform(center, Matrix4x4.CreateFromQuaternion(transform.Orientation));

            var parentTransform = obj.GetParentGlobalTransformation();

            // The pivot is stored in the parent's local space, with unit scale.
            Vector3 localPosition = TransformHelper.GetLocalPosition(transform.Position, parentTransform);
            Quaternion localOrientation = Quaternion.Inverse(parentTransform.Orientation) * transform.Orientation;
            Dictionary<LCSceneObject, Transforms> pairs = new Dictionary<LCSceneObject, Transforms>();
            pairs.Add(obj, new Transforms(localPosition, localOrientation, Vector3.One));

            // Without an object waiting to be added, the pivot move goes through history. While
            // adding, pivots are transformed directly on the scene manager.
            if (_sceneManager.ObjectToAdd == null)
            {
                HistoryCommandBuilder.Current.MovePivotPoint(pairs);
            }
            else
            {
                _sceneManager.TransformPivots(pairs);
            }

            // The box follows the object's selection transforms, not the raw hit transform.
            return obj.GetSelectionTransforms();
        }

        private Transforms GetAttachTransforms(LCBaseCluster cluster)
        {
            Dictionary<LCSceneObject, Transforms> pairs = new Dictionary<LCSceneObject, Transforms>();

            List<LCSceneObject> instances = cluster.GetInstances();
            List<int> ignoredInstances = new List<int>();
            // Every entity in the cluster is on the ignore list.
            instances.OfType<LCSceneEntity>().ForEach(x => ignoredInstances.AddRange(x.GetAllInstanceIds()));

            var transform = _sceneManager.Engine.GetAttachTransform(_mousePos, _projectManager.SceneWidth, _projectManager.SceneLength,
                ignoredInstances);
            if (transform == null)
                return null;

            Vector3 size = cluster.GetSize();
            transform.Scale = size;
            // Offsets the pivot back by half the cluster's extent minus one Step, and up by half a
            // Step. Example: size (10,2,6) with Step (2,2,2) gives (-4,1,-2), rotated by the
            // surface orientation.
            Vector3 center = new Vector3(
                -(size.X - cluster.Step.X) / 2,
                (cluster.Step.Y) / 2,
                -(size.Z - cluster.Step.Z) / 2);

            Vector3 newPosition = transform.Position + Vector3.Transform(center, Matrix4x4.CreateFromQuaternion(transform.Orientation));
            Quaternion newOrientation = transform.Orientation;
            pairs.Add(cluster, new Transforms(newPosition, newOrientation, Vector3.One));

            // Unlike the single-object overload, a cluster's pivot always moves through history,
            // in the hit's global frame.
            HistoryCommandBuilder.Current.MovePivotPoint(pairs);

            Vector3 center1 = new Vector3(
               0,
                size.Y / 2,
                0);
            transform.Position += Vector3.Transform(center1, Matrix4x4.CreateFromQuaternion(transform.Orientation));
            return cluster.GetSelectionTransforms();
        }

        #endregion Methods
    }
}
