/*
 * Configures the room used for scenario editing. It builds the type lists that drive filtering,
 * selection and removal, and turns off first-pixel highlighting.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Utils;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Rooms;

public class ScenarioRoom : Room {

	public ScenarioRoom(ScenarioManager scenarioManager, ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager) : base(scenarioManager, layoutManager, modeAnalyzer,  projectManager) {
		var types = Helper.GetDerivedTypes(typeof(Effect)).ToList();
		// Playback entity types are added alongside every type that Helper reports as derived from
		// Effect.
		types.AddRange(new[] { typeof(Unit), typeof(ScenarioTask), typeof(Track), typeof(Scenario) , typeof(AlbeDor.Model.Entities.Playing.Transition)});
		// Layer can be filtered on and Camera can only be selected. Neither of them is in
		// CanRemoveTypes.
		FilterTypes = types.Union(new[] { typeof(Layer) }).ToArray();
		SelectableTypes = FilterTypes.Union(new[] { typeof(Camera) }).ToArray();
		CanRemoveTypes = types.ToArray();
	}

	public override Rooms Type => Rooms.Scenario;

	public override bool IsHighlightFirstPixelSupport => false;
}
