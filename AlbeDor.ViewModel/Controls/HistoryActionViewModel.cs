/*
 * Presents either the undo stack or the redo stack of a HistoryManager as a clickable list of
 * HistoryActionVM items. The constructor picks the stack once, subscribes weakly to that stack's
 * change event and fills the list. Every change rebuilds the whole list on the UI dispatcher and
 * raises CommandCountChanged. Clicking an item replays Undo or Redo up to and including that item
 * while the scene engine is stopped. Selecting an item marks every item before it and clears every
 * item after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Services.History;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.ViewModel.Controls
{
    using UI = AlbeDor.UI.Strings;
    public class HistoryActionViewModel : BaseActionViewModel<object,object>
    {
        readonly HistoryManager _historyManager;
        readonly SceneManager _logicalTree;
        ObservableCollection<HistoryActionVM> _historyActions;
        /// <summary>
        /// Fixed at construction. It chooses the stack, the change event, the footer text and the
        /// replay direction for this instance.
        /// </summary>
        readonly bool _isUndoList;

        #region Get, Set
        public ObservableCollection<HistoryActionVM> HistoryActions
        {
            get
            {
                return _historyActions;
            }
            set
            {
                _historyActions = value;
                NotifyPropertyChanged(nameof(HistoryActions));
            }
        }
        public string Footer { get; private set; }
        public RelayCommand ItemClickCommand { get; set; }
        #endregion
        public event EventHandler CommandCountChanged;
        public HistoryActionViewModel(HistoryManager hm, SceneManager logicalTree, bool isUndoList, Action<object> action = null)
            : base(null, action)
        {
            if (hm == null)
                throw new ArgumentNullException("hm");
            _historyManager = hm;
            _logicalTree = logicalTree;
            ItemClickCommand = new RelayCommand(p => ItemClickCommandHandler(p));
            _historyActions = new ObservableCollection<HistoryActionVM>();
            _isUndoList = isUndoList;
            
            if(isUndoList)
            {
                Footer = UI.Resources.UndoActions;
                // The subscription is weak, so the manager's event does not keep this view model
                // alive.
                WeakEventManager<HistoryManager, EventArgs>.AddHandler(_historyManager, nameof(HistoryManager.UndoCommandsChanged), HistoryManager_CommandsChanged);
            }
            else
            {
                Footer = UI.Resources.RedoActions;
                WeakEventManager<HistoryManager, EventArgs>.AddHandler(_historyManager, nameof(HistoryManager.RedoCommandsChanged), HistoryManager_CommandsChanged);
            }
            // Invoke is synchronous, so the list is filled on the UI thread before the constructor
            // returns.
            Application.Current.Dispatcher.Invoke(UpdateHistoryActions);
        }

        ~HistoryActionViewModel()
        {
            Unsubscribe();
        }

        void HistoryManager_CommandsChanged(object sender, EventArgs e)
        {
            // The rebuild is marshalled to the dispatcher so the ObservableCollection changes on
            // the UI thread, whichever thread raised the event.
            Application.Current.Dispatcher.Invoke(UpdateHistoryActions);
        }

        void ItemClickCommandHandler(object o)
        {
            HistoryActionVM historyActionVM = o as HistoryActionVM;
            if(historyActionVM != null)
            {
                // The list follows the manager's stack order, so the item at position n needs n+1
                // steps. Clicking the third item (index 2) runs Undo or Redo three times. An item
                // not found gives -1, and no step runs.
                int index = _historyActions.IndexOf(historyActionVM);
                try
                {
                    // The engine stays stopped for the whole batch. It is restarted in finally
                    // even when an Undo or Redo throws.
                    _logicalTree.StopEngine();
                    for(int i = 0; i <= index; i++)
                    {
                        if(_isUndoList)
                            _historyManager.Undo();
                        else
                            _historyManager.Redo();
                    }
                }
                finally
                {
                    _logicalTree.StartEngine();
                }
            }
        }

        void UpdateHistoryActions()
        {
            // The list is rebuilt from scratch, so the existing item objects and their selection
            // state are discarded.
            _historyActions.Clear();
            IEnumerable<IAppCommand> list = _isUndoList ? _historyManager.UndoCommands : _historyManager.RedoCommands;
            foreach(var command in list)
                _historyActions.Add(new HistoryActionVM(command, HistoryActionItemSelectionChanged));
            // This is raised after the list holds the new items, so listeners can read
            // HistoryActions directly.
            CommandCountChanged?.Invoke(this, EventArgs.Empty);
        }

        void HistoryActionItemSelectionChanged(HistoryActionVM historyActionVM)
        {
            // Example with five items: selecting index 2 selects 0 and 1 and clears 3 and 4.
            // Clearing index 2 sets it back to selected and clears 3 and 4, leaving 0 and 1 as
            // they were.
            int index = _historyActions.IndexOf(historyActionVM);
            if(index >= 0)
            {
                if(historyActionVM.IsSelected)
                {
                    for(int i = 0; i < index; i++)
                        _historyActions[i].SetSelected(true);
                }
                else
                {
                    _historyActions[index].SetSelected(true);
                }
                for(int i = _historyActions.Count - 1; i > index; i--)
                    _historyActions[i].SetSelected(false);
            }
        }
        /// <summary>
        /// Removes the handler from both events, since either one may have been attached.
        /// </summary>
        void Unsubscribe()
        {
            _historyManager.UndoCommandsChanged -= HistoryManager_CommandsChanged;
            _historyManager.RedoCommandsChanged -= HistoryManager_CommandsChanged;
        }
    }
}
