/*
 * Switches a set of lamps on or off as one undoable step, updating both the colors map's scene and
 * each lamp's IsLightOn flag. Execute acts on every lamp in the list, while Undo reverts only
 * lamps that were not already in the requested state when the command was built. Commands
 * switching in the same direction merge by joining their lamp lists.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class SwitchLampsOnOff(IColorsMap colorsMap, List<LCLamp> lamps, bool switchOn) : IAppCommand, IGroupable
{
   private readonly IColorsMap _colorsMap = colorsMap;
   private List<LCLamp> _lamps = lamps;
   private readonly bool _switchOn = switchOn;
   // Lamps that were already in the requested state; Undo leaves them as they were.
   private List<LCLamp> _unchanged = [.. lamps.Where(x => x.IsLightOn == switchOn)];

   public bool CommandChangesProject => true;
   public string DisplayName { get; set; } = switchOn ? Resources.SwitchOnLight : Resources.SwitchOffLight;

   public void Execute()
   {
      // Update lamp colors and update scene.
      if (_switchOn)
      {
         _colorsMap.UpdateDefaultLampColor([.. _lamps]);
         _colorsMap.SwitchOnLampsOnScene([.. _lamps]);
      }
      else
      {
         _colorsMap.SwitchOffLampsOnScene([.. _lamps]);
      }

      // Set IsLightOn of lamps to _switchOn.
      _lamps.ForEach(x => x.IsLightOn = _switchOn);
   }

   public void Undo()
   {
      // For example, switching on lamp A (off) and lamp B (on) gives _unchanged = [B], so Undo
      // switches off A alone.
      var changed = _lamps.Except(_unchanged).ToList();
      if (_switchOn)
      {
         _colorsMap.UpdateDefaultLampColor([.. changed]);
         _colorsMap.SwitchOffLampsOnScene([.. changed]);
      }
      else
      {
         _colorsMap.SwitchOnLampsOnScene([.. changed]);
      }

      // Set IsLightOn of the lamps Execute changed to !_switchOn.
      changed.ForEach(x => x.IsLightOn = !_switchOn);
   }

   public bool CanGroupWithPrevious(IAppCommand command)
   {
      // Merges only with a command switching in the same direction.
      return command is SwitchLampsOnOff b && b._switchOn == _switchOn;
   }

   public void GroupWithPrevious(IAppCommand command)
   {
      if (command is not SwitchLampsOnOff cmd)
         return;

      // A lamp the argument left unchanged stays excluded from Undo only if this command's own
      // list does not include it; otherwise this command's own _unchanged decides.
      _unchanged = [.. _unchanged.Union(cmd._unchanged.Except(_lamps))];
      _lamps = [.. _lamps.Union(cmd._lamps)];
   }
}
