/*
 * Takes a PNG capture of the 3D scene into the current project and then tells the user whether it
 * worked. The capture size comes from the project rendering settings, read once in the constructor
 * and mapped to pixels by GetWidthHeightByEnum. The capture itself runs on a worker task. The
 * notification carries a callback that opens the project's visualization folder through
 * OpenFolder. Nothing happens when no project path is available.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Services;
using NLog;
using static AlbeDor.Engine3D.Core.Settings.RenderingSettings_Project;

namespace AlbeDor.ViewModel.Commands;

public class CaptureSceneEngineCmd : CustomCommand
{
    private readonly IProjectManager _projectManager;
    private readonly IInteractionService _interactionService;
    private readonly RenderingSettings_Project _renderingSettingsProject;


    public CaptureSceneEngineCmd(IProjectManager projectManager, IInteractionService interactionService, ISettingsService settingsService)
    {
        _projectManager = projectManager;
        _interactionService = interactionService;

        // The 'as' cast leaves this null if the settings service returns some other settings type;
        // Execute reads it without a check.
        _renderingSettingsProject = settingsService.GetSettings(CommonEntities.Enums.SettingsType.RenderingSettings_Project) as RenderingSettings_Project;
    }

    /// <summary>
    /// The method is async void, so any exception from the capture task surfaces on the caller's
    /// synchronization context instead of being observed by a caller.
    /// </summary>
    public override async void Execute(object parameter)
    {
        string projPath = _projectManager.GetProjectPath();
         
        // Without a project there is nowhere to store the image, so the command quietly does
        // nothing.
        if (string.IsNullOrEmpty(projPath)) return;

        // The name is stamped to the second, for example sceneview_YYMMDD-HHMMSS.png with a
        // 24-hour clock. Two captures within the same second therefore get the same name.
        string fileName = $"sceneview_{DateTime.Now:yyMMdd-HHmmss}.png";
        // The stored numeric value is cast back to the engine's Resolutions enum. An unknown value
        // still gives 800 x 480 through the default branch.
        var widthHeight = GetWidthHeightByEnum((AlbeDor.Engine3D.Core.Settings.Resolutions)_renderingSettingsProject.Resolution.Value);
        // The capture runs on a thread-pool task so the UI thread can keep working. The method
        // resumes here with the bool that MakeAndSaveScreenCapture returns.
        bool isSuccess = await Task.Factory.StartNew(() => _projectManager.MakeAndSaveScreenCapture(fileName, widthHeight.Item1, widthHeight.Item2));
        string title = Resources.ApplicationName;
        string message = isSuccess ? Resources.ScreenshotCapturedMessage : Resources.ScreenshotCaptureError;
        NotificationType type = isSuccess ? NotificationType.Information : NotificationType.Error;
        var imagesFolder = AlbeDor.Global.LCFileManager.GetVisualizationFolderPath(projPath);

       // The folder path is computed whether or not the capture succeeded. The notification's
       // action lets the user open that folder from either outcome.
       _interactionService.ShowNotification(title, message, () => OpenFolder(imagesFolder), type);
    }

    /// <summary>
    /// Maps the resolution setting to width and height in pixels, e.g. Res1920x1080 gives 1920 x
    /// 1080; any value not listed falls back to 800 x 480, the same as Res800x480.
    /// </summary>
    Tuple<int, int> GetWidthHeightByEnum(AlbeDor.Engine3D.Core.Settings.Resolutions resolution)
    {            
        switch (resolution)
        {
            case AlbeDor.Engine3D.Core.Settings.Resolutions.Res800x480: return new Tuple<int, int>(800, 480);
            case AlbeDor.Engine3D.Core.Settings.Resolutions.Res1024x768: return new Tuple<int, int>(1024, 768);
            case AlbeDor.Engine3D.Core.Settings.Resolutions.Res1280х1024: return new Tuple<int, int>(1280, 1024);
            case AlbeDor.Engine3D.Core.Settings.Resolutions.Res1280х720: return new Tuple<int, int>(1280, 720);
            case AlbeDor.Engine3D.Core.Settings.Resolutions.Res1920х1080: return new Tuple<int, int>(1920, 1080);
            default: return new Tuple<int, int>(800,480);
        }
    }

    private void OpenFolder(string imagesFolderPath)
    {
        try
        {
            // A trailing separator is appended and shell execution with the open verb hands the
            // path to the OS shell. For a directory, this normally opens a file browser.
            ProcessStartInfo startInfo = new()
            {
                FileName = imagesFolderPath + Path.DirectorySeparatorChar,
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            // Failures such as a missing folder are only logged, so clicking the notification
            // never throws into the UI.
            LogManager.GetCurrentClassLogger().Error(ex);
        }
    }
}
