/*
 * Sets up the start room with null as the first argument to the base Room, and reports its type as
 * Rooms.Start.
 */
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;

namespace AlbeDor.Model.Rooms;
public class StartRoom : Room {
    public StartRoom(ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager) : base(null, layoutManager, modeAnalyzer, projectManager) {
    }

    public override Rooms Type => Rooms.Start;

}
