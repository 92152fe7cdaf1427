/*
 * Holds the scenario manager together with the new and the previous sets of enabled scenario
 * names, and refuses a null for any of the three. Execute and Undo as written leave all state
 * unchanged, while CommandChangesProject still reports true.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class EnableDisableScenarios : IAppCommand
{
	private readonly ScenarioManager _scenarioManager;
	private readonly IEnumerable<string> _enabledScenarios;
	private readonly IEnumerable<string> _oldEnabledScenarios;

	public EnableDisableScenarios(ScenarioManager scenarioManager, IEnumerable<string> enabledScenarios, IEnumerable<string> oldEnabledScenarios)
	{
		// Each null check throws ArgumentNullException before DisplayName is set, so the
		// constructor returns no command when any argument is null.
		this._enabledScenarios = enabledScenarios ?? throw new ArgumentNullException("Scenarios list is null");
		this._oldEnabledScenarios = oldEnabledScenarios ?? throw new ArgumentNullException("Scenarios list is null");
		this._scenarioManager = scenarioManager ?? throw new ArgumentNullException("ScenarioManager is null");
		DisplayName = Resources.Cmd_EnableDisableScenarios;
	}

	public bool CommandChangesProject => true;
	public string DisplayName { get; set; }

	public void Execute()
	{
	}

	public void Undo()
	{
	}
}
