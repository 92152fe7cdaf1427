/*
 * Builds an export row for one scenario by checking how many of the lamps it plays are addressed
 * on the network. The lamps come from every raster used by the scenario's raster-bearing entities,
 * and they are compared against all addressed lamps to rate network use as Empty, Partial or Full.
 * That rating then decides whether the row can be exported at all and whether DMX stream export is
 * offered. Turning export off also turns the DMX stream option off.
 */
using System;
using System.Linq;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Entities.Playing;

namespace AlbeDor.ViewModel.DialogWindows.ExportWindow
{
    public class ExportScenarioItemViewModel : ExportItemViewModel
    {
        private bool _asDmxStream;

        public bool AsDmxStream
        {
            get => _asDmxStream;
            set
            {
                if (_asDmxStream != value)
                {
                    _asDmxStream = value;
                    NotifyPropertyChanged(nameof(AsDmxStream));
                }
            }
        }
        /// <summary>
        /// Clears AsDmxStream when export is switched off, so the stream option is never left on
        /// for a scenario that is not exported.
        /// </summary>
        public override bool IsExport
        {
            get => _isExport;
            set
            {
                if (_isExport != value)
                {
                    _isExport = value;
                    NotifyPropertyChanged("IsExport");
                    if (!_isExport)
                    {
                        AsDmxStream = false;
                    }
                }
            }
        }
        public int GroupId
        {
            get => _groupId;
            set
            {
                if (_groupId != value)
                {
                    _groupId = value;
                    NotifyPropertyChanged(nameof(GroupId));
                }
            }
        }

        /// <summary>
        /// Starts at 1, and the constructor sets 1 again.
        /// </summary>
        private int _groupId = 1;
        public bool CanAsDmxStream { get; }
        public ScenarioUseNetState UseNetState { get; }
        public string Duration { get; }

        public ExportScenarioItemViewModel(Scenario scenario, IAddressingManager addressingManager)
        {
            {
                // Each raster is visited once and null rasters are skipped; the lamp ids from
                // their projections are then deduplicated, so a lamp shared by two rasters counts
                // once.
                var lamps = scenario.GetAllLCObjects<AlbeDor.Model.Entities.Playing.PlayingEntityWithRaster>()
                        .Select(x => x.Raster)
                        .Where(x => x != null)
                        .Distinct()
                        .SelectMany(p => p.Projection)
                        .Select(l => l.LampId)
                        .Distinct()
                        .ToHashSet();

                var lampsCount = lamps.Count;

                var allAddressedLampsIds = addressingManager.GetPrimitives<AlbeDor.Model.Entities.Addressing.LCAddressLamp>().Select(x => x.LampId).ToHashSet();

                // Stays Empty when the scenario has no lamps or none of them is addressed. For
                // lamps {1,2,3}: addressed {1,2,3,9} gives Full, addressed {2,5} gives Partial,
                // addressed {7} leaves Empty.
                UseNetState = ScenarioUseNetState.Empty;
                if (lampsCount != 0)
                {
                    if (lamps.All(x => allAddressedLampsIds.Contains(x)))
                    {
                        UseNetState = ScenarioUseNetState.Full;
                    }
                    else if (lamps.Any(x => allAddressedLampsIds.Contains(x)))
                    {
                        UseNetState = ScenarioUseNetState.Partial;
                    }
                }

            }

            this.Name = scenario.Name;
            // An Empty scenario ends up both unchecked and disabled; Partial and Full scenarios
            // start checked and enabled.
            IsExport = IsEnabled = !(UseNetState == ScenarioUseNetState.Empty);
            CanAsDmxStream = UseNetState == ScenarioUseNetState.Full;
            Progress = 0;
            // TotalTicks is read as milliseconds. For 65000 the format gives "00:01:05.0",
            // trimming zeros leaves "00:01:05.", and trimming the dot leaves "00:01:05"; for 1500
            // the text "00:00:01.5" is kept as is.
            Duration = TimeSpan.FromMilliseconds(scenario.TotalTicks).ToString(@"hh\:mm\:ss\.f").TrimEnd('0').TrimEnd('.');
            GroupId = 1;
        }
    }
}
