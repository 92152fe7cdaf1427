/*
 * Keeps an orange grid box in the 3D engine fitted around the selected lamps and uses it to derive
 * a raster's grid size, rotation and lamp-to-cell projection. Show gathers one world point per
 * lamp, or one per logical pixel when ConsiderPixelsCountInLamp is set. It then orients and scales
 * the box and either restores the raster's stored rotation (read-only mode) or measures the grid
 * and writes dimensions, projection and rotation back to Raster (editable mode). Turning the box
 * raises TransformChanged, which rescales it, remeasures the grid unless the raster is set
 * manually, and recalculates the projection. Raster must be set before Show, which subscribes to
 * settings, selection and raster events; Hide unsubscribes them and resets the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Settings;
using AlbeDor.Mathematics;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Tools;

namespace AlbeDor.ViewModel.Blocks.Components
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    /// <inheritdoc />
    /// <summary>
    /// Класс реализует логику манипуляции растрами на схеме потолка
    /// и позволяет вращать их в 3D окне настроек растра.
    /// </summary>
    public partial class ProjectionComponentVM : BaseComponentVM
    {
        /// <summary>
        /// Selection source for the lamps, the selection transform and its centre; its Changed
        /// event drives re-showing the box.
        /// </summary>
        private readonly ISelection _selection;
        private readonly SceneManager _sceneManager;
        private readonly IRoomManager _roomManager;
        private readonly RotateBox _projectionBox;
        /// <summary>
        /// Lamps taken from the selection on Show; RecalculateScale reads this list, so it must be
        /// filled before any rescale.
        /// </summary>
        private List<LCLamp> _lamps;
        /// <summary>
        /// World-space sample points per lamp, either its centre or one point per logical pixel;
        /// converted to box-local coordinates before grid measuring and projection.
        /// </summary>
        private Dictionary<LCLamp, Vector3[]> _lampPositions;
        private readonly ApplicationSettings _applicationSettings;
        /// <summary>
        /// Guards Subscribe so repeated Show calls do not attach the same handlers twice.
        /// </summary>
        private bool _isSubscription;
        /// <summary>
        /// Per-axis minimum of the lamp (or pixel) sizes, used as the smallest allowed grid spacing
        /// in GetCellsCount.
        /// </summary>
        private Vector3 _minLampSize;

        public ProjectionComponentVM(ISelection selection, SceneManager sceneManager, IRoomManager roomManager, ISettingsService settingsService)
        {
            // Every dependency is required; a null argument throws ArgumentNullException before
            // any engine object is created.
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _sceneManager = sceneManager ?? throw new ArgumentNullException(nameof(sceneManager));
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            ISettingsService settings = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            // Null when the returned settings object is not ApplicationSettings, because of the as
            // cast; SetGizmoStep tolerates that.
            _applicationSettings = settings.GetSettings(SettingsType.Application) as ApplicationSettings;

            // The base class keeps the component in _component; _projectionBox is the same
            // instance typed as RotateBox.
            _component = new RotateBox();
            _lampPositions = new Dictionary<LCLamp, Vector3[]>();
            _projectionBox = (RotateBox)_component;
            _projectionBox.BoxType = AlbeDor.Engine3D.VCL.Selection.VisualBoxType.GridFace;
            _sceneManager.Engine.RegisterVcl(_component);
            _projectionBox.Face = FaceTypes.None;
            _projectionBox.GridWidth = 1;
            _projectionBox.GridHeight = 1;
            _projectionBox.Transform = Transforms.Identity();
            _projectionBox.Color = new Vector4(1.0f, 0.5f, 0f, 1f);
            // Every user rotation of the box goes through ProjectionBoxOnTransformChanged, which
            // keeps Raster in step with the box.
            _projectionBox.TransformChanged += ProjectionBoxOnTransformChanged;
        }

        /// <summary>
        /// Detaches the transform handler from the engine box when the view model is finalized.
        /// </summary>
        ~ProjectionComponentVM()
        {
            if (_projectionBox != null)
            {
                _projectionBox.TransformChanged -= ProjectionBoxOnTransformChanged;
            }
        }

        public Raster Raster { get; set; }

        public bool IsEditable
        {
            get => _projectionBox.IsEditable;
            set => _projectionBox.IsEditable = value;
        }
        
        /// <summary>
        /// When true, lamps with more than one logical pixel contribute one sample point per pixel
        /// and use the pixel size instead of the lamp size.
        /// </summary>
        public bool ConsiderPixelsCountInLamp { get; set; }

        public bool IsObjectPicked
        {
            get => _projectionBox.IsObjectPicked;
            set => _projectionBox.IsObjectPicked = value;
        }

        public override void Show()
        {
            // A second Show while visible is ignored, so lamp positions and subscriptions are not
            // rebuilt.
            if (IsVisible)
            {
                return;
            }

            _lamps = _selection.Lamps;
            SetGizmoStep();

            _lampPositions = new Dictionary<LCLamp, Vector3[]>(_lamps.Count);
            // Resets any transform left from an earlier show before the new one is computed from
            // the current lamps.
            _projectionBox.Transform = Transforms.Identity();
            _projectionBox.Transform = RecalculateTransform(_lamps);

            // Both maps are keyed by lamp Id, so two lamps sharing an Id make ToDictionary throw.
            Dictionary<int, LCLamp> lampsDict = _lamps.ToDictionary(a => a.Id, a => a);
            Dictionary<int, Vector3> lampsCenters = _lamps.ToDictionary(x => x.Id, x => x.GetSelectionTransforms().Position);
            
            var lampsSizes = new List<Vector3>();
            _lampPositions = new Dictionary<LCLamp, Vector3[]>(lampsDict.Count);
            foreach (KeyValuePair<int, Vector3> lampCenter in lampsCenters)
            {
                LCLamp lamp = lampsDict[lampCenter.Key];
                int pixelsCount = lamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount;
                if (ConsiderPixelsCountInLamp && pixelsCount > 1)
                {
                    Matrix4x4 lampMatrix = lamp.GetGlobalTransforms().GetMatrix();
                    // Pixel offsets are in the lamp's local space; the lamp's global matrix moves
                    // them into world space, taken in reversed order.
                    IEnumerable<Vector3> pixelsOffsets = lamp.PixelsOffsets.Reverse();
                    _lampPositions[lamp] = pixelsOffsets.Select(offset => Vector3.Transform(offset, lampMatrix)).ToArray();
                    lampsSizes.Add(lamp.PixelSize);
                }
                else
                {
                    _lampPositions[lamp] = new[] {lampCenter.Value};
                    lampsSizes.Add(lamp.GetSize());
                }
            }

            // Minimum is taken per axis independently; sizes (2,1,3) and (1,4,1) give (1,1,1).
            // With no lamps the list is empty and Min throws.
            lampsSizes = lampsSizes.Distinct().ToList();
            _minLampSize = new Vector3(lampsSizes.Min(a => a.X), lampsSizes.Min(a => a.Y),
                lampsSizes.Min(a => a.Z));

            // A zero size would make the grid spacing zero; the method stops before subscribing
            // and calling base.Show, so the box stays hidden.
            if (_minLampSize == Vector3.Zero)
            {
                return;
            }

            if (!IsEditable)
            {
                // Read-only without a stored rotation shows a plain 1x1 box with no start marker.
                if (!Raster.Rotation.HasValue)
                {
                    _projectionBox.Transform = RecalculateScale(_projectionBox.Transform);
                    _projectionBox.GridWidth = 1;
                    _projectionBox.GridHeight = 1;
                    _projectionBox.IsStartPointVisible = false;
                }
                else
                {
                    // A stored rotation overrides the computed one, and the grid uses the raster's
                    // saved dimensions instead of measuring lamps.
                    _projectionBox.Transform.Orientation = Raster.Rotation.Value;
                    _projectionBox.Transform = RecalculateScale(_projectionBox.Transform);
                    _projectionBox.GridWidth = Raster.DimensionX;
                    _projectionBox.GridHeight = Raster.DimensionY;
                    ShowRasterStartPoint();
                    _projectionBox.IsStartPointVisible = true;
                }
            }
            else
            {
                _projectionBox.IsStartPointVisible = true;
                // Editable mode measures the grid from the current box orientation, then stores
                // the projection and that orientation in the raster.
                UpdateGridSize();
                Raster.CalculateProjection(GetTransformPositions(_lampPositions));
                Raster.Rotation = _projectionBox.Transform.Orientation;
            }

            // Handlers are attached before base.Show, so events raised while showing already reach
            // this component.
            Subscribe();

            base.Show();
        }

        public override void Hide()
        {
            // Unsubscribing first means later raster or selection events no longer touch the box
            // after it is hidden.
            UnSubscribe();
            _projectionBox.Transform = Transforms.Identity();
            base.Hide();
        }

        /// <summary>
        /// True only when a raster is in the selection and every lamp in _lamps appears in that
        /// raster's ProjectionMapping; false when no raster is selected.
        /// </summary>
        private bool IsOnlyRasterLampsSelected()
        {
            Raster raster = _selection.Objects.OfType<Raster>().ToArray().FirstOrDefault();
            if (raster == null)
            {
                return false;
            }

            int[] rasterLampsIds = raster.ProjectionMapping.Select(x => x.LampId).ToArray();

            foreach (int lampId in _lamps.Select(x => x.Id).ToArray())
            {
                if (!rasterLampsIds.Contains(lampId))
                {
                    return false;
                }
            }

            return true;
        }

        private bool GetMatrix(out Matrix4x4 inv)
        {
            // Scale is forced to one, so the inverse maps world points into the box frame without
            // shrinking them to unit size; returns false when the matrix cannot be inverted.
            return Matrix4x4.Invert(
                new Transforms(_projectionBox.Transform.Position, _projectionBox.Transform.Orientation, Vector3.One)
                    .GetMatrix(),
                out inv);
        }

        private Dictionary<LCLamp, Vector3[]> GetTransformPositions(Dictionary<LCLamp, Vector3[]> positions)
        {
            // If inversion fails, the same world-space dictionary is returned unchanged rather
            // than a converted copy.
            if (!GetMatrix(out Matrix4x4 inv))
            {
                return positions;
            }

            return positions.ToDictionary(h => h.Key, h => h.Value.Select(a => Vector3.Transform(a, inv)).ToArray());
        }

        private void UpdateGridSize()
        {
            // Works in box-local coordinates, so local X and Y run along the grid's columns and
            // rows.
            Dictionary<LCLamp, Vector3[]> positions = GetTransformPositions(_lampPositions);

            List<float> xValues = new List<float>();
            List<float> yValues = new List<float>();
            foreach (KeyValuePair<LCLamp, Vector3[]> position in positions)
            {
                xValues.AddRange(position.Value.Select(a => a.X));
                yValues.AddRange(position.Value.Select(a => a.Y));
            }

            // Distinct leaves one entry per row or column line, so lamps sharing a row count once.
            xValues = xValues.Distinct().ToList();
            yValues = yValues.Distinct().ToList();

            int width = 1;
            int height = 1;
            // Which lamp-size axis bounds the spacing depends on the face the box was turned to;
            // Face is only set to a real face by RecalculateTransform in editable mode, and None
            // throws here.
            switch (_projectionBox.Face)
            {
                case FaceTypes.Left:
                case FaceTypes.Right:
                    width = GetCellsCount(xValues, _minLampSize.X);
                    height = GetCellsCount(yValues, _minLampSize.Y);
                    break;
                case FaceTypes.Front:
                case FaceTypes.Back:
                    width = GetCellsCount(xValues, _minLampSize.Z);
                    height = GetCellsCount(yValues, _minLampSize.Y);
                    break;
                case FaceTypes.Top:
                case FaceTypes.Bottom:
                    width = GetCellsCount(xValues, _minLampSize.X);
                    height = GetCellsCount(yValues, _minLampSize.Z);
                    break;
                case FaceTypes.None:
                default:
                    throw new Exception("No projection face!");
            }

            // Raster dimensions are written only in editable mode; the displayed grid is always
            // updated.
            if (IsEditable)
            {
                Raster.DimensionX = width;
                Raster.DimensionY = height;
            }

            _projectionBox.GridWidth = width;
            _projectionBox.GridHeight = height;
            
            ShowRasterStartPoint();
        }

        /// <summary>
        /// Counts grid cells along one axis. Example with minSize 1 and positions 0, 0.5, 3: gaps
        /// 0.5 and 2.5, only 2.5 reaches minSize, length 3, floor(3/2.5 + 0.5) + 1 = 2.
        /// </summary>
        private int GetCellsCount(List<float> positions, float minSize)
        {
            // A single distinct position means every sample lies on one line, so one cell.
            if (positions.Count() == 1)
            {
                return 1;
            }

            List<float> orderedPositions = positions.OrderBy(a => a).ToList();
            float[] range = new float[orderedPositions.Count - 1];
            for (int i = 0; i < range.Length; i++)
            {
                range[i] = orderedPositions.ElementAt(i + 1) - orderedPositions.ElementAt(i);
                // Gaps that fall short of minSize by less than 0.001 are snapped up to it; a gap
                // of 0.9995 with minSize 1 counts as 1.
                if (range[i] < minSize && Math.Abs(range[i]) + 0.001 > minSize)
                {
                    range[i] = minSize;
                }
            }

            // Gaps smaller than minSize, such as samples inside one lamp, are ignored; if none
            // remain, minSize itself is the spacing.
            var nonZeroRange = range.Where(a => a >= minSize);

            float gridSize = nonZeroRange.Any() ? nonZeroRange.Min() : minSize;
            if (gridSize < minSize)
            {
                gridSize = minSize;
            }

            float length = orderedPositions.Last() - orderedPositions.First();
            // Prevents division by zero when the spacing ends up zero.
            if (gridSize == 0)
            {
                return 1;
            }

            // Rounds the span in whole spacings to the nearest integer and adds one because cells
            // sit at both ends; positions 0, 1, 2, 4 with minSize 1 give floor(4 + 0.5) + 1 = 5.
            return (int)Math.Floor(length / gridSize + 0.5f) + 1;
        }

        /// <summary>
        /// Create projection box transform
        /// </summary>
        /// <returns> 
        /// <see cref="Transforms"/>
        /// </returns>
        private Transforms RecalculateTransform(List<LCLamp> lamps)
        {
            // Starts from the selection transform, taking the lamps' shared orientation when they
            // all agree.
            Transforms transform = GetLampsTransforms(lamps);
            
            Quaternion localRotation;
            FaceTypes maximumAreaFace = FaceTypes.None;
            
            if (IsEditable)
            {
                // Editable mode turns the largest camera-facing face of the box toward the grid
                // plane; read-only uses a fixed 90 degree turn about X and leaves Face as None.
                localRotation = GetLocalRotation(transform, out maximumAreaFace);
            }
            else
            {
                localRotation = GetLocalRotation(90f, Vector3.UnitX);
            }

            _projectionBox.Face = maximumAreaFace;

            Quaternion oriq = transform.Orientation;
            Quaternion locq = Quaternion.Normalize(localRotation);
            Quaternion oldq = Quaternion.Normalize(oriq);
            // The face rotation is multiplied on the right, so it acts in the box's own axes after
            // the lamps' orientation; both parts are normalized first.
            transform.Orientation = oldq * locq;
            transform = RecalculateScale(transform);
            return transform;
        }

        private Transforms GetLampsTransforms(List<LCLamp> lamps)
        {
            Transforms transform = _selection.GetTransforms;


            bool isSameRotations = true;
            LCLamp prevLamp = null;
            foreach (LCLamp lamp in lamps)
            {
                // Stops at the first lamp whose orientation differs from the previous one; a
                // single lamp counts as all the same.
                if (prevLamp != null && prevLamp.Orientation != lamp.Orientation)
                {
                    isSameRotations = false;
                    break;
                }

                prevLamp = lamp;
            }

            if (isSameRotations)
            {
                // With a common orientation the box aligns with the first lamp's global
                // orientation; otherwise the selection transform's orientation is kept.
                transform.Orientation = lamps.First().GetGlobalTransforms().Orientation;
                transform = RecalculateScale(transform);
            }

            return transform;
        }

        private Vector3 GetCameraLookVector()
        {
            Vector3 cameraPosition = _sceneManager.Engine.CurrentViewPort.GetCurrentCameraLookFrom();

            // Unit vector from the camera toward the selection centre, used to decide which box
            // faces are visible.
            return Vector3.Normalize(_selection.GetCenter() - cameraPosition);
        }

        private void RastersDimensionChanged(object sender, EventArgs e)
        {
            // The displayed grid always follows the raster's dimensions, even when no
            // recalculation is requested.
            _projectionBox.GridWidth = Raster.DimensionX;
            _projectionBox.GridHeight = Raster.DimensionY;

            if (!Raster.IsDimensionChanged)
            {
                return;
            }

            // The flag is cleared before recalculating so the same change is not projected again.
            Raster.IsDimensionChanged = false;
            Raster.CalculateProjection(GetTransformPositions(_lampPositions));
        }

        private void Selection_Changed(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                // Hiding first unsubscribes and resets the box, so Show below starts from a clean
                // state.
                Hide();
            }

            // The box is only kept in the raster room and only while something is selected.
            if (_selection.Type == SelectionType.None ||
                _roomManager.CurrentRoomType != Rooms.Raster)
            {
                _lampPositions.Clear();
                return;
            }

            // Editable mode keeps its current raster and reshows the box for the new lamp
            // selection.
            if (IsEditable && Raster != null)
            {
                Show();
                return;
            }

            if (!IsEditable)
            {
                // Read-only mode follows the first raster found in the new selection and stays
                // hidden when there is none.
                Raster = _selection.Objects.OfType<Raster>().FirstOrDefault();
                if (Raster != null)
                    Show();
            }
        }

        private void ProjectionBoxOnTransformChanged(object sender, EventArgs e)
        {
            // Lets the scene manager know a transformation is in progress before the raster is
            // updated.
            _sceneManager.StartTransformation();
            // Rotating the box changes the lamps' extents in its frame, so the scale is refitted
            // on every change.
            _projectionBox.Transform = RecalculateScale(_projectionBox.Transform);
            // A manually set raster keeps its dimensions; only its rotation and projection follow
            // the box.
            if (!Raster.ManualSet)
            {
                UpdateGridSize();
            }

            Raster.Rotation = _projectionBox.Transform.Orientation;
            Raster.CalculateProjection(GetTransformPositions(_lampPositions));
        }

        private void ApplicationSettingsChanged(object sender, EventArgs e)
        {
            SetGizmoStep();
        }

        private void SetGizmoStep()
        {
            if (_applicationSettings != null && _projectionBox != null)
            {
                // Degrees from the settings are converted to radians; zero when the step setting
                // is off.
                _projectionBox.RotateStep = _applicationSettings.RotateStepEnabled.Value
                    ? LCMath.ToRadians(_applicationSettings.RotateStep.Value)
                    : 0f;
            }
        }

        private Transforms RecalculateScale(Transforms transform)
        {
            // Works on a clone with unit scale, so the inverse describes only the box's position
            // and orientation.
            var localTransform = transform.Clone();
            localTransform.Scale = Vector3.One;
            if (!Matrix4x4.Invert(localTransform.GetMatrix(), out Matrix4x4 parentInvertMatrix))
            {
                return localTransform;
            }

            var positions = new List<Vector3>();
            foreach (var id in _lamps)
            {
                var lamp = (LCSceneObject)id;
                BoundingBox bounding = lamp.GetNotTransformedBoundingBox();
                var lampTransform = lamp.GetGlobalTransforms();
                // Only the minimum and maximum corners of each lamp's untransformed bounding box
                // are carried into the box frame.
                var minPos = Vector3.Transform(bounding.Minimum, lampTransform.GetMatrix());
                var maxPos = Vector3.Transform(bounding.Maximum, lampTransform.GetMatrix());
                positions.Add(Vector3.Transform(minPos, parentInvertMatrix));
                positions.Add(Vector3.Transform(maxPos, parentInvertMatrix));
            }

            if (!positions.Any())
            {
                return localTransform;
            }

            float xMin = positions.Min(h => h.X);
            float xMax = positions.Max(h => h.X);
            float yMin = positions.Min(h => h.Y);
            float yMax = positions.Max(h => h.Y);
            float zMin = positions.Min(h => h.Z);
            float zMax = positions.Max(h => h.Z);
            // Uses the largest absolute extent, so the box stays centred on its position and
            // covers every lamp; local X from -1 to 3 gives a scale of 6.
            float xSize = Math.Max(Math.Abs(xMin), Math.Abs(xMax));
            float ySize = Math.Max(Math.Abs(yMin), Math.Abs(yMax));
            float zSize = Math.Max(Math.Abs(zMin), Math.Abs(zMax));
            localTransform.Scale = new Vector3(xSize * 2, ySize * 2, zSize * 2);
            return localTransform;
        }

        private Quaternion GetLocalRotation(Transforms transforms, out FaceTypes maximumAreaFace)
        {
            Vector3 cameraLook = GetCameraLookVector();
            List<FaceTypes> visibleFaces = _projectionBox.GetVisibleFaces(cameraLook);
            if (!visibleFaces.Any())
            {
                // An empty visible-face list is treated as an error rather than falling back to a
                // default face.
                throw new Exception("No visible faces!");
            }

            maximumAreaFace = visibleFaces.First();
            float maximumArea = _projectionBox.GetArea(maximumAreaFace, transforms);
            // The largest area wins; on a tie the earlier visible face is kept.
            for (int i = 1; i < visibleFaces.Count; i++)
            {
                float area = _projectionBox.GetArea(visibleFaces[i], transforms);
                if (area > maximumArea)
                {
                    maximumAreaFace = visibleFaces[i];
                    maximumArea = area;
                }
            }

            switch (maximumAreaFace)
            {
                case FaceTypes.Right:
                    return GetLocalRotation(180, Vector3.UnitY);
                case FaceTypes.Back:
                    return GetLocalRotation(-90, Vector3.UnitY);
                case FaceTypes.Front:
                    return GetLocalRotation(90, Vector3.UnitY);
                case FaceTypes.Top:
                    return GetLocalRotation(90, Vector3.UnitX);
                case FaceTypes.Bottom:
                    return GetLocalRotation(-90, Vector3.UnitX);
                // Left, and any face without its own case, needs no extra turn.
                default:
                    return Quaternion.Identity;
            }
        }

        private Quaternion GetLocalRotation(float degreesAngle, Vector3 axis)
        {
            float radiansAngle = LCMath.ToRadians(degreesAngle);
            return Quaternion.CreateFromAxisAngle(axis, radiansAngle);
        }

        private void Subscribe()
        {
            // Already subscribed: returning avoids duplicate handler calls.
            if (_isSubscription)
            {
                return;
            }

            _applicationSettings.SettingChanged += ApplicationSettingsChanged;
            _selection.Changed += Selection_Changed;
            Raster.DimensionChanged += RastersDimensionChanged;
            Raster.RotationChanged += RasterRotationChanged;
            _isSubscription = true;
        }

        private void UnSubscribe()
        {
            // Removing handlers that were never added does nothing, so Hide can run without an
            // earlier Show; Raster must still be non-null here.
            _applicationSettings.SettingChanged -= ApplicationSettingsChanged;
            _selection.Changed -= Selection_Changed;
            Raster.DimensionChanged -= RastersDimensionChanged;
            Raster.RotationChanged -= RasterRotationChanged;
            _isSubscription = false;
        }

        private void RasterRotationChanged(object sender, EventArgs e)
        {
            // The marker is only redrawn while the box is shown.
            if (IsVisible)
            {
                ShowRasterStartPoint();
            }
        }

        private void ShowRasterStartPoint()
        {
            // Places the start marker on the grid from the raster's angle and flip flags.
            GetStartPointArgs(out Corners corner, out Quaternion quaternion, out bool isLinear);
            _projectionBox.ShowStartPoint(corner, quaternion, isLinear);
        }

        /// <summary>
        /// The corner of the unturned grid that holds cell (0, 0) of the raster as shown (column 0
        /// left, row 0 top), the clockwise turn by Angle about the box Z axis, and whether the grid
        /// is shown unmirrored: one flip mirrors it, two flips are a half turn.
        /// </summary>
        private void GetStartPointArgs(out Corners corner, out Quaternion quaternion, out bool isLinear)
        {
            // Normalizes any integer angle into 0 to 359; -90 becomes 270 and 450 becomes 90.
            // Angles that are not multiples of 90 leave both sides unset.
            int angle = ((Raster.Angle % 360) + 360) % 360;
            bool isRight = angle is 180 or 270;
            bool isBottom = angle is 90 or 180;
            // Each flip mirrors the start corner across its axis; angle 90 with a horizontal flip
            // moves BottomLeft to BottomRight.
            isRight ^= Raster.IsFlipHorizontal;
            isBottom ^= Raster.IsFlipVertical;
            corner = isBottom
                ? (isRight ? Corners.BottomRight : Corners.BottomLeft)
                : (isRight ? Corners.TopRight : Corners.TopLeft);
            // The negative angle about Z gives the clockwise turn; 90 degrees becomes -PI/2
            // radians.
            quaternion = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -angle * MathF.PI / 180f);
            isLinear = Raster.IsFlipHorizontal == Raster.IsFlipVertical;
        }
    }
}
