/*
 * Records an edit of all eleven settings of a Fill effect as one undoable step. The constructor
 * snapshots every current value as the old state beside the requested new state and compares each
 * pair into a changed flag. Execute and Undo write all eleven values at once, whether or not they
 * changed, and the flags only decide which consecutive edits of the same effect may merge.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class FillEffectChanged : IAppCommand, IGroupable
{
	private readonly Fill _effect;
	private readonly FillStyles _oldFillStyle;
	private readonly InOutDirection _oldDirection;
	private readonly Entities.Playing.Effects.Enums.Rotation _oldRotation;
	private readonly int _oldAngle;
	private readonly bool _oldIsRandomAngle;
	private readonly CompositeColor _oldBackgroundColor;
	private readonly CompositeColor _oldCompColor;
	private readonly bool _oldIsRandomColor;
	private readonly int _oldRepeat;
	private readonly int _oldBlurFactor;
	private readonly bool _oldIsRevertEven;

	/// <summary>
	/// The changed flags are computed once in the constructor and are readonly, so merging with
	/// another command does not update them.
	/// </summary>
	private readonly bool _changedFillStyle;
	private readonly bool _changedDirection;
	private readonly bool _changedRotation;
	private readonly bool _changedAngle;
	private readonly bool _changedIsRandomAngle;
	private readonly bool _changedBackgroundColor;
	private readonly bool _changedCompColor;
	private readonly bool _changedIsRandomColor;
	private readonly bool _changedRepeat;
	private readonly bool _changedBlurFactor;
	private readonly bool _changedIsRevertEven;



	/// <summary>
	/// The new values are not readonly because GroupWithPrevious overwrites them with another
	/// command's targets.
	/// </summary>
	private FillStyles _newFillStyle;
	private Entities.Playing.Effects.Enums.InOutDirection _newDirection;
	private Entities.Playing.Effects.Enums.Rotation _newRotation;
	private int _newAngle;
	private bool _newIsRandomAngle;
	private CompositeColor _newBackgroundColor;
	private CompositeColor _newCompColor;
	private bool _newIsRandomColor;
	private int _newRepeat;
	private int _newBlurFactor;
	private bool _newIsRevertEven;

	public FillEffectChanged(Fill effect, FillStyles fillStyle, InOutDirection direction,
		Entities.Playing.Effects.Enums.Rotation rotation, int angle, bool isRandomAngle,
		CompositeColor backgroundColor, CompositeColor compColor, bool isRandomColor,
		int repeat, int blurFactor, bool isRevertEven)
	{
		// The name is formatted with the effect's Name at construction, so a later rename does not
		// change it.
		DisplayName = string.Format(Resources.Cmd_ChangeFillEffect, effect.Name);
		this._effect = effect;

		_oldFillStyle = effect.FillStyle;
		_newFillStyle = fillStyle;

		_oldDirection = effect.Direction;
		_newDirection = direction;

		_oldRotation = effect.Rotation;
		_newRotation = rotation;

		_oldAngle = effect.Angle;
		_newAngle = angle;

		_oldIsRandomAngle = effect.IsRandomAngle;
		_newIsRandomAngle = isRandomAngle;

		_oldBackgroundColor = effect.BackgroundColor;
		_newBackgroundColor = backgroundColor;

		_oldCompColor = effect.CompColor;
		_newCompColor = compColor;

		_oldIsRandomColor = effect.IsRandomColor;
		_newIsRandomColor = isRandomColor;

		_oldRepeat = effect.Repeat;
		_newRepeat = repeat;

		_oldBlurFactor = effect.BlurFactor;
		_newBlurFactor = blurFactor;

		_oldIsRevertEven = effect.IsRevertEven;
		_newIsRevertEven = isRevertEven;

		// Each flag compares the effect's value at construction with the requested one; a command
		// that only toggles IsRandomColor has just that flag set.
		_changedFillStyle = _oldFillStyle != _newFillStyle;
		_changedDirection = _newDirection != _oldDirection;
		_changedRotation = _oldRotation != _newRotation;
		_changedAngle = _oldAngle != _newAngle;
		_changedIsRandomAngle = _oldIsRandomAngle != _newIsRandomAngle;
		_changedBackgroundColor = _oldBackgroundColor != _newBackgroundColor;
		_changedCompColor = _newCompColor != _oldCompColor;
		_changedIsRandomColor = _oldIsRandomColor != _newIsRandomColor;
		_changedRepeat = _oldRepeat != _newRepeat;
		_changedBlurFactor = _oldBlurFactor != _newBlurFactor;
		_changedIsRevertEven = _oldIsRevertEven != _newIsRevertEven;
	}

	public bool CommandChangesProject => true;
	public string DisplayName { get; set; }

	/// <summary>
	/// All eleven properties are written even when unchanged, so Execute sets the whole requested
	/// state, not just the edited field.
	/// </summary>
	public void Execute()
	{
		this._effect.FillStyle = _newFillStyle;
		this._effect.Direction = _newDirection;
		this._effect.Rotation = _newRotation;
		this._effect.Angle = _newAngle;
		this._effect.IsRandomAngle = _newIsRandomAngle;
		this._effect.BackgroundColor = _newBackgroundColor;
		this._effect.CompColor = _newCompColor;
		this._effect.IsRandomColor = _newIsRandomColor;
		this._effect.Repeat = _newRepeat;
		this._effect.BlurFactor = _newBlurFactor;
		this._effect.IsRevertEven = _newIsRevertEven;
	}
	/// <summary>
	/// Writes back the full snapshot taken in the constructor, including settings the edit did not
	/// touch.
	/// </summary>
	public void Undo()
	{
		this._effect.FillStyle = _oldFillStyle;
		this._effect.Direction = _oldDirection;
		this._effect.Rotation = _oldRotation;
		this._effect.Angle = _oldAngle;
		this._effect.IsRandomAngle = _oldIsRandomAngle;
		this._effect.BackgroundColor = _oldBackgroundColor;
		this._effect.CompColor = _oldCompColor;
		this._effect.IsRandomColor = _oldIsRandomColor;
		this._effect.Repeat = _oldRepeat;
		this._effect.BlurFactor = _oldBlurFactor; this._effect.IsRevertEven = _oldIsRevertEven;
	}

	public bool CanGroupWithPrevious(IAppCommand command)
	{
		if (command is not FillEffectChanged prev || prev._effect.Id != _effect.Id)
			return false;

		// && binds tighter than ||, so merging needs both commands to change the angle, or both to
		// change the blur factor: two angle drags 10→20 and 20→30 merge, while an angle edit
		// followed by a repeat edit does not.
		return _changedAngle && prev._changedAngle || _changedBlurFactor && prev._changedBlurFactor;
	}

	public void GroupWithPrevious(IAppCommand command)
	{
		var prev = command as FillEffectChanged;

		if (prev == null)
		{
			return;
		}

		// Every new value is replaced by the other command's, while the old values and changed
		// flags stay as this command built them.
		_newFillStyle = prev._newFillStyle;
		_newDirection = prev._newDirection;
		_newRotation = prev._newRotation;
		_newAngle = prev._newAngle;
		_newIsRandomAngle = prev._newIsRandomAngle;
		_newBackgroundColor = prev._newBackgroundColor;
		_newCompColor = prev._newCompColor;
		_newIsRandomColor = prev._newIsRandomColor;
		_newRepeat = prev._newRepeat;
		_newBlurFactor = prev._newBlurFactor;
		_newIsRevertEven = prev._newIsRevertEven;
	}
}
