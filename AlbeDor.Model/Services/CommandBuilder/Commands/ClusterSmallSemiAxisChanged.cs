/*
 * Records a change of a radial cluster's SemiAxis2 so it can be applied, undone and merged with
 * further edits of the same cluster. The constructor reads the current SemiAxis2 as the old value,
 * so it must run before the cluster is changed. Execute and Undo write the new or old value and
 * then call UpdateTransform on the selection.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Numerics;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ClusterSmallSemiAxisChanged : IAppCommand, IGroupable
{
	private readonly ISelection _selection;
	private readonly LCRadialCluster _cluster;
	private readonly double _oldSmallSemiAxis;
	private double _newSmallSemiAxis;

	public ClusterSmallSemiAxisChanged(ISelection selection, LCRadialCluster radialCluster, double value)
	{
		_selection = selection;
		DisplayName = Resources.Cmd_ChangeRadialClusterSize;
		this._cluster = radialCluster;
		this._newSmallSemiAxis = value;
		this._oldSmallSemiAxis = this._cluster.SemiAxis2;
	}

	public bool CommandChangesProject => true;
	public string DisplayName { get; set; }

	public void Execute()
	{
		this._cluster.SemiAxis2 = this._newSmallSemiAxis;
		_selection.UpdateTransform();
	}

	public void Undo()
	{
		this._cluster.SemiAxis2 = this._oldSmallSemiAxis;
		_selection.UpdateTransform();
	}

	public bool CanGroupWithPrevious(IAppCommand command)
	{
		// True for the very same instance, or for another command of this type whose cluster has
		// the same Id.
		return this == command ||
				(command is ClusterSmallSemiAxisChanged && _cluster.Id == ((ClusterSmallSemiAxisChanged)command)._cluster.Id);
	}

	public void GroupWithPrevious(IAppCommand command)
	{
		ClusterSmallSemiAxisChanged cmd = command as ClusterSmallSemiAxisChanged;

		// This command keeps its own old value and takes the argument's new value, so Execute
		// afterwards writes the argument's target.
		this._newSmallSemiAxis = cmd._newSmallSemiAxis;
	}
}
