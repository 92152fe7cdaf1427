/*
 * Undoable command that changes a radial cluster's SemiAxis1 and refreshes the selection's
 * transform after each change so that it matches the new size. Changes to the same cluster,
 * matched by Id, can be merged.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Numerics;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ClusterBigSemiAxisChanged : IAppCommand, IGroupable {
    readonly LCRadialCluster _cluster;
    readonly ISelection _selection;
    readonly double _oldBigSemiAxis;
    double _newBigSemiAxis;
    public string DisplayName { get; set; }

    public ClusterBigSemiAxisChanged(ISelection selection,LCRadialCluster radialCluster, double value) {
        _selection = selection;
        DisplayName = Resources.Cmd_ChangeRadialClusterSize;  
        _cluster = radialCluster;
        _newBigSemiAxis = value;
        // The starting size is read at construction and kept through merges.
        _oldBigSemiAxis = _cluster.SemiAxis1;
    }

    public bool CommandChangesProject => true;
    
    public void Execute() {
        _cluster.SemiAxis1 = _newBigSemiAxis;
        _selection.UpdateTransform();
    }

    public void Undo() {
        _cluster.SemiAxis1 = _oldBigSemiAxis;
        _selection.UpdateTransform();
    }

    public bool CanGroupWithPrevious(IAppCommand command) {
        var objFromOldState = command as ClusterBigSemiAxisChanged;
        return objFromOldState is not null && objFromOldState._cluster.Id == _cluster.Id;
    }

    /// <summary>
    /// Expects a command that CanGroupWithPrevious accepted; this instance keeps its old size and
    /// adopts the other command's new size.
    /// </summary>
    public void GroupWithPrevious(IAppCommand command) {
        var objFromOldState = command as ClusterBigSemiAxisChanged;
        _newBigSemiAxis = objFromOldState._newBigSemiAxis;
    }
}
