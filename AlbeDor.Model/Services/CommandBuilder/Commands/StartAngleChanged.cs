/*
 * Changes a radial cluster's start angle as one undoable step. The old angle is read at
 * construction, and both Execute and Undo refresh the selection's transform after writing the
 * angle. Commands on the same cluster can merge.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class StartAngleChanged : IAppCommand, IGroupable
	{
		private readonly ISelection _selection;
		private readonly LCRadialCluster _cluster;

		private readonly float _oldStartAngle;
		private float _newStartAngle;

		public StartAngleChanged(ISelection selection, LCRadialCluster radialCluster, float value)
		{		
			_selection = selection;
			DisplayName = Resources.Cmd_ChangeAngle;
			_cluster = radialCluster;
			this._newStartAngle = value;
			// The old angle is read when the command is built, not when Execute runs.
			_oldStartAngle = _cluster.StartAngle;
		}

		public bool CommandChangesProject => true;

		public string DisplayName { get; set; }

		public void Execute()
		{
			_cluster.StartAngle = _newStartAngle;
			// The transform is refreshed after the write so the selection reflects the new angle.
			_selection.UpdateTransform();
		}

		public void Undo()
		{
			_cluster.StartAngle = _oldStartAngle;
			_selection.UpdateTransform();
		}

		public bool CanGroupWithPrevious(IAppCommand command)
		{
			// Clusters are matched by Id, not by reference.
			return (command is StartAngleChanged otherCommand && _cluster.Id == otherCommand._cluster.Id);
		}

		public void GroupWithPrevious(IAppCommand command)
		{
			var otherCommand = command as StartAngleChanged;
			// Only the target angle comes from the passed command; this command's old angle is
			// kept for Undo.
			_newStartAngle = otherCommand._newStartAngle;
		}
	}
}
