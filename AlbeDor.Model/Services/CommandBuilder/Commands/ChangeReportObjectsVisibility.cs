/*
 * Undoable command that sets the Visible flag of several report objects and restores the flags
 * they had at construction.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeReportObjectsVisibility : IAppCommand {
	readonly Dictionary<LCBaseReportObject,bool> _newReportObjectToVisible;
	readonly Dictionary<LCBaseReportObject,bool> _oldReportObjectToVisible;

	public ChangeReportObjectsVisibility(Dictionary<LCBaseReportObject,bool> reportObjectToVisible) {
        DisplayName = Resources.Cmd_ChangeObjectsVisibility;
		this._newReportObjectToVisible = reportObjectToVisible.ToDictionary(a=> a.Key, a=> a.Value);
		// Old flags come from each key at construction, so build the command before changing the
		// objects. For example, an object that is visible now and is mapped to false is hidden by
		// Execute and shown again by Undo.
		this._oldReportObjectToVisible = reportObjectToVisible.ToDictionary(a=> a.Key, a=> a.Key.Visible);
	}

    public bool CommandChangesProject => true; 
    public string DisplayName { get; set; }

    public void Execute( ) {
		_newReportObjectToVisible.ForEach( pair => pair.Key.Visible = pair.Value );
    }

    public void Undo( ) {
		_oldReportObjectToVisible.ForEach(pair => pair.Key.Visible = pair.Value );
 	}
}
