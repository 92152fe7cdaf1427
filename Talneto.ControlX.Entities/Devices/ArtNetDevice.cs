/*
 * Describes a network device that holds a set of universes and keeps a parsed endpoint on port
 * 6454 in step with its address string. The address setter raises a change notification, and the
 * endpoint is left out of JSON, so it is rebuilt from the address through the setter when a device
 * is read back.
 */
using System.Net;
using System.Text.Json.Serialization;
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.Universes;

namespace Talneto.ControlX.Entities.Devices;

public class ArtNetDevice : BaseObject
{
    private string _ipAddress;

    public string IPAddress
    {
        get
        {
            return _ipAddress;
        }
        set
        {
            if (value != _ipAddress)
            {
                _ipAddress = value;
                // A value that fails to parse still becomes IPAddress, but RemoteEndPoint then
                // keeps the previous endpoint.
                try
                {
                    RemoteEndPoint = IPEndPoint.Parse($"{value}:{6454}");
                }
                catch
                {
                }

                OnPropertyChanged(nameof(IPAddress));
            }
        }
    }

    [JsonIgnore]
    public IPEndPoint RemoteEndPoint { get; private set; }

    public Universe[] Universes { get; set; } = [];

    public ArtNetDevice()
    {
        // Sets the field directly, so RemoteEndPoint is built here for the default address.
        _ipAddress = System.Net.IPAddress.Loopback.ToString();
        RemoteEndPoint = IPEndPoint.Parse($"{_ipAddress}:{6454}");
    }

    public override string ToString()
    {
        return $"{Id}, {Name}, {IPAddress}, {string.Join(',', Universes.Select(u => u?.UId.ToString() ?? "-"))}";
    }
}
