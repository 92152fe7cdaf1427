using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    /// <summary>
    /// Undoable add/remove on a stored group. Undo swaps the two lists.
    /// </summary>
    public class ChangeGroup<T> : IAppCommand, IGroupable where T: LCObject
    {
        private readonly LCGroup<T> _entity;
        private List<T> _add;
        private List<T> _remove;

        public ChangeGroup(LCGroup<T> entity, IEnumerable<T> add, IEnumerable<T> remove, string name)
        {
            // Only the entity is checked for null. The add and remove sequences are enumerated
            // right away.
            _entity = entity ?? throw new ArgumentNullException("ChangeGroup Command: argument is null");
            DisplayName = !string.IsNullOrWhiteSpace(name) ?
                name :
                UI.Strings.Resources.Cmd_ChangeStoredSelection;
            _add = add.ToList();
            _remove = remove.ToList();
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            _entity.Change(_add, _remove);
        }

        public void Undo()
        {
            _entity.Change(_remove, _add);
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            return command is ChangeGroup<T> c && _entity.Id == c._entity.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            var cmd = command as ChangeGroup<T>;
            // Worked example: the lists were add {A}, remove {B}, and the other command has add
            // {B}, remove {C}. The result is add {A} and remove {C}, because the removal and the
            // addition of B cancel out.
            var add = _add.Except(cmd._remove).Union(cmd._add.Except(_remove)).ToList();
            _remove = _remove.Except(cmd._add).Union(cmd._remove.Except(_add)).ToList();
            _add = add;
        }
    }
}
