/*
 * Sets up the player room, which works on a ScenarioManager instead of a SceneManager and limits
 * filtering to scenarios and selection to scenarios and cameras.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using System;

namespace AlbeDor.Model.Rooms
{
    public class PlayerRoom : Room
    {
        public PlayerRoom(ScenarioManager scenarioManager, ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager) : base(scenarioManager, layoutManager, modeAnalyzer, projectManager)
        {
            FilterTypes = new Type[] { typeof(Scenario) };
            SelectableTypes = new Type[] { typeof(Scenario), typeof(Camera) };
        }

        public override Rooms Type => Rooms.Player;

        /// <summary>
        /// The player room turns off first-pixel highlighting.
        /// </summary>
        public override bool IsHighlightFirstPixelSupport => false;

    }
}
