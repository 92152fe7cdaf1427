/*
 * Keeps a camera drop-down in step with the scene: it lists the cameras the scene manager reports
 * and keeps a placeholder entry at the end that adds a new camera when picked. Scene updates
 * arrive through ObjectsUpdated and are applied to the bound list on the UI dispatcher. A
 * selection change shows the first selected camera in the combo. Picking a real camera selects it
 * through the history command builder. A camera position change clears the combo back to its
 * prompt text.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Commands;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AlbeDor.ViewModel.MenuVM
{
    public class CamerasComboVM : ComboBoxVM
    {
        private readonly SceneManager _sceneManager;
        private readonly ISelection _selection;
        /// <summary>
        /// The placeholder is a Camera that is not in the scene. It is created once and found by
        /// reference, so it can be removed and re-added as the last entry.
        /// </summary>
        private readonly Camera _addCameraPlaceholder;

        public CamerasComboVM(SceneManager sceneManager, ISelection selection) : base(Resources.Entity_Camera, new List<object>())
        {
            _sceneManager = sceneManager;
            _sceneManager.ObjectsUpdated += SceneManager_ObjectsUpdated;
            _sceneManager.CameraPositionChanged += SceneManager_CameraPositionChanged;
            _selection = selection;
            _selection.Changed += Selection_Changed;

            NullTextValue = Resources.NoCameras;

            _addCameraPlaceholder = new Camera() { Name = Resources.AddCamera };
            ItemsSource.Add(_addCameraPlaceholder);
        }

        private void SceneManager_CameraPositionChanged()
        {
            // Goes through the override below, so a non-null current item becomes null and
            // CameraChanged(null) switches the text to the select-camera prompt.
            SelectItem = null;
        }

        private void Selection_Changed(object sender, System.EventArgs e)
        {
            var camerasInSelection = _selection.Objects.OfType<Camera>().ToList();
            // A selection without cameras leaves the current item unchanged.
            if (camerasInSelection.Count == 0)
                return;

            SelectItem = camerasInSelection.FirstOrDefault();
        }

        private void SceneManager_ObjectsUpdated(object sender, UpdateObjectsEventArgs e)
        {
            // Invoke runs the update on the UI thread, which owns the bound ObservableCollection,
            // and blocks the caller until it finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (e.Action == InformAction.RemoveAll)
                {
                    // RemoveAll resets to the empty state: only the placeholder, with the
                    // no-cameras text.
                    ItemsSource.Clear();
                    NullTextValue = Resources.NoCameras;
                    ItemsSource.Add(_addCameraPlaceholder);
                }
                else
                {
                    var cameras = e.Objects.OfType<Camera>().ToList();
                    if (cameras.Count == 0)
                        return;

                    // Taking the placeholder out first lets the added cameras go in ahead of it;
                    // it is re-added last below.
                    ItemsSource.Remove(_addCameraPlaceholder);

                    if (e.Action == InformAction.Remove)
                        cameras.ForEach(x => { ItemsSource.Remove(x); });
                    else
                        cameras.ForEach(x => { ItemsSource.Add(x); });

                    // The count is taken while the placeholder is still out, so zero means no real
                    // cameras remain. For example, removing the only camera from [cam,
                    // placeholder] leaves 0 and shows the no-cameras text.
                    if (ItemsSource == null || ItemsSource.Count == 0)
                    {
                        NullTextValue = Resources.NoCameras;
                    }
                    else
                    {
                        NullTextValue = Resources.SelectCamera;
                    }

                    ItemsSource.Add(_addCameraPlaceholder);
                }
            });
        }

        public override object SelectItem
        {
            get => base.SelectItem;
            set
            {
                // Reference comparison. Unlike the base setter, this one does not raise
                // SelectChange.
                if (_selectItem != value)
                {
                    _selectItem = value;
                    NotifyPropertyChanged(nameof(SelectItem));

                    // After a pick, the placeholder stays stored as the selected item while the
                    // add-camera command runs.
                    if (value == _addCameraPlaceholder)
                    {
                        var cmd = new AddCameraCmd(_sceneManager);
                        cmd.Execute(null);
                    }
                    else
                    {
                        CameraChanged(value as Camera);
                    }
                }
            }
        }

        /// <summary>
        /// A null camera only updates the prompt text, and a real camera is selected in the scene.
        /// </summary>
        private void CameraChanged(Camera camera)
        {
            if (camera == null)
            {
                NullTextValue = Resources.SelectCamera;
                return;
            }

            Model.Services.CommandBuilder.HistoryCommandBuilder.Current.SelectObjects(new Camera[] { camera });
        }
    }
}
