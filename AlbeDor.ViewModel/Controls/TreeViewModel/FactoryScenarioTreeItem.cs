/*
 * Builds the tree item for a scenario-side entity by looking up a creator delegate keyed on the
 * entity's runtime type. The constructor fills the map with one creator per supported type and
 * keeps the scenario manager, player and interaction service so the creators that need them can
 * pass them on. Get finds the creator by exact type, or failing that by a registered base type,
 * and runs it.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Controls.TreeViewModel;

internal class FactoryScenarioTreeItem
{
    private readonly ScenarioManager _scenarioManager;
    private readonly IScenarioPlayer _scenarioPlayer;
    private readonly IInteractionService _interactionService;

    /// <summary>
    /// Each creator casts its argument to its own key type, which holds because Get only passes
    /// entities of that type or of a subclass of it.
    /// </summary>
    private readonly Dictionary<Type, Func<LCObject, EntityTreeItem?>> _dictionary;

    public FactoryScenarioTreeItem(ScenarioManager scenarioManager, IScenarioPlayer scenarioPlayer, IInteractionService interactionService)
    {
        _scenarioManager = scenarioManager;
        _scenarioPlayer = scenarioPlayer;
        _interactionService = interactionService;

        _dictionary = new Dictionary<Type, Func<LCObject, EntityTreeItem?>>()
        {
            { typeof(Scenario), CreateScenarioItem },
            { typeof(ScenarioTask), CreateScenarioTaskItem },
            { typeof(Unit), CreateUnitItem },
            { typeof(Track), CreateTrackItem },
            { typeof(Transition), CreateTransitionItem },
            { typeof(Effect), CreateEffectItem },
        };
    }

    public EntityTreeItem Get(LCObject entity)
    {
        if (entity == null) throw new ArgumentNullException(nameof(entity));
        var type = entity.GetType();

        EntityTreeItem? output = null;
        // An exact type match wins; the subclass search below runs only when this lookup misses.
        if (_dictionary.TryGetValue(type, out var creator)) output = creator(entity);
        else
        {
            // For an unregistered type, takes the first registered key it derives from in key
            // enumeration order, so a class derived from Effect would be built by
            // CreateEffectItem; IsSubclassOf does not consider interfaces.
            var baseType = _dictionary.Keys.FirstOrDefault(t => type.IsSubclassOf(t));
            if (baseType != null)
            {
                output = _dictionary[baseType](entity);
            }
        }

        // When neither lookup matches, output is still null here and the caller receives null
        // despite the non-nullable return type.
        return output!;
    }

    private TrackTreeItem CreateTrackItem(LCObject entity)
    {
        return new TrackTreeItem((Track)entity, FilterType.Track, _scenarioManager, _scenarioPlayer, _interactionService);
    }

    private UnitTreeItem CreateUnitItem(LCObject entity)
    {
        return new UnitTreeItem((Unit)entity, FilterType.Unit, _scenarioManager);
    }

    private ScenarioTaskTreeItem CreateScenarioTaskItem(LCObject entity)
    {
        return new ScenarioTaskTreeItem((ScenarioTask)entity, FilterType.ScenarioTask, _scenarioManager);
    }

    private static ScenarioTreeItem CreateScenarioItem(LCObject entity)
    {
        return new ScenarioTreeItem((Scenario)entity, FilterType.Scenario);
    }

    private static TrackChildTreeItem CreateTransitionItem(LCObject obj)
    {
        return new TrackChildTreeItem((Transition)obj, FilterType.Effect);
    }

    private static EffectTreeItem CreateEffectItem(LCObject effect)
    {
        return new EffectTreeItem((Effect)effect, FilterType.Effect);
    }
}
