/*
 * Adds an array of objects to a BaseLCObjectsManager as an undoable command; Undo removes the same
 * array.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    /// <summary>
    /// Команда добавляет объекты в дерево
    /// </summary>
    public class AddObjects : IAppCommand
    {
        private readonly BaseLCObjectsManager _lcObjectsManager;
        private readonly LCObject[] _objects;

        public AddObjects(BaseLCObjectsManager tree, LCObject[] objects)
        {
            // A null or empty array throws, which also guarantees objects[0] exists for the
            // display name.
            if (objects == null || !objects.Any())
            {
                throw new ArgumentNullException(nameof(objects));
            }

            DisplayName = string.Format(Resources.Cmd_AddObject, objects[0].Name);
            // The array reference is kept, so Execute and Undo see any later change the caller
            // makes to its elements.
            _objects = objects;
            _lcObjectsManager = tree;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _lcObjectsManager.AddObjects(_objects);
        }

        public void Undo()
        {
            _lcObjectsManager.RemoveObjects(_objects);
        }
    }
}
