/*
 * Holds the editor's interaction state for a room: positioning type, reference system,
 * transformation center, light-zone visibility, isolation, pivot selection and the current
 * manipulation type, with a change event for each. The simple properties share one pattern: the
 * setter ignores an equal value, and otherwise stores it and raises its own event. The
 * manipulation type can change only through SetValues, which looks up an 11 by 11 transition table
 * built in the constructor and also updates pivot selection. SetValues reports what changed in a
 * RoomStateChangedEventArgs but raises nothing for the manipulation type, so callers pass that
 * result to Notify, as ResetGizmo does.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Enums;
using System;

namespace AlbeDor.Model.Rooms;

public class RoomState {

	/// <summary>
	/// Raised only from Notify, with the flags that SetValues produced, so handlers learn whether
	/// the manipulation type, the pivot selection or both changed.
	/// </summary>
	public event EventHandler<RoomStateChangedEventArgs> ManipTypeSelLevelChanged;
	/// <summary>
	/// Each of these plain events is raised by the setter of the matching property, and only when
	/// the stored value actually differs from the old one.
	/// </summary>
	public event EventHandler ReferenceSystemChanged;
	public event EventHandler TransformationCenterChanged;
	public event EventHandler PositioningTypeChanged;
	public event EventHandler LightZoneVisibilityChanged;
	public event EventHandler IsolateChanged;
	public event EventHandler IsPivotSelectedChanged;

    /// <summary>
    /// These backing fields start at their type's default value, except _positioningType.
    /// </summary>
    private LightZoneVisibility _lightZoneVisibility;
	private bool _isolate;
	/// <summary>
	/// Starts as Positioning, so a first assignment of Positioning raises no
	/// PositioningTypeChanged.
	/// </summary>
	private PositioningTypes _positioningType = PositioningTypes.Positioning;
	private ReferenceSystems _referenceSystem;
	private TransformationCenterTypes _transformationCenter;
	private bool _isPivotSelected;

	/// <summary>
	/// Transition table indexed as [current, requested], with both enum values cast to int. Item1
	/// says whether the request changes anything, and Item2 is the manipulation type that then
	/// becomes current. Index 5 is never filled in any row or column, so SetValues must not be
	/// reached with either type casting to 5. A value casting to 11 or more lies outside the array.
	/// </summary>
	private readonly Tuple<bool, ManipulationTypes>[,] _manipulationTypeTransitions = new Tuple<bool, ManipulationTypes>[11, 11];

	/// <summary>
	/// Fills every row except 5 the same way. The diagonal cell [i, i] is (false, None), so
	/// requesting the type that is already current leaves it alone. Every other cell in column j
	/// holds the same target whatever the row: column 0 is always None, column 2 always Rotate and
	/// column 10 always Ruler.
	/// </summary>
	public RoomState() {

		// Nothing
		_manipulationTypeTransitions[0, 0] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		// Row 0 serves the first lookup, because ManipulationType starts at
		// default(ManipulationTypes), which casts to 0.
		_manipulationTypeTransitions[0, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[0, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[0, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[0, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[0, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[0, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[0, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[0, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[0, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// Apply level
		_manipulationTypeTransitions[1, 1] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		// Column 0 yields None with Item1 true. Moving from row 1 to column 0 therefore counts as
		// a change, and SetValues sets ManipulationTypeChanged even though the target is None.
		_manipulationTypeTransitions[1, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[1, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[1, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[1, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[1, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[1, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[1, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[1, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[1, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipAll
		_manipulationTypeTransitions[2, 2] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		// Column 1 targets Translate in every row that fills it, here from row 2.
		_manipulationTypeTransitions[2, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[2, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[2, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[2, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[2, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[2, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[2, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[2, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[2, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipMoveOrRail
		_manipulationTypeTransitions[3, 3] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		_manipulationTypeTransitions[3, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[3, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[3, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[3, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[3, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[3, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[3, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[3, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[3, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipMoveInRail
		_manipulationTypeTransitions[4, 4] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		_manipulationTypeTransitions[4, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[4, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[4, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[4, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[4, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[4, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[4, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[4, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[4, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipRotate
		_manipulationTypeTransitions[6, 6] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		_manipulationTypeTransitions[6, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[6, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[6, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[6, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[6, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[6, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[6, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[6, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[6, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipSizeClusters
		_manipulationTypeTransitions[7, 7] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		_manipulationTypeTransitions[7, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[7, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[7, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[7, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[7, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[7, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[7, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[7, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[7, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipPivot
		_manipulationTypeTransitions[8, 8] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		_manipulationTypeTransitions[8, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[8, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[8, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[8, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[8, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[8, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[8, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[8, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
		_manipulationTypeTransitions[8, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipStart
		_manipulationTypeTransitions[9, 9] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		_manipulationTypeTransitions[9, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[9, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[9, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[9, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[9, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[9, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[9, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[9, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[9, 10] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Ruler);

		// ManipEnd
		_manipulationTypeTransitions[10, 10] = new Tuple<bool, ManipulationTypes>(false, ManipulationTypes.None);
		_manipulationTypeTransitions[10, 0] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.None);
		_manipulationTypeTransitions[10, 1] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Translate);
		_manipulationTypeTransitions[10, 2] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Rotate);
		_manipulationTypeTransitions[10, 3] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterDimension);
		_manipulationTypeTransitions[10, 4] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterScale);
		_manipulationTypeTransitions[10, 6] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.ClusterAngle);
		_manipulationTypeTransitions[10, 7] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AttachToSurface);
		_manipulationTypeTransitions[10, 8] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.AimingPoint);
		_manipulationTypeTransitions[10, 9] = new Tuple<bool, ManipulationTypes>(true, ManipulationTypes.Scale);
	}

	/// <summary>
	/// 选择级别
	/// </summary>
	public SelectMode SelectMode { get; set; } = SelectMode.Part;

	/// <summary>
	/// Comparing first means handlers run only on a real change, and assigning the same value
	/// repeatedly is silent.
	/// </summary>
	public PositioningTypes PositioningType {
		get => _positioningType;
		set {
			if(_positioningType == value)
				return;
			_positioningType = value;
			// The invoke comes after the field is stored, so a handler that reads PositioningType
			// sees the new value.
			PositioningTypeChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Same guarded pattern. LightZoneVisibilityChanged fires after the new value is stored.
	/// </summary>
	public LightZoneVisibility LightZoneVisibility {
		get => _lightZoneVisibility;
		set {
			if(_lightZoneVisibility == value)
				return;
			_lightZoneVisibility = value;
			LightZoneVisibilityChanged?.Invoke(this, EventArgs.Empty);
		}
	}
    /// <summary>
    /// Guarded the same way. IsolateChanged fires only when the flag actually flips.
    /// </summary>
    public bool Isolate {
		get => _isolate;
		set {
			if(_isolate == value)
				return;
			_isolate = value;
			IsolateChanged?.Invoke(this, EventArgs.Empty);
		}
	}
	/// <summary>
	/// Guarded setter. ReferenceSystemChanged carries no old or new value, so handlers read the
	/// property.
	/// </summary>
	public ReferenceSystems ReferenceSystem {
		get => _referenceSystem;
		set {
			if(_referenceSystem == value)
				return;
			_referenceSystem = value;
			ReferenceSystemChanged?.Invoke(this, EventArgs.Empty);
		}
	}
	/// <summary>
	/// Guarded setter. TransformationCenterChanged carries only EventArgs.Empty, so handlers read
	/// the property.
	/// </summary>
	public TransformationCenterTypes TransformationCenter {
		get => _transformationCenter;
		set {
			if(_transformationCenter == value)
				return;
			_transformationCenter = value;
			TransformationCenterChanged?.Invoke(this, EventArgs.Empty);
		}
	}

    /// <summary>
    /// 操纵类型
    /// </summary>
    public ManipulationTypes ManipulationType { get; private set; }

	/// <summary>
	/// True when the current manipulation type is any of the four cluster kinds listed.
	/// </summary>
	public bool IsManipulationTypeCluster => ManipulationType == ManipulationTypes.ClusterDimension || ManipulationType == ManipulationTypes.ClusterScale 
		|| ManipulationType == ManipulationTypes.ClusterAngle || ManipulationType == ManipulationTypes.ClusterRadius;
	
	
	/// <summary>
	/// Setting this directly raises IsPivotSelectedChanged but not ManipTypeSelLevelChanged.
	/// SetValues also goes through this setter and records the change in its result.
	/// </summary>
	public bool IsPivotSelected {
		get => _isPivotSelected;
		set {
			if (_isPivotSelected == value)
				return;
			_isPivotSelected = value;
			IsPivotSelectedChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The only place that raises ManipTypeSelLevelChanged. The given arguments are forwarded
	/// unchanged, so code calling SetValues must call this to publish the change.
	/// </summary>
	public void Notify(RoomStateChangedEventArgs eventArgs) {
		ManipTypeSelLevelChanged?.Invoke(this, eventArgs);
	}

    /// <summary>
    /// Returns early when the type is already None, which leaves pivot selection as it is in that
    /// case. Otherwise one SetValues call both requests None and clears pivot selection, and then
    /// the combined flags are published.
    /// </summary>
    public void ResetGizmo() {
        if(ManipulationType == ManipulationTypes.None)
            return;
        // SetValues applies the pivot change first, so IsPivotSelectedChanged fires before
        // ManipTypeSelLevelChanged.
        var eventArgs = SetValues(ManipulationTypes.None, false);
        Notify(eventArgs);
    }

    /// <summary>
    /// For example, with ManipulationType at its initial value (index 0) and a request that casts
    /// to 3, cell [0, 3] is (true, ClusterDimension). ManipulationType becomes ClusterDimension and
    /// ManipulationTypeChanged is set. A request that casts to 0 instead hits [0, 0] = (false,
    /// None), so only the pivot flag can be set.
    /// </summary>
    internal RoomStateChangedEventArgs SetValues(ManipulationTypes manipulationType, bool isPivotSelected) {
		var args = new RoomStateChangedEventArgs();
		// The pivot is compared and updated before the table lookup, so it is applied even when
		// the manipulation request leaves the type as it was.
		if(isPivotSelected != IsPivotSelected) {
			IsPivotSelected = isPivotSelected;
			args.IsPivotSelectionChanged = true;
		}
		// Item1 is false only on the diagonal, where the requested type equals the current one.
		// The returned args then report at most the pivot change.
		if(!_manipulationTypeTransitions[(int)ManipulationType, (int)manipulationType].Item1)
			return args;
		// The row comes from the old type, so the cell is read before ManipulationType is
		// overwritten. The new type then picks the row for the next call.
		ManipulationType = _manipulationTypeTransitions[(int)ManipulationType, (int)manipulationType].Item2;
		args.ManipulationTypeChanged = true;
		return args;
	}
}
