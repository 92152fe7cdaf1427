/*
 * Initializes playing effects: each one gets the given parent plus an id and a name from the
 * scenario manager, and CreateDefault sends a new StaticColor through the same Create step.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using System;

namespace AlbeDor.Model.Utils
{
    public class EffectFactory : IEffectFactory
    {
        private readonly ScenarioManager _scenarioManager;

        public EffectFactory(IProjectManager projectManager, ScenarioManager scenarioManager)
        {
            if (projectManager == null) throw new ArgumentNullException(nameof(projectManager));
            _scenarioManager = scenarioManager ?? throw new ArgumentNullException(nameof(scenarioManager));
        }

        public Effect CreateDefault(IPlayingEntity parent)
        {
            return Create(new StaticColor(), parent);
        }

        /// <summary>
        /// Mutates and returns the instance passed in; a null parent throws at parent.Id, after
        /// Parent has already been set.
        /// </summary>
        public Effect Create(Effect effect, IPlayingEntity parent)
        {
            effect.Parent = parent;
            effect.Id = _scenarioManager.GetNewCurrentId();
            effect.Name = _scenarioManager.GetNewName(string.Empty, parent.Id, null, true);

            return effect;
        }
    }
}
