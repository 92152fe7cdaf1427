/*
 * Removes objects through a base object manager and adds them back on Undo, naming the command
 * after the first object.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class RemoveObjects : IAppCommand
{
    #region Fields & Properties & Constructors

    private readonly BaseLCObjectsManager _manager;

    /// <summary>
    /// The sequence is stored as given, not copied, so Any, First and each ToArray enumerate it
    /// again.
    /// </summary>
    private readonly IEnumerable<LCObject> _objects;

    public RemoveObjects(BaseLCObjectsManager manager, 
        IEnumerable<LCObject> objects)
    {
        // An empty sequence throws ArgumentNullException just as null does. The manager is checked
        // only after the display name is built.
        if (objects == null || !objects.Any())
        {
            throw new ArgumentNullException("RemoveObjectsCommand. ObjectsToRemove is not correct");
        }

        DisplayName = string.Format(Resources.Cmd_RemoveObject, objects.First().Name);
        _objects = objects;
        _manager = manager ?? throw new ArgumentNullException(nameof(manager));
    }

    #endregion

    #region IAppCommand

    public bool CommandChangesProject => true;

    public string DisplayName { get; set; }

    public void Execute()
    {
        _manager.RemoveObjects(_objects.ToArray());
    }

    public void Undo()
    {
        _manager.AddObjects(_objects.ToArray());
    }

    #endregion
}
