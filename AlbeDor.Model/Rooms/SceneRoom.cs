/*
 * Configures the room for scene editing. There, the scene-object types from Helper, plus Camera,
 * Layer and StoredSelection, can be filtered, selected and removed alike.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using System.Linq;

namespace AlbeDor.Model.Rooms;

public class SceneRoom : Room {
	public SceneRoom(SceneManager logicalTree, ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager) : base(logicalTree, layoutManager, modeAnalyzer, projectManager) {
		var types = Helper.GetDerivedTypes(typeof(LCSceneObject)).ToList();
		// Union drops any type that Helper already returned, so each type appears once.
		FilterTypes = types.Union(new[] { typeof(Camera), typeof(Layer), typeof(StoredSelection) }).ToArray();
        SelectableTypes = FilterTypes;
        CanRemoveTypes = FilterTypes;
    }

	public override Rooms Type => Rooms.Scene;
}
