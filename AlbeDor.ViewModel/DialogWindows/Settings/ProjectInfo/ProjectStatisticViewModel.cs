/*
 * Gathers a one-time snapshot of project statistics when the view model is constructed. It reads
 * mesh and triangle counts from the default scene's engine, counts universes and clusters, and
 * lists scenarios, lamp models, rasters and Art-Net devices as simple display rows. The properties
 * are plain auto-properties without change notification, so the view sees the values that were
 * filled in during construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Drawable;

namespace AlbeDor.ViewModel.DialogWindows.Settings.ProjectInfo
{
    public class ProjectStatisticViewModel : Notifier
    {
        private readonly SceneManager _sceneManager;
        private readonly RasterManager _rasterManager;
        private readonly IAddressingManager _addressingManager;
        private readonly ScenarioManager _scenarioManager;

        public int MeshesCount { get; set; }
        public int TrianglesCount { get; set; }
        public int UniversesCount { get; set; }

        public int ClustersCount { get; set; }
        public int LampsCount { get; set; }

        public ObservableCollection<StatisticItem> Scenarios { get; set; }
        public ObservableCollection<StatisticItem> Lamps { get; set; }
        public ObservableCollection<RasterStatisticItem> Rasters { get; set; }
        public ObservableCollection<DeviceStatisticItem> Devices { get; set; }

        public ProjectStatisticViewModel(ScenarioManager scenarioManager, IAddressingManager addressingManager, RasterManager rasterManager, ILogicalTreeService logicalTreeService)
        {
            _scenarioManager = scenarioManager;
            _addressingManager = addressingManager;
            _rasterManager = rasterManager;
            // The scene manager belongs to the default logical tree, and the engine statistics and
            // the lamp and cluster lists are read from it.
            _sceneManager = logicalTreeService.GetLogicalTree(AlbeDor.Model.LT.LogicalTreeType.Default);

            // Runs last, after all four managers are assigned, because the calculation reads each
            // of them.
            StatisticCalculate();
        }

        private void StatisticCalculate()
        {
            (MeshesCount, TrianglesCount) = _sceneManager.Engine.GetStatistic();
            // Universes come from the addressing manager, while clusters come from the scene's
            // logical tree.
            UniversesCount = _addressingManager.GetPrimitives<LCAddressUniverse>().Count;
            ClustersCount = _sceneManager.GetPrimitives<AlbeDor.Model.Entities.Nondrawable.Cluster.LCBaseCluster>().Count;

            //Scenarios
            Scenarios = new ObservableCollection<StatisticItem>(_scenarioManager.GetPrimitives<Scenario>().Select(x => new StatisticItem()
            {
                Name = x.Name,
                Duration = x.TotalTicks / 1000
            }));

            //Lamps
            var lamps = _sceneManager.GetPrimitives<LCLamp>();
            LampsCount = lamps.Count;
            // Lamps are grouped by their vendor lamp name, and the StatisticItem Duration field
            // holds the number of lamps in each group, so three lamps of one model give a single
            // row with Duration 3.
            Lamps = new ObservableCollection<StatisticItem>(lamps.GroupBy(x=>x.LampDescriptor.Vendor.LampName).Select(x => new StatisticItem()
            {
                Name = x.Key,
                Duration = x.Count()
            }));

            //Rasters
            Rasters = new ObservableCollection<RasterStatisticItem>(_rasterManager.GetPrimitives<Raster>().Select(r =>
                new RasterStatisticItem()
                {
                    Name = r.Name,
                    Size = $"[{r.DimensionX}:{r.DimensionY}]",
                    LampsCount = r.Projection.Count
                }));

            //External devices
            Devices = new ObservableCollection<DeviceStatisticItem>(_addressingManager.GetPrimitives<LCAddressDevice>().OfType<LCArtNetAddressDevice>().Select(d =>
                new DeviceStatisticItem()
                {
                    Name = d.Name,
                    IpAddress = d.IpAddress,
                    Universes = "[" + string.Join(',', d.Ports.Select(p => p.Universe is null ? "x" : p.Universe.UId.ToString())) + "]"
                }));
        }

        /// <summary>
        /// Returns false and raises nothing when the default equality comparer finds the values
        /// equal; otherwise it stores the value and notifies using the calling property's name.
        /// </summary>
        protected bool SetAndRaise<T>(ref T field, T value, [CallerMemberName] string prop = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            NotifyPropertiesChanged(prop);

            return true;
        }
    }

    /// <summary>
    /// Shared by the scenario list and the lamp list. For scenarios, Duration is TotalTicks divided
    /// by 1000 with integer division, so 65500 becomes 65 seconds; for lamps, it is a count.
    /// </summary>
    public class StatisticItem
    {
        public string Name { get; set; }
        public long Duration { get; set; }
    }

    /// <summary>
    /// Size is written as "[DimensionX:DimensionY]", for example "[16:8]", and LampsCount is the
    /// number of projection entries in the raster.
    /// </summary>
    public class RasterStatisticItem
    {
        public string Name { get; set; }
        public string Size { get; set; }

        public long LampsCount { get; set; }
    }

    /// <summary>
    /// Only Art-Net devices are listed. Universes shows each port's universe id in port order, with
    /// x for a port that has no universe, for example "[3,x,5]".
    /// </summary>
    public class DeviceStatisticItem
    {
        public string Name { get; set; }
        public string IpAddress { get; set; }
        public string Universes { get; set; }
    }
}
