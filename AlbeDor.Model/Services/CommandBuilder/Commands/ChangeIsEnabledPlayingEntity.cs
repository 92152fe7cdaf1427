/*
 * Undoable command that sets whether a playing entity with a raster is enabled.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangeIsEnabledPlayingEntity : IAppCommand
    {
        private readonly bool _isEnabled;
        private readonly PlayingEntityWithRaster _item;

        public ChangeIsEnabledPlayingEntity(bool isEnabled)
        {
            _isEnabled = isEnabled;
        }

        public ChangeIsEnabledPlayingEntity(PlayingEntityWithRaster item, bool isEnabled)
        {
            DisplayName = UI.Strings.Resources.Cmd_ChangeScenarioItemIsEnabled;
            _item = item;
            _isEnabled = isEnabled;
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            _item.IsEnabled = _isEnabled;
        }

        public void Undo()
        {
            // Undo writes the opposite of the value given, not a stored earlier value. It restores
            // the earlier state only if Execute actually changed the flag.
            _item.IsEnabled = !_isEnabled;
        }
    }
}
