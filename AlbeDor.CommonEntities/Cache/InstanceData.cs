/*
 * Holds one drawable instance's placement as two poses, each made of position, orientation and
 * scale: a parent pose relative to the world and a local pose relative to the parent. It also
 * carries display flags and index values. Both constructors and every pose setter end in
 * CalculateTransform, which rebuilds ParentTransform, ChildTransform and their product Transform
 * from the six pose fields, so the matrices follow the latest pose. ParentPosition ignores values
 * LCMath.IsValid rejects, while Position logs and throws for them. Copy clones an instance with an
 * optional new position or parent position, and Default is a shared instance with an identity
 * pose.
 */
using AlbeDor.Mathematics;
using NLog;
using System;
using System.Numerics;

namespace AlbeDor.CommonEntities.Cache {
    public class InstanceData {
        /// <summary>
        /// World matrix: the local pose applied first, then the parent pose; only
        /// CalculateTransform and the full constructor assign it, and the constructor's value is
        /// overwritten at once.
        /// </summary>
        public Matrix4x4 Transform {
            get;
            private set;
        } 
    
        /// <summary>
        /// Parent scale, rotation and translation combined in that order.
        /// </summary>
        public Matrix4x4 ParentTransform {
            get;
            private set;
        }
    
        /// <summary>
        /// Local scale, rotation and translation combined in that order.
        /// </summary>
        public Matrix4x4 ChildTransform {
            get;
            private set;
        }
    
        /// <summary>
        /// 实例化索引
        /// </summary>
        public int InstanceIndex {
            get;
            set;
        }
    
        /// <summary>
        /// 光照颜色索引
        /// </summary>
        public int LightSourceColorIndex {
            get;
            set;
        }
    
        /// <summary>
        /// 选择索引
        /// </summary>
        public int SelectionIndex {
            get;
            set;
        }
    
        /// <summary>
        /// 是否可见
        /// </summary>
        public bool Visible {
            get;
            set;
        }
    
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Selected {
            get;
            set;
        }
    
        /// <summary>
        /// 是否高亮
        /// </summary>
        public bool Highlighted {
            get;
            set;
        }

        /// <summary>
        /// 是否透明
        /// </summary>
        public bool Transparent {
            get;
            set;
        }

        /// <summary>
        /// Zero position, identity rotation and unit scale make every matrix CalculateTransform
        /// builds from them the identity.
        /// </summary>
        public static readonly Vector3 DefaultPosition = Vector3.Zero;
        public static readonly Quaternion DefaultOrientation = Quaternion.Identity;
        public static readonly Vector3 DefaultScale = Vector3.One;


    
        /// <summary>
        /// Copied as is by Copy; the three-argument constructor and Default use -1.
        /// </summary>
        public int Id {
            get;
            set;
        }
    
        /// <summary>
        /// 自发光
        /// </summary>
        public bool Illuminable {
            // Private setter: fixed at construction and carried over by Copy.
            get;
            private set;
        }
    
        public static readonly Matrix4x4 DefaultTransform = Matrix4x4.Identity;

        public static readonly float DefaultOrientationChanged = 0;
        public static readonly bool DefaultVisible = false;
        public static readonly bool DefaultSelected = false;
        public static readonly bool DefaultHighlighted = false;
        public static readonly bool DefaultTransparent = false;
        public static readonly bool DefaultIlluminable = false;
        public static readonly int DefaultInstanceIndex = -1;
        public static readonly int DefaultLightSourceColorIndex = 0;
        public static readonly int DefaultSelectionIndex = 0;
        public static readonly int DefaultVoxelColorIndex = -1;
        /// <summary>
        /// Static initializers run in declaration order, so this must stay below every Default*
        /// field it reads; placed above them it would be built from zeroed vectors and a zero
        /// quaternion instead of the identity pose.
        /// </summary>
        public static InstanceData Default = new InstanceData(-1, DefaultPosition, DefaultOrientation, DefaultScale, 
            DefaultPosition, DefaultOrientation, DefaultScale, DefaultVisible, DefaultSelected, DefaultHighlighted, 
            DefaultTransparent, DefaultTransform, DefaultTransform, DefaultTransform, DefaultIlluminable, 
            DefaultLightSourceColorIndex, DefaultInstanceIndex, DefaultSelectionIndex);

        /// <summary>
        /// 父节点原点相对世界坐标的位置
        /// </summary>
        private Vector3 parentPosition;
        public Vector3 ParentPosition {
            get {
                return parentPosition;
            }
    
            set {
                // A value LCMath.IsValid rejects is dropped silently: the old parent position and
                // all three matrices stay unchanged, and the caller gets no error.
                if (!LCMath.IsValid(value)) {
                    return;
                }
                parentPosition = value;
                CalculateTransform();
            }
        }
    
        /// <summary>
        /// 节点原点相对父节点原点的位置
        /// </summary>
        private Vector3 position;
    
        public Vector3 Position {
            get {
                return position;
            }
            set {
                try {
                    // Unlike ParentPosition, a rejected value throws; the catch writes the stack
                    // trace to the class logger and rethrows, so position and the matrices keep
                    // their previous values and the caller still gets the exception.
                    if (!LCMath.IsValid(value)) {
                        throw new ArgumentException("Position is invalid!");
                    }
                    position = value;
                    CalculateTransform();
                } catch (Exception ex) {
                    LogManager.GetCurrentClassLogger().Error(ex.StackTrace);
                    throw;
                }
            }
        }
    
        /// <summary>
        /// 父节点原点相对世界坐标的旋转角度
        /// </summary>
        private Quaternion parentOrientation;
    
        public Quaternion ParentOrientation {
            get {
                return parentOrientation;
            }
    
            set {
                // Orientation and scale setters, parent and local, store any value without a check
                // and recompute the matrices right away.
                parentOrientation = value;
                CalculateTransform();
            }
        }
    
        /// <summary>
        /// 父节点原点相对世界坐标的缩放大小
        /// </summary>
        private Vector3 parentScale;
    
        public Vector3 ParentScale {
            get {
                return parentScale;
            }
    
            set {
                parentScale = value;    
                CalculateTransform();
            }
        }
    
        /// <summary>
        /// 节点原点相对父节点原点的旋转角度
        /// </summary>
        private Quaternion orientation;
    
        public Quaternion Orientation {
            get {
                return orientation;
            }
    
            set {
                orientation = value;
                CalculateTransform();
            }
        }
    
        /// <summary>
        /// 节点原点相对父节点原点的缩放大小
        /// </summary>
        private Vector3 scale;
    
        public Vector3 Scale {
            get {
                return scale;
            }
    
            set {
                scale = value;
                CalculateTransform();
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public InstanceData(int id, Vector3 position, Quaternion orientation, Vector3 scale,
            Vector3 parentPosition, Quaternion parentOrientation, Vector3 parentScale,
            bool visible, bool selected, bool highlighted, bool transparent,
            Matrix4x4 transform, Matrix4x4 parentTransform, Matrix4x4 childTransform,
            bool illuminable = false, int lightSourceColorIndex = 0,
            int instanceIndex = -1, int selectionIndex = 0) {
            // The transform arguments assigned below are replaced by CalculateTransform at the
            // end, so the resulting matrices depend only on the pose arguments.
            Id = id;
            Visible = visible;
            Selected = selected;
            Highlighted = highlighted;
            Transparent = transparent;
            Transform = transform;
            ParentTransform = parentTransform;
            ChildTransform = childTransform;
            Illuminable = illuminable;
            LightSourceColorIndex = lightSourceColorIndex;
            InstanceIndex = instanceIndex;
            SelectionIndex = selectionIndex;
    
            // Backing fields are written directly, so the setters' validity checks do not run here
            // and the matrices are computed once instead of per field.
            this.parentPosition = parentPosition;
            this.parentOrientation = parentOrientation;
            this.parentScale = parentScale;
    
            this.position = position;
            this.orientation = orientation;
            this.scale = scale;
    
            CalculateTransform();
        }
    
        /// <summary>
        /// 构造方法
        /// </summary>
        public InstanceData(Vector3 position, Quaternion orientation, Vector3 scale) {
            // Identity parent pose, so ParentTransform is the identity and Transform equals
            // ChildTransform.
            Id = -1;
            Visible = DefaultVisible;
            Selected = DefaultSelected;
            Highlighted = DefaultHighlighted;
            Transparent = DefaultTransparent;
            Illuminable = DefaultIlluminable;
            LightSourceColorIndex = DefaultLightSourceColorIndex; 
            InstanceIndex = DefaultInstanceIndex;
            SelectionIndex = DefaultSelectionIndex;
    
            parentPosition = DefaultPosition;
            parentOrientation = DefaultOrientation;
            parentScale = DefaultScale;
    
            this.position = position;
            this.orientation = orientation;
            this.scale = scale;
    
            CalculateTransform();
        }
    
        /// <summary>
        /// 方法，复制实例数据
        /// </summary>
        public static InstanceData Copy(InstanceData instanceData, Vector3? position = null, Vector3? parentPosition = null) {
            // Every value but the two optional positions comes from the source, and a null
            // argument keeps the source's value; passing only position (1, 0, 0) moves the local
            // origin while the parent pose stays. The constructor recomputes all matrices, and its
            // direct field writes let the new positions skip the setters' validity checks.
            return new InstanceData(instanceData.Id, 
                position ?? instanceData.Position, instanceData.Orientation, instanceData.Scale,
                parentPosition ?? instanceData.ParentPosition, instanceData.ParentOrientation, instanceData.ParentScale,
                instanceData.Visible, instanceData.Selected, instanceData.Highlighted, instanceData.Transparent, 
                instanceData.Transform, instanceData.ParentTransform, instanceData.ChildTransform, 
                instanceData.Illuminable, instanceData.LightSourceColorIndex, instanceData.InstanceIndex, 
                instanceData.SelectionIndex);
        }
    
        /// <summary>
        /// 方法，计算变换矩阵
        /// </summary>
        private void CalculateTransform() {
            //计算当前父节点的变换矩阵
            var pScaleMatrix = Matrix4x4.CreateScale(parentScale);
            var pRotationMatrix = Matrix4x4.CreateFromQuaternion(parentOrientation);
            var pTranslationMatrix = Matrix4x4.CreateTranslation(parentPosition);
            //计算当前节点的变换矩阵
            var scaleMatrix = Matrix4x4.CreateScale(Scale);
            var rotationMatrix = Matrix4x4.CreateFromQuaternion(Orientation);
            var translationMatrix = Matrix4x4.CreateTranslation(Position);
            // System.Numerics uses row vectors, so in A * B the left matrix applies first: scale,
            // then rotate, then translate.
            ParentTransform = pScaleMatrix * pRotationMatrix * pTranslationMatrix; 
            ChildTransform = scaleMatrix * rotationMatrix * translationMatrix;
            // Child first, then parent: with parent position (10, 0, 0), parent scale 2, local
            // position (1, 0, 0) and identity rotations, the local origin goes to (1, 0, 0), is
            // scaled to (2, 0, 0) and moved to (12, 0, 0).
            Transform = ChildTransform * ParentTransform;
        }
    }
}
