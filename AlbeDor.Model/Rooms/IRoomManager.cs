/*
 * Tracks the application's current room and its view settings. These include viewport layout, fake
 * colours, light switches, signal level, grid visibility, first-pixel highlighting, and whether
 * commands are sent to devices. Each setting has a matching change event. RoomsInit receives the
 * mode analyzer and the project manager, ChangeRoom switches rooms by their Rooms value, and
 * GetRoom returns the Room object for a value.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Services.ProjectManager;

namespace AlbeDor.Model.Rooms
{
    public interface IRoomManager 
    {
        event Action ViewPortChanged;

        event RoomChangedDelegate RoomChanged;

        event Action UseFakeColorsChanged;

        event Action LightOnOffChanged;

        event Action<float> SignalLevelChanged;

        event Action SendCommandsToDevicesChanged;

        event Action LightSelectedChanged;

        event Action AmbientAndDirectionalLightOnOffChanged;

        event Action Grid3DVisibilityChanged;
        /// <summary>
        /// Событие сигнализирует об необходимости сделать первый пиксель платы LED-ленты в Scene
        /// </summary>
        event Action<bool> HighlightLampFirstPixelChanged;

        bool UseFakeColors { get; set; }

        ViewportsLayoutType ViewPort { get; set; }

        Room CurrentRoom { get; }

        Rooms CurrentRoomType { get; }

        Rooms[] AvailableRooms { get; set; }

        AmbientAndDirectionalLight AmbientAndDirectionalLightOnOff { get; set; }

        Light LightOnOff { get; set; }

        float SignalLevel { get; set; }

        bool SendCommandsToDevices { get; set; }

        bool OnlySelectedLuminariesAreOn { get; set; }

        bool Grid3DVisibility { get; set; }

        bool HighlightLampFirstPixel { get; set; }
        void ChangeRoom(Rooms room);

        Room GetRoom(Rooms room);

        void DeleteLayouts();

        void RoomsInit(IModeAnalyzer modeAnalyzer, IProjectManager projectManager);
    }

    /// <summary>
    /// Signature of RoomChanged; the handler receives the Room object, not the Rooms enum value.
    /// </summary>
    public delegate void RoomChangedDelegate(Room room);
}
