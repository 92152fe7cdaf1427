/*
 * Contract for placing lamps and other objects in the address space. It holds the address map and
 * the registered device map, and tracks the selected universe and devices. It adds and removes
 * objects, runs automatic addressing, and saves or loads addressing data with the project. It also
 * exposes licensing state, such as the licensed DMX count and demo mode, and looks up objects by
 * id or type. Listeners follow changes through the ObjectsUpdated, selection and license events.
 */
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Addressing.CreationParams;
using AlbeDor.Model.Interfaces.ExportProjects;
using AlbeDor.Model.Services.ExportProjects;
using AlbeDor.Model.Utils.CustomEventArgs;
using System.Diagnostics.CodeAnalysis;

namespace AlbeDor.Model.LT;

public interface IAddressingManager 
{
    event EventHandler<UpdateObjectsEventArgs> ObjectsUpdated;

    event Action SelectedUniverseObjectsChanged;

    event Action SelectedDeviceObjectsChanged;

    LCMap LcMap { get; set; }

    LCAddressRegisteredMap LCAddressRegisteredMap { get; set; }

    List<LCAddressObject> SelectedAddressDevices { get; set; }

    List<LCAddressObject> SelectedUniverseObjects { get; set; }

    LCAddressUniverse SelectedUniverse { get; }

    AddressingCreationParams AddressingCreationParams { get; set; }

    uint LicensedDmxCount { get; }

    bool LicenseKeyChanged { get; }

    bool IsDemoModeFinished { get; }

    bool IsDemoModeStarted { get; }

    event Action LicenseChanged;

    bool AreAllLampsNotAddressed(IEnumerable<LCLamp> lamps);

    /// <summary>
    /// Регистрация объектов с выбор места
    /// </summary>
    /// <param name="objects"></param>
    void AddObjects(params LCObject[] objects);

    /// <summary>
    /// Удаление объектов с выбор места
    /// </summary>
    /// <param name="objects"></param>
    void RemoveObjects(LCObject[] objects);

    /// <summary>
    /// Удаление всех объектов
    /// </summary>
    void RemoveAllObjects();

    void AutoAddressing(LCAddressUniverse selectedUniverse, AddressingCreationParams creationParams);

    /// <summary>
    /// Проверка на местоположения светильника
    /// </summary>
    /// <param name="lamp"></param>
    void FindLampAddress(LCLamp lamp);

    void RebuildLcMap(List<LCObject> addressObjects);

    void RegisterDeviceMap(LCAddressRegisteredMap lcAddressRegisteredMap, LCMap lcMap);

    int GetNextUniverse();

    bool UniverseUidExists(int uid);

    bool IsCurrentAddressMapLicensed();

    void ActivateDemoMode();

    void PingDevices();

    void Save(string projectPath, string projectName, bool autoSave = false);

    /// <summary>
    /// Loads addressing for the given lamps from the project folder. isNewFormat selects which
    /// project file layout is read, and the bool result reports whether loading succeeded.
    /// </summary>
    bool Load(string projectPath, List<LCLamp> lamps, bool isNewFormat);

    int GetNewCurrentId();

    /// <summary>
    /// Builds a name from a base name, optionally scoped to a parent id, and avoids any entry in
    /// blackList. addNumberForFirstElement decides whether even the first element gets a number
    /// suffix.
    /// </summary>
    string GetNewName(string name, int parentId = 0, IEnumerable<string> blackList = null, bool addNumberForFirstElement = true);

    LCObject GetLCObjectById(int id);

    List<LCObject> GetLcObjectsById(List<int> ids);

    /// <summary>
    /// The predicate overload requires a non-null filter. Both overloads return read-only
    /// collections of objects of type T.
    /// </summary>
    IReadOnlyCollection<T> GetPrimitives<T>([NotNull] Predicate<T> predicate) where T : LCObject;

    IReadOnlyCollection<T> GetPrimitives<T>() where T : LCObject;

    /// <summary>
    /// Lets callers check whether removal is allowed before passing the same objects to
    /// RemoveObjects.
    /// </summary>
    bool CanRemoveObjects(params LCObject[] objects);
}
