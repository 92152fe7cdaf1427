/*
 * Renames one object through a dialog and records the new name through the history command
 * builder. It acts on the object passed as the parameter, or else on the first selected object.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using System.Linq;

namespace AlbeDor.ViewModel.Commands;

internal class RenameCmd : CustomCommand
{
  private readonly ISelection _selection;
  private readonly IInteractionService _interactionService;

  public RenameCmd(ISelection selection, IInteractionService interactionService, Predicate<object>? predicate = null)
  {
    _interactionService = interactionService;
    _selection = selection;

    // By default the command is enabled only while exactly one object is selected, and the
    // fallback to the first selected object in Execute relies on that.
    Predicate = predicate ?? ((_) => _selection.Objects.Count == 1);
  }

  public override void Execute([CanBeNull] object parameter)
  {
    var obj = (parameter as LCObject) ?? _selection.Objects.First();
    if (obj is null)
      return;

    var name = _interactionService.ShowRenameDialog(obj.Name, Resources.Window_Rename);
    // A blank name or an unchanged name records nothing. The comparison is ordinal and
    // case-sensitive, so changing only the letter case still counts as a rename.
    if (!string.IsNullOrWhiteSpace(name) && !name.Equals(obj.Name))
      HistoryCommandBuilder.Current.ChangeName(obj, name);
  }
}
