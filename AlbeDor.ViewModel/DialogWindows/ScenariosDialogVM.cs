/*
 * Lets the user choose which scenarios of a ScenarioManager are enabled. Each time the dialog
 * activates, it builds one item per available scenario with that scenario's current state. Every
 * item's IsEnabledChanged goes to one handler, which updates CheckEnabled on all items and
 * requeries the OK command. OK is allowed only while at least one item is enabled. It stores the
 * new and previous enabled lists in NewOldEnabledScenarios for the caller and closes with
 * DialogResult true, without changing the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.DialogWindows
{

    public class ScenariosDialogVM : BaseDialogViewModel, IScenariosDialogVM
    {
        /// <summary>
        /// IsEnabled raises only this item's own event, not PropertyChanged, and it fires even when
        /// the value is unchanged.
        /// </summary>
        public class EnableDisableScenarioItem : Notifier {
            public event Action IsEnabledChanged;
            public string Name { get; set; }
            public string DisplayName { get; set; } 
            private bool _isEnabled;
            private bool _checkEnabled;
            public bool IsEnabled {
                get => _isEnabled;
                set {
                    _isEnabled = value;
                    IsEnabledChanged?.Invoke();
                }
            }
            /// <summary>
            /// The dialog's handler sets this flag, and it is false only on the single remaining
            /// enabled item.
            /// </summary>
            public bool CheckEnabled {
                get => _checkEnabled;
                set{
                    _checkEnabled = value;
                    NotifyPropertyChanged("CheckEnabled");
                }
            }
        }

        readonly ScenarioManager _scenarioManager;
        private Command _okCommand;
        public ScenariosDialogVM(ScenarioManager scenarioManager) 
        {
            _scenarioManager = scenarioManager ?? throw new ArgumentNullException(nameof(scenarioManager));
            _okCommand = new Command(DoOk, CanDoOk);
        }

        public ICommand ApproveCommand => _okCommand;

        public List<EnableDisableScenarioItem> ScenarioItems { get; set; }

        /// <summary>
        /// Contains the first the list of the new scenario and the second on the previous one.
        /// </summary>
        public Tuple<IEnumerable<string>, IEnumerable<string>> NewOldEnabledScenarios { get; set; }

        /// <summary>
        /// Runs from Activate each time the dialog is shown; until then ScenarioItems is null and
        /// the OK command stays disabled.
        /// </summary>
        public void LoadScenarioItems() {
            ScenarioItems = new List<EnableDisableScenarioItem>();
            foreach(var item in _scenarioManager.AvailableScenarios) {
                // IsEnabled is set in the initializer before the handler is attached, so building
                // the list raises no events; the explicit call after the loop does the first
                // update. An empty scenario name is shown with the default label.
                var enableDisableScenarioItem = new EnableDisableScenarioItem {
                    Name = item,
                    DisplayName = string.IsNullOrEmpty(item) ? Resources.Default : item,
                    IsEnabled = _scenarioManager.EnabledScenarios.Contains(item)
                };
                enableDisableScenarioItem.IsEnabledChanged += EnableDisableScenarioItem_IsEnabledChanged;
                ScenarioItems.Add(enableDisableScenarioItem);
            }
            NotifyPropertyChanged(nameof(ScenarioItems));
            EnableDisableScenarioItem_IsEnabledChanged();
        }

        public override void Activate()
        {
            base.Activate();
            LoadScenarioItems();
        }

        public override void Deactivate()
        {
            if(ScenarioItems == null) return;
            // Detaching the handlers stops the old items from calling back once Activate has built
            // a fresh list.
            ScenarioItems.ForEach(x => x.IsEnabledChanged -= EnableDisableScenarioItem_IsEnabledChanged);
        }

        /// <summary>
        /// With two or more items enabled, every item gets CheckEnabled true. With exactly one,
        /// that item alone gets false. With none, CheckEnabled is left as it was. For example,
        /// enabling A and B and then unchecking B leaves A false and B true.
        /// </summary>
        private void EnableDisableScenarioItem_IsEnabledChanged()
        {
            var enabledItems = ScenarioItems.Where(x => x.IsEnabled);
            if(enabledItems.Count() > 1)
                ScenarioItems.ForEach(x => x.CheckEnabled = true);
            else if(enabledItems.Count() == 1) {
                ScenarioItems.ForEach(x => x.CheckEnabled = true);
                enabledItems.FirstOrDefault().CheckEnabled = false;
            }
            _okCommand.OnCanExecuteChanged();
        }

        private void DoOk()
        {
            if(ScenarioItems == null) return;
            var oldEnabledList = _scenarioManager.EnabledScenarios;
            // This is a deferred LINQ query, evaluated when the caller enumerates it, against the
            // items' IsEnabled values at that time.
            var newEnabledList = ScenarioItems.Where(z => z.IsEnabled).Select(z => z.Name);
            NewOldEnabledScenarios = Tuple.Create(newEnabledList, (IEnumerable<string>)oldEnabledList);
            DialogResult = true;
        }

        private bool CanDoOk(object obj) {
            if(ScenarioItems != null)
                return ScenarioItems.Any(z => z.IsEnabled);
            return false;

        }
    }
}
