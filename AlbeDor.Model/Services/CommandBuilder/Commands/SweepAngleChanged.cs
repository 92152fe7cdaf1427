/*
 * Changes a radial cluster's sweep angle as one undoable step. The old angle is read at
 * construction, and both Execute and Undo refresh the selection's transform after writing the
 * angle. Commands on the same cluster can merge.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class SweepAngleChanged : IAppCommand, IGroupable
	{
		private readonly LCRadialCluster _cluster;
		private readonly ISelection _selection;
		private readonly float _oldSweepAngle;

		private float _newSweepAngle;

		public SweepAngleChanged(ISelection selection, LCRadialCluster radialCluster, float value)
		{
			_selection = selection;
			DisplayName = Resources.Cmd_ChangeAngle;
			_cluster = radialCluster;
			this._newSweepAngle = value;
			// The old angle is read when the command is built, not when Execute runs.
			_oldSweepAngle = _cluster.SweepAngle;
		}

		public bool CommandChangesProject => true;

		public string DisplayName { get; set; }

		public void Execute()
		{
			_cluster.SweepAngle = _newSweepAngle;
			// The transform is refreshed after the write so the selection reflects the new sweep.
			_selection.UpdateTransform();
		}

		public void Undo()
		{
			_cluster.SweepAngle = _oldSweepAngle;
			_selection.UpdateTransform();
		}

		public bool CanGroupWithPrevious(IAppCommand command)
		{
			// Clusters are matched by Id, not by reference.
			return (command is SweepAngleChanged otherCommand && _cluster.Id == otherCommand._cluster.Id);
		}

		public void GroupWithPrevious(IAppCommand command)
		{
			var otherCommand = command as SweepAngleChanged;
			// Only the target angle comes from the passed command; this command's old angle is
			// kept for Undo.
			_newSweepAngle = otherCommand._newSweepAngle;
		}
	}
}
