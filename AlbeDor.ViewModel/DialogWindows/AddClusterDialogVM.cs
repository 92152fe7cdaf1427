/*
 * Backs a dialog that chooses one of three ways to multiply a selection: plain copies, a Cartesian
 * grid cluster or a radial cluster. Each way has its own nested parameter object that raises
 * change notifications for binding. The constructor takes the step, minimum step and copy
 * interval, picks which mode starts checked and which mode buttons are shown, and fills all three
 * parameter objects. The three mode commands work as a radio group over IsCopyChecked,
 * IsCartesianChecked and IsRadialChecked and announce every property that depends on them.
 * CopiesParams also turns a single-axis interval into a mirrored position and orientation, using
 * the outer MirrorAxis helper.
 */
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Windows;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Global;
using AlbeDor.Mathematics;

namespace AlbeDor.ViewModel.DialogWindows
{
    /// <summary>
    /// ViewModel диалого окна копирования.
    /// </summary>
    public class AddClusterDialogVM : BaseDialogViewModel
    {
        /// <summary>
        /// Параметры копирования.
        /// </summary>
        public class CopiesParams : Notifier
        {
            #region - Fields -

            /// <summary>
            /// Offset of the copies; GetMirroredPosition and GetMirroredOrientation read it to find
            /// the single mirror axis.
            /// </summary>
            private Vector3 _interval;
            /// <summary>
            /// Interval given at construction; IntervalMinValue and IntervalMaxValue use its first
            /// non-zero axis to decide which component gets a bound, and null leaves both bounds
            /// null.
            /// </summary>
            private Vector3? _originalInterval;
            /// <summary>
            /// Limits put on the one bounded axis while mirroring; the other two axes get 0 in the
            /// bound vectors.
            /// </summary>
            private const float MinInterval = -9999999;
            private const float MaxInterval = 9999999;

            private int _count = 1;
            private bool _mirror;

            #endregion

            #region - Constructors -

            /// <summary>
            /// Stores the interval the dialog was opened with, apart from Interval, so later edits
            /// of Interval do not change which axis the mirror bounds apply to.
            /// </summary>
            public CopiesParams(Vector3? originalInterval)
            {
                _originalInterval = originalInterval;
            }

            #endregion

            #region - Properties -

            /// <summary>
            /// Стартовая дистанция копии от оригинала.
            /// </summary>
            public Vector3 Interval
            {
                get => _interval;
                set
                {
                    _interval = value;
                    NotifyPropertyChanged(nameof(Interval));
                }
            }

            /// <summary>
            /// Количество копий.
            /// </summary>
            public int Count
            {
                get => _count;
                set
                {
                    _count = value;
                    NotifyPropertyChanged(nameof(Count));
                }
            }

            public bool Mirror
            {
                get => _mirror;
                set
                {
                    _mirror = value;
                    // Mirroring makes a single copy, so turning it on resets Count to 1; turning
                    // it off leaves Count as it is.
                    if (_mirror)
                    {
                        Count = 1;
                    }

                    // The bounds depend on Mirror, so they are announced together with it.
                    NotifyPropertiesChanged(nameof(Mirror), nameof(IntervalMinValue), nameof(IntervalMaxValue));
                }
            }

            /// <summary>
            /// Lower bound for the interval editor, set only while mirroring with a known original
            /// interval: the first non-zero axis, checked in X, Y, Z order, gets MinInterval and
            /// the others get 0. Example: original (0, 3, 5) gives (0, MinInterval, 0). An all-zero
            /// interval, or Mirror off, gives null.
            /// </summary>
            public Vector3? IntervalMinValue
            {
                get
                {
                    if (Mirror && _originalInterval != null)
                    {
                        if (!LCMath.IsZero(_originalInterval.Value.X))
                        {
                            return new Vector3(MinInterval, 0, 0);
                        }
                        if (!LCMath.IsZero(_originalInterval.Value.Y))
                        {
                            return new Vector3(0, MinInterval, 0);
                        }
                        if (!LCMath.IsZero(_originalInterval.Value.Z))
                        {
                            return new Vector3(0, 0, MinInterval);
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Upper bound, chosen the same way as IntervalMinValue but with MaxInterval.
            /// </summary>
            public Vector3? IntervalMaxValue
            {
                get
                {
                    if (Mirror && _originalInterval != null)
                    {
                        if (!LCMath.IsZero(_originalInterval.Value.X))
                        {
                            return new Vector3(MaxInterval, 0, 0);
                        }
                        if (!LCMath.IsZero(_originalInterval.Value.Y))
                        {
                            return new Vector3(0, MaxInterval, 0);
                        }
                        if (!LCMath.IsZero(_originalInterval.Value.Z))
                        {
                            return new Vector3(0, 0, MaxInterval);
                        }
                    }
                    return null;
                }
            }

            #endregion

            #region - Methods -

            /// <summary>
            /// Reflects a point across selectionCenter along the one axis where _interval is
            /// non-zero, moving it by twice its distance to the center on that axis. Example:
            /// interval (2, 0, 0), origin.X 1 and center.X 4 give an offset of 6 and an X of 7,
            /// with Y and Z unchanged.
            /// </summary>
            public Vector3 GetMirroredPosition(Vector3 origin, Vector3 selectionCenter)
            {
                if (!LCMath.IsZero(_interval.X) && LCMath.IsZero(_interval.Y) && LCMath.IsZero(_interval.Z))
                {

                    float offsetX = (selectionCenter.X - origin.X) * 2;
                    Vector3 temp = origin;
                    temp.X = origin.X + offsetX;
                    return temp;
                }
                if (!LCMath.IsZero(_interval.Y) && LCMath.IsZero(_interval.X) && LCMath.IsZero(_interval.Z))
                {

                    float offsetY = (selectionCenter.Y - origin.Y) * 2;
                    Vector3 temp = origin;
                    temp.Y = origin.Y + offsetY;
                    return temp;
                }
                if (!LCMath.IsZero(_interval.Z) && LCMath.IsZero(_interval.X) && LCMath.IsZero(_interval.Y))
                {

                    float offsetZ = (selectionCenter.Z - origin.Z) * 2;
                    Vector3 temp = origin;
                    temp.Z = origin.Z + offsetZ;
                    return temp;
                }
                // When the interval is zero or spans more than one axis there is no single mirror
                // plane, so the point comes back unchanged.
                return origin;

            }

            /// <summary>
            /// Mirrors a rotation to match GetMirroredPosition. It converts the rotation to Euler
            /// angles with LCMath, passes the two angles that do not belong to the interval's axis
            /// through MirrorAxis, and converts back. Example: an interval along X keeps the X
            /// angle and maps Y and Z. A zero or multi-axis interval returns the input rotation.
            /// </summary>
            public Quaternion GetMirroredOrientation(Quaternion origin)
            {
                if (LCMath.IsZero(_interval.X) && LCMath.IsZero(_interval.Y) && LCMath.IsZero(_interval.Z))
                {
                    return origin;
                }
                if (!LCMath.IsZero(_interval.X) && LCMath.IsZero(_interval.Y) && LCMath.IsZero(_interval.Z))
                {
                    Vector3 eulerOrigin = LCMath.ToEulerAngles(origin);
                    eulerOrigin.Y = MirrorAxis(eulerOrigin.Y);
                    eulerOrigin.Z = MirrorAxis(eulerOrigin.Z);
                    return LCMath.ToQuaternion(eulerOrigin);
                }
                if (!LCMath.IsZero(_interval.Y) && LCMath.IsZero(_interval.X) && LCMath.IsZero(_interval.Z))
                {
                    Vector3 eulerOrigin = LCMath.ToEulerAngles(origin);
                    eulerOrigin.X = MirrorAxis(eulerOrigin.X);
                    eulerOrigin.Z = MirrorAxis(eulerOrigin.Z);
                    return LCMath.ToQuaternion(eulerOrigin);
                }
                if (!LCMath.IsZero(_interval.Z) && LCMath.IsZero(_interval.X) && LCMath.IsZero(_interval.Y))
                {
                    Vector3 eulerOrigin = LCMath.ToEulerAngles(origin);
                    eulerOrigin.Y = MirrorAxis(eulerOrigin.Y);
                    eulerOrigin.X = MirrorAxis(eulerOrigin.X);
                    return LCMath.ToQuaternion(eulerOrigin);
                }
                return origin;

            }
            #endregion
        }

        /// <summary>
        /// Параметры декартова кластера (аддита).
        /// </summary>
        public class CartesianClusterParams : Notifier
        {
            #region - Public & internal Properties and Indexers -

            /// <summary>
            /// Дистанция между экземплярами кластера.
            /// </summary>
            public Vector3 Step
            {
                get => _step;
                set
                {
                    _step = value;
                    NotifyPropertyChanged(nameof(Step));
                }
            }

            /// <summary>
            /// Минимально-допустимая дистанция между экземплярами кластера.
            /// </summary>
            public Vector3 MinStep
            {
                get => _minStep;
                set
                {
                    _minStep = value;
                    NotifyPropertyChanged(nameof(MinStep));
                }
            }

            /// <summary>
            /// Размерность кластера.
            /// </summary>
            public Vector3 Dimension
            {
                get => _dimension;
                set
                {
                    _dimension = value;
                    NotifyPropertyChanged(nameof(Dimension));
                }
            }

            /// <summary>
            /// Smallest allowed grid size: one instance on each axis.
            /// </summary>
            public Vector3 MinDimension => new Vector3 {X = 1, Y = 1, Z = 1};
            #endregion

            #region - Fields -

            private Vector3 _step;
            private Vector3 _minStep;
            /// <summary>
            /// Starts at one instance per axis until the AddClusterDialogVM constructor replaces
            /// it.
            /// </summary>
            private Vector3 _dimension = Vector3.One;

            #endregion
        }

        /// <summary>
        /// Параметры радиального кластера.
        /// </summary>
        public class RadialClusterParams : Notifier
        {
            /// <summary>
            /// Plane in which the radial cluster is laid out; the Description attributes give the
            /// display text.
            /// </summary>
            public enum Planes
            {
                [Description("XY")]
                XY,
                [Description("XZ")]
                XZ,
                [Description("YZ")]
                YZ
            }

            #region - Public & internal Properties and Indexers -

            /// <summary>
            /// Радиус эллипса.
            /// </summary>
            public double SemiAxis1
            {
                get => _semiAxis1;
                set
                {
                    _semiAxis1 = value;
                    NotifyPropertyChanged(nameof(SemiAxis1));
                }
            }

            public double SemiAxis2
            {
                get => _semiAxis2;
                set
                {
                    _semiAxis2 = value;
                    NotifyPropertyChanged(nameof(SemiAxis2));
                }
            }

            /// <summary>
            /// Количество элементов кластера.
            /// </summary>
            public int Count
            {
                get => _count;
                set
                {
                    _count = value;
                    NotifyPropertyChanged(nameof(Count));
                }
            }

            public Planes SelectedPlane
            {
                get => _selectedPlane;
                set
                {
                    _selectedPlane = value;
                    NotifyPropertyChanged(nameof(SelectedPlane));
                }
            }

            /// <summary>
            /// Built again from the enum on each read, for binding as the list of planes.
            /// </summary>
            public List<Planes> PlanesItemsSource => Helper.GetEnumValues<Planes>();
            #endregion

            #region - Fields -

            private int _count = 1;
            private double _semiAxis1;
            private double _semiAxis2;
            private Planes _selectedPlane;
            #endregion

            #region - Methods -

            /// <summary>
            /// Returns a quarter-turn (π/2) rotation chosen by plane: about Z for XY, about X for
            /// XZ, and about Y for YZ or any other value.
            /// </summary>
            public Quaternion GetQuaternionByPlane()
            {
                return SelectedPlane switch
                {
                    Planes.XY => Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathF.PI / 2f),
                    Planes.XZ => Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathF.PI / 2f),
                    _ => Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI / 2f)
                };
            }
            
             
            #endregion
        }

        #region - Constructors -

        public AddClusterDialogVM(string name,
                                  Vector3 step,
                                  Vector3 minStep,
                                  Vector3 interval,
                                  bool isCopyAvailable,
                                  bool isCartesianClusterAvailable,
                                  bool isRadialClusterAvailable,
                                  ManipulationTypes gizmoManipulationType)
        {
            Name = name;
            // Copy mode starts checked when it is available; otherwise Cartesian mode starts
            // checked and the copy button is hidden.
            if (isCopyAvailable)
            {
                IsCopyChecked = true;
                CopyCommandVisibility = Visibility.Visible;
            }
            else
            {
                IsCartesianChecked = true;
                CopyCommandVisibility = Visibility.Collapsed;
            }

            // True when exactly two interval components are zero, so the copy offset lies on one
            // axis, as GetMirroredPosition needs. Example: (0, 4, 0) qualifies, while (1, 4, 0)
            // and (0, 0, 0) do not.
            bool collapsedCondition = (new[]{interval.X, interval.Y, interval.Z}).Count(x=> x.IsZero()) == 2;
            // Mirroring is offered only for such an interval and only while the gizmo is in
            // translate mode; the flag is fixed for the dialog's life.
            _mirrorVisibility = collapsedCondition && gizmoManipulationType == ManipulationTypes.Translate;

            CartesianClusterCommandVisibility = isCartesianClusterAvailable ? Visibility.Visible : Visibility.Collapsed;
            RadialClusterCommandVisibility = isRadialClusterAvailable ? Visibility.Visible : Visibility.Collapsed;

            // Passing interval both to the constructor and to Interval makes the editable value
            // and the stored original start out equal.
            CopyParams = new CopiesParams(interval)
            {
                Count = 1,
                Interval = interval
            };
            CartesianCluster = new CartesianClusterParams
            {
                Step = step,
                MinStep = minStep,
            };

            // An axis gets two instances when its step exceeds the minimum step, otherwise one.
            // Example: step (5, 1, 0) with minStep (1, 1, 1) gives (2, 1, 1).
            var dimension = new Vector3
            {
                X = (step.X > minStep.X) ? 2 : 1,
                Y = (step.Y > minStep.Y) ? 2 : 1,
                Z = (step.Z > minStep.Z) ? 2 : 1
            };

            CartesianCluster.Dimension = dimension;
            // Radial defaults: ten elements and both semi-axes equal to minStep.X, so the layout
            // starts as a circle.
            RadialCluster = new RadialClusterParams {Count = 10, SemiAxis1 = minStep.X, SemiAxis2 = minStep.X};

            IsCopyCommand = new Command(IsCopyCommandAction);
            IsCartesianCommand = new Command(IsCartesianCommandAction);
            IsRadialCommand = new Command(IsRadialCommandAction);
        }

        #endregion

        #region - Public & Internal Commands -

        public Command IsCopyCommand { get; }
        public Command IsCartesianCommand { get; }
        public Command IsRadialCommand { get; }

        #endregion

        #region - Public & internal Properties and Indexers -

        public string       Name                           
        {
            get => _name;              
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(Name));
                // OkCommand is queried again on each change because CanOk depends on Name.
                OkCommand.OnCanExecuteChanged();
            }
        }
        /// <summary>
        /// Name cannot be edited while either cluster mode is checked.
        /// </summary>
        public bool         NameLocked                      => IsCartesianChecked || IsRadialChecked;        
        /// <summary>
        /// Shown only when the constructor allowed mirroring and copy mode is checked.
        /// </summary>
        public Visibility   MirrorVisibility                => (!_mirrorVisibility || !IsCopyChecked) ? Visibility.Collapsed : Visibility.Visible;        
        public Visibility   CopyCommandVisibility           { get; } = Visibility.Visible;
        public Visibility   CartesianClusterCommandVisibility { get; } = Visibility.Visible;
        public Visibility   RadialClusterCommandVisibility  { get; } = Visibility.Visible;        
        public CopiesParams CopyParams                      { get; }        
        public CartesianClusterParams CartesianCluster        { get; }        
        public RadialClusterParams RadialCluster           { get; }        
        public bool IsCopyChecked                       { get; private set; }        
        public bool IsCartesianChecked                  { get; private set; }        
        public bool IsRadialChecked                     { get; private set; }

        #endregion

        #region - Fields -

        private string _name;
        private readonly bool _mirrorVisibility;

        #endregion

        #region - Methods override -

        /// <summary>
        /// OK is allowed only with a non-empty name; both null and "" disable it.
        /// </summary>
        protected override bool CanOk(object obj)
        {
            return !string.IsNullOrEmpty(Name);
        }

        #endregion

        #region - Execute Methods -

        /// <summary>
        /// Switches to copy mode and clears the other two flags; clicking a mode that is already
        /// checked changes nothing but still announces the state.
        /// </summary>
        private void IsCopyCommandAction()
        {
            if (!IsCopyChecked)
            {
                IsCartesianChecked = false;
                IsRadialChecked = false;
                IsCopyChecked = true;
            }
            NotifyButtonsStateChanged();
        }

        private void IsCartesianCommandAction()
        {
            if (!IsCartesianChecked)
            {
                IsCopyChecked = false;
                IsRadialChecked = false;
               
                IsCartesianChecked = true;
            }

            NotifyButtonsStateChanged();
        }

        private void IsRadialCommandAction()
        {
            if (!IsRadialChecked)
            {
                IsCartesianChecked = false;
                IsCopyChecked = false;
               
                IsRadialChecked = true;
            }
            NotifyButtonsStateChanged();
        }

        /// <summary>
        /// The check flags are auto-properties that raise no notification themselves, so each mode
        /// command announces all three flags and the properties computed from them here.
        /// </summary>
        private void NotifyButtonsStateChanged()
        {
            NotifyPropertyChanged(nameof(IsCopyChecked));
            NotifyPropertyChanged(nameof(IsCartesianChecked));
            NotifyPropertyChanged(nameof(IsRadialChecked));
            NotifyPropertyChanged(nameof(MirrorVisibility));
            NotifyPropertyChanged(nameof(NameLocked));
        }

        /// <summary>
        /// Reflects an angle in radians about ±π/2 while keeping its sign: a becomes sign(a)·(π −
        /// |a|). Example: 0.5 becomes about 2.64, −0.5 becomes about −2.64, and 0 stays 0 because
        /// Math.Sign(0) is 0.
        /// </summary>
        private static float MirrorAxis(float angle)
        {
            return (float)(Math.Sign(angle) * (Math.PI - Math.Abs(angle)));
        }

        #endregion
    }
}
