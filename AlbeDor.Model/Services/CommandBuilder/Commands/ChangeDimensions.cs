/*
 * Swaps a cluster's dimension map between two dictionaries supplied by the caller, as an undoable
 * command. Execute applies the new map and Undo applies the old one, and each then calls
 * UpdateTransform on the selection.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeDimensions : IAppCommand, IGroupable
    {
        private readonly LCBaseCluster _cluster;
        private readonly ISelection _selection;
        private readonly Dictionary<Dimension, LCSceneObject> _mapOld;
        private Dictionary<Dimension, LCSceneObject> _mapNew;

        public ChangeDimensions(ISelection selection,
            LCBaseCluster cluster, Dictionary<Dimension, LCSceneObject> oldMap, Dictionary<Dimension, LCSceneObject> newMap)
        {
            _selection = selection;
            DisplayName = Resources.Cmd_ChangeClusterDimension;
            // A null cluster throws at construction. The maps are stored by reference, not copied,
            // so later edits to those dictionaries change what Execute and Undo apply.
            _cluster = cluster ?? throw new Exception("ChangeDimensions: args is incorrect");
            _mapNew = newMap;
            _mapOld = oldMap;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _cluster.SetDimensionsMap(_mapNew);
            _selection.UpdateTransform();
        }

        public void Undo()
        {
            _cluster.SetDimensionsMap(_mapOld);
            _selection.UpdateTransform();
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            // Merges with any dimension command on the same cluster Id. Merging keeps this
            // command's old map and takes the other command's new map.
            return (command as ChangeDimensions) is { } cmd && _cluster.Id == cmd._cluster.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            var cmd = (ChangeDimensions)command;
            _mapNew = cmd._mapNew;
        }
    }
}
