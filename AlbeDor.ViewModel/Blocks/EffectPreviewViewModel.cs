/*
 * Previews the playing entity picked in the scene. On each selection change or scenario update it
 * rebuilds a ScenarioPlayerVM for the first IPlayingEntity in the selection and refills the list
 * of rasters to preview with it. Subscriptions to the selection and the scenario manager last from
 * Activate to Deactivate, and disposal also runs Deactivate. The raster list holds distinct
 * rasters, keyed by display name, from an entity-with-raster tree, or the single raster of an
 * effect, and it tries to keep the previously chosen raster by name.
 */
using System.ComponentModel;
using System.Windows;
using DevExpress.Utils.Extensions;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Blocks;

/// <summary>
/// One entry of the raster picker: display name, raster id and the raster itself.
/// </summary>
public record RasterPreviewItem(string Name, int Id, Raster Raster);

public class EffectPreviewViewModel : BlockVM, IDisposable {
    #region Поля

    private readonly ScenarioManager _scenarioManager;
    private readonly IScenarioPlayer _scenarioPlayer;
    private readonly ISelection _selection;
    private IPlayingEntity? _entity;
    private ScenarioPlayerVM? _scenarioPlayerVM;

    #endregion
    #region Свойства

    public ScenarioPlayerVM? ScenarioPlayerVM {
        get => _scenarioPlayerVM;
        set { _scenarioPlayerVM = value; NotifyPropertyChanged(nameof(ScenarioPlayerVM)); }
    }

    private bool _withRasters;
    public bool WithRasters {
        get => _withRasters;
        set { if (_withRasters != value) {
                _withRasters = value;
                NotifyPropertyChanged(nameof(WithRasters));
            }
        }
    }

    private System.Collections.ObjectModel.ObservableCollection<RasterPreviewItem> _previewRasters;
    public System.Collections.ObjectModel.ObservableCollection<RasterPreviewItem> PreviewRasters {
        get => _previewRasters;
        set {
            if (value != _previewRasters) {
                _previewRasters = value;
                NotifyPropertyChanged(nameof(PreviewRasters));
                OnPreviewRasterChanged();
            }
        }
    }

    private RasterPreviewItem? _selectedRaster;
    public RasterPreviewItem? SelectedRaster {
        get => _selectedRaster;
        set { 
            if (_selectedRaster != value) {
                _selectedRaster = value;
                NotifyPropertyChanged(nameof(SelectedRaster));
            }
        }
    }

    #endregion
    #region Конструкторы

    public EffectPreviewViewModel(IScenarioPlayer scenarioPlayer, ScenarioManager scenarioManager, ISelection selection, RasterManager rasterManager) {
        _scenarioPlayer = scenarioPlayer;
        _scenarioManager = scenarioManager;
        _selection = selection;

        // Goes through the setter, so the change is notified and OnPreviewRasterChanged runs.
        PreviewRasters = [];
    }

    #endregion
    #region Методы

    protected override void Activate() {
        base.Activate();

        _selection.Changed += OnSelectionChanged;
        _scenarioManager.ObjectsUpdated += ScenarioManagerObjectsUpdated;

        // A preview appears only after the next selection change or scenario update.
        ScenarioPlayerVM = null;
    }

    protected override void Deactivate() {
        base.Deactivate();
        // The player view model is disposed when the block goes inactive.
        ScenarioPlayerVM?.Dispose();

        _selection.Changed -= OnSelectionChanged;
        _scenarioManager.ObjectsUpdated -= ScenarioManagerObjectsUpdated;
    }

    private void ScenarioManagerObjectsUpdated(object? sender, UpdateObjectsEventArgs e) {
        // RemoveAll updates are ignored; every other update rebuilds the preview as if the
        // selection had changed.
        if(e.Action == InformAction.RemoveAll) return;
        SelectionChanged();
    }

    private void OnSelectionChanged(object? sender, EventArgs e) {
        SelectionChanged();
    }

    private void SelectionChanged() {
        // Kept so the same raster can be reselected by name after the list is rebuilt.
        RasterPreviewItem? prevRaster = SelectedRaster;

        try {
            // The list is cleared through the application dispatcher; any exception from this is
            // swallowed and the rebuild carries on.
            Application.Current.Dispatcher.Invoke(() => {
                PreviewRasters.Clear();
            });
        } catch {
            // ignored
        }

        // When the first selected object is a Camera, the list stays empty but the current entity
        // and player view model are left in place.
        if(_selection.Objects.FirstOrDefault() is Camera) return;

        _entity = null;
        ScenarioPlayerVM?.Dispose();

        // Picks the first IPlayingEntity anywhere in the selection, not necessarily the first
        // object; with none, the preview is cleared.
        var selObject = _selection.Objects.FirstOrDefault(a => a is IPlayingEntity);
        _entity = selObject as IPlayingEntity;

        if (_entity == null) {
            ScenarioPlayerVM = null;
            return;
        }
        
        // A new player view model is built on every change; the previous one was disposed above.
        ScenarioPlayerVM = new ScenarioPlayerVM(_entity, _scenarioPlayer);

        if (selObject is PlayingEntityWithRaster entityWithRaster) {
            // Collects the objects with a raster from GetAllLCObjects and keeps one per display
            // name; for example, rasters named A, A and B give two items, A (the first found) and
            // B.
            var rasterPreviews = entityWithRaster
                .GetAllLCObjects<PlayingEntityWithRaster>()
                .Where(a => a.Raster != null)
                .DistinctBy(a => a.Raster!.DisplayName)
                .Select(a => new
                    RasterPreviewItem(a.Raster!.DisplayName, a.Raster.Id, a.Raster))
                .ToList();

            PreviewRasters.AddRange(rasterPreviews);
            WithRasters = true;

            // If the previous raster's name is still present, that item is selected; otherwise the
            // selection is cleared and the fallback below picks the first item.
            if (prevRaster != null) {
                var matchingRaster = PreviewRasters.Find(a => a.Name == prevRaster.Name, f => f);
                if (matchingRaster != null) {
                    SelectedRaster = matchingRaster;
                } else {
                    SelectedRaster = null;
                }
            }

            SelectedRaster ??= PreviewRasters.FirstOrDefault();
        }
        else {
            // An Effect contributes only its own raster, which is selected; for any other entity
            // the list stays empty.
            WithRasters = false;
            if (selObject is Effect effect) {
                if (effect.Raster != null) {
                    PreviewRasters.Add(new RasterPreviewItem(effect.Raster.DisplayName,
                        effect.Raster.Id, effect.Raster));
                    SelectedRaster = PreviewRasters.FirstOrDefault();
                }
            }
        }

        // Refreshed only after the raster list is in its final state.
        ScenarioPlayerVM.Update();
    }

    private void OnPreviewRasterChanged() {
    }

    private void EntityOnUpdateRequested(object? sender, EventArgs e) {
        // Refreshes the player view model if one exists.
        ScenarioPlayerVM?.Update();
    }

    #endregion
    #region IDisposable

    protected virtual void Dispose(bool disposing) {
        // Both Dispose() and the finalizer end here, and Deactivate runs whatever the value of
        // disposing.
        Deactivate();
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~EffectPreviewViewModel() {
        Dispose(false);
    }
    #endregion
}
