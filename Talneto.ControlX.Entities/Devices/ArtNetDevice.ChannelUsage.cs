/*
 * Records which channels of each universe have been set for one Art-Net endpoint, and lists this
 * machine's IPv4 addresses. SetChannel checks its indices, grows Universes so the requested index
 * exists, then flags the channel and stamps the time.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Net;
using System.Text.Json;

namespace Talneto.ControlX.Entities.Devices
{
    public class ArtNetDevice
    {
        public IPEndPoint EndPoint { get; set; }

        [JsonIgnore]
        public List<Universe> Universes = new List<Universe>();

        public class Universe
        {
            /// <summary>
            /// One flag per channel, indices 0 to 511; within this code flags are only ever set to
            /// true.
            /// </summary>
            public bool[] Channels = new bool[512];

            /// <summary>
            /// MinValue means no channel in this universe has been set yet.
            /// </summary>
            public DateTime LastUsageTime = DateTime.MinValue;
        }

        public void SetChannel(int universe, int channel)
        {
            if (universe < 0) throw new ArgumentOutOfRangeException("universe < 0");
            if (universe > short.MaxValue) throw new ArgumentOutOfRangeException("universe > 32767");
            if (channel < 0) throw new ArgumentOutOfRangeException("channel < 0");
            if (channel >= 512) throw new ArgumentOutOfRangeException("channel >= 512");

            // Example: with 2 universes and universe 4 requested, indices 2, 3 and 4 are appended.
            if (Universes.Count <= universe)
                for (int i = Universes.Count; i <= universe; i++)
                    Universes.Add(new Universe());

            var uni = Universes[universe];
            uni.Channels[channel] = true;
            uni.LastUsageTime = DateTime.Now;
        }

        /// <summary>
        /// Skips loopback interfaces and keeps only IPv4 unicast addresses, so the array may be
        /// empty.
        /// </summary>
        public IPAddress[] GetLocalAdapterIP()
        {
            var listIP = new List<IPAddress>();

            foreach (var item in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    continue;

                foreach (var ip in item.GetIPProperties().UnicastAddresses)
                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        listIP.Add(ip.Address);
            }

            return listIP.ToArray();
        }
    }
}
