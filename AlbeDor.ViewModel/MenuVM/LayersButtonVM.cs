/*
 * Layers menu: a fixed block of layer commands followed by one button per layer that adds the
 * selection to that layer. Layer added and removed events trigger a full rebuild, posted to the
 * dispatcher at background priority. The _map dictionary ties each layer to its button, so a
 * rename can update the caption in place. The root command does nothing itself and is enabled only
 * while the selection contains a layered object.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace AlbeDor.ViewModel.MenuVM
{
    public class LayersButtonVM : RootButtonVM
    {
        private readonly AddLayerCmd _addLayerCmd;
        private readonly AddToActiveLayer _addToActiveLayerCmd;
        private readonly ObservableCollection<BaseButtonVM> _subItems;
        private readonly ISelection _selection;
        private readonly ILayerManager _layerManager;
        /// <summary>
        /// Maps each layer to its menu button. It is cleared and refilled together with _subItems
        /// on each rebuild.
        /// </summary>
        private readonly Dictionary<Layer, BaseButtonVM> _map;

        public LayersButtonVM(string caption, ISelection selection, ILayerManager layerManager, SceneManager sceneManager) 
            : base(caption, null, false)
        {
            _layerManager = layerManager;
            _selection = selection;
            _addLayerCmd = new AddLayerCmd(_selection, sceneManager);
            _addToActiveLayerCmd = new AddToActiveLayer(_selection, _layerManager);


            _map = new Dictionary<Layer, BaseButtonVM>();
            _subItems = new ObservableCollection<BaseButtonVM>();
            // The default commands are present before any layer event arrives.
            AddDefaultCommands();

            _layerManager.LayersAdded += AddLayers;
            _layerManager.LayersRemoved += RemoveLayers;
            // The empty action means the command only drives enablement; the submenu does the
            // work.
            Command = new RelayCommand(_ => { }, _ => selection.Objects.OfType<LCLayeredObject>().Any());
        }

        ~LayersButtonVM()
        {
            _layerManager.LayersAdded -= AddLayers;
            _layerManager.LayersRemoved -= RemoveLayers;
        }

        public override ObservableCollection<BaseButtonVM> SubItems => _subItems;

        private void RemoveLayers(object sender, EventArgs eventArgs)
        {
            // Handlers are detached only when the sender is a Layer array, but the list is rebuilt
            // in every case.
            if (sender is Layer[] removeLayers)
                removeLayers.ForEach(x => x.NameChanged -= OnNameChanged);
            UpdateLayers();
        }

        private void AddLayers(object sender, EventArgs eventArgs)
        {
            if (sender is Layer[] addLayers)
                addLayers.ForEach(x => x.NameChanged += OnNameChanged);
            UpdateLayers();
        }

        private void UpdateLayers()
        {
            // BeginInvoke returns at once and runs the rebuild later, so each event in a burst
            // queues its own rebuild, and the last one reflects the final layers.
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // A full rebuild replaces every entry. The default commands go back in first, so
                // they stay at the top.
                _map.Clear();
                _subItems.Clear();

                AddDefaultCommands();
                foreach (Layer layer in _layerManager.Layers)
                {
                    // Removing the handler before adding it keeps exactly one handler per layer,
                    // even for layers already hooked by AddLayers or an earlier rebuild.
                    layer.NameChanged -= OnNameChanged;
                    layer.NameChanged += OnNameChanged;
                    // Each button gets its own AddToLayerCmd bound to its layer.
                    var buttonLayers = new ButtonVM(layer.Name, new AddToLayerCmd(layer, _selection));
                    _subItems.Add(buttonLayers);
                    _map[layer] = buttonLayers;
                }
            }));
        }

        private void AddDefaultCommands()
        {
            // The new-layer and add-to-active commands are reused across rebuilds, while the other
            // commands are created anew each time.
            _subItems.Add(new ButtonVM(Resources.ContextMenu_New, _addLayerCmd));
            _subItems.Add(new ButtonVM(Resources.ContextMenu_Active, _addToActiveLayerCmd));
            _subItems.Add(new SeparatorBaseButtonVM());
            _subItems.Add(new ButtonVM(Resources.ContextMenu_MakeActive, new SetLayerAsActiveCmd(_selection)));
            _subItems.Add(new ButtonVM(Resources.ContextMenu_MergeLayers, new MergeLayersCmd(_selection)));
            _subItems.Add(new ButtonVM(Resources.ContextMenu_RemoveEmpty, new RemoveEmptyLayersCmd(_layerManager, _selection)));
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            // The cast throws if a NameChanged sender is not a Layer.
            var layer = (Layer)sender;
            // A layer renamed before its menu entry exists is skipped, because the deferred
            // rebuild reads the current name when it runs.
            if (_map.TryGetValue(layer, out var button))
                button.Caption = layer.Name;
        }
    }
}
