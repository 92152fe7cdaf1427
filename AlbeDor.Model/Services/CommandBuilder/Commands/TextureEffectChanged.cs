/*
 * Records a change to a texture effect's speed, angle, floating-angle and stretch flags and file
 * name, so it can be applied and undone. The constructor snapshots the effect's current values as
 * the old state and takes the arguments as the new state, flagging which fields differ. Execute
 * and Undo each write all five fields, not only the changed ones. Successive angle changes on the
 * same effect can merge into one step.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class TextureEffectChanged : IAppCommand, IGroupable
{
   private readonly Texture _effect;
   private readonly int _oldSpeed;
   private readonly int _oldAngle;
   private readonly bool _oldIsFloatingAngle;
   private readonly bool _oldIsStretched;
   private readonly string _oldFileName;
   private readonly bool _changedSpeed;
   private readonly bool _changedAngle;
   private readonly bool _changedIsFloatingAngle;
   private readonly bool _changedIsStretched;
   private readonly bool _changedFileName;

   private int _newSpeed;
   private int _newAngle;
   private bool _newIsFloatingAngle;
   private bool _newIsStretched;
   private string _newFileName;

   public TextureEffectChanged(Texture effect, int speed, int angle, bool isFloatingAngle,
      bool isStretched, string fileName)
   {
      DisplayName = string.Format(Resources.Cmd_ChangeTextureEffect, effect.Name);

      _effect = effect;
      _oldSpeed = effect.Speed;
      _newSpeed = speed;
      _oldAngle = effect.Angle;
      _newAngle = angle;
      _oldIsFloatingAngle = effect.IsFloatingAngle;
      _newIsFloatingAngle = isFloatingAngle;
      _oldIsStretched = effect.IsStretched;
      _newIsStretched = isStretched;
      // Null file names become empty on both sides, so null versus empty does not count as a
      // change.
      _oldFileName = effect.FileName ?? string.Empty;
      _newFileName = fileName ?? string.Empty;

      _changedSpeed = _newSpeed != _oldSpeed;
      _changedAngle = _oldAngle != _newAngle;
      _changedIsFloatingAngle = _oldIsFloatingAngle != _newIsFloatingAngle;
      _changedIsStretched = _oldIsStretched != _newIsStretched;
      _changedFileName = _newFileName != _oldFileName;

      // IsCorrect is false when every argument equals the effect's current value, meaning the
      // command would change nothing.
      IsCorrect = _changedAngle || _changedSpeed ||
         _changedFileName || _changedIsFloatingAngle || _changedIsStretched;
   }

   #region IAppCommand

   public bool CommandChangesProject => true;

   public string DisplayName { get; set; }

   public bool IsCorrect { get; }

   public void Execute()
   {
      _effect.Speed = _newSpeed;
      _effect.Angle = _newAngle;
      _effect.IsFloatingAngle = _newIsFloatingAngle;
      _effect.IsStretched = _newIsStretched;
      _effect.FileName = _newFileName;
   }

   public void Undo()
   {
      _effect.Speed = _oldSpeed;
      _effect.Angle = _oldAngle;
      _effect.IsFloatingAngle = _oldIsFloatingAngle;
      _effect.IsStretched = _oldIsStretched;
      _effect.FileName = _oldFileName;
   }

   public bool CanGroupWithPrevious(IAppCommand command)
   {
      // Both commands must target the same effect Id and both must have changed the angle; a
      // speed-only edit does not merge, even on the same effect.
      return command is TextureEffectChanged cmd && cmd._effect.Id == _effect.Id
         && _changedAngle && cmd._changedAngle;
   }

   public void GroupWithPrevious(IAppCommand command)
   {
      if (command is TextureEffectChanged cmd)
      {
         // All new values are taken from the argument while the old values stay, so Undo of the
         // merged command returns to this command's snapshot.
         _newSpeed = cmd._newSpeed;
         _newAngle = cmd._newAngle;
         _newIsFloatingAngle = cmd._newIsFloatingAngle;
         _newIsStretched = cmd._newIsStretched;
         _newFileName = cmd._newFileName;
      }
   }

   #endregion IAppCommand
}
