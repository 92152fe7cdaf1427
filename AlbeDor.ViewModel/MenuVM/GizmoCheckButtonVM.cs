/*
 * Toolbar toggle for one manipulation type. It is checked while the room state's type equals that
 * type and enabled according to the mode analyzer's result. A click sends either this type or None
 * through HistoryCommandBuilder, and the room state's change event then re-syncs IsChecked.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Utils;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Enums;
using System.Linq;
using AlbeDor.Model.Services.CommandBuilder;

namespace AlbeDor.ViewModel.MenuVM
{
    public class GizmoCheckButtonVM : CheckButtonVM
    {
        /// <summary>
        /// These fields are protected so subclasses can pass the same state and analyzer to their
        /// own history commands.
        /// </summary>
        protected readonly RoomState State;
        protected readonly IModeAnalyzer Analyzer;
        protected readonly ManipulationTypes ManipulationType;

        public GizmoCheckButtonVM(Room room, string caption, MainToolbarIcons icon, ManipulationTypes value) : base(caption, icon)
        {
            State = room.RoomState;
            Analyzer = room.ModeAnalyzer;
            ManipulationType = value;

            Value = ManipulationType;
            Command = new ViewModel.Base.RelayCommand(GizmoTypeChanged);
            UpdateIsChecked();
            
            // The button starts disabled until the analyzer first reports.
            IsEnabled = false;

            State.ManipTypeSelLevelChanged += OnRoomStateChanged;
            Analyzer.Changed += Analyzer_Changed;
        }

        protected virtual void GizmoTypeChanged(object obj)
        {
            var type = IsChecked ? ManipulationType : ManipulationTypes.None;
            HistoryCommandBuilder.Current.ChangeManipulationType(type, Analyzer, State);
        }

        private void OnRoomStateChanged(object sender, RoomStateChangedEventArgs e)
        {
            // Other room state changes, such as a selection level change alone, leave IsChecked
            // alone.
            if (e.ManipulationTypeChanged)
                UpdateIsChecked();
        }

        private void UpdateIsChecked()
        {
            IsChecked = State.ManipulationType == ManipulationType;
        }

        private void Analyzer_Changed(ModeAnalyzer.ModeAnalyseResult result)
        {
            // The result must hold an entry for this type, because First throws when no entry
            // matches.
            IsEnabled = result.ManipulationTypeEnabled.First(a => a.Key == ManipulationType).Value;
        }
    }
}
