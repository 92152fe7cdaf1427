/*
 * Turns edits to lamps, clusters, layers, rasters, scenarios, effects, addressing, documentation
 * pages, schedules and the selection into command objects, and executes every one through a single
 * gate, PrepareExecute, on the current room's History. Outside a container a command is executed
 * and recorded on the undo stack as HistoryOn decides. Inside a container opened with
 * OpenContainer each command is executed, then buffered, and merged into the previous buffered
 * command when that command's Union accepts it; CloseContainer then wraps the buffer, in execution
 * order, into one undo entry. Compound operations such as grouping, pasting, removal and timeline
 * edits issue several commands inside a container so that one undo reverts them together. Many of
 * them open a container only when none is open, so they join an outer one. Init has to supply the
 * managers before any method that uses them runs, and a flag rejects new commands while another is
 * executing.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;
using Quaternion = System.Numerics.Quaternion;
using Transits = AlbeDor.Model.Entities.Playing.Effects.Transit;
using Vector3 = System.Numerics.Vector3;

using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.Model.Services.CommandBuilder.Commands.ShaderEffectCommands;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.Serialization;
using NLog;

namespace AlbeDor.Model.Services.CommandBuilder;
using Helper = AlbeDor.Global.Helper;

public class HistoryCommandBuilder
{
    /// <summary>
    /// Backing field for Current. It stays null until Current is first read or something is
    /// assigned to it.
    /// </summary>
    private static HistoryCommandBuilder? _current;

    /// <summary>
    /// Receive command for execute
    /// </summary>
    public static HistoryCommandBuilder Current
    {
        // Creates the shared builder on first read when nothing has been assigned. A builder
        // created here still needs Init before it can route commands, because its manager fields
        // are unset.
        get => _current ??= new HistoryCommandBuilder();
        // Replaces the shared instance. Callers that read Current afterwards get the assigned
        // builder together with its own container and re-entrancy state.
        set => _current = value;
    }

    /// <summary>
    /// Passed to History.Execute as the undo-stack flag for commands run outside a container, and
    /// checked by CloseContainer before it records a container. With it false, commands still
    /// change the model but leave no undo entry.
    /// </summary>
    public bool HistoryOn { get; set; } = true;

    /// <summary>
    /// A plain flag, not a counter. A second OpenContainer has no further effect, and the first
    /// CloseContainer ends the container. For this reason compound methods note whether a container
    /// was already open and close it only if they opened it themselves.
    /// </summary>
    private bool _isCommandsContainerOpened;
    /// <summary>
    /// Commands already executed inside the open container. The top of the stack is the latest one,
    /// which PrepareExecute offers the next command to through Union. CloseContainer reverses the
    /// stack to recover execution order.
    /// </summary>
    private readonly Stack<IAppCommand> _commandsInContainer = new();

    /// <summary>
    /// Set for the duration of a History.Execute call in PrepareExecute. While it is set, any
    /// further command built by this class, for example from a handler reacting to the running
    /// command, is dropped rather than nested.
    /// </summary>
    private bool _isCommandExecuting;

    /// <summary>
    /// The manager fields are declared with null! and are assigned only in Init. Any method that
    /// reaches one of them before Init dereferences null.
    /// </summary>
    private SceneManager _sceneManager = null!;
    private RasterManager _rasterManager = null!;
    private IAddressingManager _addressingManager = null!;
    private DocumentationManager _documentationManager = null!;
    /// <summary>
    /// Nullable because Init accepts a null schedule manager. Every schedule method that builds a
    /// command returns early when it is null.
    /// </summary>
    private ScheduleManager? _scheduleManager;
    private ILayerManager _layerManager = null!;
    private IEffectFactory _effectFactory = null!;
    private ScenarioManager _scenarioManager = null!;
    private ISelection _selection = null!;
    private IRoomManager _roomManager = null!;

    /// <summary>
    /// Logger for the debug messages written when an effect cannot be swapped.
    /// </summary>
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Creates an empty builder. All collaborators arrive later through Init, so the constructor
    /// leaves the builder unusable on its own.
    /// </summary>
    public HistoryCommandBuilder()
    {
    }

    /// <summary>
    /// Stores the collaborators without checking them for null. The scene manager arrives through
    /// the parameter named logicalTree. The project manager parameter is accepted but not stored.
    /// </summary>
    public void Init(
        ISelection selection,
        IProjectManager projectManager,
        ILayerManager layerManager,
        ScenarioManager scenarioManager,
        RasterManager rasterManager,
        IAddressingManager addressingManager,
        DocumentationManager documentationManager,
        ScheduleManager? scheduleManager,
        IEffectFactory effectFactory,
        SceneManager logicalTree,
        IRoomManager roomManager)
    {
        _selection = selection;
        _layerManager = layerManager;
        _scenarioManager = scenarioManager;
        _addressingManager = addressingManager;
        _documentationManager = documentationManager;
        _rasterManager = rasterManager;
        _effectFactory = effectFactory;
        _sceneManager = logicalTree;
        _roomManager = roomManager;
        _scheduleManager = scheduleManager;
    }

    #region Undoable/Redoable methods
    /// <summary>
    /// Only raises the flag. The stack is left untouched, so commands buffered in an earlier
    /// container that was never closed would be included in the next one.
    /// </summary>
    public void OpenContainer() => _isCommandsContainerOpened = true;

    /// <summary>
    /// Ends the container and records it as one undo entry. The commands inside it already ran in
    /// PrepareExecute, so the container is only bookkeeping for undo and redo. isGroupable chooses
    /// CommandsContainerGroupable over CommandsContainer, and containerName becomes the entry's
    /// display name.
    /// </summary>
    public void CloseContainer(string? containerName = null, bool isUndoableCommand = true, bool isGroupable = true)
    {
        // A call without an open container does nothing, so an unmatched CloseContainer is
        // harmless.
        if (_isCommandsContainerOpened)
        {
            // The flag is cleared before the container is built. Any command created from here on
            // runs outside the container.
            _isCommandsContainerOpened = false;

            // Nothing was buffered, so no undo entry is added. The stack is already empty, which
            // is why the early return skips Clear.
            if (!_commandsInContainer.Any())
                return;

            // Enumerating a Stack yields the newest item first, and Reverse turns that back into
            // push order. For example, A then B then C pushed gives the array [A, B, C], which
            // matches the order they ran.
            var container = isGroupable
                ? new CommandsContainerGroupable(containerName, _commandsInContainer.Reverse().ToArray())
                : new CommandsContainer(containerName, _commandsInContainer.Reverse().ToArray());

            // When isUndoableCommand or HistoryOn is false, the buffered commands keep their
            // effect but get no undo entry.
            if (isUndoableCommand && HistoryOn)
                _roomManager.CurrentRoom.History.AddCommandToUndo(container);

            // Empties the buffer so that the next container starts fresh.
            _commandsInContainer.Clear();
        }
    }

    #endregion

    #region Attributes
    /// <summary>
    /// A null lamp produces no command. A single lamp goes through the same ChangeLampBrightness
    /// command as the multi-lamp method, wrapped in a one-element collection.
    /// </summary>
    public void ChangeLampBrightness(LCLamp lamp, float newBrightness, IColorsMap colorsMap)
    {
        if (lamp == null)
        {
            return;
        }
        var command = new ChangeLampBrightness(
            newBrightness,
            colorsMap,
            [lamp]);

        PrepareExecute(command);
    }
    /// <summary>
    /// Builds a command from the given room state and runs it like any other edit.
    /// </summary>
    public void ChangeIsolateState(RoomState roomState)
    {
        IAppCommand command = new ChangeIsolateState(roomState);

        PrepareExecute(command);
    }
    /// <summary>
    /// Same command as the single-lamp overload. The lamp array is passed as is, so an empty call
    /// still reaches PrepareExecute, where the command's IsCorrect decides whether it runs.
    /// </summary>
    public void ChangeSelectedLampsBrightness(float newBrightness, IColorsMap colorsMap, params LCLamp[] lamps)
    {
        var command = new ChangeLampBrightness(
                newBrightness,
                colorsMap,
                lamps);

        PrepareExecute(command);
    }
    /// <summary>
    /// Sets a new default colour on the given lamps through one command, with the colour map passed
    /// alongside.
    /// </summary>
    public void UpdateDefaultLampColor(CompositeColor newColor, IColorsMap colorsMap, params LCLamp[] lamps)
    {
        var command = new UpdateDefaultLampColor(newColor, colorsMap, lamps);

        PrepareExecute(command);
    }
    /// <summary>
    /// Switches all listed lamps on or off in one command, so a single undo restores every one of
    /// them.
    /// </summary>
    public void SwitchLampsOnOff(IColorsMap colorsMap, List<LCLamp> lamps, bool isOn)
    {
        var command = new SwitchLampsOnOff(colorsMap, lamps, isOn);

        PrepareExecute(command);
    }
    /// <summary>
    /// Note the argument order: the command takes the scene manager, then the lamps, then the
    /// influence value.
    /// </summary>
    public void ChangeLampMaxInfluence(float maxInfluence, List<LCLamp> lamps)
    {
        var command = new ChangeLampInfluence(_sceneManager, lamps, maxInfluence);

        PrepareExecute(command);
    }
    /// <summary>
    /// Like ChangeLampMaxInfluence, this hands the scene manager to the command together with the
    /// lamps and the new flag.
    /// </summary>
    public void OnOffLampCastShadow(bool castShadow, List<LCLamp> lamps)
    {

        var command = new OnOffLampCastShadow(_sceneManager, lamps, castShadow);

        PrepareExecute(command);
    }

    /// <summary>
    /// No null check here. The lamp goes straight into the command.
    /// </summary>
    public void ChangeCustomLampFlux(LCCustomDirectViewLamp lamp, float newFlux)
    {
        var command = new ChangeCustomLampFlux(lamp, newFlux);

        PrepareExecute(command);
    }

    /// <summary>
    /// A null transition is ignored. ChangeEffectDuration calls this for the transition between an
    /// edited effect and the one after it.
    /// </summary>
    public void ChangeIntersectionPointInTransition(Transition? transition, long newIntersectionPoint)
    {
        if (transition == null)
        {
            return;
        }
        var command = new ChangeIntersectionPointInTransition(transition, newIntersectionPoint);

        PrepareExecute(command);
    }

    /// <summary>
    /// Builds one command that both adds and removes members of a typed group. T is the member type
    /// and V the group type.
    /// </summary>
    public void ChangeGroup<T, V>(V group, IEnumerable<T> add, IEnumerable<T> remove)
        where T : LCObject
        where V : LCGroup<T>
    {
        var command = new ChangeGroup<T>(group, add, remove, "");

        PrepareExecute(command);
    }

    /// <summary>
    /// Предоставление возможности перемещения объектов сцены в импортированном дереве
    /// </summary>
    /// <param name="layeredObjects">Объекты, перемещение которых стало возможным</param>
    /// <param name="isLockFeatureEnabled">Флаг как определяется возможность перемещения</param>
    private void ChangeLockFeatureEnabled(List<LCLayeredObject> layeredObjects, bool isLockFeatureEnabled)
    {
        var command = new ChangeLockFeature(_sceneManager, layeredObjects, isLockFeatureEnabled);

        PrepareExecute(command);
    }

    /// <summary>
    /// Смена наименования объекта
    /// </summary>
    /// <param name="lcObject">Изменяемый объект</param>
    /// <param name="newName">Новое имя</param>
    public void ChangeName(LCObject? lcObject, string newName)
    {
        if (lcObject == null)
        {
            return;
        }
        IAppCommand command;
        if (lcObject is Scenario scenario)
        {
            command = new ChangeScenarioName(_scenarioManager, scenario, newName);
        }
        else
        {
            command = new ChangeName(lcObject, newName);
        }

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить интервал между экземплярами кластера
    /// </summary>
    /// <param name="cluster">Изменяемый кластер</param>
    /// <param name="newStep">Новый интервал</param>
    public void ClusterStepChanged(LCBaseCluster? cluster, Vector3 newStep)
    {
        if (cluster == null)
        {
            return;
        }
        var command = new ClusterStepChanged(_selection, cluster, newStep);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить большую полуось кластера
    /// </summary>
    /// <param name="radialCluster">Изменяемый кластер</param>
    /// <param name="bigSemiAxis">Новая большая полуось</param>
    public void OnClusterBigSemiAxisChanged(LCRadialCluster? radialCluster, double bigSemiAxis)
    {
        if (radialCluster == null)
        {
            return;
        }
        var command = new ClusterBigSemiAxisChanged(_selection, radialCluster, bigSemiAxis);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить малую полуось кластера
    /// </summary>
    /// <param name="radialCluster">Изменяемый кластер</param>
    /// <param name="smallSemiAxis">Новая малая полуось</param>
    public void OnClusterSmallSemiAxisChanged(LCRadialCluster? radialCluster, double smallSemiAxis)
    {
        if (radialCluster == null)
        {
            return;
        }
        var command = new ClusterSmallSemiAxisChanged(_selection, radialCluster, smallSemiAxis);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить начальный угол в кластере
    /// </summary>
    /// <param name="radialCluster">Изменяемый кластер</param>
    /// <param name="startAngle">Новый начальный угол</param>
    public void OnClusterStartAngleChanged(LCRadialCluster? radialCluster, float startAngle)
    {
        if (radialCluster == null)
        {
            return;
        }
        var command = new StartAngleChanged(_selection, radialCluster, startAngle);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить угол распространения в кластере
    /// </summary>
    /// <param name="radialCluster">Изменяемый кластер</param>
    /// <param name="sweepAngle">Новый угол распространения</param>
    public void OnClusterSweepAngleChanged(LCRadialCluster? radialCluster, float sweepAngle)
    {
        if (radialCluster == null)
        {
            return;
        }
        var command = new SweepAngleChanged(_selection, radialCluster, sweepAngle);

        PrepareExecute(command);
    }
    #endregion

    #region Effects
    /// <summary>
    /// A null effect is ignored. Otherwise the new background colour becomes one undoable command.
    /// </summary>
    public void ChangeStaticColorEffect(StaticColor? effect, CompositeColor backgroundColor)
    {
        if (effect == null)
        {
            return;
        }
        var command = new StaticColorEffectChanged(effect, backgroundColor);

        PrepareExecute(command);
    }
    #endregion

    #region AddObjects

    /// <summary>
    /// The same AddObjects command class is used for scene, scenario, raster and documentation
    /// objects. Only the manager passed in differs, and it decides which registry receives the
    /// objects.
    /// </summary>
    public void AddSceneObjects(params LCObject[] sceneObjects)
    {
        var command = new AddObjects(_sceneManager, sceneObjects);

        PrepareExecute(command);
    }

    /// <summary>
    /// Registers scenario-side objects such as effects and cloned units. AddEffect and
    /// AddEntitiesToTask call this after inserting into a sequence.
    /// </summary>
    public void AddScenarioObjects(params LCObject[] scenarioObjects)
    {
        var command = new AddObjects(_scenarioManager, scenarioObjects);

        PrepareExecute(command);
    }

    /// <summary>
    /// Rasters go to the raster manager. The array is passed without a null or empty check.
    /// </summary>
    public void AddRasters(LCObject[] rasters)
    {
        var command = new AddObjects(_rasterManager, rasters);

        PrepareExecute(command);
    }

    /// <summary>
    /// The sequence is materialised into an array before the command is built, so a lazy query is
    /// evaluated once, at this point. The description text goes with the command.
    /// </summary>
    public void AddAddressingObjects(IEnumerable<LCObject> addressingObjects, string actionDescription)
    {
        var command = new AddAddressingObjects(_sceneManager, _addressingManager, addressingObjects.ToArray(),
            actionDescription);

        PrepareExecute(command);
    }

    /// <summary>
    /// Looks up the universe whose UId matches and whose DmxSize equals the port's. When none
    /// matches, FirstOrDefault yields null, the same value ChangeAddressPortDmxSize passes when it
    /// clears a port's universe.
    /// </summary>
    public void SetUniverseToPort(int universeUid, LCAddressDevicePort addressDevicePort)
    {
        var newUniverse = _addressingManager.GetPrimitives<LCAddressUniverse>(x => x.UId == universeUid && x.DmxSize == addressDevicePort.DmxSize).FirstOrDefault();
        var command = new SetUniverseToPort(addressDevicePort, newUniverse);

        PrepareExecute(command);
    }

    /// <summary>
    /// Changes the port's DMX size and then clears its universe assignment, both inside a container
    /// so that the pair forms one undo entry.
    /// </summary>
    public void ChangeAddressPortDmxSize(LCAddressDevicePort addressDevicePort, DmxSizeTypes dmxSize)
    {
        if (!_isCommandsContainerOpened)
        {
            OpenContainer();
        }

        try
        {
            // The size changes first. The clearing command that follows is then built against the
            // port with its new size.
            var changeCommand = new ChangePortDmxSize(addressDevicePort, dmxSize);
            PrepareExecute(changeCommand);

            var setCommand = new SetUniverseToPort(addressDevicePort, null);
            PrepareExecute(setCommand);
        }
        finally
        {
            // The finally block makes sure the container is closed even if building or executing
            // either command throws.
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// The universe may be null. It goes to the command together with the lamp and the new address,
    /// in that order.
    /// </summary>
    public void ChangeLampAddress(LCAddressUniverse? universe, int newAddress, LCAddressLamp lamp)
    {
        var command = new ChangeLampAddress(universe, lamp, newAddress);

        PrepareExecute(command);
    }

    /// <summary>
    /// The array element type is nullable, and elements are passed on unchecked.
    /// </summary>
    public void AddDocumentationObjects(LCObject?[] documentationObjects)
    {
        var command = new AddObjects(_documentationManager, documentationObjects);

        PrepareExecute(command);
    }

    /// <summary>
    /// With params IEnumerable, callers can pass single objects or a ready sequence. The list is
    /// materialised once before the command is built.
    /// </summary>
    public void AddLayeredObjects(Layer layer, params IEnumerable<LCLayeredObject> so)
    {
        List<LCLayeredObject> layeredObjects = so.ToList();
        var command = new AddLayeredObjects(layer, layeredObjects, _sceneManager, _layerManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// All given layers are handed to one MergeLayers command together with the layer and scene
    /// managers.
    /// </summary>
    public void MergeLayers(List<Layer> layers)
    {
        var command = new MergeLayers(layers, _layerManager, _sceneManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// Adds the objects to the scene and then makes them the whole selection. The second step uses
    /// SelectionOption.New because useSceneSelectionOption is false. When no container was open,
    /// both steps become one undo entry; otherwise they join the caller's container.
    /// </summary>
    public void AddSelectObjects(params LCObject[] items)
    {
        var isContainerOpened = _isCommandsContainerOpened;

        if (!isContainerOpened)
            OpenContainer();

        AddSceneObjects(items);
        SelectObjects(items, useSceneSelectionOption: false);

        if (!isContainerOpened)
            CloseContainer(isUndoableCommand: true, isGroupable: true);
    }

    /// <summary>
    /// A null entity is ignored. The enabled flag change is recorded as its own command.
    /// </summary>
    public void ChangeIsEnabledPlayingEntity(PlayingEntityWithRaster? item, bool isEnabled)
    {
        if (item == null)
        {
            return;
        }

        var command = new ChangeIsEnabledPlayingEntity(item, isEnabled);
        PrepareExecute(command);
    }

    /// <summary>
    /// Like the other raster-related setters here, a null entity produces no command.
    /// </summary>
    public void ChangeFlagUseParentRaster(PlayingEntityWithRaster? item, bool newFlag)
    {
        if (item == null)
        {
            return;
        }

        var command = new ChangeFlagUseParentRaster(item, newFlag);

        PrepareExecute(command);
    }

    /// <summary>
    /// The new raster may be null and is passed on as given.
    /// </summary>
    public void ChangeSelectedRaster(PlayingEntityWithRaster? item, Raster? newRaster)
    {
        if (item == null)
        {
            return;
        }

        var command = new ChangeSelectedRaster(item, newRaster);

        PrepareExecute(command);
    }

    /// <summary>
    /// Builds the task before any command runs: the parent is set, the id comes from the scenario
    /// manager's counter, and the name is generated against the scenario's id. Adding the task and
    /// selecting it then share one container.
    /// </summary>
    public void AddScenarioTask(Scenario? scenario)
    {
        if (scenario == null)
        {
            return;
        }

        ScenarioTask task = new ScenarioTask
        {
            Parent = scenario,
            Id = _scenarioManager.GetNewCurrentId(),
            Name = _scenarioManager.GetNewName("", scenario.Id)
        };

        var isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }

        AddScenarioTaskCommand(scenario, task);

        // Selecting the new task replaces the selection, so the task is selected right after it is
        // created.
        SelectObjects(new[] { task }, useSceneSelectionOption: false);
        if (!isContainerOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// A null raster is ignored. The angle is an int, passed as given.
    /// </summary>
    public void RasterChangeAngle(Raster? raster, int newAngle)
    {
        if (raster == null)
        {
            return;
        }

        var command = new ChangeRastersAngle(raster, newAngle);

        PrepareExecute(command);
    }

    /// <summary>
    /// One command per flip axis, so flipping both axes gives two undo steps unless a container is
    /// open.
    /// </summary>
    public void RasterChangeFlipVertical(Raster? raster, bool newIsFlipVertical)
    {
        if (raster == null)
        {
            return;
        }

        var command = new ChangeRasterFlipVertical(raster, newIsFlipVertical);

        PrepareExecute(command);
    }

    /// <summary>
    /// Mirrors RasterChangeFlipVertical for the horizontal axis.
    /// </summary>
    public void RasterChangeFlipHorizontal(Raster? raster, bool newFlipHorizontal)
    {
        if (raster == null)
        {
            return;
        }

        var command = new ChangeRasterFlipHorizontal(raster, newFlipHorizontal);

        PrepareExecute(command);
    }

    /// <summary>
    /// Sorts a mixed set of objects by kind and removes each kind through its own command, all in
    /// one container. Every stage also drops the handled objects, and where relevant their
    /// descendants, from the remaining list, so no object gets a second removal command from a
    /// later stage. Whatever is left is removed through the scene manager.
    /// </summary>
    public void RemoveObjects(IEnumerable<LCObject>? elementsToRemove)
    {
        if (elementsToRemove == null)
        {
            return;
        }
        // Materialised so that the many OfType and Except passes below work on one fixed snapshot.
        elementsToRemove = elementsToRemove.ToList();
        if (!elementsToRemove.Any())
        {
            return;
        }
        var isContainerOpened = _isCommandsContainerOpened;

        if (!isContainerOpened)
            OpenContainer();

        // Layers are excluded from further stages even when RemoveLayer leaves them in place,
        // because they are default or still have instances.
        var layers = elementsToRemove.OfType<Layer>().ToList();
        layers.ForEach(layer => RemoveLayer(layer));
        elementsToRemove = elementsToRemove.Except(layers).ToList();

        // Scene objects are removed with raster and addressing cleanup enabled. RemoveSceneObjects
        // itself adds their descendants.
        var sceneObjects = elementsToRemove.OfType<LCSceneObject>().ToList();
        RemoveSceneObjects(sceneObjects, true);
        elementsToRemove = elementsToRemove.Except(sceneObjects).ToList();

        var rasters = elementsToRemove.OfType<Raster>().ToList();
        rasters.ForEach(raster => RemoveRaster(raster));
        elementsToRemove = elementsToRemove.Except(rasters).ToList();

        // scenarios
        var scenarios = elementsToRemove.OfType<Scenario>().ToList();
        // Removing a scenario also covers everything beneath it. For example, selecting scenario S
        // and one of its tasks T removes only S here, because T counts among S's descendants and
        // is excepted before the task stage.
        scenarios.ForEach(scenario => RemoveScenario(scenario));

        var children = scenarios.SelectMany(a => a.GetAllChildren<LCObject>());
        elementsToRemove = elementsToRemove.Except(scenarios).Except(children).ToList();

        // tasks
        var scenarioTasks = elementsToRemove.OfType<ScenarioTask>().ToList();
        RemoveScenarioTasks(scenarioTasks);
        children = scenarioTasks.SelectMany(a => a.GetAllChildren<LCObject>());
        elementsToRemove = elementsToRemove.Except(scenarioTasks).Except(children).ToList();


        // Transitions are split by parent. Those under a ScenarioTask go with the units, those
        // under a Track go with the effects, and any others remain for the final generic removal.
        var transitions = elementsToRemove.OfType<Transition>().ToList();

        //Units
        var units = elementsToRemove.OfType<Unit>().ToList();
        var removeTransitionsInTasks = transitions.Where(a => a.Parent is ScenarioTask).ToList();
        // Units and task-level transitions are removed together through the scenario manager. The
        // call is skipped only when both lists are empty.
        RemoveChildrenInSequence<Unit, ScenarioTask>(units, removeTransitionsInTasks);

        children = units.SelectMany(a => a.GetAllChildren<LCObject>());
        elementsToRemove = elementsToRemove.Except(units).Except(children).Except(removeTransitionsInTasks).ToList();

        //Tracks
        var tracks = elementsToRemove.OfType<Track>().ToList();
        // Tracks are removed before effects, and their descendants are dropped from the list, so
        // effects inside a removed track are not removed a second time.
        RemoveTracks(tracks);
        children = tracks.SelectMany(a => a.GetAllChildren<LCObject>());
        elementsToRemove = elementsToRemove.Except(tracks).Except(children).ToList();

        var effects = elementsToRemove.OfType<Effect>().ToList();
        var removeTransitionsInTracks = transitions.Where(a => a.Parent is Track).ToList();
        // Effects and track-level transitions are removed together in one sequence command.
        RemoveChildrenInSequence<Effect, Track>(effects, removeTransitionsInTracks);

        elementsToRemove = elementsToRemove.Except(effects).Except(removeTransitionsInTracks).ToList();

        if (elementsToRemove.Any())
        {
            // The remaining objects, of whatever kind, go through the scene manager. No command is
            // created when nothing is left.
            var command = new RemoveObjects(_sceneManager, elementsToRemove);
            PrepareExecute(command);
        }

        // The container closes only if this call opened it, so a removal started from pasting or
        // another compound edit stays part of that edit's undo entry.
        if (!isContainerOpened)
            CloseContainer(isUndoableCommand: true, isGroupable: true);
    }

    /// <summary>
    /// Removes transitions through the scenario manager directly, without going through a sequence
    /// command as RemoveObjects does. An empty list produces no command.
    /// </summary>
    public void SimpleRemoveTransitions(List<Transition> transitions)
    {
        if (transitions.Any())
        {
            RemoveObjects command = new RemoveObjects(_scenarioManager, transitions);
            PrepareExecute(command);
        }
    }

    /// <summary>
    /// A null or empty array is ignored. Otherwise one command resets the parent of all the given
    /// objects.
    /// </summary>
    public void ResetSceneObjectParent(LCSceneObject[] sceneObjects)
    {
        if (sceneObjects == null || !sceneObjects.Any())
        {
            return;
        }

        var command = new ResetSceneObjectParent(sceneObjects);
        PrepareExecute(command);
    }
    /// <summary>
    /// Из списка графических объектов получаем список объектов только верхнего уровня вложенности кластерной структуры
    /// </summary>
    /// <param name="objects"></param>
    /// <returns></returns>
    private static IEnumerable<LCObject> GetRemoveObjects(IEnumerable<LCObject>? objects)
    {
        var resultList = new List<LCObject>();
        if (objects == null)
        {
            return resultList;
        }

        foreach (var currObj in objects)
        {
            // Objects that are not scene entities pass through unchanged and are not checked for
            // duplicates.
            if (currObj is not LCSceneEntity sceneEntity)
            {
                resultList.Add(currObj);
                continue;
            }

            var isClusterObj = false;
            var lastCurrentParentDrawable = sceneEntity;
            //Добираемся до верха дерева
            while (lastCurrentParentDrawable.Parent != null)
            {
                // A parent that is not a scene entity ends the walk without marking the object as
                // part of a cluster.
                if (lastCurrentParentDrawable.Parent is not LCSceneEntity currentParentDrawableObj)
                {
                    break;
                }

                // A parent with more than one child holds other objects too, so the walk stops
                // below it.
                if (currentParentDrawableObj.Children.Count != 1)
                {
                    break;
                }

                isClusterObj = true;
                lastCurrentParentDrawable = currentParentDrawableObj;
            }

            //Если флаг <isClusterObj> == false, то добавляем <currObj>, иначе  текущий родительский = предпоследний объект до верха
            if (isClusterObj)
            {
                // List.Contains does a linear search, so this de-duplication costs time
                // proportional to the result size for each object.
                if (!resultList.Contains(lastCurrentParentDrawable))
                {
                    resultList.Add(lastCurrentParentDrawable);
                }
            }
            else
            {
                resultList.Add(sceneEntity);
            }
        }
        return resultList;
    }

    /// <summary>
    /// Generic removal of children and transitions from sequences, with T the child type and V the
    /// sequence type. It does nothing when both lists are empty.
    /// </summary>
    private void RemoveChildrenInSequence<T, V>(List<T> elementsToRemove, List<Transition> transitions)
        where T : PlayingEntity
        where V : Sequence<T>
    {
        if (elementsToRemove.Any() || transitions.Any())
        {
            var command = new RemoveChildrenInSequence<T, V>(_scenarioManager, elementsToRemove, transitions);
            PrepareExecute(command);
        }
    }

    /// <summary>
    /// The scene object may be null. It is handed to the command unchecked.
    /// </summary>
    public void ChangeScale(LCSceneObject? sceneObject, Vector3 scale)
    {
        var command = new ChangeScale(_sceneManager, sceneObject, scale);

        PrepareExecute(command);
    }

    /// <summary>
    /// Reads the current room's reference system when the command is built. A later change of
    /// reference system does not affect this command.
    /// </summary>
    public void TransformObjects(OldNewMapValues<LCSceneObject, Transforms> mapObjs)
    {
        var command = new TransformObjects(_sceneManager, mapObjs, _roomManager.CurrentRoom.RoomState.ReferenceSystem);

        PrepareExecute(command);
    }

    /// <summary>
    /// The cluster's dimension change is given as before and after maps from dimension to scene
    /// object, handed to the command unchanged along with the selection.
    /// </summary>
    public void ChangeDimension(LCBaseCluster cluster,
        Dictionary<Dimension, LCSceneObject> oldSceneObjectsMap,
        Dictionary<Dimension, LCSceneObject> newSceneObjectsMap)
    {
        var command = new ChangeDimensions(
            _selection,
            cluster,
            oldSceneObjectsMap,
            newSceneObjectsMap);

        PrepareExecute(command);
    }

    /// <summary>
    /// The null check guards callers that ignore the non-nullable annotation. Every raster setting
    /// arrives together, including the projection mapping and the manualSet flag.
    /// </summary>
    public void ChangeRaster(Raster raster, int newDimX, int newDimY,
        IReadOnlyList<LampProjection> newProjectionMapping, bool manualSet, RasterChanges rasterChanges)
    {
        if (raster == null)
        {
            return;
        }
        var command = new ChangeRaster(raster, newDimX, newDimY, newProjectionMapping, manualSet, rasterChanges);

        PrepareExecute(command);
    }

    /// <summary>
    /// A null camera is ignored. Target, position and camera type change in one command.
    /// </summary>
    public void DoChangeCamera(Camera? camera, Vector3 newTo, Vector3 newFrom,
        CameraTypes newType)
    {
        if (camera == null)
        {
            return;
        }
        var command = new ChangeCamera(camera, newTo, newFrom, newType);

        PrepareExecute(command);
    }

    /// <summary>
    /// The scene manager goes to the command, which receives the entity and the new flag.
    /// </summary>
    public void ChangeIlluminable(LCSceneEntity sceneEntity, bool newIlluminable)
    {
        if (sceneEntity == null)
        {
            return;
        }
        var command = new ChangeIlluminable(sceneEntity, newIlluminable, _sceneManager);

        PrepareExecute(command);
    }
    #endregion
    /// <summary>
    /// Удалить сцену
    /// </summary>
    /// <param name="scenario"></param>
    private void RemoveScenario(Scenario scenario)
    {
        var command = new RemoveScenario(_scenarioManager, scenario);

        PrepareExecute(command);
    }

    /// <summary>
    /// Удалить задачи
    /// </summary>
    /// <param name="tasks"></param>
    public void RemoveScenarioTasks(List<ScenarioTask> tasks)
    {
        if (tasks.Any())
        {
            var command = new RemoveScenarioTasks(_scenarioManager, tasks);
            PrepareExecute(command);
        }
    }

    /// <summary>
    /// Удалить дорожки из задачи
    /// </summary>
    /// <param name="removeTracks"></param>
    public void RemoveTracks(List<Track> removeTracks)
    {
        if (removeTracks.Any())
        {
            var command = new RemoveTracks(_scenarioManager, removeTracks);
            PrepareExecute(command);
        }
    }
    /// <summary>
    /// Удалить страницы визуализации
    /// </summary>
    /// <param name="pages"></param>
    public void RemoveVisualizationPages(List<LCReportVisualizationPage> pages)
    {
        if (pages.Any())
        {
            var command = new RemoveVisualizationPage(_documentationManager, pages);
            PrepareExecute(command);
        }
    }
    /// <summary>
    /// Добавить сцену
    /// </summary>
    /// <param name="scenario"></param>
    public void AddScenarioCommand(Scenario scenario)
    {
        var command = new AddScenario(_scenarioManager, _effectFactory, scenario);

        PrepareExecute(command);
    }
    /// <summary>
    /// Добавить задачу на сцену
    /// </summary>
    /// <param name="scenario"></param>
    /// <param name="scenarioTask"></param>
    public void AddScenarioTaskCommand(Scenario scenario, ScenarioTask scenarioTask)
    {
        var command = new AddScenarioTask(_scenarioManager, scenario, scenarioTask);

        PrepareExecute(command);
    }

    /// <summary>
    /// ChangedTracksInUnit has three constructors, chosen by the arguments: a track list removes
    /// tracks, a track-to-mixing dictionary with an insert index adds them, and one track with a
    /// mixing changes that track's mixing.
    /// </summary>
    public void RemoveTracksFromUnit(Unit? unit, List<Track> removeTracks)
    {
        if (unit == null)
        {
            return;
        }

        var command = new ChangedTracksInUnit(unit, removeTracks, _scenarioManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// An insertTo of -1 is the default and is passed through unchanged. AddEntitiesToUnit forwards
    /// its own index here.
    /// </summary>
    public void AddTracksToUnit(Unit? unit, Dictionary<Track, Mixing> addTracks, int insertTo = -1)
    {
        if (unit == null)
        {
            return;
        }

        var command = new ChangedTracksInUnit(unit, addTracks, insertTo, _scenarioManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// Changes the mixing of one existing track in the unit. A null unit is ignored.
    /// </summary>
    public void ChangeMixingInUnit(Unit? unit, Track track, Mixing newMixing)
    {
        if (unit == null)
        {
            return;
        }

        var command = new ChangedTracksInUnit(unit, track, newMixing, _scenarioManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить характеристики огня
    /// </summary>
    /// <param name="effect">Изменяемый эффект</param>
    /// <param name="height">Высота пламени</param>
    /// <param name="speed">Скорость движения пламени</param>
    /// <param name="stability">Устойчивость</param>
    /// <param name="floating">Колеблющееся пламя</param>
    /// <param name="colorStack">Цвета градиента</param>
    public void FlameEffectChange(Flame effect, int height, int speed, int stability, bool floating,
        CompositeColorList colorStack)
    {
        if (effect == null)
        {
            return;
        }
        var command = new FlameEffectChanged(effect, height, speed, stability, floating, colorStack);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить эффект Звёзды
    /// </summary>
    /// <param name="effect">Изменяемый эффект</param>
    /// <param name="filing">Заполненность</param>
    /// <param name="lifeTime">Время жизни</param>
    /// <param name="modulation">Модуляция</param>
    /// <param name="isColorMix">Смешивание цветов</param>
    /// <param name="background">Цвет фона</param>
    /// <param name="colorStack">Цвет в палитре цветов</param>
    public void StarsEffectChange(Stars effect, int filing, int lifeTime, bool modulation, bool isColorMix,
        CompositeColor background, List<CompositeColor> colorStack)
    {
        if (effect == null)
        {
            return;
        }
        var command = new StarsEffectChanged(effect, filing, lifeTime, modulation, isColorMix, background, colorStack);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить эффект картинки
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="fileFullName"></param>
    /// <param name="fromFrame"></param>
    /// <param name="toFrame"></param>
    public void AviEffectChange(Avi effect, string fileFullName, int fromFrame, int toFrame, bool fitToRaster)
    {
        if (effect == null)
        {
            return;
        }

        var command = new AviEffectChanged(effect, fileFullName, fromFrame, toFrame, fitToRaster);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить эффект Вспышка
    /// </summary>
    /// <param name="effect">Изменяемый эффект</param>
    /// <param name="riseTime">Время подъема</param>
    /// <param name="fadeTime">Время спада</param>
    /// <param name="repeat">Количество повторений</param>
    /// <param name="isRandomColor">Случайный цвет</param>
    /// <param name="compColor">Цвет вспышки</param>
    /// <param name="backgroundColor">Цвет фона</param>
    public void ChangeFlashEffect(Flash effect, long riseTime, long fadeTime, int repeat, bool isRandomColor,
        CompositeColor compColor, CompositeColor backgroundColor)
    {
        if (effect == null)
        {
            return;
        }
        var command = new FlashEffectChanged(effect, riseTime, fadeTime, repeat, isRandomColor, compColor,
            backgroundColor);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить эффект текстуры
    /// </summary>
    /// <param name="effect">Изменяемый эффект</param>
    /// <param name="speed">Скорость</param>
    /// <param name="angle">Угол</param>
    /// <param name="isFloatingAngle">Колеблющиейся угол</param>
    /// <param name="isStretched">Растянуть</param>
    /// <param name="fileName">Имя файла текстуры</param>
    public void ChangeTextureEffect(Texture effect, int speed, int angle, bool isFloatingAngle,
        bool isStretched, string fileName)
    {
        if (effect == null)
        {
            return;
        }
        var command = new TextureEffectChanged(effect, speed, angle, isFloatingAngle, isStretched, fileName);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить характеристики градиента
    /// </summary>
    /// <param name="effect">Изменяемый эффект</param>
    /// <param name="fillStyle">Стиль градиента</param>
    /// <param name="direction">Направление градиента</param>
    /// <param name="rotation">Вращение градиента</param>
    /// <param name="angle">Угол нклона градиента</param>
    /// <param name="isRandomAngle">Случайный угол нклона градиента</param>
    /// <param name="colorStack">Набор цветов градиента</param>
    /// <param name="speed">Скорость работы градиента</param>
    /// <param name="scale">Масштаб градиента</param>
    public void ChangeGradientEffect(Gradient effect, FillStyles fillStyle, InOutDirection direction,
        Rotation rotation, int angle, bool isRandomAngle, List<CompositeColor> colorStack, int speed, float scale)
    {
        if (effect == null)
        {
            return;
        }
        var command = new GradientEffectChanged(effect, fillStyle, direction, rotation,
            angle, isRandomAngle, colorStack, speed, scale);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить характеристики транзита
    /// </summary>
    /// <param name="effect">Изменяемый эффект</param>
    /// <param name="colorStack">Набор цветов транзита</param>
    /// <param name="speed">Скорость работы транзита</param>
    /// <param name="repeat">Количество повторений</param>
    public void ChangeTransitEffect(Transits? effect, List<CompositeColor> colorStack, int speed, int repeat)
    {
        if (effect == null)
        {
            return;
        }
        var command = new TransitEffectChanged(effect, repeat, speed, colorStack);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить характеристики Заливки
    /// </summary>
    /// <param name="effect">Изменяемый эффект</param>
    /// <param name="fillStyle">Стиль заливки</param>
    /// <param name="direction">Напралвение заливки</param>
    /// <param name="rotation">Вращение заливки</param>
    /// <param name="angle">Угол наклона заливки</param>
    /// <param name="isRandomAngle">Случайный угол наклона заливки</param>
    /// <param name="backgroundColor">Цвет фона</param>
    /// <param name="compColor">Цвет заливки</param>
    /// <param name="isRandomColor">Случайный цвет заливки</param>
    /// <param name="repeat">Количество повторений</param>
    /// <param name="blurFactor">Коэффициент размытия</param>
    /// <param name="isRevertEven">Инвертировать заливку с чётными номерами</param>
    public void ChangeFillEffect(Entities.Playing.Effects.Fill? effect,
        AlbeDor.Model.Entities.Playing.Effects.Enums.FillStyles fillStyle,
        AlbeDor.Model.Entities.Playing.Effects.Enums.InOutDirection direction,
        AlbeDor.Model.Entities.Playing.Effects.Enums.Rotation rotation,
        int angle, bool isRandomAngle, CompositeColor backgroundColor, CompositeColor compColor,
        bool isRandomColor, int repeat, int blurFactor, bool isRevertEven)
    {
        if (effect == null)
        {
            return;
        }

        if (effect.FillStyle == fillStyle && effect.Direction == direction && effect.Rotation == rotation &&
            effect.Angle == angle && effect.IsRandomAngle == isRandomAngle && effect.BackgroundColor == backgroundColor &&
            effect.CompColor == compColor && effect.IsRandomColor == isRandomColor && effect.Repeat == repeat &&
            effect.BlurFactor == blurFactor && effect.IsRevertEven == isRevertEven)
        {
            return;
        }
        var command = new FillEffectChanged(effect, fillStyle, direction, rotation, angle, isRandomAngle, backgroundColor,
            compColor, isRandomColor, repeat, blurFactor, isRevertEven);

        PrepareExecute(command);
    }

    /// <summary>
    /// Sets an effect's length alone. ChangeEffectDuration uses this and then also moves the
    /// following effects and transitions.
    /// </summary>
    public void ChangeTotalTicksInEffect(Effect? effect, long newDuration)
    {
        if (effect == null)
        {
            return;
        }

        var command = new EffectChangedDuration(effect, newDuration);

        PrepareExecute(command);
    }
    /// <summary>
    /// Команда изменения характеристик коллекции elementsToRemove
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="addChildren">Добавление элементов (entity, startUs), startUs предполагается что уже вычислено и передано</param>
    /// <param name="removeChildren">Удаление элементов (entity, startUs), startUs предполагается что уже вычислено и передано, по замыслу можно и убрать</param>
    /// <param name="addTransition"></param>
    /// <param name="removeTransition"></param>
    /// <param name="changeChildStartMap"></param>
    public void ChangeSequenceCommand<T, V>(V? entity, IEnumerable<KeyValuePair<T, long>>? addChildren, IEnumerable<KeyValuePair<T, long>>? removeChildren = null,
        IEnumerable<Transition>? addTransition = null, IEnumerable<Transition>? removeTransition = null, OldNewMapValues<T, long>? changeChildStartMap = null)
        where T : PlayingEntity
        where V : Sequence<T>
    {
        if (entity == null)
        {
            return;
        }
        var command = new ChangeSequence<T, V>(entity, addChildren, removeChildren, addTransition, removeTransition, changeChildStartMap);

        PrepareExecute(command);
    }

    /// <summary>
    /// Keeps each object's orientation and scale, replaces only its position, and sends the old and
    /// new transforms as one batch.
    /// </summary>
    public void MoveObjects(Dictionary<LCSceneObject, Vector3> pairs)
    {
        OldNewMapValues<LCSceneObject, Transforms> objTransformMap = new OldNewMapValues<LCSceneObject, Transforms>();
        foreach (KeyValuePair<LCSceneObject, Vector3> pair in pairs)
        {
            Transforms oldTrans = new Transforms(pair.Key.Position, pair.Key.Orientation, pair.Key.Scale);
            Transforms newTrans = new Transforms(pair.Value, pair.Key.Orientation, pair.Key.Scale);
            objTransformMap.Add(pair.Key, oldTrans, newTrans);
        }

        TransformObjects(objTransformMap);
    }

    /// <summary>
    /// Copies the new position, orientation and scale into fresh Transforms values. The caller's
    /// Transforms instances are not stored in the map.
    /// </summary>
    public void TransformObjects(Dictionary<LCSceneObject, Transforms> pairs)
    {
        OldNewMapValues<LCSceneObject, Transforms> objTransformMap = new OldNewMapValues<LCSceneObject, Transforms>();
        foreach (KeyValuePair<LCSceneObject, Transforms> pair in pairs)
        {
            Transforms oldTrans = new Transforms(pair.Key.Position, pair.Key.Orientation, pair.Key.Scale);
            Transforms newTrans = new Transforms(pair.Value.Position, pair.Value.Orientation, pair.Value.Scale);
            objTransformMap.Add(pair.Key, oldTrans, newTrans);
        }

        TransformObjects(objTransformMap);
    }

    /// <summary>
    /// The new step and the instances' new pivot transforms form one undo entry, or join the
    /// caller's container.
    /// </summary>
    public void ClusterChangeStep(LCBaseCluster cluster, Vector3 step, Dictionary<LCSceneObject, Transforms> objectTransforms)
    {
        var isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }
        ClusterStepChanged(cluster, step);
        // Calls the one-argument MovePivotPoint, which returns without a command when the
        // dictionary is empty.
        MovePivotPoint(objectTransforms);
        if (!isContainerOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Pivot points move before the objects are transformed. Both steps share one container unless
    /// an outer one is already open.
    /// </summary>
    public void MovePivotPoint(Dictionary<LCSceneObject, Transforms> pivotTransforms, Dictionary<LCSceneObject, Transforms> objectTransforms)
    {
        var isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }
        MovePivotPoint(pivotTransforms);
        TransformObjects(objectTransforms);
        if (!isContainerOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Each entry holds the new object transforms in Item1 and the new pivot transforms in Item2.
    /// The old values are read from the object and its pivot with the scale fixed at one.
    /// </summary>
    public void TransformObjectAndPivot(Dictionary<LCSceneObject, Tuple<Transforms, Transforms>> transformMap)
    {
        OldNewMapValues<LCSceneObject, Tuple<Transforms, Transforms>>? globalObjTransformMap = new OldNewMapValues<LCSceneObject, Tuple<Transforms, Transforms>>();
        foreach (KeyValuePair<LCSceneObject, Tuple<Transforms, Transforms>> pair in transformMap)
        {
            //Трансформация модели (старые и новые значения положения и ориентации)
            Transforms oldObjTrans = new Transforms(pair.Key.Position, pair.Key.Orientation, System.Numerics.Vector3.One);
            Transforms oldPivotTrans = new Transforms(pair.Key.PivotPoint.Position, pair.Key.PivotPoint.Orientation, System.Numerics.Vector3.One);
            var oldTrans = new Tuple<Transforms, Transforms>(oldObjTrans, oldPivotTrans);

            Transforms newObjTrans = pair.Value.Item1;
            Transforms newPivotTrans = pair.Value.Item2;
            var newTrans = new Tuple<Transforms, Transforms>(newObjTrans, newPivotTrans);

            globalObjTransformMap.Add(pair.Key, oldTrans, newTrans);
        }
        // Like TransformObjects, this takes the reference system of the room that is current when
        // the command is built.
        var command = new TransformObjectAndPivot(_sceneManager, globalObjTransformMap, _roomManager.CurrentRoom.RoomState.ReferenceSystem);

        PrepareExecute(command);
    }

    /// <summary>
    /// Returns without a command for an empty dictionary. Scale is fixed at one for both the old
    /// and the new pivot transforms, so only position and orientation of the pivot change.
    /// </summary>
    public void MovePivotPoint(Dictionary<LCSceneObject, Transforms> pairs)
    {
        if (!pairs.Any())
        {
            return;
        }

        OldNewMapValues<LCSceneObject, Transforms> pivotPointMap = new OldNewMapValues<LCSceneObject, Transforms>();
        foreach (KeyValuePair<LCSceneObject, Transforms> pair in pairs)
        {
            Transforms oldTrans = new Transforms(
                pair.Key.PivotPoint.Position,
                pair.Key.PivotPoint.Orientation,
                System.Numerics.Vector3.One);
            Transforms newTrans = new Transforms(pair.Value.Position, pair.Value.Orientation, System.Numerics.Vector3.One);
            pivotPointMap.Add(pair.Key, oldTrans, newTrans);
        }
        var command = new TransformPivot(_sceneManager, pivotPointMap);

        PrepareExecute(command);
    }

    /// <summary>
    /// Every object gets the same position. Orientation and scale are kept.
    /// </summary>
    public void SetObjectsPosition(IEnumerable<LCSceneObject> objects, Vector3 newPosition)
    {
        OldNewMapValues<LCSceneObject, Transforms> objTransformMap = new OldNewMapValues<LCSceneObject, Transforms>();
        foreach (var obj in objects)
        {
            Transforms oldTrans = new Transforms(obj.Position, obj.Orientation, obj.Scale);
            Transforms newTrans = new Transforms(newPosition, obj.Orientation, obj.Scale);
            objTransformMap.Add(obj, oldTrans, newTrans);
        }
        TransformObjects(objTransformMap);
    }

    /// <summary>
    /// Only the pivot's orientation changes. The pivot position is kept, and the object's own Scale
    /// fills the scale slot of both the old and the new value.
    /// </summary>
    public void SetObjectsOrientation(Dictionary<LCSceneObject, Quaternion> pairs)
    {
        OldNewMapValues<LCSceneObject, Transforms> pivotPointMap = new OldNewMapValues<LCSceneObject, Transforms>();
        foreach (var pair in pairs)
        {
            var obj = pair.Key;
            Transforms oldTrans = new Transforms(
                obj.PivotPoint.Position,
                obj.PivotPoint.Orientation,
                obj.Scale);
            Transforms newTrans = new Transforms(obj.PivotPoint.Position, pair.Value, obj.Scale);
            pivotPointMap.Add(obj, oldTrans, newTrans);
        }
        var command = new TransformPivot(_sceneManager, pivotPointMap);

        PrepareExecute(command);
    }

    /// <summary>
    /// Finds the layer that holds the cluster and replaces objects there.
    /// </summary>
    public void ReplaceObjectsInCluster(LCBaseCluster? cluster, IEnumerable<LCSceneObject> remove, IEnumerable<LCSceneObject> add)
    {
        var layer = _layerManager.GetObjectLayer(cluster);
        ReplaceObjectsInLayer(layer, remove, add);
    }

    public void ReplaceObjectsInLayer(Layer? layer, IEnumerable<LCSceneObject> remove, IEnumerable<LCSceneObject> add)
    {
        // Removals are first reduced to top-level objects through GetRemoveObjects and then
        // filtered to scene objects. The additions are passed as given.
        var toRemove = GetRemoveObjects(remove).OfType<LCSceneObject>().ToList();
        var command = new ReplaceObjectsInLayer(_sceneManager, _layerManager, layer, toRemove, add);

        PrepareExecute(command);
    }

    /// <summary>
    /// Scene-side replacement through the scene manager. The scenario variant below differs only in
    /// the manager.
    /// </summary>
    public void ReplaceSceneObjects(IEnumerable<LCObject> remove, IEnumerable<LCObject> add)
    {

        var command = new ReplaceObjects(_sceneManager, remove, add);

        PrepareExecute(command);
    }
    /// <summary>
    /// ChangeEffect uses this to swap the old effect and its transitions for the new ones in the
    /// scenario registry.
    /// </summary>
    public void ReplaceScenarioObjects(IEnumerable<LCObject> remove, IEnumerable<LCObject> add)
    {

        var command = new ReplaceObjects(_scenarioManager, remove, add);

        PrepareExecute(command);
    }

    /// <summary>
    /// Изменить выбор точки трансформации
    /// </summary>
    public void ChangeIsPivotSelected(
        bool isPivotSelected,
        IModeAnalyzer analyzer,
        RoomState roomState)
    {
        SelectionType selectionType = _selection.GetPreviewType(
            newSelection: null,
            SelectionOption.New,
            out ClusterTypes clusterType);
        //Получить тип манипуляции для следующего выбора
        ManipulationTypes manipulationType = roomState.ManipulationType;
        // The mode analyzer decides from the previewed selection and cluster type whether the
        // current manipulation has to end; if so, it is reset to None.
        if (analyzer.BreakManipulationType(
            selectionType, clusterType, isPivotSelected))
        {
            manipulationType = ManipulationTypes.None;
        }
        //Обработка результата
        if (_isCommandsContainerOpened)
        {
            RoomMaskGroupable(roomState, manipulationType, isPivotSelected, null, SelectionOption.New, displayName: AlbeDor.UI.Strings.Resources.Cmd_SelectionLevelChange);
        }
        else
        {
            RoomMask(roomState, manipulationType, isPivotSelected, null, SelectionOption.New, displayName: AlbeDor.UI.Strings.Resources.Cmd_SelectionLevelChange);
        }
    }

    /// <summary>
    /// NotSelect is recorded with SelectionOption.Remove, and every other type with New. The pivot
    /// flag is carried over unchanged from the current room state.
    /// </summary>
    public void ChangeManipulationType(ManipulationTypes type, IModeAnalyzer analyzer, RoomState currentRoomState)
    {
        string nameCommand = AlbeDor.UI.Strings.Resources.Cmd_ChangeManipulationType;

        bool isNotSelectType = type == ManipulationTypes.NotSelect;

        if (_isCommandsContainerOpened)
        {
            RoomMaskGroupable(currentRoomState, type, currentRoomState.IsPivotSelected, null, isNotSelectType ? SelectionOption.Remove : SelectionOption.New, nameCommand);
        }
        else
        {
            RoomMask(currentRoomState, type, currentRoomState.IsPivotSelected, null, isNotSelectType ? SelectionOption.Remove : SelectionOption.New, nameCommand);
        }
    }

    /// <summary>
    /// The reference system change belongs to the room state passed in, not necessarily the current
    /// room.
    /// </summary>
    public void ChangeReferenceSystem(ReferenceSystems refSys, RoomState currentRoomState)
    {
        var command = new ChangeReferenceSystem(refSys, currentRoomState);

        PrepareExecute(command);
    }

    /// <summary>
    /// Except is lazy, but SelectObjects materialises it with ToList before any command runs, so
    /// the current selection is read only once. The result replaces the selection.
    /// </summary>
    public void ExceptFromSelection(IEnumerable<LCObject> objects)
    {
        var lcObjects = _selection.Objects.Except(objects);
        SelectObjects(lcObjects, useSceneSelectionOption: false);
    }

    /// <summary>
    /// Ids are resolved to objects through the scene manager, and the result replaces the
    /// selection.
    /// </summary>
    public void SelectObjects(List<int> objectsId)
    {
        var objects = _sceneManager.GetLcObjectsById(objectsId);
        SelectObjects(objects, useSceneSelectionOption: false);
    }

    /// <summary>
    /// Builds a room command that applies the new selection and possibly resets the manipulation
    /// type. When nothing is selected and nothing is asked for, no command is created, so clearing
    /// an empty selection leaves no undo entry.
    /// </summary>
    public void SelectObjects(IEnumerable<LCObject>? objects, bool useSceneSelectionOption = false)
    {
        var listObjects = objects.ToList();
        if (_selection.Objects.Count == 0 && listObjects.Count == 0)
        {
            return;
        }
        var selectionOption = SelectionOption.New;
        // Modifier keys count only when requested. Shift wins over Ctrl: with both held, the
        // option is Remove.
        if (useSceneSelectionOption)
        {
            if (_selection.IsShiftHold)
            {
                selectionOption = SelectionOption.Remove;
            }
            else if (_selection.IsCtrlHold)
            {
                selectionOption = SelectionOption.Append;
            }
        }

        Room room = _roomManager.CurrentRoom;
        SelectionType selectionType = _selection.GetPreviewType(listObjects, selectionOption, out ClusterTypes clusterType);
        ManipulationTypes manipulationType = room.RoomState.ManipulationType;
        // When the room has no mode analyzer, the null-conditional yields null, the fallback is
        // false, and the manipulation type is kept.
        if (room.ModeAnalyzer?.BreakManipulationType(selectionType, clusterType, room.RoomState.IsPivotSelected) ?? false)
        {
            manipulationType = ManipulationTypes.None;
        }

        if (_isCommandsContainerOpened)
        {
            RoomMaskGroupable(
                room.RoomState,
                manipulationType,
                room.RoomState.IsPivotSelected,
                listObjects,
                selectionOption,
                displayName: AlbeDor.UI.Strings.Resources.Cmd_SelectionChanged);
        }
        else
        {
            RoomMask(
                room.RoomState,
                manipulationType,
                room.RoomState.IsPivotSelected,
                listObjects,
                selectionOption,
                displayName: AlbeDor.UI.Strings.Resources.Cmd_SelectionChanged);
        }
    }

    /// <summary>
    /// PrepareExecute runs the selection command synchronously, so the bounds read afterwards are
    /// those of the new selection. The camera then frames them.
    /// </summary>
    public void SelectAndMagnifyToSceneObjects(List<int> ids)
    {
        var objects = _sceneManager.GetLcObjectsById(ids);
        SelectObjects(objects, useSceneSelectionOption: false);
        _sceneManager.CameraToBoundingBox(_selection.GetBounds(), PositioningTypes.Positioning);
    }

    /// <summary>
    /// Selecting an empty array with option New clears the selection. When it is already empty,
    /// SelectObjects returns without a command.
    /// </summary>
    public void ClearSelection()
    {
        SelectObjects(Array.Empty<LCObject>(), useSceneSelectionOption: false);
    }

    /// <summary>
    /// Добавить слой
    /// </summary>
    /// <param name="layer">Добавляемый слой</param>
    public void AddLayer(Layer layer)
    {
        var command = new AddLayer(_sceneManager, layer, _layerManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// Установить слой активным
    /// </summary>
    /// <param name="layer">Новый активный слой</param>
    public void SetLayerAsActive(Layer layer)
    {
        var command = new ChangeActiveLayer(layer, _layerManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// Удалить слой
    /// </summary>
    /// <param name="layer"></param>
    public void RemoveLayer(Layer layer)
    {
        if (!layer.IsDefault && !layer.Instances.Any())
        {
            var command = new RemoveLayer(_sceneManager, layer, _layerManager);

            PrepareExecute(command);
        }
    }

    /// <summary>
    /// Reduces the objects to top-level clusters, adds every descendant, and removes the resulting
    /// distinct scene objects in one command. The originally given objects are then detached from
    /// their parents by a second command. Without an open container, these become two separate undo
    /// entries.
    /// </summary>
    public void RemoveSceneObjects(List<LCSceneObject> objects, bool cleanRastersAndAddressation)
    {
        if (objects.Any())
        {
            var selectedObjects = GetRemoveObjects(objects.OfType<LCObject>().ToList()); // получили объекты верхнего уровня
            var includingChildren = selectedObjects.SelectMany(el => el.GetAllChildren<LCObject>()).ToList();
            // Union already drops duplicates, and Distinct repeats that. OfType drops anything
            // that is not a scene object.
            var allObjects = selectedObjects.Union(includingChildren).Distinct().OfType<LCSceneObject>().ToList();

            var command = new RemoveSceneObjects(_sceneManager, _layerManager, _rasterManager, _addressingManager, allObjects, cleanRastersAndAddressation);

            PrepareExecute(command);
            ChangeSceneObjectParent(null, objects);
        }
    }

    /// <summary>
    /// Each child is cloned under the new parent at the same world pose: its pivot's global
    /// transform is re-expressed relative to the parent's global transform, or to identity when
    /// there is no parent. Cloning, unlocking, reparenting and registration happen directly, before
    /// the container opens. Only layer placement, selection and, for a cut, removal of the
    /// originals are commands.
    /// </summary>
    public void PasteSceneEntities(LCSceneEntity? parent, List<LCSceneEntity> children, bool isCopy)
    {
        List<LCSceneEntity> pastedObjects = new List<LCSceneEntity>();
        foreach (var child in children)
        {
            //Вставляем в глобальных координатах
            Transforms globChildTrans = child.GetPivotGlobalTransforms();
            Transforms globParentTrans = parent == null ? Transforms.Identity() : parent.GetGlobalTransforms();
            Transforms localChildTrans = TransformHelper.GetLocalTransform(globChildTrans, globParentTrans);

            // The clone's scale is recalculated so it keeps its world size under the new parent.
            if (child.Clone(parent, calculateScale: true) is LCSceneEntity pastedChild)
            {
                // The local transform computed above is applied to the clone's pivot, so it keeps
                // its world position and orientation under the new parent.
                pastedChild.PivotPoint.Position = localChildTrans.Position;
                pastedChild.PivotPoint.Orientation = localChildTrans.Orientation;
                // Every scene object in the pasted copy is unlocked, whatever the lock state of
                // the source.
                pastedChild.GetAllChildren<LCSceneObject>().ForEach(x => x.IsLocked = false);
                pastedChild.Parent = parent;
                _sceneManager.RegisterObject(pastedChild, pastedChild.ParentId);
                pastedObjects.Add(pastedChild);
            }
        }

        // Opened unconditionally and closed in finally under the Paste name, so the add, select
        // and optional remove steps undo together.
        OpenContainer();
        try
        {
            AddLayeredObjects(_layerManager.ActiveLayer, pastedObjects);
            SelectObjects(pastedObjects, false);
            if (!isCopy)
            {
                // When isCopy is false the paste is a move, and the originals go through the full
                // RemoveObjects path.
                RemoveObjects(children);
            }
        }
        finally
        {
            CloseContainer(AlbeDor.UI.Strings.Resources.Paste);
        }
    }

    /// <summary>
    /// A null parent detaches the children. RemoveSceneObjects and UnGroupSceneObjects use it this
    /// way.
    /// </summary>
    public void ChangeSceneObjectParent(LCSceneObject? parent, List<LCSceneObject> children)
    {
        var command = new ChangeSceneObjectParent(parent, children);

        PrepareExecute(command);
    }

    /// <summary>
    /// Groups children under an existing parent by cloning each one into it and then removing the
    /// originals. Transformation notifications on the scene manager are bracketed by
    /// StartTransformation and EndTransformation, and the finally block ends them before closing
    /// the container.
    /// </summary>
    public void GroupSceneObjects(LCSceneEntity parent, List<LCSceneEntity> children)
    {
        OpenContainer();
        _sceneManager.StartTransformation();

        try
        {
            // Collects old and new ids of cloned lamps, so that RebuildRaster can move raster
            // links from each original lamp to its clone.
            var clustersToUpdateRaster = new List<(int oldClusterId, int newClusterId)>(); // для обновления связей при задействованности родителя растрового изображения

            foreach (var child in children)
            {
                //Вставляем в глобальных координатах
                Transforms globChildTrans = child.GetPivotGlobalTransforms();
                Transforms globParentTrans = parent.GetPivotGlobalTransforms();
                Transforms localChildTrans = TransformHelper.GetLocalTransform(globChildTrans, globParentTrans);

                // A clone that is not a scene entity is skipped, so it is neither registered nor
                // added.
                if (child.Clone(parent, calculateScale: false) is not LCSceneEntity pastedChild)
                {
                    continue;
                }

                _sceneManager.RegisterObject(pastedChild, parent.Id);

                if (child is LCLamp)
                {
                    clustersToUpdateRaster.Add(new(child.Id, pastedChild.Id));
                }

                pastedChild.PivotPoint.Position = localChildTrans.Position;
                pastedChild.PivotPoint.Orientation = localChildTrans.Orientation;

                //Добавить временный scale элемента, который включает в себя масштаб предка. Если scale предка будет менятся, то и вложенный тоже будет менятся
                //Но при этом не будет стимульнуто событие на смену scale
                var scale = pastedChild.Scale;
                // The clone's scale is multiplied component-wise by the scale of every ancestor of
                // the original. For example, a clone scale of (2,2,2) under one ancestor with
                // scale (0.5,0.5,0.5) gives an OriginalScale of (1,1,1). UserScale is then reset
                // to one.
                foreach (var parentOfChild in child.GetAllParents())
                {
                    scale *= parentOfChild.Scale;
                }
                pastedChild.OriginalScale = scale;
                pastedChild.UserScale = System.Numerics.Vector3.One;
                parent.AddChild(pastedChild);
            }

            // Built even when no lamps were cloned. The list may be empty, and the command's
            // IsCorrect decides whether it runs.
            var command = new RebuildRaster(_rasterManager, clustersToUpdateRaster);
            PrepareExecute(command);

            AddLayeredObjects(_layerManager.ActiveLayer, new[] { parent });
            // The originals are removed without raster and addressing cleanup, because the rebuild
            // above has already moved raster links to the clones.
            RemoveSceneObjects(children.Cast<LCSceneObject>().ToList(), false);

            SelectObjects(new[] { parent }, false);
        }
        finally
        {
            _sceneManager.EndTransformation();
            CloseContainer(AlbeDor.UI.Strings.Resources.Cmd_Group);
        }
    }

    /// <summary>
    /// Creates a new group entity at the given position and moves the existing objects into it,
    /// keeping each object's world pose. The group is registered with parent id 0 and named from
    /// the "Group" base through the scene manager.
    /// </summary>
    public void GroupSceneObjects(List<LCSceneObject> objectsToGroup, System.Numerics.Vector3 position)
    {
        OpenContainer();
        _sceneManager.StartTransformation();

        try
        {
            // Clears the selection first, so the grouped objects are no longer selected while they
            // are reparented.
            SelectObjects(new List<LCObject>(), useSceneSelectionOption: false);
            LCSceneEntity sceneEntity = new LCSceneEntity();
            _sceneManager.RegisterObject(sceneEntity, 0);
            sceneEntity.Name = _sceneManager.GetNewName("Group", 0);
            sceneEntity.PivotPoint.Position = position;

            foreach (var objToGroup in objectsToGroup)
            {
                //Вставляем в глобальных координатах
                Transforms globChildTrans = objToGroup.GetPivotGlobalTransforms();
                Transforms globParentTrans = sceneEntity.GetPivotGlobalTransforms();
                Transforms localChildTrans = TransformHelper.GetLocalTransform(globChildTrans, globParentTrans);

                objToGroup.PivotPoint.Position = localChildTrans.Position;
                objToGroup.PivotPoint.Orientation = localChildTrans.Orientation;

                // The cast throws InvalidCastException for an object that is not an LCSceneEntity.
                // The finally block still ends the transformation and closes the container.
                sceneEntity.AddChild((LCSceneEntity)objToGroup);
            }

            // The objects are removed as top-level scene objects and then reparented to the group,
            // so afterwards they exist only inside it.
            var command = new RemoveSceneObjects(_sceneManager, _layerManager, _rasterManager, _addressingManager, objectsToGroup, false);
            PrepareExecute(command);

            ChangeSceneObjectParent(sceneEntity, objectsToGroup);
            // The caller's list is modified: the new group is appended so that it is placed on the
            // active layer together with its children.
            objectsToGroup.Add(sceneEntity);
            AddLayeredObjects(_layerManager.ActiveLayer, objectsToGroup);

            SelectObjects(new List<LCObject>() { sceneEntity }, false);
        }
        finally
        {
            _sceneManager.EndTransformation();
            CloseContainer(AlbeDor.UI.Strings.Resources.Cmd_Group);
        }
    }

    /// <summary>
    /// Dissolves each group and gives its children the world transforms they had inside it. The
    /// children are then reparented to the group's former parent and placed on the active layer.
    /// All groups in one call form a single undo entry.
    /// </summary>
    public void UnGroupSceneObjects(List<LCSceneEntity> groups)
    {
        OpenContainer();
        _sceneManager.StartTransformation();

        try
        {
            var ungroupedSceneObjs = new List<LCSceneObject>();
            SelectObjects(new List<LCObject>(), useSceneSelectionOption: false);
            foreach (var group in groups)
            {
                Dictionary<LCSceneObject, Transforms> transformMap = new Dictionary<LCSceneObject, Transforms>();
                List<LCSceneEntity?> children = group.Children.ToList();
                // Считаем трансформацию для всех дочерних объектов, чтобы
                // после расформирования кластера объекты остались на тех же местах
                foreach (var child in children)
                {
                    // The child's local matrix uses its UserScale and is multiplied by the group's
                    // matrix. System.Numerics uses row vectors, so child times group takes the
                    // child's local pose into the group's parent space.
                    Transforms t0 = child.PivotPoint.GetTransforms();
                    t0.Scale = child.UserScale;
                    Transforms child_t1 = new Transforms(t0.GetMatrix() * group.GetTransforms().GetMatrix());

                    transformMap.Add(child, child_t1);
                    ungroupedSceneObjs.Add(child);
                }

                // Read before the group is detached below, so that the children can be attached to
                // the group's former parent.
                LCSceneObject? parent = group.Parent;
                var command = new RemoveSceneObjects(_sceneManager, _layerManager, _rasterManager, _addressingManager, new List<LCSceneObject> { group }, false);
                PrepareExecute(command);

                ChangeSceneObjectParent(null, new List<LCSceneObject> { group });
                MovePivotPoint(transformMap);

                // The pivot move fixes scale at one, so the scale computed for each child is
                // applied by a separate ChangeScale command.
                transformMap.ForEach(x => ChangeScale(x.Key, x.Value.Scale));

                ChangeSceneObjectParent(parent, children!.Cast<LCSceneObject>().ToList());
                AddLayeredObjects(_layerManager.ActiveLayer, children.Cast<LCSceneObject>().ToList());
            }

            // All children of all dissolved groups end up as the new selection.
            SelectObjects(ungroupedSceneObjs, false);
        }
        finally
        {
            _sceneManager.EndTransformation();
            CloseContainer(AlbeDor.UI.Strings.Resources.Cmd_UnGroup);
        }
    }

    /// <summary>
    /// Replaces each cluster with a plain group entity that takes over the cluster's name, pivot
    /// and pose and adopts its instances as children. It uses no try/finally, so an exception
    /// leaves the container open and the transformation started.
    /// </summary>
    public void ConvertClusterToGroup(List<LCBaseCluster> clusters)
    {
        OpenContainer();

        var sceneEntities = new List<LCSceneEntity>();
        var selectedObjects = new Dictionary<LCSceneObject, List<LCSceneObject>>();
        var objectsForEnableLockFeature = new List<LCLayeredObject>();

        foreach (var cluster in clusters)
        {
            var entity = new LCSceneEntity();
            entity.Name = cluster.Name;
            _sceneManager.RegisterObject(entity, 0);
            entity.PivotPoint.Position = cluster.PivotPoint.Position;
            entity.PivotPoint.Orientation = cluster.PivotPoint.Orientation;
            entity.Position = cluster.Position;
            entity.Orientation = cluster.Orientation;
            List<LCSceneObject> children = cluster.GetInstances();
            children.ForEach(x =>
            {
                // Each instance is renamed to its display name through a ChangeName command, which
                // joins the container.
                ChangeName(x, x.DisplayName);
                objectsForEnableLockFeature.AddRange(x.GetAllChildren<LCLayeredObject>());
            });
            selectedObjects.Add(entity, children);
            sceneEntities.Add(entity);
        }

        // The structural changes run between StartTransformation and EndTransformation. The
        // renames above happen before that bracket.
        _sceneManager.StartTransformation();
        // Turns the lock feature on for every layered descendant of the converted instances.
        ChangeLockFeatureEnabled(objectsForEnableLockFeature, true);
        // Clusters are removed without raster and addressing cleanup.
        RemoveSceneObjects(clusters.Cast<LCSceneObject>().ToList(), false);
        selectedObjects.ForEach(x => ChangeSceneObjectParent(x.Key, x.Value));
        AddLayeredObjects(_layerManager.ActiveLayer, sceneEntities);
        SelectObjects(sceneEntities, false);
        _sceneManager.EndTransformation();
        CloseContainer(AlbeDor.UI.Strings.Resources.Cmd_ConvertClusterToGroup);
    }

    /// <summary>
    /// The scenario manager also goes to the command, together with the raster manager.
    /// </summary>
    public void RemoveRaster(Raster raster)
    {
        var command = new RemoveRaster(_rasterManager, _scenarioManager, raster);

        PrepareExecute(command);
    }

    /// <summary>
    /// Adds existing scene objects to the given layer. AddLayeredObjects, by contrast, places new
    /// layered objects.
    /// </summary>
    public void AddSceneObjectsToLayer(Layer layer, IEnumerable<LCSceneObject> sceneObjects)
    {
        var command = new AddSceneObjectsToLayer(layer, sceneObjects, _layerManager, _sceneManager);

        PrepareExecute(command);
    }

    /// <summary>
    /// The flag is passed through to the command unchanged.
    /// </summary>
    public void RemoveSceneObjectsFromLayer(IEnumerable<LCSceneObject> sceneObjects, bool isTransformationObjectRemovedFromLayer)
    {
        var command = new RemoveSceneObjectsFromLayer(sceneObjects, _layerManager, isTransformationObjectRemovedFromLayer);

        PrepareExecute(command);
    }

    /// <summary>
    /// Each entry sets one object's lock state, and the whole dictionary becomes one command.
    /// </summary>
    public void SetFreeze(Dictionary<LCLayeredObject, bool> sceneObjToLock)
    {
        var command = new LockUnlockObjects(_sceneManager, sceneObjToLock);

        PrepareExecute(command);
    }

    /// <summary>
    /// Visibility per object, undone together.
    /// </summary>
    public void SetVisibility(Dictionary<LCLayeredObject, bool> dictionary)
    {
        var command = new ChangeObjectsVisibility(_sceneManager, dictionary);

        PrepareExecute(command);
    }

    /// <summary>
    /// Visibility of documentation objects. No manager is passed to this command.
    /// </summary>
    public void SetDocumentationObjectVisibility(Dictionary<LCBaseReportObject, bool> visibility)
    {
        var command = new ChangeReportObjectsVisibility(visibility);

        PrepareExecute(command);
    }
    /// <summary>
    /// Each scene object is paired with a flag, and the whole dictionary goes into one command.
    /// </summary>
    public void OpenCloseSceneObjectsCmd(Dictionary<LCSceneObject, bool> sceneObjectsToFixed)
    {
        var command = new OpenCloseSceneObjects(sceneObjectsToFixed);

        PrepareExecute(command);
    }

    /// <summary>
    /// Both the new and the old sets of enabled scenario names are handed over, so the command has
    /// both states for undo and redo.
    /// </summary>
    public void ChangeEnabledScenarios(IEnumerable<string> newEnabledScenarios, IEnumerable<string> oldEnabledScenarios)
    {
        var command = new EnableDisableScenarios(_scenarioManager, newEnabledScenarios, oldEnabledScenarios);

        PrepareExecute(command);
    }

    /// <summary>
    /// The single gate through which every command runs. Commands that are not correct are dropped,
    /// and so are commands requested while another one executes. Inside a container the command
    /// runs without an undo entry and is then merged or buffered. Outside it, HistoryOn decides
    /// whether History records it.
    /// </summary>
    private void PrepareExecute(IAppCommand command)
    {
        if (!command.IsCorrect)
        {
            return;
        }
        //Нельзя добавлять команды при выполнении Undo, Redo
        if (_isCommandExecuting)
        {
            return;
        }
        _isCommandExecuting = true;
        try
        {
            // The container only records what has already happened. Each buffered command has
            // changed the model by the time CloseContainer is called.
            if (_isCommandsContainerOpened)
            {
                // Выполнять команду внутри контейнера без записи в стек истории
                _roomManager.CurrentRoom.History.Execute(command, addCommandToUndoStack: false);
                //Объединение последовательных однотипных команд
                var mustPush = true;
                // When the newest buffered command's Union accepts the new one, the new command is
                // not pushed. Two consecutive compatible commands therefore end up as one entry in
                // the container.
                if (_commandsInContainer.Count > 0 && _commandsInContainer.Peek().Union(command))
                {
                    mustPush = false;
                }
                if (mustPush)
                {
                    _commandsInContainer.Push(command);
                }
            }
            else
            {
                _roomManager.CurrentRoom.History.Execute(command, HistoryOn);
            }
        }
        catch (Exception e)
        {
            // Exceptions are logged and swallowed, so callers never see them. A command that threw
            // inside a container is not pushed, because pushing comes after Execute.
            LogManager.GetCurrentClassLogger().Error($"PrepareCommand error: {e.Message}\r\n {e.StackTrace}");
        }
        finally
        {
            // Cleared in finally, so a failing command does not block all later ones.
            _isCommandExecuting = false;
        }
    }

    /// <summary>
    /// Appends the effect at the current end of the track. For example, a track of 3000 ticks with
    /// a 1000-tick effect inserts it at 3000, and the track's new length of 4000 is handed to
    /// UpdateParentSequence so that later units shift.
    /// </summary>
    public void AddEffect(Track track, Effect newEffect)
    {
        long start = track.TotalTicks;
        Dictionary<Effect, long> children = new Dictionary<Effect, long>() { { newEffect, start } };
        long trackDuration = start + newEffect.TotalTicks;

        bool isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }
        ChangeSequenceCommand(track, children, null, null, null, null);
        // The new length is passed explicitly, so units after the track's unit shift by the amount
        // the unit grows.
        UpdateParentSequence(new Dictionary<Track, long>() { { track, trackDuration } });
        LCObject[] list = [newEffect];
        // The effect goes into the sequence first and is then registered with the scenario manager
        // and selected.
        AddScenarioObjects(list);
        SelectObjects(list, useSceneSelectionOption: false);

        if (!isContainerOpened)
        {
            CloseContainer(AlbeDor.UI.Strings.Resources.Cmd_AddEffect);
        }
    }

    /// <summary>
    /// Creates the factory's default effect for the track and appends it like the two-argument
    /// overload. A null track is ignored.
    /// </summary>
    public void AddEffect(Track track)
    {
        if (track == null)
        {
            return;
        }
        Effect effect = _effectFactory.CreateDefault(track);

        AddEffect(track, effect);
    }

    /// <summary>
    /// The old effect's duration is copied onto the replacement before the swap, so it fills the
    /// same slot. The replacement is not yet in the scenario, so this assignment needs no command.
    /// </summary>
    public void ChangeEffect(Effect effect, Effect newEffect)
    {
        newEffect.TotalTicks = effect.TotalTicks;

        // Only effects inside a track can be swapped. Otherwise the method logs a message and
        // returns, with the duration already copied onto the replacement.
        if (effect.Parent is not Track track)
        {
            _logger.Debug("Error to get parent of effect");
            return;
        }

        long start = track.GetStartOfPlayItem(effect.Id);
        Dictionary<Effect, long> addChilds = new Dictionary<Effect, long>() { { newEffect, start } };
        Dictionary<Effect, long> removeChilds = new Dictionary<Effect, long>() { { effect, start } };
        List<Transition> addTransitions = new(2);
        List<Transition> removeTransitions = new(2);

        // The neighbours are found by position in the track's start-ordered entries. The first
        // effect has no predecessor, and the last has no successor.
        var effects = track.StartToEntityDictionary.Values.ToList();
        int indexOfEffect = effects.IndexOf(effect);
        if (indexOfEffect > 0
            && track.TryGetTransition(effects[indexOfEffect - 1].Id, effect.Id, out var t1))
        {
            var clone = GetCloneOfTransition(t1, effects[indexOfEffect - 1], newEffect);
            addTransitions.Add(clone);
            removeTransitions.Add(t1);
        }
        if (indexOfEffect < effects.Count - 1
            && track.TryGetTransition(effect.Id, effects[indexOfEffect + 1].Id, out var t2))
        {
            var clone = GetCloneOfTransition(t2, newEffect, effects[indexOfEffect + 1]);
            addTransitions.Add(clone);
            removeTransitions.Add(t2);
        }

        bool isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }
        // The registry swap covers the effect and its transitions: the new effect and its cloned
        // transitions are added, and the old ones removed.
        var addObjects = addTransitions.Cast<LCObject?>().ToList();
        addObjects.Add(newEffect);
        var removeObjects = removeTransitions.Cast<LCObject?>().ToList();
        removeObjects.Add(effect);
        // The sequence change and the registry swap run in this order inside one container,
        // followed by selecting the new effect.
        ChangeSequenceCommand(track, addChilds, removeChilds, addTransitions, removeTransitions, null);
        ReplaceScenarioObjects(removeObjects, addObjects);
        SelectObjects(new Effect[] { newEffect }, useSceneSelectionOption: false);
        if (!isContainerOpened)
        {
            CloseContainer(AlbeDor.UI.Strings.Resources.Cmd_ChangeEffectType);
        }
    }

    /// <summary>
    /// Creates a default effect from the factory for the same parent and swaps it in through
    /// ChangeEffect. Both the null input and a failed creation are logged and leave the effect
    /// unchanged.
    /// </summary>
    public void ChangeEffectType(Effect? effect)
    {
        if (effect == null)
        {
            _logger.Debug("Input effect null");
            return;
        }

        Effect? newEffect = _effectFactory.CreateDefault(effect.Parent);
        if (newEffect == null)
        {
            _logger.Debug("Error to create effect");
            return;
        }
        ChangeEffect(effect, newEffect);
    }

    /// <summary>
    /// Uses the first LCReportVisualization as the root element. The page swap and the selection of
    /// the new page share a container that is opened and closed unconditionally, under the default
    /// name.
    /// </summary>
    public void ChangeVisualizationPage(LCReportVisualizationPage visualizationPage, LCReportVisualizationPage newVisualizationPage)
    {
        var rootPageElement = _documentationManager.GetPrimitives<LCReportVisualization>().FirstOrDefault();
        OpenContainer();

        var command = new ChangeVisualizationPageType(_documentationManager, rootPageElement, visualizationPage, newVisualizationPage);
        PrepareExecute(command);
        SelectObjects(new[] { newVisualizationPage }, false);

        CloseContainer();
    }

    /// <summary>
    /// A positive shift means the unit got shorter. For example, a local length going from 5000 to
    /// 3000 gives a shift of 2000, so a following unit that started at 8000 moves to 6000.
    /// </summary>
    public void SetUnitsLocalDuration(Unit unit, long value)
    {
        var isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }

        long shift = unit.LocalTotalTicks - value;

        // The duration command clamps the value to at least 100, while the shift is computed from
        // the value as given.
        ChangeUnitLocalDurationCommand(unit, value);

        ShiftAllNextUnits(unit, shift);

        if (!isContainerOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Assumes all tracks share the first track's parent and that this parent is a Unit; the cast
    /// throws otherwise. The unit's new length is the longest track, with the given durations
    /// replacing the current ones. Example: a unit of 6000 with tracks of 4000 and 6000, where the
    /// second becomes 7000, gives a shift of -1000, so later units start 1000 ticks later.
    /// </summary>
    public void UpdateParentSequence(Dictionary<Track, long> trackToNewDuration)
    {
        if (trackToNewDuration.Count == 0)
        {
            return;
        }

        Unit unit = (Unit)trackToNewDuration.First().Key.Parent;
        Dictionary<int, long> map = unit.Tracks.ToDictionary(a => a.Id, a => a.TotalTicks);
        trackToNewDuration.ForEach(pair => map[pair.Key.Id] = pair.Value);

        long shift = unit.TotalTicks - map.Max(a => a.Value);
        ShiftAllNextUnits(unit, shift);
    }

    /// <summary>
    /// Moves every unit after the given one by the shift. It throws on a null unit, and no command
    /// is created when no unit follows.
    /// </summary>
    private void ShiftAllNextUnits(Unit unit, long shift)
    {
        if (unit == null)
        {
            throw new Exception("History, ShiftAllNextUnits, unit = null");
        }

        GetShiftUnits(unit, shift, out ScenarioTask task, out OldNewMapValues<Unit, long> changeStarts);
        if (changeStarts.Any())
        {
            ChangeSequenceCommand<Unit, ScenarioTask>(task,
null, null, null, null, changeStarts);
        }
    }

    /// <summary>
    /// The change is returned as old and new start values in changeStarts. The task is the unit's
    /// parent, found by a cast.
    /// </summary>
    private void GetShiftUnits(Unit changeUnit, long shift, out ScenarioTask task, out OldNewMapValues<Unit, long> changeStarts)
    {
        changeStarts = new OldNewMapValues<Unit, long>();
        task = (ScenarioTask)changeUnit.Parent;
        // The shift is a long, so this comparison is true only for a zero shift. In that case no
        // unit moves.
        if (Math.Abs(shift) <= 1e-15)
        {
            return;
        }
        // A SortedList keyed by start time puts the units in timeline order. Each unit after the
        // changed one gets a new start of start minus shift.
        SortedList<long, Unit> startToUnitMap = new SortedList<long, Unit>(task.StartToEntityDictionary.ToDictionary());
        for (int i = startToUnitMap.IndexOfValue(changeUnit) + 1; i < startToUnitMap.Count; i++)
        {
            var item = startToUnitMap.ElementAt(i);
            changeStarts.Add(item.Value, item.Key, item.Key - shift);
        }
    }

    /// <summary>
    /// Switching auto-size on shifts later units by the difference between the unit's local length
    /// and its longest track; with no tracks, that longest length counts as 0. Switching it off
    /// copies TotalTicks into the local length when the two differ. Both cases form one undo entry.
    /// </summary>
    public void SetUnitsAutoSize(Unit unit, bool autoSize)
    {
        bool isCOChOpened = _isCommandsContainerOpened;
        if (!isCOChOpened)
        {
            OpenContainer();
        }

        ChangeUnitAutoSize(unit, autoSize);
        if (autoSize)
        {
            var tracks = unit.Tracks;
            long maxTrackDuration = tracks.Any() ? tracks.Max(a => a.TotalTicks) : 0;
            long shift = unit.LocalTotalTicks - maxTrackDuration;
            ShiftAllNextUnits(unit, shift);
        }
        else if (Math.Abs(unit.LocalTotalTicks - unit.TotalTicks) > 1e-15)
        {
            ChangeUnitLocalDurationCommand(unit, unit.TotalTicks);
        }

        if (!isCOChOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Lengths below 100 are raised to 100. For example, a request for 40 records a local duration
    /// of 100. A null unit is ignored.
    /// </summary>
    public void ChangeUnitLocalDurationCommand(Unit? entity, long value)
    {
        if (entity == null)
        {
            return;
        }

        var command = new ChangeUnitLocalDuration(entity, Math.Max(value, 100L));

        PrepareExecute(command);
    }

    /// <summary>
    /// A null unit produces no command.
    /// </summary>
    public void ChangeUnitAutoSize(Unit? entity, bool autoSize)
    {
        if (entity != null)
        {
            var command = new ChangeUnitAutoSize(entity, autoSize);
            PrepareExecute(command);
        }
    }

    /// <summary>
    /// Opacity per track, recorded as one command.
    /// </summary>
    public void ChangeTrackOpacity(Track playingEntity, float level)
    {
        var command = new ChangeTrackOpacity(playingEntity, level);
        PrepareExecute(command);
    }

    /// <summary>
    /// The canvas size is given as an IntPoint and passed as is.
    /// </summary>
    public void ChangeEffectCanvasSize(Effect effect, IntPoint size)
    {
        var command = new ChangeEffectCanvasSize(effect, size);
        PrepareExecute(command);
    }

    /// <summary>
    /// Like the size setter above, but for the canvas offset.
    /// </summary>
    public void ChangeEffectCanvasOffset(Effect effect, IntPoint offset)
    {
        var command = new ChangeEffectCanvasOffset(effect, offset);
        PrepareExecute(command);
    }

    /// <summary>
    /// Switches whether the effect uses the raster size. The flag is passed unchanged.
    /// </summary>
    public void ChangeEffectUseRasterSize(Effect effect, bool useRasterSize)
    {
        var command = new ChangeEffectUseRasterSize(effect, useRasterSize);
        PrepareExecute(command);
    }

    /// <summary>
    /// Dimming applies to any playing entity, not only to effects.
    /// </summary>
    public void ChangePlayingEntityDimmingLevel(PlayingEntity playingEntity, float level)
    {
        var command = new ChangePlayingEntityDimmingLevel(playingEntity, level);
        PrepareExecute(command);
    }


    /// <summary>
    /// The fade time is a long, passed through unclamped.
    /// </summary>
    public void ChangePlayingEntityFadeTime(PlayingEntity playingEntity, long fadeDuration)
    {
        var command = new ChangePlayingEntityFadeTime(playingEntity, fadeDuration);
        PrepareExecute(command);
    }

    /// <summary>
    /// Rise-time counterpart of ChangePlayingEntityFadeTime.
    /// </summary>
    public void ChangePlayingEntityRiseTime(PlayingEntity playingEntity, long riseDuration)
    {
        var command = new ChangePlayingEntityRiseTime(playingEntity, riseDuration);
        PrepareExecute(command);
    }

    /// <summary>
    /// These setters target the fade and rise within each cycle of a cyclic effect, separate from
    /// the entity-level times above.
    /// </summary>
    public void ChangeCycleFadeTime(BaseCyclicEffect cyclicEffect, long fadeDuration)
    {
        var command = new ChangeCycleFadeTime(cyclicEffect, fadeDuration);
        PrepareExecute(command);
    }

    /// <summary>
    /// Cycle rise time, passed through as given.
    /// </summary>
    public void ChangeCycleRiseTime(BaseCyclicEffect cyclicEffect, long riseDuration)
    {
        var command = new ChangeCycleRiseTime(cyclicEffect, riseDuration);
        PrepareExecute(command);
    }

    /// <summary>
    /// The period is an int, unlike the long durations elsewhere.
    /// </summary>
    public void ChangeCyclicEffectPeriod(BaseCyclicEffect cyclicEffect, int period)
    {
        var command = new ChangeCycleEffectPeriod(cyclicEffect, period);
        PrepareExecute(command);
    }

    /// <summary>
    /// Changes an effect's length and ripples the change through the timeline: the transition to
    /// the next effect and the starts of all later effects move by the same amount, and the unit is
    /// told the track's new length. A shorter duration is first raised to the minimum allowed by
    /// the overlaps; a longer one is accepted as given.
    /// </summary>
    public void ChangeEffectDuration(Track track, Effect effect, long duration)
    {
        SortedList<long, Effect> startToEffectsMap = new SortedList<long, Effect>(track.StartToEntityDictionary.ToDictionary());
        int index = startToEffectsMap.IndexOfValue(effect);

        if (duration < effect.TotalTicks)
        {
            duration = ValidateEffectDuration(duration, startToEffectsMap, index);
        }

        // After validation the value may equal the current length. Then no command is created.
        if (duration == effect.TotalTicks)
        {
            return;
        }

        // Example: shortening an effect from 2000 to 1500 gives a shift of 500, so a following
        // effect at 5000 moves to 4500 and the transition's intersection point moves 500 earlier.
        long shift = effect.TotalTicks - duration;

        bool isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }

        ChangeTotalTicksInEffect(effect, duration);

        if (startToEffectsMap.Count - 1 > index)
        {
            // The entry at the index is the edited effect itself, and the next entry is its
            // successor. The transition between the two is the one adjusted.
            var prev = startToEffectsMap.ElementAt(index);
            var after = startToEffectsMap.ElementAt(index + 1);
            if (track.TryGetTransition(prev.Value.Id, after.Value.Id, out Transition? transition))
            {
                ChangeIntersectionPointInTransition(transition,
                    transition!.IntersectionPoint - shift);
            }

            var changes = new OldNewMapValues<Effect, long>();
            for (int i = index + 1; i < startToEffectsMap.Count; i++)
            {
                var item = startToEffectsMap.ElementAt(i);
                changes.Add(item.Value, item.Key, item.Key - shift);
            }
            if (changes.Any())
            {
                ChangeSequenceCommand(track,
                    null, null, null, null, changes);
            }
        }

        UpdateParentSequence(new Dictionary<Track, long>()
    {
        { track,  track.TotalTicks - shift} });

        if (!isContainerOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Computes the shortest allowed length for the effect at the index: the overlap with the
    /// previous effect's end plus the overlap with the next effect's start, plus 100, rounded down
    /// to a multiple of 100 and never below Helper.MinEffectDuration. Example: overlaps of 150 and
    /// 100 give 350, which rounds down to 300.
    /// </summary>
    private static long ValidateEffectDuration(long newValue,
        SortedList<long, Effect> startToEffectsMap, int index)
    {
        var pair = startToEffectsMap.ElementAt(index);
        long start = pair.Key;
        long end = start + pair.Value.TotalTicks;
        long overlap = 0;
        if (index > 0)
        {
            var prev = startToEffectsMap.ElementAt(index - 1);
            long prevEnd = prev.Key + prev.Value.TotalTicks;
            if (prevEnd > start)
            {
                overlap = prevEnd - start;
            }
        }
        if (index + 1 < startToEffectsMap.Count)
        {
            var after = startToEffectsMap.ElementAt(index + 1);
            long afterStart = after.Key;
            if (afterStart < end)
            {
                overlap += end - afterStart;
            }
        }

        long min = overlap + 100L;
        min -= min % 100L;
        min = Math.Max(Helper.MinEffectDuration, min);
        // Clamping with long.MaxValue as the upper bound leaves values above the minimum
        // unchanged, so this only raises values that are too small.
        return LCMath.Clamped(newValue, min, long.MaxValue);
    }

    /// <summary>
    /// Copying clones each task into the scenario with a fresh name. Moving removes the originals
    /// first and then adds clones, so moved tasks arrive as new objects named with isRename set.
    /// Tasks whose clone is not a ScenarioTask are skipped.
    /// </summary>
    public void AddTasksToScenario(Scenario scenario, ScenarioTask[] tasks, bool isCopy)
    {
        var isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }

        if (isCopy)
        {
            foreach (ScenarioTask task in tasks)
            {
                if (task.Clone(_scenarioManager, scenario) is ScenarioTask clone)
                {
                    clone.Name = _scenarioManager.GetNewName(task.Name, scenario.Id, isRename: false);
                    AddScenarioTaskCommand(scenario, clone);
                }
            }
        }
        else
        {
            RemoveScenarioTasks(tasks.ToList());
            var tasksToRedo = tasks;
            foreach (var task in tasksToRedo)
            {
                if (task.Clone(_scenarioManager, scenario) is ScenarioTask clone)
                {
                    clone.Name = _scenarioManager.GetNewName(task.Name, scenario.Id, isRename: true);
                    AddScenarioTaskCommand(scenario, clone);
                }
            }
        }

        if (!isContainerOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Only units among the entities are handled. Copies are cloned with unique names and appended
    /// back to back from the task's current end. Moves take each unit out of its old task and
    /// append a clone to this one.
    /// </summary>
    public void AddEntitiesToTask(ScenarioTask task, LCObject[] entities, bool isCopy)
    {
        var isContainerOpened = _isCommandsContainerOpened;
        if (!isContainerOpened)
        {
            OpenContainer();
        }

        if (isCopy)
        {
            var addChilds = new Dictionary<Unit, long>();
            long start = task.TotalTicks;
            var newObj = new List<LCObject>();
            // Names given in this batch are collected here, because the earlier clones are not yet
            // registered when the next name is generated.
            var exceptNames = new List<string>();
            foreach (Unit unit in entities.OfType<Unit>())
            {
                Unit clone = (Unit)unit.Clone(_scenarioManager, unit);
                clone.Name = _scenarioManager.GetNewName(unit.Name, task.Id, exceptNames);
                exceptNames.Add(clone.Name);
                addChilds.Add(clone, start);
                // Clones follow one another. For example, with a task of 10000 ticks and units of
                // 2000 and 3000, the clones start at 10000 and 12000.
                start += clone.TotalTicks;
                newObj.AddRange(clone.GetAllLCObjects<LCObject>());
            }

            ChangeSequenceCommand(task, addChilds, null, null, null, null);
            AddScenarioObjects(newObj.ToArray());
        }
        else
        {
            var redoAdd = entities.OfType<Unit>().ToList(); // юниты которые нужно добавить вторично
            foreach (Unit unit in entities.OfType<Unit>())
            {
                Unit clone = (Unit)unit.Clone(_scenarioManager, unit);
                clone.Name = _scenarioManager.GetNewName(unit.Name, task.Id, isRename: true);

                var clones = new Dictionary<Unit, long>()
            {
                { clone, task.TotalTicks }
            };
                // Only units that currently sit in a ScenarioTask are moved. For any other unit
                // the clone is made but never added.
                if (unit.Parent is ScenarioTask oldParent)
                {
                    var removes = new Dictionary<Unit, long>()
                    {
                        { unit, oldParent.GetStartOfPlayItem(unit.Id) }
                    };
                    var newObj = clone.GetAllLCObjects<LCObject>();
                    ChangeSequenceCommand(oldParent,
                        null, removes, null, null, null);
                    RemoveChildrenInSequence<Unit, ScenarioTask>(redoAdd, new List<Transition>());
                    ChangeSequenceCommand(task, clones, null, null, null, null);
                    AddScenarioObjects(newObj.ToArray());
                }
            }
        }

        if (!isContainerOpened)
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Copying clones the tracks under unique names with Mixing.Normal. Moving takes the tracks out
    /// of the first track's unit, keeps their mixing, and inserts them at the index. The container
    /// is opened unconditionally and closed in finally, even on the early return.
    /// </summary>
    public void AddEntitiesToUnit(Unit unit, LCObject[] entities, bool isCopy, int index = -1)
    {
        OpenContainer();
        try
        {
            if (isCopy)
            {
                var tracks = new Dictionary<Track, Mixing>();
                List<string> exceptNames = new List<string>();
                foreach (Track track in entities.OfType<Track>())
                {
                    Track clone = (Track)track.Clone(_scenarioManager, unit);
                    clone.Name = _scenarioManager.GetNewName(track.Name, unit.Id, exceptNames);
                    exceptNames.Add(clone.Name);
                    tracks.Add(clone, Mixing.Normal);
                }
                AddTracksToUnit(unit, tracks, index);
            }
            else
            {
                var tracks = entities.OfType<Track>().ToList();
                var oldUnit = tracks.FirstOrDefault()?.Parent as Unit;
                if (oldUnit == null)
                {
                    return;
                }

                // Assumes all moved tracks belong to the first track's unit. The dictionary
                // indexer throws KeyNotFoundException for a track that is not in it.
                var mixings = oldUnit.TrackToMixingDictionary;
                Dictionary<Track, Mixing> dictionary = new Dictionary<Track, Mixing>();
                foreach (var track in tracks)
                {
                    dictionary.Add(track, mixings[track]);
                }

                RemoveTracksFromUnit(oldUnit, tracks);
                AddTracksToUnit(unit, dictionary, index);
            }
        }
        finally
        {
            CloseContainer(isUndoableCommand: true, isGroupable: true);
        }
    }

    /// <summary>
    /// Tracks in the same unit are handled by one call, so the unit's length comes from both new
    /// durations at once. Tracks in different units get separate calls. If t1 and t2 are the same
    /// track, the indexer initializer keeps t2Duration.
    /// </summary>
    public void UpdateParentSequence(Track t1, long t1Duration, Track t2, long t2Duration)
    {
        if (ReferenceEquals(t1.Parent, t2.Parent))
        {
            Dictionary<Track, long> dictionary = new()
        {
            [t1] = t1Duration,
            [t2] = t2Duration,
        };
            UpdateParentSequence(dictionary);
        }
        else
        {
            UpdateParentSequence(new Dictionary<Track, long>() { { t1, t1Duration } });
            UpdateParentSequence(new Dictionary<Track, long>() { { t2, t2Duration } });
        }
    }

    /// <summary>
    /// The clone keeps the original intersection point and joins the two given effects. Its name
    /// comes from the original transition's name and overrides the one set in CreateTransition.
    /// </summary>
    private Transition GetCloneOfTransition(Transition transition, Effect clone1, Effect clone2)
    {
        var clone = CreateTransition(clone1, clone2, transition.IntersectionPoint, clone1);
        clone.Name = _scenarioManager.GetNewName(transition.Name);
        return clone;
    }

    /// <summary>
    /// The transition's parent is the parent of the given effect, and its id comes from the
    /// scenario manager's counter.
    /// </summary>
    private Transition CreateTransition(IPlayingEntity firstItem, IPlayingEntity secondItem, long intersectionPoint, Effect effect)
    {
        return new Transition(firstItem, secondItem, intersectionPoint)
        {
            Parent = effect.Parent,
            Id = _scenarioManager.GetNewCurrentId(),
            Name = _scenarioManager.GetNewName("Transition")
        };
    }

    /// <summary>
    /// Groupable room command, used while a container is open. Its arguments are the same as for
    /// RoomMask.
    /// </summary>
    private void RoomMaskGroupable(
        RoomState roomState,
        ManipulationTypes manipulationType,
        bool isPivotSelected,
        IEnumerable<LCObject>? newSelection = null,
        SelectionOption cleanOldSelection = SelectionOption.New,
        string? displayName = null)
    {
        var command = new RoomMaskGroupable(_selection, roomState, manipulationType, isPivotSelected, newSelection, cleanOldSelection, displayName);

        PrepareExecute(command);
    }
    /// <summary>
    /// Plain room command, used outside containers. It records selection, manipulation type and
    /// pivot state together.
    /// </summary>
    private void RoomMask(
        RoomState roomState,
        ManipulationTypes manipulationType,
        bool isPivotSelected,
        IEnumerable<LCObject>? newSelection = null,
        SelectionOption cleanOldSelection = SelectionOption.New,
        string? displayName = null)
    {
        var command = new RoomMask(_selection, roomState, manipulationType, isPivotSelected, newSelection, cleanOldSelection, displayName);

        PrepareExecute(command);
    }

    /// <summary>
    /// The selection goes to the command along with the scene and layer managers.
    /// </summary>
    public void AddAttachedSceneObject(LCSceneObject so)
    {
        var command = new AddAttachedSceneObject(_sceneManager, so, _layerManager, _selection);
        PrepareExecute(command);
    }

    /// <summary>
    /// The direction is given by isUp, and all listed pages move in one command.
    /// </summary>
    public void UpDownVisualizationPages(List<LCReportVisualizationPage> pages, bool isUp)
    {
        var command = new UpDownVisualizationPages(pages, isUp);

        PrepareExecute(command);
    }

    /// <summary>
    /// Each address lamp is paired with the scene lamp found through its LampId. The `as` cast
    /// yields null when that object is not an LCLamp. ToDictionary throws if the same address lamp
    /// appears twice.
    /// </summary>
    public void RemoveAddressLamps(List<LCAddressLamp> objectsToRemove)
    {
        var dictionaryObjectsToRemove = objectsToRemove.ToDictionary(x => x, x => _sceneManager.GetLCObjectById(x.LampId) as LCLamp);

        var command = new RemoveAddressLamps(_addressingManager, dictionaryObjectsToRemove);

        PrepareExecute(command);
    }

    /// <summary>
    /// Private: only RemoveAddressObjects removes universes, after sorting them out of a mixed set.
    /// </summary>
    private void RemoveUniverses(List<LCAddressUniverse> universes)
    {
        var command = new RemoveUniverses(_addressingManager, universes);

        PrepareExecute(command);
    }

    /// <summary>
    /// Collects all descendants of the given address objects, then removes lamps, universes and the
    /// rest through separate commands in one named container. The addressing manager's selection
    /// lists are pruned directly, outside any command.
    /// </summary>
    public void RemoveAddressObjects(List<LCAddressObject> addressObjects, string commandName)
    {
        var allAddressObjects = new List<LCAddressObject>();
        GetAllAddressObjectsChildren(addressObjects, allAddressObjects);

        OpenContainer();

        var addressLamps = allAddressObjects.OfType<LCAddressLamp>().ToList();
        if (addressLamps.Any())
        {
            RemoveAddressLamps(addressLamps);
        }

        var universes = allAddressObjects.OfType<LCAddressUniverse>().ToList();
        if (universes.Any())
        {
            RemoveUniverses(universes);
        }

        var objectsToRemove = allAddressObjects.Except(addressLamps).Except(universes).ToList();
        if (objectsToRemove.Any())
        {
            var command = new RemoveAddressObjects(_addressingManager, objectsToRemove, commandName);

            PrepareExecute(command);
        }

        // Removed objects are taken out of both selection lists so that nothing deleted stays
        // selected.
        _addressingManager.SelectedUniverseObjects =
            _addressingManager.SelectedUniverseObjects.Except(allAddressObjects).ToList();
        _addressingManager.SelectedAddressDevices =
            _addressingManager.SelectedAddressDevices.Except(allAddressObjects).ToList();

        CloseContainer(commandName);
    }
    /// <summary>
    /// Depth-first collection. Device groups, universe groups, universes and devices have their
    /// children looked up by ParentId and visited recursively, while any other kind is added
    /// without descending.
    /// </summary>
    private void GetAllAddressObjectsChildren(List<LCAddressObject> addressObjects, List<LCAddressObject> allAddressObjects)
    {
        allAddressObjects.AddRange(addressObjects);
        foreach (var addressObject in addressObjects)
        {
            if (addressObject is LCAddressDeviceGroup or LCAddressUniverseGroup or LCAddressUniverse or LCAddressDevice)
            {
                var childObjects = _addressingManager.GetPrimitives<LCAddressObject>(x => x.ParentId == addressObject.Id).ToList();
                GetAllAddressObjectsChildren(childObjects, allAddressObjects);
            }
        }
    }

    /// <summary>
    /// Texture files are copied into the project's textures folder, or into the temporary folder
    /// when the project has no path, and the material is registered as a resource. Both steps
    /// happen directly, before the command assigns the material to the objects.
    /// </summary>
    public void UpdateMaterial(LCMaterial material, List<LCSceneObject> sceneObjects)
    {
        //CopyTextureFiles must before AddResources
        ResourceCache.CopyTextureFiles(material, LCFileManager.GetTexturesFolderPath(_sceneManager.CurrentProject.Path ?? _sceneManager.CurrentProject.TempPath));
        _sceneManager.AddResources(null, [material]);

        var command = new UpdateMaterial(_sceneManager, material, sceneObjects);
        PrepareExecute(command);
    }

    /// <summary>
    /// No command is created when the user scale is already one.
    /// </summary>
    public void NormalizeScale(LCSceneEntity sceneEntity)
    {
        if (sceneEntity.UserScale == Vector3.One)
        {
            return;
        }

        var command = new NormalizeScale(sceneEntity);

        PrepareExecute(command);
    }

    /// <summary>
    /// Sets the reverse flag on all listed address lamps in one command.
    /// </summary>
    public void ChangeLampDataReverse(List<LCAddressLamp> addressLamps, bool isReverse)
    {
        var command = new ChangeLampDataReverse(addressLamps, isReverse);
        PrepareExecute(command);
    }


    /// <summary>
    /// Without a schedule manager, this and every schedule method below that needs one returns
    /// without a command.
    /// </summary>
    public void AddScheduleGroup(LCScheduleGroup lcGroup)
    {
        if (_scheduleManager == null)
        {
            return;
        }

        var command = new AddScheduleGroup(_scheduleManager, lcGroup);
        PrepareExecute(command);
    }

    /// <summary>
    /// Removes a whole schedule group through the schedule manager. Nothing happens if there is no
    /// manager.
    /// </summary>
    public void DeleteScheduleGroup(LCScheduleGroup lcGroup)
    {
        if (_scheduleManager == null)
        {
            return;
        }

        var command = new DeleteScheduleGroup(_scheduleManager, lcGroup);
        PrepareExecute(command);
    }

    /// <summary>
    /// The group and the schedule are passed together, so the command knows where the schedule
    /// goes.
    /// </summary>
    public void AddScheduleToGroup(LCScheduleGroup lcGroup, LCSchedule lcSchedule)
    {
        if (_scheduleManager == null)
        {
            return;
        }

        var command = new AddScheduleToGroup(_scheduleManager, lcGroup, lcSchedule);
        PrepareExecute(command);
    }

    /// <summary>
    /// Note the argument order: the command takes the item before the group and the schedule.
    /// </summary>
    public void AddScheduleItem(LCScheduleGroup lcGroup, LCSchedule lcSchedule, LCScheduleItem scheduleItem)
    {
        if (_scheduleManager == null)
        {
            return;
        }

        var command = new AddScheduleItem(_scheduleManager, scheduleItem, lcGroup, lcSchedule);
        PrepareExecute(command);
    }

    /// <summary>
    /// Deletes items from a known group and schedule. RemoveScheduledTasks below takes only the
    /// items.
    /// </summary>
    public void DeleteScheduledTasks(LCScheduleGroup lcGroup, LCSchedule lcSchedule, List<LCScheduleItem> scheduleItems)
    {
        if (_scheduleManager == null)
        {
            return;
        }

        var command = new DeleteScheduleItems(_scheduleManager, lcGroup, lcSchedule, scheduleItems);
        PrepareExecute(command);
    }

    /// <summary>
    /// Unlike DeleteScheduledTasks, only the items are given, without their group or schedule.
    /// </summary>
    public void RemoveScheduledTasks(List<LCScheduleItem> scheduleItems)
    {
        if (_scheduleManager == null)
        {
            return;
        }

        var command = new RemoveScheduleItems(_scheduleManager, scheduleItems);
        PrepareExecute(command);
    }

    /// <summary>
    /// These schedule-item setters need no schedule manager. The item may be null and is passed to
    /// the command unchecked.
    /// </summary>
    public void ChangeScheduleScenario(LCScheduleItem? scheduleItem, Scenario scenario)
    {
        var command = new ChangeScheduleScenario(scheduleItem, scenario);
        PrepareExecute(command);
    }

    /// <summary>
    /// The day type is a WeekDays value, passed as is.
    /// </summary>
    public void ChangeScheduleDayType(LCScheduleItem? scheduleItem, WeekDays dayType)
    {
        var command = new ChangeScheduleDayType(scheduleItem, dayType);
        PrepareExecute(command);
    }

    /// <summary>
    /// Sets the item's specific date and time.
    /// </summary>
    public void ChangeScheduleSpecifiedDateTime(LCScheduleItem? scheduleItem, DateTime dateTime)
    {
        var command = new ChangeScheduleDateTime(scheduleItem, dateTime);
        PrepareExecute(command);
    }

    /// <summary>
    /// The looping flag is passed unchanged.
    /// </summary>
    public void ChangeScheduleIsLooped(LCScheduleItem? scheduleItem, bool isLooped)
    {
        var command = new ChangeScheduleIsLooped(scheduleItem, isLooped);
        PrepareExecute(command);
    }

    /// <summary>
    /// Commands built by the caller go straight through PrepareExecute, so they follow the same
    /// container and re-entrancy rules as the others.
    /// </summary>
    public void ChangeUniformValue(ChangeUniformCommand command)
    {
        PrepareExecute(command);
    }

    /// <summary>
    /// A command prepared elsewhere, executed under the same container, history and re-entrancy
    /// rules.
    /// </summary>
    public void SetDefaultUniforms(SetDefaultUniformValuesCommand command)
    {
        PrepareExecute(command);
    }

    /// <summary>
    /// Prebuilt fit-to-raster command, executed like the other shader-effect commands.
    /// </summary>
    public void SetShaderEffectFitToRaster(FitToRasterCommand command)
    {
        PrepareExecute(command);
    }
}
