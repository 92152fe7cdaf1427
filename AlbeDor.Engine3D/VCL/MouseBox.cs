/*
 * Wraps a ContainerBox. Transform, BoxType and Color are cached, and each change sends all three
 * to the box as VisualBoxArgs. The box's Changed event is re-raised with this MouseBox as sender,
 * and Activate and Deactivate delegate to the box.
 */
using System;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.Selection;

namespace AlbeDor.Engine3D.VCL {
    public class MouseBox : VclComponent {
        #region Fields

        private ContainerBox box;
        private Transforms _transform;
        /// <summary>
        /// Until they are set, _boxType holds the enum default and _boxColor a zero vector, and
        /// they are sent that way along with the first Transform.
        /// </summary>
        private VisualBoxType _boxType;
        private Vector4 _boxColor;
        #endregion
        public event EventHandler<ContainerBoxChangedEventArgs> Changed;
        #region Properties

        public Transforms Transform {
            get => _transform;
            set {
                _transform = value;
                SetParameters();
            }
        }
        public VisualBoxType BoxType {
            get => _boxType;
            set {
                _boxType = value;
                SetParameters();
            }
        }
        public Vector4 Color {
            get => _boxColor;
            set {
                _boxColor = value;
                SetParameters();
            }
        }
        #endregion
        public void SetSkipFirstMouseUp(bool value) {
            // Changes the flag after construction; the constructor's skipFirstMouseUp argument
            // sets its starting value, false by default.
            box.SkipFirstMouseUp = value;
        }
        #region Constructors

        public MouseBox(bool skipFirstMouseUp = false) {
            box = new ContainerBox(skipFirstMouseUp);
            box.Changed += OnBoxChanged;
            _components.Add(box);
        }
        #endregion

        #region Methods
        public void Activate() {
            box.Activate();
        }

        public void Deactivate() {
            box.Deactivate();
        }

        #endregion
        private void OnBoxChanged(object sender, ContainerBoxChangedEventArgs args) {
            Changed?.Invoke(this, args);
        }

        /// <summary>
        /// 设置此构件MouseBox的参数。
        /// </summary>
        private void SetParameters() {
            // The face type and the two trailing values are fixed, so only Transform, BoxType and
            // Color vary between calls.
            VisualBoxArgs args = new(Transform, _boxType, _boxColor, FaceTypes.None,0,0);
            box.SetParameters(args);
        }
    }
}
