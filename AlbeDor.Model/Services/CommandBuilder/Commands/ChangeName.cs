/*
 * Undoable rename of one object that keeps the name it had at construction and writes that name
 * back on undo. Consecutive renames of the same object can merge.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeName : IAppCommand, IGroupable
{
    private readonly LCObject _lcObject;
    private readonly string _oldName;
    private string _newName;

    public ChangeName(LCObject lcObject, string newName)
    {
        // Null and empty names both become string.Empty, so neither the stored name nor the
        // display label ever carries null.
        newName = string.IsNullOrEmpty(newName) ? string.Empty : newName;
        DisplayName = string.Format(Resources.Cmd_Rename, newName);
        _lcObject = lcObject;
        _newName = newName;
        _oldName = lcObject.Name;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _lcObject.Name = _newName;
    }

    public void Undo()
    {
        _lcObject.Name = _oldName;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        // Matching is by Id rather than by reference, so two commands built on objects with the
        // same Id group together.
        return command is ChangeName c && _lcObject.Id == c._lcObject.Id;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        // The direct cast assumes CanGroupWithPrevious returned true; a command of any other type
        // throws InvalidCastException.
        _newName = ((ChangeName) command)._newName;
    }
}
