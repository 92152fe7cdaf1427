/*
 * Backs a menu entry whose content is a scenario player view model, rebuilt for each entity chosen
 * to play.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ScenarioPlayerMenuItemTemplate : BaseButtonVM
    {
        public ScenarioPlayerMenuItemTemplate(string caption, IScenarioPlayer scenarioPlayer) : base(caption)
        {
            _scenarioPlayer = scenarioPlayer;
            // No player view model exists until ChangeEntityToPlay is called.
            _itemsSource = null;
        }

        private ScenarioPlayerVM _itemsSource;

        private readonly IScenarioPlayer _scenarioPlayer;

        public ScenarioPlayerVM ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource != value)
                {
                    _itemsSource = value;
                    NotifyPropertyChanged(nameof(ItemsSource));
                }
            }
        }

        public void ChangeEntityToPlay(Model.Interfaces.IPlayingEntity entityToPlay)
        {
            // A null entity is replaced by a new Scenario, so this method always assigns a freshly
            // built view model to ItemsSource.
            entityToPlay ??= new Scenario();
            ItemsSource = new ScenarioPlayerVM(entityToPlay, _scenarioPlayer);
        }
    }
}
