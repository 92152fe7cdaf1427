/*
 * Records a change of a cluster's Step vector for undo and redo. The current Step is read as the
 * old value in the constructor, so construction must come before the change. Execute and Undo
 * write the new or old vector and then call UpdateTransform on the selection.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Numerics;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ClusterStepChanged : IAppCommand, IGroupable
{
	private readonly LCBaseCluster _cluster;
	private readonly Vector3 _oldStep;
	private readonly ISelection _selection;
	private Vector3 _newStep;

	public string DisplayName { get; set; }

	public ClusterStepChanged(ISelection selection, LCBaseCluster cluster, Vector3 newStep)
	{
		this._selection = selection;
		DisplayName = Resources.Cmd_ChangeClusterStep;
		this._cluster = cluster;
		this._newStep = newStep;
		this._oldStep = cluster.Step;
	}
	public bool CommandChangesProject => true;
	public void Execute()
	{
		this._cluster.Step = this._newStep;
		_selection.UpdateTransform();
	}


	public void Undo()
	{
		this._cluster.Step = this._oldStep;
		_selection.UpdateTransform();
	}


	public bool CanGroupWithPrevious(IAppCommand command)
	{
		return this == command ||
				(command is ClusterStepChanged && _cluster.Id == ((ClusterStepChanged)command)._cluster.Id);
	}

	public void GroupWithPrevious(IAppCommand command)
	{
		// A command of another type is ignored here; for a match only the new step is taken from
		// it, while this command's old step stays.
		if (command is ClusterStepChanged cmd)
		{
			this._newStep = cmd._newStep;
		}
	}
}
