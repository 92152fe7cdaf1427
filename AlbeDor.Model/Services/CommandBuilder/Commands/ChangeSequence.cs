/*
 * Undoable edit of a sequence that adds and removes children and transitions and moves child start
 * times in one step, delegating the work to the sequence's ChangeSequence method. Undo calls the
 * same method with the add and remove sets swapped and with the old start times, so one method
 * serves both directions. The constructor rejects added positions that are not multiples of 100.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeSequence<T,V> : IAppCommand where T : PlayingEntity where V : Sequence<T> {
    readonly V _entity;
    readonly IEnumerable<KeyValuePair<T, long>> _addChildren;
    readonly IEnumerable<KeyValuePair<T, long>> _removeChildren;
    readonly IEnumerable<Transition> _addTransition;
    readonly IEnumerable<Transition> _removeTransition;
    readonly IEnumerable<KeyValuePair<T, long>> _newChildStartMap;
    readonly IEnumerable<KeyValuePair<T, long>> _oldChildStartMap;

    public ChangeSequence(V entity, IEnumerable<KeyValuePair<T, long>> addChildren, IEnumerable<KeyValuePair<T, long>> removeChildren, IEnumerable<Transition> addTransition, IEnumerable<Transition> removeTransition, OldNewMapValues<T, long> changeChildStartMap) {
        // Because && binds tighter than ||, each list is checked only when it is non-null. For
        // example, a start of 250 gives 250 % 100 = 50 and throws, while 300 passes. Removed items
        // and the start-time map are not checked.
        if(addTransition is not null && addTransition.Any(a => a.IntersectionPoint % 100 > 0) ||
           addChildren is not null && addChildren.Any(a => a.Value % 100 > 0)) {
            var ex = new Exception($"History, ChangeSequence: 'Map.Any(a => a.Value % {100} > 0)'");
            _logger.Error(ex);
            throw ex;
        }
        DisplayName = string.Format(Resources.Cmd_ChangeSequence, entity.Name);
        _entity = entity;
        _addChildren = addChildren;
        _removeChildren = removeChildren;
        _addTransition = addTransition;
        _removeTransition = removeTransition;
        if(changeChildStartMap is null) {
            // A null start-time map becomes empty, so neither direction passes any start changes.
            _newChildStartMap = Array.Empty<KeyValuePair<T, long>>();
            _oldChildStartMap = Array.Empty<KeyValuePair<T, long>>();
        }
        else {
            _newChildStartMap = changeChildStartMap.ToDictionary(a => a.Key, a => a.Value.New);
            _oldChildStartMap = changeChildStartMap.ToDictionary(a => a.Key, a => a.Value.Old);
        }
    }

    public bool CommandChangesProject => true; 
    public string DisplayName { get; set; }

    public void Execute() {
        _entity.ChangeSequence(_addChildren, _removeChildren, _addTransition, _removeTransition, _newChildStartMap);
    }

    public void Undo() {
        _entity.ChangeSequence(_removeChildren, _addChildren, _removeTransition, _addTransition, _oldChildStartMap);
    }

    static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
}
