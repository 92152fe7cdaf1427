/*
 * Wraps a scenario for selection lists and shows its name. Empty creates a placeholder that cannot
 * be selected, shows a fixed name and holds no scenario.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.Render
{
    public class ScenarioVM : Notifier
    {
        #region Fields

        Scenario _scenario;
        string _name;
        #endregion
        #region Constructor

        public ScenarioVM() { }
        public ScenarioVM(Scenario scenario)
        {
            _scenario = scenario ?? throw new ArgumentNullException(nameof(scenario));
            IsSelectable = true;
        }
        #endregion
        #region Properties

        public bool IsSelectable { get; private set; }

        /// <summary>
        /// Uses the wrapped scenario's name when there is one; only the placeholder falls back to
        /// the name stored here.
        /// </summary>
        public string Name
        {
            get
            {
                if(_scenario != null) return _scenario.Name;
                return _name;
            }
            private set
            {
                _name = value;
            }
        }
        public Scenario Value => _scenario;

        /// <summary>
        /// Each read creates a new instance, so two reads of Empty are never the same object.
        /// </summary>
        public static ScenarioVM Empty => new ScenarioVM { Name = "Empty", IsSelectable = false };
        #endregion
    }
}
