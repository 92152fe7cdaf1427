using System.Net;

namespace AlbeDor.Hardware.Data.LCContainers
{
    /// <summary>
    /// An Art-Net node: its universes go to IpEndPoint.
    /// </summary>
    public class LCArtNetDevice : LCDevice
    {
        public LCArtNetDevice(IPEndPoint ipEndPoint)
        {
            IpEndPoint = ipEndPoint;
        }

        public IPEndPoint IpEndPoint { get; }
    }
}
