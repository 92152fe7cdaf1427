/*
 * Combines a translate gizmo, a rotate gizmo and a PivotPoint marker drawn at the cached position
 * and orientation. Type picks the current gizmo, and the CurrentGizmo setter moves the change and
 * left-button subscriptions so only that gizmo's events are re-raised here. Position and
 * Orientation each push a fresh TransformArgs to the pivot point. SetParameters(GizmoArgs) updates
 * both of them before handing the full args to the current gizmo. SetVisible shows the pivot point
 * only when Rotate is the current type.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Engine3D.VCL.Pivot;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL {
    /// <summary>
    /// 吸附辅助点Pivot组件
    /// </summary>
    public class PivotPointComponent : VclComponent {
        #region Fields

        /// <summary>
        /// Only Translate and Rotate have entries, so besides None these are the only types the
        /// Type setter accepts.
        /// </summary>
        private readonly Dictionary<ManipulationTypes, BaseGizmo> _gizmos;
        
        /// <summary>
        /// 用于绘制吸附辅助点Pivot图形的基础类型。
        /// </summary>
        private readonly PivotPoint _pivotPoint;

        /// <summary>
        /// 保存此可视组件的变换参数。
        /// </summary>
        private Vector3 _position;
        /// <summary>
        /// Starts at identity, so the pivot point gets a valid rotation even if only Position is
        /// ever set; _position starts at zero.
        /// </summary>
        private Quaternion _orientation= Quaternion.Identity;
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
        #endregion

        #region Constructors
        public PivotPointComponent() {
            
            _gizmos = new Dictionary<ManipulationTypes, BaseGizmo>();
            _gizmos.Add(ManipulationTypes.Translate,new TranslateGizmo() );
            _gizmos.Add(ManipulationTypes.Rotate, new RotateGizmo());

            _pivotPoint = new PivotPoint();
            // Setting Type already makes the Translate gizmo current, so the next line returns
            // early on the reference check.
            Type = ManipulationTypes.Translate;
            CurrentGizmo = _gizmos[ManipulationTypes.Translate];
            // Both gizmos and the pivot point are registered in the base class's _components list,
            // the gizmos first.
            _components.AddRange(_gizmos.Values);
            _components.Add(_pivotPoint);
        }
        #endregion

        #region Properties
        public float RotateStep {
            // The cast is not null-checked because the constructor stores a RotateGizmo under the
            // Rotate key. TranslateStep below still guards its cast and returns 0 on a mismatch.
            get => (_gizmos[ManipulationTypes.Rotate] as RotateGizmo).RotateStep;
            set => (_gizmos[ManipulationTypes.Rotate] as RotateGizmo).RotateStep = value;
        }
        public float TranslateStep {
            get => (_gizmos[ManipulationTypes.Translate] as TranslateGizmo)?.TranslateStep ?? 0;
            set {
                if (_gizmos[ManipulationTypes.Translate] is TranslateGizmo gizmo)
                    gizmo.TranslateStep = value;
            }
        }
        public Vector3 Position {
            get => _position;
            set {
                _position = value;
                SetParameters();
            }
        }
        public Quaternion Orientation { 
            get => _orientation;
            set { 
                _orientation = value;
                SetParameters();
            }
        }
        public ManipulationTypes Type {

            get {
                if (CurrentGizmo != null) {
                    return CurrentGizmo.Type;
                }
                return ManipulationTypes.None;
            }

            set {
                _type = value; 
                // None is stored but keeps the current gizmo, and any type other than Translate or
                // Rotate throws KeyNotFoundException from the indexer.
                if (value == ManipulationTypes.None) 
                    return;
                CurrentGizmo = _gizmos[_type];
            }
        }
        /// <summary>
        /// 获取或设置此类的当前gizmo。
        /// </summary>
        private BaseGizmo CurrentGizmo {
            get => _currentGizmo;
            set {
                // Re-assigning the current gizmo returns early, so handlers are not attached
                // twice; handlers leave the old gizmo before joining the new one.
                if (ReferenceEquals(_currentGizmo, value))
                    return;
                if (_currentGizmo != null) {
                    _currentGizmo.GizmoChanged -= OnCurrentGizmoGizmoChanged;
                    _currentGizmo.GizmoLeftMouseDown -= CurrentGizmoOnGizmoLeftMouseDown;
                    _currentGizmo.GizmoLeftMouseUp-= CurrentGizmoOnGizmoLeftMouseUp;
                }
                //激活_gizmo控件在事件和更改的可见性
                _currentGizmo = value;
                if (_currentGizmo != null) {
                    _currentGizmo.GizmoChanged += OnCurrentGizmoGizmoChanged;
                    _currentGizmo.GizmoLeftMouseDown += CurrentGizmoOnGizmoLeftMouseDown;
                    _currentGizmo.GizmoLeftMouseUp += CurrentGizmoOnGizmoLeftMouseUp;
                }

            }

        }
        #endregion

        /// <summary>
        /// 在当前Gizmo发生了Gizmo控件操作的时候被触发，EventArg一般为Gizmo控件的变化后的参数
        /// </summary>
        /// <param name="sender">触发事件的Gizmo</param>
        /// <param name="args"> Gizmo控件操作后的相关参数</param>
        private void OnCurrentGizmoGizmoChanged(object sender, GizmoChangedEventArgs args) {
            GizmoChanged?.Invoke(this, args);
        }

        #region Methods

        public void SetParameters(GizmoArgs args) {
            // Each of these two setters pushes a new TransformArgs to the pivot point, once after
            // the position and again after the orientation. The gizmo then gets the whole args,
            // scale and flags included.
            Position = args.Transform.Position;
            Orientation = args.Transform.Orientation;
            CurrentGizmo.SetParameters(args);
        }

        /// <summary>
        /// 设置pivotpoint吸附辅助点的参数。
        /// </summary>
        private void SetParameters() {
            // Only position and orientation reach the pivot point.
            var args = new TransformArgs(Position, Orientation);
            _pivotPoint.SetParameters(args);
        }

        private void CurrentGizmoOnGizmoLeftMouseUp() {
            GizmoLeftMouseUp?.Invoke();
        }
        private void CurrentGizmoOnGizmoLeftMouseDown() {
            GizmoLeftMouseDown?.Invoke();
        }
        /// <summary>
        /// 显示或隐藏对象实体
        /// </summary>
        /// <param name="visibleValue">是否可见的标志</param>
        protected override void SetVisible(bool visibleValue)
        {
            CurrentGizmo.Visible = visibleValue;
            // Evaluated when SetVisible runs: with Type Rotate the pivot point follows
            // visibleValue, and with Translate it is hidden. A later Type change leaves it as it
            // is until SetVisible runs again.
            _pivotPoint.Visible = visibleValue && Type == ManipulationTypes.Rotate;
        }


        #endregion
    }
}
