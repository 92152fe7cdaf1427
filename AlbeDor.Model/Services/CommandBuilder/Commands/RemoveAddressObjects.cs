/*
 * Removes a caller-chosen list of addressing objects through the addressing manager and adds the
 * same objects back on Undo, under a display name supplied by the caller.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class RemoveAddressObjects : IAppCommand
{
    #region Fields & Properties & Constructors

    private readonly IAddressingManager _addressingManager;
    private readonly List<LCAddressObject> _addressObjects;

    public RemoveAddressObjects(IAddressingManager addressingManager,
        List<LCAddressObject> addressObjects,
        string displayName)
    {
        // An empty list throws ArgumentNullException just as null does. The manager argument is
        // not checked.
        if (addressObjects == null || !addressObjects.Any())
        {
            throw new ArgumentNullException("RemoveAddressObjects. ObjectsToRemove is not correct");
        }

        _addressingManager = addressingManager;
        _addressObjects = addressObjects;
        DisplayName = displayName;
    }

    #endregion

    #region IAppCommand

    public bool CommandChangesProject => true;

    public string DisplayName { get; set; }

    public void Execute()
    {
        // A new collection is built from the list on each call, so the manager never receives the
        // stored list itself.
        _addressingManager.RemoveObjects([.. _addressObjects]);
    }

    public void Undo()
    {
        _addressingManager.AddObjects([.. _addressObjects]);
    }

    #endregion
}
