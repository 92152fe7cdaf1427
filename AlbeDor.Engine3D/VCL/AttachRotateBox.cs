/*
 * Wraps an AttachRotateGizmo. A Transform assignment becomes GizmoArgs with unit scale, and the
 * gizmo's change and left-button events are re-raised to this component's listeners. Activate and
 * Deactivate only toggle the gizmo's Visible flag, and RotateStep reads and writes the gizmo's own
 * value.
 */
using System;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.GizmoController;

namespace AlbeDor.Engine3D.VCL {
    /// <summary>
    /// 吸附旋转组件，提供类似gizmo的旋转操作对象的IO。
    /// </summary>
    public class AttachRotateBox : VclComponent {
        #region Fields

        /// <summary>
        /// 组件取决于此类的当前示例。
        /// </summary>
        private AttachRotateGizmo _gizmo;

        private Vector3 _previousPosition;

        private Transforms _transform;

        #endregion
        /// <summary>
        /// This event carries only the args; OnGizmoChanged drops the sender.
        /// </summary>
        public event Action<GizmoChangedEventArgs> GizmoChanged;

        #region Constructors
        public AttachRotateBox() {
            _gizmo = new AttachRotateGizmo();
            _gizmo.GizmoChanged += OnGizmoChanged;
            _gizmo.GizmoLeftMouseDown += Gizmo_GizmoLeftMouseDown;
            _gizmo.GizmoLeftMouseUp += Gizmo_GizmoLeftMouseUp;
            _components.Add(_gizmo);
        }
        public event Action GizmoLeftMouseDown;
        public event Action GizmoLeftMouseUp;
        #endregion

        #region Properties
        public float RotateStep {
            get => _gizmo.RotateStep;
            set => _gizmo.RotateStep = value;
        }

        public Transforms Transform {
            get => _transform;
            set {
                _transform = value;
                SetParameters();
            }
        }
        
        #endregion

        #region Methods

        private void SetParameters() {
            // A null or identity transform is ignored, so the gizmo keeps the parameters from the
            // last non-identity assignment. For example, assigning Transforms.Identity() after a
            // real transform changes nothing in the gizmo.
            if (Transform == null || Transform.Equals(Transforms.Identity()))
                return;
            // Scale is forced to Vector3.One and both flags are true, whatever scale the transform
            // itself carries.
            var args = new GizmoArgs(Transform.Position, Transform.Orientation, Vector3.One, true, true);
            _previousPosition = Transform.Position;
            _gizmo.SetParameters(args);
        }

        /// <summary>
        /// 在当前Gizmo发生了Gizmo控件操作的时候被触发，EventArg一般为Gizmo控件的变化后的参数
        /// </summary>
        /// <param name="sender">触发事件的Gizmo</param>
        /// <param name="args"> Gizmo控件操作后的相关参数</param>
        private void OnGizmoChanged(object sender, GizmoChangedEventArgs args) {
            GizmoChanged?.Invoke(args);
        }
        public void Activate() {
            _gizmo.Visible = true;
        }

        public void Deactivate() {
            _gizmo.Visible = false;
        }

        private void Gizmo_GizmoLeftMouseUp() {
            GizmoLeftMouseUp?.Invoke();
        }
        private void Gizmo_GizmoLeftMouseDown() {
            GizmoLeftMouseDown?.Invoke();
        }
        #endregion
    }
}
