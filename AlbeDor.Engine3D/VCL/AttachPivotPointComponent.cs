/*
 * Draws a PivotPoint at a transform, with the pivot point registered in the base class's
 * _components list at construction. Each Transform assignment builds TransformArgs from the
 * transform's position and orientation and hands them to the pivot point.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Engine3D.VCL.Pivot;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL {
    /// <summary>
    /// 吸附辅助点Pivot组件
    /// </summary>
    public class AttachPivotPointComponent : VclComponent {
        #region Fields

        /// <summary>
        /// 用于绘制吸附辅助点Pivot图形的基础类型。
        /// </summary>
        private readonly PivotPoint _pivotPoint;

        /// <summary>
        /// 保存此可视组件的变换参数。
        /// </summary>
        private Transforms _transform;
        #endregion
        #region Constructors
        public AttachPivotPointComponent() {

            _pivotPoint = new PivotPoint();
            _components.Add(_pivotPoint);
        }
        #endregion

        #region Properties
        public Transforms Transform {
            get => _transform;
            set {
                _transform = value;
                SetParameters();
            }
        }
        #region Methods

        /// <summary>
        /// 设置pivotpoint吸附辅助点的参数。
        /// </summary>
        private void SetParameters() {
            // Only position and orientation reach the pivot point, and any scale in Transform is
            // dropped. Transform must be non-null here.
            var args = new TransformArgs(Transform.Position, Transform.Orientation);
            _pivotPoint.SetParameters(args);
        }

        #endregion
        #endregion
    }
}
