/*
 * Undoable command that removes one set of objects and adds another through a
 * BaseLCObjectsManager, in a single history step. It can merge with a preceding ReplaceObjects
 * through IGroupable, folding both steps into one. A null set is treated as empty, but at least
 * one set must contain objects. The display name depends on which sets are non-empty. Execute
 * removes and then adds, and Undo reverses both lists.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ReplaceObjects : IAppCommand, IGroupable
    {
        #region Fields
        private readonly BaseLCObjectsManager _lcObjectsManager;
        LCObject[] ObjectsAdd;
        LCObject[] ObjectsRemove;
        #endregion

        #region IAppCommand
        public string DisplayName { get; set; }
        #endregion

        public ReplaceObjects(BaseLCObjectsManager lcObjectsManager, IEnumerable<LCObject> objectsToRemove, IEnumerable<LCObject> objectsToAdd)
        {
            // Nulls become empty arrays, so the only rejected case is both sets being empty.
            objectsToRemove   ??= new LCObject[0];
            objectsToAdd      ??= new LCObject[0];

            if (!objectsToRemove.Any() && !objectsToAdd.Any())
            {
                throw new ArgumentNullException("ReplaceObjects. ObjectsToRemove and ObjectsToAdd is not correct");
            }

            // Both sequences are copied into arrays, so later changes to the caller's collections
            // do not affect the command.
            ObjectsAdd = objectsToAdd.ToArray();
            ObjectsRemove = objectsToRemove.ToArray();

            // Both sets non-empty gives a generic add/remove name. Removals only use the first
            // removed object's name, and additions only use the first added object's name.
            if (ObjectsAdd.Any() && ObjectsRemove.Any())
            {
                DisplayName = Resources.Cmd_AddRemoveObjects;
            }
            else if (ObjectsRemove.Any())
            {
                DisplayName = string.Format(Resources.Cmd_RemoveObject, ObjectsRemove.FirstOrDefault().Name);
            }
            else
            {
                DisplayName = string.Format(Resources.Cmd_AddObject, ObjectsAdd.FirstOrDefault().Name);
            }

            _lcObjectsManager = lcObjectsManager;
        }

        #region IAppCommand
        public bool CommandChangesProject => true;

        public void Execute()
        {
            // Removal runs before addition. An object present in both lists ends up in the manager
            // after Execute.
            _lcObjectsManager.RemoveObjects(ObjectsRemove);
            _lcObjectsManager.AddObjects(ObjectsAdd);
        }

        public void Undo()
        {
            // Undo removes what was added, then restores what was removed.
            _lcObjectsManager.RemoveObjects(ObjectsAdd);
            _lcObjectsManager.AddObjects(ObjectsRemove);
        }

        /// <summary>
        /// Any ReplaceObjects qualifies for grouping, whatever manager it was built with.
        /// </summary>
        public bool CanGroupWithPrevious(IAppCommand command) => command is ReplaceObjects;

        /// <summary>
        /// Relies on CanGroupWithPrevious having returned true; the as-cast gives null for any
        /// other command type.
        /// </summary>
        public void GroupWithPrevious(IAppCommand command)
        {
            ReplaceObjects replaceObjectsCommand = command as ReplaceObjects;

            List<LCObject> allObjectsAdd = ObjectsAdd.Union(replaceObjectsCommand.ObjectsAdd).ToList();
            List<LCObject> allObjectsRemove = ObjectsRemove.Union(replaceObjectsCommand.ObjectsRemove).ToList();
            // Objects both added by one command and removed by the other cancel out. Example: this
            // adds {A,B} and removes {C}, the previous adds {C} and removes {D}. The unions are
            // add {A,B,C} and remove {C,D}, and the overlap is {C}. The result is add {A,B} and
            // remove {D}.
            IEnumerable<LCObject> objectsRemove = allObjectsRemove.Intersect(allObjectsAdd);

            // Union and Except use default equality and drop duplicates, so each object appears at
            // most once in either array.
            this.ObjectsAdd = allObjectsAdd.Except(objectsRemove).ToArray();
            this.ObjectsRemove = allObjectsRemove.Except(objectsRemove).ToArray();
        }

        #endregion
    }
}
