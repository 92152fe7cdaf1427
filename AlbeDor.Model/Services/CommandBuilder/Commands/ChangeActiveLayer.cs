/*
 * Switches the layer manager's active layer as an undoable command and forces the new layer to be
 * visible and unlocked while it is active.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeActiveLayer : IAppCommand
    {
        private readonly Layer _newActiveLayer;
        private readonly Layer _oldActiveLayer;
        private readonly ILayerManager _layerManager;
        private readonly bool _newActiveLayerIsVisible;
        private readonly bool _newActiveLayerIsLocked;

        public ChangeActiveLayer(Layer layer, ILayerManager layerManager)
        {
            _layerManager = layerManager;
            _newActiveLayer = layer ?? throw new ArgumentNullException("ChangeActiveLayer. Layer is null");
            // The previous active layer and the new layer's visibility and lock flags are captured
            // here, at construction. Undo therefore restores the state from when the command was
            // created, not from when Execute ran.
            _oldActiveLayer = layerManager.ActiveLayer;

            _newActiveLayerIsVisible = _newActiveLayer.IsVisible;
            _newActiveLayerIsLocked = _newActiveLayer.IsLocked;

            DisplayName = Resources.Cmd_ChangeActiveLayer;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }


        public void Execute()
        {
            // Execute always unhides and unlocks the layer before making it active; Undo puts back
            // the captured flags and then the old active layer.
            _newActiveLayer.IsVisible = true;
            _newActiveLayer.IsLocked = false;

            _layerManager.ActiveLayer = _newActiveLayer;
        }

        public void Undo()
        {
            _newActiveLayer.IsVisible = _newActiveLayerIsVisible;
            _newActiveLayer.IsLocked = _newActiveLayerIsLocked;

            _layerManager.ActiveLayer = _oldActiveLayer;
        }
    }
}
