/*
 * Wraps one AimingPointGizmo as a VclComponent. Transform, picked and state values written here
 * are pushed into the gizmo, and three gizmo events are re-raised to this component's listeners.
 * The gizmo is created and subscribed in the constructor and registered in the base class's
 * _components list. Transform assignments go through the private SetParameters with both GizmoArgs
 * flags false. The public SetParameters passes caller-built args on unchanged and then activates
 * the aiming point.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.GizmoController;
using System;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL {
    /// <summary>
    /// 吸附辅助点组件
    /// </summary>
    public class AimingPointVclComponent : VclComponent {

        #region Fields

        /// <summary>
        /// 用于绘制吸附辅助点图形的基础类型。
        /// </summary>
        private readonly AimingPointGizmo _gizmo;
        /// <summary>
        /// Holds the last transform, whether it came through Transform or through
        /// SetParameters(GizmoArgs). The public overload writes this field directly, so the private
        /// SetParameters does not also run.
        /// </summary>
        private Transforms _transform;
        #endregion
        #region EventHandlers
        
        /// <summary>
        /// GizmoChanged是用于customvisualcomponent和父visualcomponent之间通信的事件。
        /// 例如，它用于记录相关可见组件是否已经更新。
        /// </summary>
        public event GizmoChangedEventHandler GizmoChanged;
        /// <summary>
        /// Raised with the mouse position the gizmo reports when its attached aiming point changes.
        /// </summary>
        public event Action<Vector2> AttachAimingPointChanged;
        public event Action AimingPointGizmoStateChanged;
        #endregion

        #region Constructors
        public AimingPointVclComponent() {

            _gizmo = new AimingPointGizmo();
            // The handlers are attached once here and never removed. The gizmo is private and
            // readonly, so they last as long as this component.
            _gizmo.GizmoChanged += OnCurrentGizmoGizmoChanged;
            _gizmo.AttachAimingPointChanged += AimingPointGizmo_AttachAimingPointChanged;
            _gizmo.CurrentStateChanged += AimingPointGizmo_CurrentStateChanged;
            _components.Add(_gizmo);
        }
        #endregion

        #region Properties

        public Transforms Transform {
            get => _transform;
            set {
                _transform = value;
                // Requires a non-null value, since SetParameters reads Position, Orientation and
                // Scale from it.
                SetParameters();
            }
        }
        //是否被选中
        public bool IsObjectPicked {
            get => _gizmo.IsObjectPicked;
            set =>_gizmo.IsObjectPicked = value;
        } 
        public AimingPointGizmo.States CurrentState { 
            get=> _gizmo.CurrentState; 
            set=> _gizmo.CurrentState = value;
        }
        #endregion

        public void SetParameters(GizmoArgs args) {
            _transform = args.Transform;
            _gizmo.SetParameters(args);

            // Only this overload activates the aiming point, after the new args are applied;
            // assigning Transform does not activate it.
            _gizmo.ActivateGizmoAimingPoint();
        }
        protected override void SetVisible(bool visibleValue) {

            if (visibleValue) {
                Show();
            } else {
                Hide();
            }
        }
        private void AimingPointGizmo_AttachAimingPointChanged(Vector2 mousePosition) {
            AttachAimingPointChanged?.Invoke(mousePosition);
        }
        #region Methods
        private void SetParameters() {

            var gizmoArgs = new GizmoArgs(Transform.Position, Transform.Orientation, Transform.Scale, 
                false, false);
            _gizmo.SetParameters(gizmoArgs);
        }
       
        private void Show() {
            _gizmo.Visible = true;
        }

        private void AimingPointGizmo_CurrentStateChanged() {
            AimingPointGizmoStateChanged?.Invoke();
        }

        private void Hide() {
            _gizmo.Visible = false;
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// 当任何_gizmo类对象变化时，调用此方法。
        /// </summary>
        /// <param name="sender">引发事件的对象。</param>
        /// <param name="args">包含事件数据的对象。</param>
        private void OnCurrentGizmoGizmoChanged(object sender, GizmoChangedEventArgs args) {
            // Re-raised with this component as sender, so listeners see the wrapper rather than
            // the inner gizmo.
            GizmoChanged?.Invoke(this, args);
        }
        #endregion
    }
}
