/*
 * Single entry point through which view models request windows, dialogs, message boxes,
 * notifications and file pickers. This keeps view models independent of view classes. Some members
 * return the user's answer directly, such as a result, string, date, flag or view model. Others
 * take callbacks that receive the result, so the call itself returns nothing.
 */
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.Providers;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Enums;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.ViewModel.Services;

public interface IInteractionService
{
    /// <summary>
    /// Shows a plain window, or a dialog with an optional action.
    /// </summary>
    void ShowWindow(BaseViewModel<object> viewModel);
    void ShowDialog(BaseDialogViewModel viewModel);
    void ShowDialog(BaseDialogViewModel viewModel, Action action);

    void ShowMessageBox(string message);
    void ShowMessageBox(string message, string caption);
    void ShowErrorBox(string message, string caption);
    void ShowInformationBox(string message, string caption);

    /// <summary>
    /// These overloads return the button the user chose from the requested MessageWindowButtons
    /// set. The void forms above return nothing.
    /// </summary>
    MessageWindowResult ShowInformationBox(string message, string caption, MessageWindowButtons button);
    MessageWindowResult ShowWarningBox(string message, string caption, MessageWindowButtons button);
    MessageWindowResult ShowMessageBox(string message, string caption, MessageWindowButtons button, MessageWindowIcons icon);

    void ShowHotkeysWindow(IEnumerable<HotKeyAccordance> hotKeysItems);
    void ShowControlGuideWindow();

    /// <summary>
    /// Returns the name the user entered for the given current name.
    /// </summary>
    string ShowRenameDialog(string currentName, string caption);

    /// <summary>
    /// Returns the dialog's view model so the caller can read what the user entered. dmxSizeType
    /// defaults to Dmx512.
    /// </summary>
    AddUniverseVM ShowAddUniverseDialog(IAddressingManager addressingManager, int universeId, DmxSizeTypes dmxSizeType = DmxSizeTypes.Dmx512);
    AddAddressDeviceVM ShowAddAddressDevice();

    /// <summary>
    /// The second item is nullable, so callers must handle a missing string alongside the chosen
    /// conflict result.
    /// </summary>
    Tuple<FileConflictDialogResults, string?> ShowFileConflictDialog(string filePath);

    string ShowNewOpenFileDialog(string filter, string lastPath);

    /// <summary>
    /// These dialogs report the chosen scene object through addAction. The bool passed with it is a
    /// flag from the dialog.
    /// </summary>
    void ShowAddEntityDialog(Action<SaveLoadDto, bool> addAction);
    void ShowImportObjectDialog(Action<SaveLoadDto, bool> addAction);
    void ShowAddCustomLuminaryDialog(string iesFilePath);
    /// <summary>
    /// Takes the current name, the step vectors and availability flags. okAction receives the
    /// dialog's view model, and cancelAction runs on cancel.
    /// </summary>
    void ShowAddClusterDialog(string name, Vector3 step, Vector3 minStep, Vector3 interval, bool isCopyAvailable, bool isCartesianClusterAvailable, bool isRadialClusterAvailable, AlbeDor.CommonEntities.Enums.ManipulationTypes gizmoManipulationType, Action<AddClusterDialogVM> okAction, Action cancelAction);
    void ShowReplaceToDialog(Action<SaveLoadDto> addAction);

    void ShowAboutWindow();
    void ShowErrorReportWindow();

    /// <summary>
    /// onClick is the action tied to clicking the notification.
    /// </summary>
    void ShowNotification(string title, string body, Action onClick, NotificationType notificationType);

    void CloseApplication();

    /// <summary>
    /// addAction receives the same pair of string sequences that IScenariosDialogVM holds.
    /// </summary>
    void ShowScenariosDialog(Action<Tuple<IEnumerable<string>, IEnumerable<string>>> addAction);

    string ShowListDialog(List<string> listItems, string caption);
    string ShowScheduleListDialog(List<string> listItems, string directoryPath);

    void ShowControlSettings(bool isModbusAndRemoteControlSettingsEnabled);

    /// <summary>
    /// The flags control whether white and amber components are shown. okAction receives the chosen
    /// colour.
    /// </summary>
    void ShowSetColorDialog(AlbeDor.CommonEntities.Color.CompositeColor compositeColor, bool displayWhiteComponent, bool displayAmberComponent, Action<AlbeDor.CommonEntities.Color.CompositeColor> okAction);
    void ShowSetColorToLampDevicesDialog(AlbeDor.CommonEntities.Color.CompositeColor compositeColor, bool displayWhiteComponent, bool displayAmberComponent, IAddressingManager addressingManager);
    void ShowSetColorToDevicesDialog(IAddressingManager addressingManager);

    void ShowUpdateWindow();
    void ShowRenderVideoWindow();

    void ShowSelectFolderDialog(Action<string> action);

    void ShowSetMaterialDialog(AlbeDor.CommonEntities.Cache.LCMaterial material, Action<AlbeDor.CommonEntities.Cache.LCMaterial> okAction);

    /// <summary>
    /// Takes a request string and a licensed DMX count. okAction receives two strings.
    /// </summary>
    void ShowLicensingWindow(string request, int licensedDmxCount, Action<string, string> okAction);
    void ShowLicenseChangedWindow(Action onUpdate);

    /// <summary>
    /// Returns the chosen date, starting from the given one.
    /// </summary>
    DateTime ShowCalendar(DateTime dateTime);

    /// <summary>
    /// Window handles: the main window, or a view looked up by name.
    /// </summary>
    IWindow GetMainWindow();
    IWindow GetView(string name);

    void ShowNewSaveWindow(bool saveAsync);

    /// <summary>
    /// Returns a flag from the scheduler date dialog for the given schedule item.
    /// </summary>
    bool ShowSchedulerDateDialog(ScheduleItemVM itemVM);

    void ShowExportLightControlDialog();

    /// <summary>
    /// okAction receives the chosen file path.
    /// </summary>
    void ShowSelectSaveFileDialog(string title, string ext, string initialDirectory, Action<string> okAction);

    void ShowProjectInfo(Action okAction);

    /// <summary>
    /// okAction receives the chosen effect for the given playing entity.
    /// </summary>
    void ShowChangeEffectType(IPlayingEntity parent, Action<Effect> okAction);
}
