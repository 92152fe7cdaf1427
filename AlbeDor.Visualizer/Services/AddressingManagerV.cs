using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;

namespace AlbeDor.Visualizer.Services
{
    /// <summary>
    /// The visualizer's addressing: the project's addressing loads as in the editor and tells which
    /// universe feeds which lamps, but the visualizer shows the Art-Net DMX it receives and sends
    /// nothing to the devices, so the hardware gets no device map.
    /// </summary>
    public class AddressingManagerV : AddressingManager
    {
        public AddressingManagerV(HardwareManager hardwareManager, IColorsMap colorsMap, IVersionControlManagerEx versionControlManagerEx)
            : base(hardwareManager, colorsMap, versionControlManagerEx)
        {
        }

        public override void RegisterDeviceMap(LCAddressRegisteredMap lcAddressRegisteredMap, LCMap lcMap)
        {
            base.RegisterDeviceMap(lcAddressRegisteredMap, new LCMap());
        }
    }
}
