/*
 * Holds one gizmo per ManipulationTypes key and routes input and output through whichever one is
 * current. Setting Type swaps the current gizmo, and the CurrentGizmo setter moves the event
 * subscriptions so only the current gizmo's change, mouse and angle events reach this component's
 * listeners. Transform, AxisAligned, SymmetricalMode and MinSize are cached here, and each change
 * rebuilds GizmoArgs for the current gizmo alone. A gizmo that is not current keeps its old
 * parameters until it becomes current and is set again. Visibility and IsObjectPicked likewise act
 * on the current gizmo only.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.GizmoController;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL {
    /// <summary>
    /// 通用组件，提供类似gizmo的操作对象的IO。
    /// 支持多种操作模式，例如：
    ///翻译-替代_mover。
    ///旋转
    /// Scale-缩放立方体位置。
    /// 变换-包括缩放、旋转或变换。
    /// 此外，Gizmo提供了选中操作对象的功能。
    /// </summary>
    public class Gizmo : VclComponent {
        #region Fields

        private readonly Dictionary<ManipulationTypes, BaseGizmo> _gizmos;
        private Transforms _transform;
        /// <summary>
        /// Passed to GizmoArgs in the position that SetParameters(GizmoArgs) reads back as
        /// FollowMode.
        /// </summary>
        private bool _axisAligned;
        private bool _symmetricalMode;
        private Vector3 _minSize;
        /// <summary>
        /// Holds the last requested type, but the Type getter does not read it and reports the
        /// current gizmo's own type instead.
        /// </summary>
        private ManipulationTypes _type;
        private BaseGizmo _currentGizmo;
        #endregion

        #region EventHandlers

        /// <summary>
        /// 当鼠标在Gizmo上单击时触发此事件。
        /// 用于自和父visualcomponent之间的通信
        /// </summary>
        public event GizmoChangedEventHandler GizmoChanged;
        public event Action GizmoLeftMouseDown;
        public event Action GizmoLeftMouseUp;
        public event Action<object, AngleGizmoChangedEventArgs> AnglesGizmoChanged;
        #endregion

        #region Constructors

        public Gizmo() {
            _gizmos = new Dictionary<ManipulationTypes, BaseGizmo> {
                {ManipulationTypes.Translate, new TranslateGizmo() },
                {ManipulationTypes.Rotate, new RotateGizmo() },
                { ManipulationTypes.Scale,new ClusterScaleGizmo(0.5f) },
                {ManipulationTypes.ClusterDimension,new ClusterDimensionsGizmo(0.5f) },
                {ManipulationTypes.ClusterRadius,new RadiusGizmo(0.5f) },
                {ManipulationTypes.ClusterAngle,new AngleGizmo() },
                {ManipulationTypes.Scale, new ObjectScaleGizmo() }
            };
            // The Type setter already makes the Translate gizmo current, so the next line meets
            // the same reference and returns early.
            Type = ManipulationTypes.Translate;
            CurrentGizmo = _gizmos[ManipulationTypes.Translate];
            // Every gizmo, not just the current one, is registered in the base class's _components
            // list.
            _components.AddRange(_gizmos.Values);
        }
        #endregion

        #region Properties

        /// <summary>
        /// 获取或设置此Gizmo组件的变换(矩阵值)
        /// </summary>
        public Transforms Transform {
            get => _transform;
            set {
                _transform = value;
                // Each of these setters calls SetParameters, which reads Transform's members.
                // Transform must therefore be set to a non-null value before AxisAligned,
                // SymmetricalMode or MinSize is changed.
                SetParameters();
            }
        }

        /// <summary>
        /// 获取或设置一个值，用于查看Gizmo组件是否依赖于轴线对齐坐标系
        /// </summary>
        public bool AxisAligned {
            get => _axisAligned;
            set {
                _axisAligned = value;
                SetParameters();
            }
        }

        /// <summary>
        /// 获取或设置一个值，用于查看构件盒子是否依照对称模式变化。
        /// </summary>
        public bool SymmetricalMode {
            get => _symmetricalMode;
            set {
                _symmetricalMode = value;
                SetParameters();
            }
        }
        public Vector3 MinSize {
            get => _minSize;
            set {
                _minSize = value;
                SetParameters();
            }
        }
        //gizmo 的操纵类型
        public ManipulationTypes Type {
            get {
                if (CurrentGizmo != null) {
                   return CurrentGizmo.Type;
                }
                return ManipulationTypes.None;
            }

            set {
                _type = value;
                // None, DualRotate and UpOperate are stored in _type but leave the current gizmo
                // in place, so after Type = Rotate then Type = None the getter still returns
                // Rotate. A value with no entry in _gizmos makes the indexer throw
                // KeyNotFoundException.
                if (value == ManipulationTypes.None
                    || value == ManipulationTypes.DualRotate
                    || value == ManipulationTypes.UpOperate)
                    return;
                CurrentGizmo = _gizmos[_type];
            }
        }

        /// <summary>
        /// 获取或设置以弧度为单位的旋转角度，以确定旋转gizmo的粒度。
        /// </summary>
        public float RotateStep {
            // Returns 0 and ignores writes if the Rotate entry is not a RotateGizmo; TranslateStep
            // below does the same for the Translate entry.
            get => ((_gizmos[ManipulationTypes.Rotate] as RotateGizmo)?.RotateStep ?? 0);
            set {
                if (_gizmos[ManipulationTypes.Rotate] is RotateGizmo gizmo)
                    gizmo.RotateStep = value;
            }
        }
        public float TranslateStep{
            get => (_gizmos[ManipulationTypes.Translate] as TranslateGizmo)?.TranslateStep ?? 0;
            set {
                if (_gizmos[ManipulationTypes.Translate] is TranslateGizmo gizmo)
                    gizmo.TranslateStep = value;
            }
        }

        /// <summary>
        /// 获取或设置此类的当前gizmo。
        /// </summary>
        private BaseGizmo CurrentGizmo {
            get => _currentGizmo;
            set {
                // Assigning the gizmo that is already current returns here, so its handlers are
                // never attached twice.
                if (ReferenceEquals(_currentGizmo, value))
                    return;
                // Handlers come off the old gizmo before going on the new one, so events from a
                // gizmo that is no longer current are not forwarded. AngleGizmoChanged is handled
                // only when the gizmo is an AngleGizmo.
                if (_currentGizmo != null) {
                    _currentGizmo.GizmoChanged -= OnCurrentGizmoGizmoChanged;
                    _currentGizmo.GizmoLeftMouseDown -= CurrentGizmoOnGizmoLeftMouseDown;
                    _currentGizmo.GizmoLeftMouseUp -= CurrentGizmoOnGizmoLeftMouseUp;
                    if(_currentGizmo is AngleGizmo g)
                        g.AngleGizmoChanged -= AngleGizmo_AngleGizmoChanged;
                }
                //激活_gizmo控件在事件和更改的可见性
                _currentGizmo = value;
                // Only the subscriptions change here; the Visible flag of the old and new gizmo is
                // not touched.
                if (_currentGizmo != null) {
                    _currentGizmo.GizmoChanged += OnCurrentGizmoGizmoChanged;
                    _currentGizmo.GizmoLeftMouseDown += CurrentGizmoOnGizmoLeftMouseDown;
                    _currentGizmo.GizmoLeftMouseUp += CurrentGizmoOnGizmoLeftMouseUp;
                    if (_currentGizmo is AngleGizmo g)
                        g.AngleGizmoChanged += AngleGizmo_AngleGizmoChanged;
                }

            }

        }

        private void AngleGizmo_AngleGizmoChanged(object sender, AngleGizmoChangedEventArgs args) {
            AnglesGizmoChanged?.Invoke(this, args);
        }

        //是否被选中
        public bool IsObjectPicked {
            // Reads and writes the current gizmo's flag, so switching Type changes which gizmo's
            // picked state is seen.
            get => CurrentGizmo.IsObjectPicked;
            set =>CurrentGizmo.IsObjectPicked = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// 显示或隐藏对象实体
        /// </summary>
        /// <param name="visibleValue">是否可见的标志</param>
        protected override void SetVisible(bool visibleValue) {
            // Only the current gizmo's visibility changes; the other gizmos in _gizmos keep
            // whatever Visible value they had.
            CurrentGizmo.Visible = visibleValue;
        }

        /// <summary>
        /// 设置当前gizmo的参数。
        /// </summary>
        private void SetParameters() {
            var args = new GizmoArgs(Transform.Position, Transform.Orientation, Transform.Scale,
                AxisAligned, SymmetricalMode, MinSize);
            CurrentGizmo.SetParameters(args);
        }
        /// <summary>
        /// Copies each value from args into the backing fields without going through the property
        /// setters. The current gizmo therefore receives the args exactly once and unchanged.
        /// </summary>
        public void SetParameters(GizmoArgs args) {
            _transform = args.Transform;
            _minSize = args.MinSizes;
            _axisAligned= args.FollowMode;
            _symmetricalMode=args.SymmetricalMode;
            CurrentGizmo.SetParameters(args);
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// 当任何_gizmo类对象变化时，调用此方法。
        /// </summary>
        /// <param name="sender">引发事件的对象。</param>
        /// <param name="args">包含事件数据的对象。</param>
        private void OnCurrentGizmoGizmoChanged(object sender, GizmoChangedEventArgs args) {
            GizmoChanged?.Invoke(this, args);
        }
        private void CurrentGizmoOnGizmoLeftMouseUp() {
            GizmoLeftMouseUp?.Invoke();
        }
        private void CurrentGizmoOnGizmoLeftMouseDown() {
            GizmoLeftMouseDown?.Invoke();
        }
        #endregion
    }
}
