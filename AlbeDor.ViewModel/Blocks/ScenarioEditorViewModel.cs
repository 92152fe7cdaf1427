/*
 * Shows a timeline for the first playable entity in the current selection. Activate subscribes to
 * selection and scenario-manager events, and Deactivate, also reached through Dispose,
 * unsubscribes and disposes the timeline. Each relevant change disposes the old timeline and
 * builds a new one, unless a Camera is selected first.
 */
using System;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.ScenarioTimeline;

namespace AlbeDor.ViewModel.Blocks
{
  public class ScenarioEditorViewModel : BlockVM, IDisposable
  {
    private TimelineVM _playerViewModel;
    private readonly ScenarioManager _scenarioManager;
    private readonly IScenarioPlayer _scenarioPlayer;
    private readonly ISelection _selection;

    public ScenarioEditorViewModel(IScenarioPlayer scenarioPlayer, ScenarioManager scenarioManager, ISelection selection)
    {
      _scenarioPlayer = scenarioPlayer;
      _scenarioManager = scenarioManager;
      _selection = selection;
    }

    public TimelineVM PlayerViewModel
    {
      get => _playerViewModel;
      set
      {
        _playerViewModel = value;
        // Raises a change notification so that bindings pick up the replaced timeline.
        NotifyPropertyChanged(nameof(PlayerViewModel));
      }
    }

    public void Dispose()
    {
      Deactivate();
    }

    protected override void Activate()
    {
      base.Activate();

      _selection.Changed += OnSelectionChanged;
      _scenarioManager.ObjectsUpdated += ScenarioManagerObjectsUpdated;

      // After activation no timeline is shown until the selection or the scenarios change.
      PlayerViewModel = null;
    }

    protected override void Deactivate()
    {
      base.Deactivate();

      // Disposes the timeline but leaves the field pointing at it.
      _playerViewModel?.Dispose();

      _selection.Changed -= OnSelectionChanged;
      _scenarioManager.ObjectsUpdated -= ScenarioManagerObjectsUpdated;
    }

    private void ScenarioManagerObjectsUpdated(object sender, UpdateObjectsEventArgs e)
    {
      // A RemoveAll notification leaves the current timeline untouched, while every other action
      // rebuilds it.
      if (e.Action != InformAction.RemoveAll) SelectionChanged();
    }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
      SelectionChanged();
    }

    private void SelectionChanged()
    {
      // With a Camera first in the selection, the existing timeline is kept as it is.
      if (_selection.Objects.FirstOrDefault() is Camera)
        return;
      
      PlayerViewModel?.Dispose();

      // Takes the first IPlayingEntity anywhere in the selection, which need not be the first
      // object. If there is none, the timeline is set to null.
      var source = _selection.Objects.FirstOrDefault(a => a is IPlayingEntity);
      PlayerViewModel = source != null ? new TimelineVM(_scenarioPlayer, _scenarioManager, source as IPlayingEntity) : null;
    }
  }
}
