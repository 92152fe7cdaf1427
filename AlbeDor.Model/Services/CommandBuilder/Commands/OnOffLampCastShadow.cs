/*
 * Turns shadow casting on or off for a list of lamps as one undoable step. The constructor stores
 * the single target value and each lamp's current CastShadows in a dictionary. Execute sets every
 * lamp to the target, and Undo looks each lamp up to restore its own value. Both then pass the
 * whole list to the scene manager for an engine update.
 */
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    // Команда о включении\выключении тени света
    public class OnOffLampCastShadow : IAppCommand
    {
        private readonly SceneManager _sceneManager;

        public string DisplayName { get; set; }

        // Команда изменяет проект
        public bool CommandChangesProject => true;

        /// <summary>
        /// The caller's list is stored as it is and iterated by both Execute and Undo.
        /// </summary>
        private List<LCLamp> _lamps;

        private readonly bool _castShadow;
        private readonly Dictionary<LCLamp, bool> _oldCastShadow;

        public OnOffLampCastShadow(SceneManager sceneManager, List<LCLamp> lamps, bool castShadow)
        {
            _sceneManager = sceneManager;

            DisplayName = Resources.OnOffCastShadows;

            _lamps = lamps;

            _castShadow = castShadow;

            _oldCastShadow = new Dictionary<LCLamp, bool>();

            foreach (var pointLight in lamps)
            {
                // A lamp listed twice is stored once, with the same value both times, since
                // nothing changes in between.
                _oldCastShadow[pointLight] = pointLight.CastShadows;
            }
        }

        public void Execute()
        {
            _lamps.ForEach(x => x.CastShadows = _castShadow);
            _sceneManager.UpdateEngineInstances(_lamps, true, false);
        }

        public void Undo()
        {
            // Each lamp gets back its own earlier value, so a mix of lamps with shadows on and off
            // is restored as it was.
            _lamps.ForEach(x => x.CastShadows = _oldCastShadow[x]);
            _sceneManager.UpdateEngineInstances(_lamps, true, false);
        }
    }
}
