/*
 * Holds the REST endpoint settings at application level: an enable switch, an IP address and a
 * port. The constructor sets them to their defaults and then calls SubscriptionChanges.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.Model.Settings;

public class RESTSettings : BaseSetting
{
    public RESTSettings()
    {
        Location = SettingsLocation.Application;
        Enabled = new BoolParam(AlbeDor.UI.Strings.Resources.Enabled, nameof(Enabled));
        IpAddress = new StringParam(AlbeDor.UI.Strings.Resources.IpAddress, nameof(IpAddress));
        // The port is limited to 1..65535, so 0 falls outside the range; ToDefault sets 755.
        Port = new IntParam(AlbeDor.UI.Strings.Resources.Entity_AddressDevicePort, nameof(Port))
        {
            Minimum = 1,
            Maximum = 65535
        };
        List.AddRange(new UniParam[]
        {
            Enabled,
            IpAddress,
            Port,
        });
        ToDefault();
        SubscriptionChanges();
    }
    
    public BoolParam Enabled { get; }
    public StringParam IpAddress { get; }
    public IntParam Port { get; }

    public override void ToDefault()
    {
        // Off by default and bound to the loopback address 127.0.0.1.
        Enabled.Value = false;
        IpAddress.Value = "127.0.0.1";
        Port.Value = 755;
    }
}
