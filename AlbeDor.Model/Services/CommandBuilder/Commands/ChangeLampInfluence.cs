/*
 * Undoable command that gives several lamps the same maximum influence sphere radius and restores
 * each lamp's own previous radius on undo. After either change, the scene manager updates the
 * engine instances of those lamps.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeLampInfluence : IAppCommand
{
    private readonly SceneManager _sceneManager;
    private readonly List<LCLamp> _lamps;
    private readonly float _sphereInfluence;
    private readonly Dictionary<LCLamp, float> _oldSphereInfluence;
    public ChangeLampInfluence(SceneManager sceneManager, List<LCLamp> lamps, float sphereInfluence)
    {
        _sceneManager = sceneManager;
        DisplayName = Resources.ChangeLampMaxInfluence;
        _lamps = lamps;
        _sphereInfluence = sphereInfluence;
        _oldSphereInfluence = new Dictionary<LCLamp, float>();
        // The dictionary is filled through the indexer, so a lamp listed twice keeps a single
        // entry instead of throwing. Radii are read here, at construction.
        foreach (var lamp in lamps)
            _oldSphereInfluence[lamp] = lamp.MaxInfluenceSphereRadius;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _lamps.ForEach(x => x.MaxInfluenceSphereRadius = _sphereInfluence);
        _sceneManager.UpdateEngineInstances(_lamps, true);
    }

    public void Undo()
    {
        // Each old radius is looked up by lamp key, so the list must still hold the same lamp
        // objects the constructor saw.
        _lamps.ForEach(x => x.MaxInfluenceSphereRadius = _oldSphereInfluence[x]);
        _sceneManager.UpdateEngineInstances(_lamps, true);
    }
}
