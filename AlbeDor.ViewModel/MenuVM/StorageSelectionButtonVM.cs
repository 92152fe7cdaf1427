/*
 * Builds a menu button whose submenu holds New and Delete entries plus one entry for each stored
 * selection in the scene manager. The scene manager's ObjectsUpdated event keeps that list
 * current: added stored selections become buttons, removed ones are dropped, and RemoveAll clears
 * them. Each change is queued onto the UI dispatcher. _map links each stored selection to its
 * button, so renames and removals can find the button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;

namespace AlbeDor.ViewModel.MenuVM
{
    using UI = AlbeDor.UI.Strings.Resources;
    public class StorageSelectionButtonVM : RootButtonVM
    {
        /// <summary>
        /// The first three items are fixed: New, a separator and Delete. The buttons for stored
        /// selections are appended after them.
        /// </summary>
        private readonly ObservableCollection<BaseButtonVM> _subItems;
        private readonly ISelection _selection;
        private readonly SceneManager _logicalTree;

        private Dictionary<StoredSelection, BaseButtonVM> _map;

        public StorageSelectionButtonVM(string caption, ISelection selection, SceneManager logicalTree) : base(caption)
        {
            _logicalTree = logicalTree;
            _selection = selection;
            _map = new Dictionary<StoredSelection, BaseButtonVM>();
            _subItems = new ObservableCollection<BaseButtonVM>()
            {
                new ButtonVM(UI.ContextMenu_New, _ => AddNewGroup()),
                new SeparatorBaseButtonVM(),
                new ButtonVM(UI.ContextMenu_DeleteStorageSelection, new DeleteStorageSelectionCmd(_selection)),
            };

            _logicalTree.ObjectsUpdated += OnObjectsUpdated;

            // The execute action is empty, so only the can-execute check matters. The button is
            // enabled while the current selection holds at least one object that is not a
            // StoredSelection.
            Command = new RelayCommand(_ => { }, obj => _selection.Objects.Any(b => b is not StoredSelection));
        }

        public override ObservableCollection<BaseButtonVM> SubItems => _subItems;

        private void OnObjectsUpdated(object sender, UpdateObjectsEventArgs e)
        {
            // RemoveAll is handled before filtering, so it clears the menu even when the event
            // lists no stored selections.
            if (e.Action == InformAction.RemoveAll)
            {
                RemoveAllItemsFromMenu();
                return;
            }

            // Other scene objects in the event are ignored. When an event holds no stored
            // selection, the menu is left unchanged.
            var groups = e.Objects.OfType<StoredSelection>().ToList();

            if (!groups.Any())
                return;

            switch (e.Action)
            {
                case InformAction.Add:
                    AddItemsToMenu(groups);
                    break;
                case InformAction.Remove:
                    RemoveItemsFromMenu(groups);
                    break;
            }
        }

        private void AddItemsToMenu(List<StoredSelection> groups)
        {
            // The work is queued at background priority on the UI thread, so _map and _subItems
            // change after this handler returns. If the dispatcher is null, nothing is queued and
            // the menu stays unchanged.
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background, () =>
            {
                foreach (var gr in groups)
                {
                    var button = new ButtonVM(gr.Name,
                        _ => AddToGroup(gr),
                        _ => CanAddToGroup(gr));

                    _map[gr] = button;
                    _subItems.Add(button);
                    // The rename handler is subscribed only after the button is in _map, so
                    // OnNameChanged always finds an entry for the group.
                    gr.NameChanged += OnNameChanged;
                }
            });

        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            var gr = (StoredSelection)sender;
            // The button caption follows the group's current name. Unsubscribing on removal stops
            // renames from reaching groups that are no longer in _map.
            _map[gr].Caption = gr.Name;
        }

        private void RemoveItemsFromMenu(List<StoredSelection> groups)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background, () =>
            {
                foreach (var gr in groups)
                {
                    // Groups that have no button are skipped, so a repeated removal does nothing.
                    if (_map.TryGetValue(gr, out var button))
                    {
                        gr.NameChanged -= OnNameChanged;
                        var btn = button;
                        _subItems.Remove(btn);
                        _map.Remove(gr);
                    }
                }
            });

        }

        private void RemoveAllItemsFromMenu()
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background, () =>
            {
                // The loop walks the map from the last index to the first. It pairs Values and
                // Keys at the same index, which works because a dictionary lists both in the same
                // order. Each button is removed and its group unsubscribed, and then the map is
                // cleared.
                for (int i = _map.Count; i > 0; i--)
                {
                    _subItems.Remove(_map.Values.ElementAt(i - 1));
                    _map.Keys.ElementAt(i - 1).NameChanged -= OnNameChanged;
                }
                _map.Clear();
            });

        }

        private void AddToGroup(StoredSelection group)
        {
            var objects = _selection.TransformationObjects;
            // The selection's transform objects are passed to the history builder's ChangeGroup,
            // with an empty array as the second object list.
            HistoryCommandBuilder.Current
                .ChangeGroup(group, objects, Array.Empty<LCSceneObject>());
        }

        private bool CanAddToGroup(StoredSelection group)
        {
            var objects = _selection.TransformationObjects;
            // For example, with selection {A, B}, a group {A} is enabled but a group {A, B, C} is
            // not. An empty selection disables every group entry.
            return objects.Any() && !group.ContainsAll(objects);
        }

        private void AddNewGroup()
        {
            var objects = _selection.TransformationObjects;
            var newSelection = new StoredSelection();
            // The new StoredSelection is filled with the current transform objects before it is
            // registered. It is named only after registration, from the scene manager's GetNewName
            // with the base "Selection".
            newSelection.Change(objects, Array.Empty<LCSceneObject>());
            _logicalTree.RegisterObject(newSelection);
            newSelection.Name = _logicalTree.GetNewName("Selection");
            HistoryCommandBuilder.Current.AddSelectObjects([newSelection]);
        }
    }
}
