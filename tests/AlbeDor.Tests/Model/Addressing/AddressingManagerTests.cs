/*
 * Builds an addressing manager with one Art-Net device and one port that sends universe 3, then
 * adds lamps to that universe. The tests rebuild the channel map and read back where each lamp's
 * bytes land in the DMX buffer. They also save the project to a temporary folder and load it into
 * a second manager, and check that auto-addressing refuses layouts that do not fit a universe.
 * xUnit builds a new instance for each test, so every test starts from a fresh manager and set of
 * objects. Dispose removes the project folder if a test created it.
 */
using System.Net;
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Addressing.CreationParams;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Exceptions;
using AlbeDor.Model.Licensing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using Xunit;

namespace AlbeDor.Tests.Model.Addressing;

/// <summary>
/// The addressing manager over one Art-Net device whose port sends universe 3; the colours map the
/// map is registered with is a recording double (the real one needs the 3D scene).
/// </summary>
public class AddressingManagerTests : IDisposable
{
    /// <summary>
    /// The folder gets a random name under the temp path. Only the save test creates it, which is
    /// why Dispose first checks that it exists.
    /// </summary>
    private readonly string _projectFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly RecordingColorsMap _colorsMap = new();
    private readonly AddressingManager _manager;
    private readonly LCAddressUniverse _universe;
    private readonly LCAddressDevicePort _port;
    private readonly LCArtNetAddressDevice _device;

    public AddressingManagerTests()
    {
        _manager = CreateManager(_colorsMap);
        // The second constructor argument is the universe number 3 that the load test checks as
        // UId. The Id is drawn from the manager, like every other object's.
        _universe = new LCAddressUniverse(0, 3) { Id = _manager.GetNewCurrentId(), DmxSize = DmxSizeTypes.Dmx512 };
        // One device id is drawn and passed to both the port and the device. The shared number is
        // what ties the port to its device.
        int deviceId = _manager.GetNewCurrentId();
        _port = new LCAddressDevicePort(deviceId, 1, DmxSizeTypes.Dmx512) { Id = _manager.GetNewCurrentId(), Universe = _universe };
        _device = new LCArtNetAddressDevice(deviceId, 0, [_port]) { IpAddress = "127.0.0.1" };
        // The universe, device and port are registered together before any lamp is added.
        _manager.AddObjects(_universe, _device, _port);
    }

    public void Dispose()
    {
        if (Directory.Exists(_projectFolder))
        {
            Directory.Delete(_projectFolder, true);
        }
    }

    /// <summary>
    /// The loading manager is built the same way, so the saving and loading managers differ only in
    /// their colours map.
    /// </summary>
    private static AddressingManager CreateManager(IColorsMap colorsMap) =>
        new(new HardwareManager(new LicenseController(), new SettingsService()), colorsMap, new VersionControlManager());

    /// <summary>
    /// The lamp's parent is the universe's Id. Its footprint is pixels times colours, for example 4
    /// × 3 = 12 bytes in the save test.
    /// </summary>
    private LCAddressLamp AddLamp(int lampId, int address, int pixels, int colors)
    {
        var lamp = new LCAddressLamp(lampId, _universe.Id, address, pixels, colors) { Id = _manager.GetNewCurrentId() };
        _manager.AddObjects(lamp);
        return lamp;
    }

    [Fact]
    public void RebuildLcMap_LampsGetTheirChannelsInTheUniverseTheirDeviceSends()
    {
        AddLamp(100, 0, pixels: 3, colors: 3);
        AddLamp(101, 10, pixels: 1, colors: 3);

        // All objects are passed, the universe included, so both lamps are mapped.
        _manager.RebuildLcMap(_manager.GetPrimitives<LCObject>().ToList());

        // The colours map lays the lamps' colour bytes out back to back: 9 for the first lamp, 3
        // for the second.
        var registeredMap = _colorsMap.RegisteredMap;
        Assert.Same(_manager.LCAddressRegisteredMap, registeredMap);
        // 3 pixels × 3 colours for lamp 100 plus 1 × 3 for lamp 101 makes 12 bytes.
        Assert.Equal(12, registeredMap.ByteArraySize);
        // Lamp 101's bytes start right after lamp 100's nine.
        Assert.Equal(9, registeredMap.RegisteredLampsMap[101].ArrayIndex);

        // The device sends universe 3 to its address, each lamp's bytes at the lamp's address.
        var device = Assert.IsType<LCArtNetDevice>(Assert.Single(_manager.LcMap.Devices));
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 6454), device.IpEndPoint);
        // The colour bytes are 1 to 12, so each byte's position in the DMX buffer can be
        // identified.
        var colours = Enumerable.Range(1, 12).Select(x => (byte)x).ToArray();
        var dmx = device.Universes[3].GetBuffer(colours);
        // The universe is DMX512, so its buffer is 512 channels long whatever the number of colour
        // bytes.
        Assert.Equal(512, dmx.Length);
        Assert.Equal(colours[..9], dmx[..9]);
        // Lamp 100 fills channels 0 to 8 and lamp 101 starts at address 10, so channel 9 stays
        // zero.
        Assert.Equal(0, dmx[9]);
        // Lamp 101's three bytes, values 10 to 12, land at channels 10 to 12.
        Assert.Equal(colours[9..], dmx[10..13]);
    }

    [Fact]
    public void RebuildLcMap_LampsOfAUniverseNotGivenAreLeftOut()
    {
        AddLamp(100, 0, pixels: 3, colors: 3);

        // Only the device and port are given, not the universe, so the lamp in universe 3 is left
        // out. The device stays in the map but sends no universe.
        _manager.RebuildLcMap([_device, _port]);

        Assert.Equal(0, _colorsMap.RegisteredMap.ByteArraySize);
        Assert.Empty(Assert.Single(_manager.LcMap.Devices).Universes);
    }

    [Fact]
    public void SaveAndLoad_KeepPortsUniversesAndLampAddresses()
    {
        var addressLamp = AddLamp(100, 10, pixels: 4, colors: 3);
        addressLamp.IsReverse = true;
        Directory.CreateDirectory(_projectFolder);

        // Saving and then loading into a new manager round-trips the device, port, universe and
        // lamp addresses.
        _manager.Save(_projectFolder, "Project");
        var loaded = CreateManager(new RecordingColorsMap());
        var lamp = new LCLamp { Id = 100 };
        // The loaded address data is matched to the scene lamp by its Id 100 and written into that
        // lamp's AddressData.
        Assert.True(loaded.Load(_projectFolder, [lamp], true));

        var port = Assert.Single(loaded.GetPrimitives<LCAddressDevicePort>());
        Assert.Equal(3, port.Universe.UId);
        Assert.Same(port, Assert.Single(Assert.Single(loaded.GetPrimitives<LCArtNetAddressDevice>()).Ports));
        Assert.Equal("127.0.0.1", loaded.GetPrimitives<LCArtNetAddressDevice>().Single().IpAddress);
        Assert.Equal(10, lamp.AddressData.LampAddress);
        // 4 pixels × 3 colours gives the footprint of 12.
        Assert.Equal(12, lamp.AddressData.GetFootprint());
        Assert.True(lamp.AddressData.IsReverse);
        // The lamp's parent is the loaded universe's new Id, not an Id carried over from before
        // the save.
        Assert.Equal(port.Universe.Id, lamp.AddressData.ParentId);
    }

    /// <summary>
    /// Builds a 4-by-4 projection. Each tuple becomes one lamp with 3 colours, placed at a single
    /// grid point.
    /// </summary>
    private static AddressingCreationParams Projection(BaseOption option, params (int LampId, int Pixels, int X, int Y)[] lamps)
    {
        var creationParams = new AddressingCreationParams { CreationOption = option };
        creationParams.LampProjection.DimensionX = 4;
        creationParams.LampProjection.DimensionY = 4;
        creationParams.LampProjection.Projection = lamps.Select(x =>
        {
            var projection = new LampProjection(x.LampId, x.Pixels, 3);
            projection.AddPoint(new IntPoint(x.X, x.Y));
            return projection;
        }).ToList();
        return creationParams;
    }

    [Fact]
    public void AutoAddressing_RefusesALampLargerThanAUniverse()
    {
        // Lamp 101 needs 200 × 3 = 600 bytes, more than the 512 of a universe. The empty lamp list
        // afterwards shows that lamp 100 was not addressed either.
        var creationParams = Projection(new ContinuousAddressingOption { StartDmxAddress = 0, EndDmxAddress = 511 },
            (100, 10, 0, 0), (101, 200, 1, 0));

        Assert.Throws<AutoAddressingException>(() => _manager.AutoAddressing(_universe, creationParams));
        Assert.Empty(_manager.GetPrimitives<LCAddressLamp>());
    }

    [Fact]
    public void AutoAddressing_RefusesAStartAddressOutsideTheUniverse()
    {
        // Start address 512 lies past channel 511, the last channel of the 0–511 range used above.
        var creationParams = Projection(new ContinuousAddressingOption { StartDmxAddress = 512, EndDmxAddress = 600 },
            (100, 1, 0, 0));

        Assert.Throws<AutoAddressingException>(() => _manager.AutoAddressing(_universe, creationParams));
    }

    [Fact]
    public void AutoAddressing_ByRows_RefusesARowLargerThanAUniverse()
    {
        // MaxRowsCount is int.MaxValue, so the row count sets no limit. Both lamps lie at y 0 and
        // need 100 × 3 bytes each, 600 together, more than one universe holds.
        var creationParams = Projection(new MaxRowsAddressingOption { MaxRowsCount = int.MaxValue },
            (100, 100, 0, 0), (101, 100, 1, 0));

        Assert.Throws<AutoAddressingException>(() => _manager.AutoAddressing(_universe, creationParams));
    }
}
