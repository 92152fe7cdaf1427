/*
 * Attaches address records to lamps as an undoable command. Execute takes each LCAddressLamp among
 * the objects and finds the scene object whose id equals its LampId. It sets that lamp's
 * AddressData to the record and then hands all objects to the addressing manager. Undo clears the
 * same links and removes the objects again.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using System.Linq;
using AlbeDor.Model.Entities.Drawable;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    /// <summary>
    /// Команда добавляет/удаляет объекты адресации
    /// </summary>
    public class AddAddressingObjects : IAppCommand
    {
        private readonly SceneManager _sceneManager;
        private readonly IAddressingManager _addressingManager;
        private readonly LCObject[] _addressingObjects;

        public AddAddressingObjects(SceneManager sceneManager, IAddressingManager addressingManager, LCObject[] objects, string actionDescription)
        {
            _sceneManager = sceneManager;
            _addressingManager = addressingManager;
            // Copying the array here keeps later changes to the caller's array from altering what
            // Execute and Undo act on.
            _addressingObjects = objects.ToArray();
            DisplayName = actionDescription;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }


        public void Execute()
        {
            foreach (var lcAddressLamp in _addressingObjects.OfType<LCAddressLamp>())
            {
                // A record whose LampId matches nothing, or matches an object that is not an
                // LCLamp, gets no link but is still passed to the addressing manager below.
                if (_sceneManager.GetLCObjectById(lcAddressLamp.LampId) is LCLamp lamp)
                {
                    lamp.AddressData = lcAddressLamp;
                }
            }

            _addressingManager.AddObjects(_addressingObjects.ToArray());
        }

        public void Undo()
        {
            foreach (var lcAddressLamp in _addressingObjects.OfType<LCAddressLamp>())
            {

                if (_sceneManager.GetLCObjectById(lcAddressLamp.LampId) is LCLamp lamp)
                {
                    lamp.AddressData = null;
                }
            }

            _addressingManager.RemoveObjects(_addressingObjects.ToArray());
        }
    }
}
