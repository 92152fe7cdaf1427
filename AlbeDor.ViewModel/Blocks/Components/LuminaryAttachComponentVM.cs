/*
 * Places an object held in SceneManager.AttachObject on the surface under the cursor. Init must
 * run before Show: it creates an orange MouseBox, registers it and listens to its changes. On
 * every box change, the engine is asked for an attach transform at the mouse position while
 * ignoring the object's own instances, and the object's pivot is moved there. The box is then set
 * to the object's selection transforms. Completion, a right click, or a key press while
 * ObjectToAdd is set clears AttachObject and hides. _addCommandToHistory chooses between a history
 * command and a direct move for single objects; clusters always go through history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Engine3D.VCL.Selection;
using AlbeDor.Global;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class LuminaryAttachComponentVM : BaseComponentVM
    {
        private readonly bool _addCommandToHistory;
        private LCSceneObject _attachObj;
        private Vector2 _mousePos;
        private readonly SceneManager _logicalTree;
        private readonly IProjectManager _projectManager;
        private MouseBox _mouseBox;

        public LuminaryAttachComponentVM(SceneManager logicalTree, IProjectManager projectManager, bool addCommandToHistory)
        {
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _addCommandToHistory = addCommandToHistory;
            IsControlsNeeded = true;
            IsMouseNeeded = true;
        }

        public void Init()
        {
            _mouseBox = new MouseBox(false);
            _component = _mouseBox;
            _logicalTree.Engine.RegisterVcl(_mouseBox);
            _mouseBox.Transform = Transforms.Identity();
            _mouseBox.Color = new Vector4(1f, 0.5f, 0f, 1f);
            _mouseBox.Activate();
            _mouseBox.Changed += AttachToSurfaceBoxOnChanged;
        }

        public override void OnControlsEvent(InputEvent ie)
        {
            base.OnControlsEvent(ie);
            // Any key cancels only while an object to add is pending; a right click always
            // cancels.
            if (ie.Type == InputEventType.RightButton || (ie.Type == InputEventType.Key && _logicalTree.ObjectToAdd != null))
            {
                _logicalTree.AttachObject = null;
                _attachObj = null;
                Hide();
            }
        }

        public override void Show()
        {
            // Without an attach object the box stays hidden.
            _attachObj = _logicalTree.AttachObject;
            if (_attachObj == null)
            {
                return;
            }
            var newTransformBox = AttachToSurface();
            if (newTransformBox != null)
            {
                _mouseBox.Transform = newTransformBox;
            }

            _component = _mouseBox;

            _mouseBox.Activate();

            base.Show();
        }

        public override void OnMouseEvent(InputEventsArgs me)
        {
            _mousePos = me.Location;
        }

        public void Deactivate()
        {
            _mouseBox?.Deactivate();
        }

        private void AttachToSurfaceBoxOnChanged(object sender, ContainerBoxChangedEventArgs e)
        {
            // The box event's mouse location overrides the one kept from OnMouseEvent.
            _mousePos = e.MouseLocation;
            if (e.Completed)
            {
                Hide();
                _logicalTree.AttachObject = null;
                return;
            }
            var newTransformBox = AttachToSurface();
            if (newTransformBox == null) return;
            _mouseBox.Transform = newTransformBox;
        }

        private Transforms AttachToSurface()
        {
            // The runtime type test picks the cluster overload; the field's static type alone
            // would always select the LCSceneObject overload.
            if (_attachObj is LCBaseCluster cluster)
            {
                return GetAttachTransforms(cluster);
            }

            return GetAttachTransforms(_attachObj);
        }

        private Transforms GetAttachTransforms(LCSceneObject obj)
        {
            // The object's own instances are ignored so its geometry is not taken as the surface
            // to attach to.
            var ignoredInstances = new List<int>();
            if (obj is LCSceneEntity entity)
            {
                ignoredInstances.AddRange(entity.GetAllInstanceIds());
            }

            var transformBox = _logicalTree.Engine.GetAttachTransform(_mousePos, _projectManager.SceneWidth, _projectManager.SceneLength, ignoredInstances);
            if (transformBox == null) return null;
            // Lifts the pivot by half the object's height: bounds Y from -0.2 to 0.4 at global Y
            // scale 2 give (0.6 / 2) * 2 = 0.6, applied along the box's rotated Y axis.
            var localPositionToCenter = new Vector3(0, (obj.Bounds.Maximum.Y - obj.Bounds.Minimum.Y) / 2 * obj.GetGlobalTransforms().Scale.Y, 0);
            transformBox.Scale = obj.GetSize();
            transformBox.Position += Vector3.Transform(localPositionToCenter, Matrix4x4.CreateFromQuaternion(transformBox.Orientation));
            // The world position and orientation are converted into the parent's space; an object
            // without a parent passes null and identity.
            var localPosition = TransformHelper.GetLocalPosition(transformBox.Position, obj.Parent?.GetGlobalTransforms());
            var localOrientation =
                TransformHelper.GetLocalOrientation(transformBox.Orientation, obj.Parent?.GetGlobalTransforms().Orientation ?? Quaternion.Identity);
            if (_addCommandToHistory)
            {
                var dictionary = new Dictionary<LCSceneObject, Transforms> {
                    { obj, new Transforms(localPosition,localOrientation,Vector3.One) }
                };
                HistoryCommandBuilder.Current.MovePivotPoint(dictionary);
            }
            else
            {
                // The direct path sets the pivot itself, then pushes the object's current
                // transform through TransformObjects.
                obj.PivotPoint.Position = localPosition;
                obj.PivotPoint.Orientation = localOrientation;
                var dictionary = new Dictionary<LCSceneObject, Transforms> {
                    { obj, new Transforms(obj.Position,obj.Orientation,obj.Scale) }
                };
                _logicalTree.TransformObjects(dictionary);
            }

            // Returns the object's selection transforms after the move, not the engine's box.
            return obj.GetSelectionTransforms();
        }

        private Transforms GetAttachTransforms(LCBaseCluster cluster)
        {
            var dictionary = new Dictionary<LCSceneObject, Transforms>();

            var instances = cluster.GetInstances();
            var ignoredInstances = new List<int>();
            instances.OfType<LCSceneEntity>().ForEach(x => ignoredInstances.AddRange(x.GetAllInstanceIds()));
            var newTransformBox = _logicalTree.Engine.GetAttachTransform(_mousePos, _projectManager.SceneWidth, _projectManager.SceneLength, ignoredInstances);
            
            
            if (newTransformBox == null) return null;
            var oldTransforms = cluster.GetTransforms();
            var clusterSize = cluster.GetSize();
            newTransformBox.Scale = clusterSize;

            // Offsets the pivot by cluster size minus one step: size (3, 1, 2) and step (1, 1, 1)
            // give (-1, 0.5, -0.5), rotated by the box orientation.
            var localPositionToCenter = new Vector3(-(clusterSize.X - cluster.Step.X) / 2, cluster.Step.Y / 2, -(clusterSize.Z - cluster.Step.Z) / 2);
            var position = newTransformBox.Position + Vector3.Transform(localPositionToCenter, Matrix4x4.CreateFromQuaternion(newTransformBox.Orientation));
            
            var orientation = newTransformBox.Orientation;
            dictionary.Add(cluster, new Transforms(position, orientation, Vector3.One));
            // Unlike single objects, a cluster always moves through a history command, whatever
            // _addCommandToHistory says.
            HistoryCommandBuilder.Current.MovePivotPoint(dictionary);

            var positionToClusterCenter = new Vector3(0, clusterSize.Y / 2, 0);
            newTransformBox.Position += Vector3.Transform(positionToClusterCenter, Matrix4x4.CreateFromQuaternion(newTransformBox.Orientation));
            return cluster.GetSelectionTransforms();
        }
    }
}
