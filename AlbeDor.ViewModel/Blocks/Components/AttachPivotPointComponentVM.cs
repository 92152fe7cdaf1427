/*
 * Moves the pivot of the scene manager's AttachObject onto the surface under the mouse while the
 * object stays where it is in world space. Show opens a history container and a transformation,
 * selects the object and places the component. Mouse moves repeat the hit test and write the
 * object and pivot transforms together. A left-button press applies the last position and hides,
 * which closes the container so the session is one undo step. A selection change while visible
 * drops the object and hides.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class AttachPivotPointComponentVM : BaseComponentVM
    {
        #region Fields

        private readonly SceneManager _logicalTree;
        private readonly IProjectManager _projectManager;

        private readonly ISelection _selection;

        /// <summary>
        /// The object whose pivot is being moved, taken from AttachObject in Show. It is cleared
        /// when the selection changes.
        /// </summary>
        private LCSceneObject _attachObj;

        private Vector2 _mousePos;
        private AttachPivotPointComponent _pivotPoint;
        /// <summary>
        /// Set by a left press that lands on a picked instance. It makes the next Show return
        /// without opening anything.
        /// </summary>
        private bool _skipMouseClick;

        #endregion Fields

        #region Constructors

        public AttachPivotPointComponentVM(SceneManager logicalTree, IProjectManager projectManager, ISelection selection)
        {
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));

            Init();
            IsMouseNeeded = true;
        }

        #endregion Constructors

        #region Methods

        public void Init()
        {
            _pivotPoint = new AttachPivotPointComponent();
            _component = _pivotPoint;
            _logicalTree.Engine.RegisterVcl(_pivotPoint);
            // This handler stays attached for the component's lifetime and returns early while
            // hidden.
            _selection.Changed += Selection_Changed;
        }

        public override void Show()
        {
            if (_skipMouseClick)
            {
                _skipMouseClick = false;
                return;
            }

            // The container is opened before the null check. Hide closes it unconditionally, and
            // when there is nothing to attach it is closed again before returning.
            HistoryCommandBuilder.Current.OpenContainer();
            _logicalTree.StartTransformation();

            _attachObj = _logicalTree.AttachObject;
            // The selection is replaced before the null check.
            _selection.Update(new LCSceneObject[] { _attachObj });

            if (_attachObj == null)
            {
                HistoryCommandBuilder.Current.CloseContainer();
                _logicalTree.EndTransformation();
                return;
            }

            // When the hit test misses, the component keeps its earlier transform but is still
            // shown.
            Transforms transform = AttachToSurface();
            if (transform != null)
            {
                _pivotPoint.Transform = transform;
            }

            base.Show();
        }

        public override void Hide()
        {
            HistoryCommandBuilder.Current.CloseContainer();
            _logicalTree.EndTransformation();

            base.Hide();
        }

        public override void OnMouseEvent(InputEventsArgs me)
        {
            // The position is stored before the visibility check, so it is current when Show
            // hit-tests later.
            _mousePos = me.Location;
            if (!IsVisible) return;

            if (_attachObj == null) return;

            if (me.Down && me.Type == InputEventType.LeftButton)
            {
                if (_logicalTree.AttachObject != null)
                {
                    Transforms newTransforms = AttachToSurface();
                    if (newTransforms != null)
                    {
                        _pivotPoint.Transform = newTransforms;
                    }
                    Hide();

                    // Only a positive picked Id sets the flag; zero or a negative Id clears it.
                    _skipMouseClick = _logicalTree.Engine.GetPickedInstanceId() > 0;
                }
            }
            else if (me.Type == InputEventType.MouseMove)
            {
                // Moves follow the mouse only while the pivot visual is visible, and each move
                // writes a history entry.
                if (_pivotPoint.Visible)
                {
                    Transforms transforms = AttachToSurface();
                    if (transforms != null)
                    {
                        _pivotPoint.Transform = transforms;
                    }
                }
            }
        }

        private void Selection_Changed(object sender, EventArgs e)
        {
            if (!IsVisible) return;

            _attachObj = null;
            Hide();
        }

        private Transforms AttachToSurface()
        {
            if (_attachObj is LCBaseCluster)
                return GetAttachTransforms(_attachObj as LCBaseCluster);
            return GetAttachTransforms(_attachObj);
        }

        private Transforms GetAttachTransforms(LCSceneObject obj)
        {
            List<int> ignoredInstances = new List<int>();
            // The object's own Id and its entity instance Ids go on the engine's ignore list.
            ignoredInstances.Add(obj.Id);

            if (obj is LCSceneEntity entity)
            {
                ignoredInstances.AddRange(entity.GetAllInstanceIds());
            }

            Transforms transform = _logicalTree.Engine.GetAttachTransform(_mousePos, _projectManager.SceneWidth,
                _projectManager.SceneLength, ignoredInstances);

            if (transform == null)
                return null;

            MovePivotPoint(transform.Position, transform.Orientation);

            return transform;
        }

        private void MovePivotPoint(Vector3 position, Quaternion orientation)
        {
            var parentGlobalTransform = _attachObj.GetParentGlobalTransformation();

            // The hit point acts as a temporary parent for the object, so the object can be
            // expressed relative to its new pivot.
            var tempNewParentTransform = new Transforms(position, orientation, Vector3.One);

            // The new pivot is stored in the object's parent frame.
            Vector3 localPosition = TransformHelper.GetLocalPosition(position, parentGlobalTransform);
            Quaternion localOrientation = Quaternion.Inverse(parentGlobalTransform.Orientation) * orientation;
            Transforms transformPivot = new Transforms(localPosition, localOrientation, Vector3.One);

            Transforms objectGlobalTransform = _attachObj.GetGlobalTransforms();

            // The object's global transform is re-expressed relative to the new pivot, so it does
            // not move in the world. Example: with no rotation, an identity parent, a hit at
            // (1,0,0) and the object at (3,0,0), the pivot becomes (1,0,0) and the object (2,0,0).
            Vector3 pivotPositionInNewParentLocalSpace = TransformHelper.GetLocalPosition(objectGlobalTransform.Position, tempNewParentTransform);
            Quaternion pivotOrientationInNewParentLocalSpace = Quaternion.Inverse(tempNewParentTransform.Orientation) * objectGlobalTransform.Orientation;
            Transforms objectTransform = new Transforms(pivotPositionInNewParentLocalSpace, pivotOrientationInNewParentLocalSpace, Vector3.One);

            Dictionary<LCSceneObject, Tuple<Transforms, Transforms>> pairs = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>();
            pairs.Add(_attachObj, new Tuple<Transforms, Transforms>(objectTransform, transformPivot));

            // Object and pivot transforms go into one command, so one undo restores both.
            HistoryCommandBuilder.Current.TransformObjectAndPivot(pairs);
        }

        #endregion Methods
    }
}
