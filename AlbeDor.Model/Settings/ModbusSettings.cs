/*
 * Holds the Modbus connection settings at application level: an on/off switch, IP address, port,
 * unit id and coils per group. The constructor registers them in List, resets them to defaults and
 * then calls SubscriptionChanges.
 */
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.Model.Settings;

public class ModbusSettings : BaseSetting
{
    public ModbusSettings()
    {
        Location = SettingsLocation.Application;
        Enabled = new BoolParam(AlbeDor.UI.Strings.Resources.Enabled, nameof(Enabled));
        // The unit id is limited to 0..247, and ToDefault sets 1.
        UnitId = new IntParam(AlbeDor.UI.Strings.Resources.UnitId, nameof(UnitId))
        {
            Minimum = 0,
            Maximum = 247
        };
        IpAddress = new StringParam(AlbeDor.UI.Strings.Resources.IpAddress, nameof(IpAddress));
        // Only a maximum of 65535 is set for the port here, and ToDefault sets 502.
        Port = new IntParam(AlbeDor.UI.Strings.Resources.Entity_AddressDevicePort, nameof(Port))
        {
            Maximum = 65535,
        };
        // Coils per group range from 5 to 100, and the default of 5 sits at the lower bound.
        CoilPerGroup = new IntParam(AlbeDor.UI.Strings.Resources.ModbusCoilPerGroup, nameof(CoilPerGroup))
        {
            Minimum = 5,
            Maximum = 100,
        };
        List.AddRange(new UniParam[]
        {
            Enabled,
            IpAddress,
            Port,
            UnitId,
            CoilPerGroup,
        });
        ToDefault();
        SubscriptionChanges();
    }
    
    public BoolParam Enabled { get; }
    public StringParam IpAddress { get; }
    public IntParam Port { get; }
    public IntParam UnitId { get; }
    public IntParam CoilPerGroup { get; }
    
    public override void ToDefault()
    {
        Enabled.Value = false;
        IpAddress.Value = "127.0.0.1";
        Port.Value = 502;
        CoilPerGroup.Value = 5;
        UnitId.Value = 1;
    }
}
