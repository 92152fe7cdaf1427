/*
 * Main window view model of a shader editor. It holds the current source document, compiles its
 * text into a shader through a shared GL service, and hands that shader to a player. It also keeps
 * a list of recently used files that is stored in the settings. Opening a file in the same window
 * and creating a new one first go through CheckIsDirtyAndSave, so unsaved edits can be saved,
 * discarded or kept. File pickers, confirmations and error notifications are requested through
 * ReactiveUI interactions, which the view answers, and the window title follows the document's
 * file name.
 */
using Avalonia.Controls.Notifications;
using Avalonia.Platform.Storage;
using AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;
using AlbeDor.ShaderEditor.Services.Gl;
using AlbeDor.ShaderEditor.Services.Settings;
using AlbeDor.ShaderEditor.ViewModels.LCShaders;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.LCShaders;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace AlbeDor.ShaderEditor.ViewModels;

public partial class MainViewModel : ViewModelBase
{
    const string AppName = "AlbeDor.ShaderEditor";

    /// <summary>
    /// Each add drops the last entry once the count passes this limit, so adding never grows the
    /// list beyond it.
    /// </summary>
    const int MaxRecentFiles = 25;

    /// <summary>
    /// CreateNew uses this as its starting source and compiles it right away; the trailing comments
    /// describe the uniforms and the LCCONTROL annotation format a shader may use.
    /// </summary>
    const string NewTemplate = """
        #version 330 core

        /* LCMETA Name 'New AlbeDor shader' */
        /* LCMETA Description '' */
        /* LCMETA Categories '' */

        out vec4 fragColor;

        uniform vec3 iResolution;
        uniform float iTime;

        uniform float RED;     /* LCCONTROL 'Red color' 1.0 1.0 0.0 'Red color description' */
        uniform float GREEN;   /* LCCONTROL 'Green color' 0.0 1.0 0.0 'Green color description' */
        uniform float BLUE;    /* LCCONTROL 'Blue color' 0.0 1.0 0.0 'Blue color description' */

        void main()
        {
           //mainImage(fragColor, gl_FragCoord.xy); // for shadertoy
           fragColor=vec4(vec3(RED, GREEN, BLUE)* (.75 - 0.5 * sin(2.*iTime)), 1.0);
        }

        // out vec4 fragColor; - output fragment color vec4(r,g,b,a); required;
        // uniform vec3 iResolution; - uniform size shader (width, height, z);
        // uniform float iTime; - current time in seconds;
        // uniform vec4 iData - vec4(year,month,day,second_from_start_of_the_day); 

        // LCCONTROL - uniform with control in AlbeDor;
        // uniform type uniformName /*LCCONTROL 'Name' value maxValue minValue 'Description'*/
        // Sample point uniform:
        // uniform vec2 CenterPos; 	/* LCCONTROL 'CenterPosition' <0.5, 0.5> <1, 1> <0, 0> 'Center position'*/
        // Sample color uniform:
        // uniform vec4 BACKGR; 	/* LCCONTROL 'Background' <1, 1, 1, 1> 'Background color'*/
        """;

    /// <summary>
    /// Loaded once from SettingsService; its RecentFiles list is overwritten from the bound
    /// collection and saved after every change to recents.
    /// </summary>
    readonly Services.Settings.Settings _settings;
    readonly GlService _glService;

    /// <summary>
    /// The input is a title and a message; a null result falls into the default branch in
    /// CheckIsDirtyAndSave and counts as Cancel.
    /// </summary>
    private readonly Interaction<(string, string), ConfirmDialogResult?> _confirmYesNoCancelInteraction = new();
    public Interaction<(string, string), ConfirmDialogResult?> ConfirmYesNoCancelInteraction =>
        _confirmYesNoCancelInteraction;

    /// <summary>
    /// Compile swallows any exception from handling this interaction, while the other callers let
    /// it propagate.
    /// </summary>
    private readonly Interaction<(string title, NotificationType type), bool> _showNotification = new();
    public Interaction<(string title, NotificationType type), bool> ShowNotificationInteraction =>
         _showNotification;

    [Reactive]
    private GlPlayerViewModel _glPlayer;

    /// <summary>
    /// Created on the first successful-text compile and then recompiled in place, so later files
    /// reuse the same instance.
    /// </summary>
    [Reactive]
    private ShaderViewModel _currentShader;

    [Reactive]
    private ObservableCollection<RecentFileItem> _recentFiles = [];

    [Reactive]
    private SourceCodeViewModel _sourceCode;

    // ReactiveUI.SourceGenerators 4.2 no longer generates [ObservableAsProperty] fields: the helper
    // is written by hand, as its README shows for ReactiveUI 20.
    private readonly ObservableAsPropertyHelper<string> _titleHelper;
    public string Title => _titleHelper.Value;

    public MainViewModel()
    {
        _settings = SettingsService.Get();

        // The bound collection is a separate copy of the settings list; changes reach the settings
        // only through the ToList writes in the recent-file helpers.
        var recents = new ObservableCollection<RecentFileItem>();
        foreach (var recentItem in _settings.RecentFiles)
        {
            recents.Add(recentItem);
        }
        RecentFiles = recents;

        // The service is shared by the player and every ShaderViewModel, and Dispose releases it.
        _glService = new GlService(new RxAvaloniaGlDispatcher());
        GlPlayer = new GlPlayerViewModel(_glService);

        // Set title
        _titleHelper = this
            .WhenAnyValue(viewModel => viewModel.SourceCode.Filename,
            f =>
            {
                // For example, a file name of "shaders/wave.frag" gives "wave.frag -
                // AlbeDor.ShaderEditor", while a null or empty name leaves just AppName.
                var title = AppName;
                var filename = "";
                if (!string.IsNullOrEmpty(f))
                {
                    filename = Path.GetFileName(f);
                }
                if (!string.IsNullOrWhiteSpace(filename))
                {
                    title = $"{filename} - {title}";
                }
                return title;
            })
            .ToProperty(this, x => x.Title, AppName);

        // Defer calling Async function since it needs an Avalonia dispatcher main loop
        RxApp.MainThreadScheduler.Schedule(async () =>
        {
            // Playback starts before any file is loaded; args[0] is the program path, so only the
            // first real argument is tried as a file to open.
            await GlPlayer.PlayCommand.Execute();

            var args = Environment.GetCommandLineArgs();
            if (args.Length > 1 && File.Exists(args[1]))
            {
                await OpenFileByFilename(args[1]);
            }
        });
    }

    [ReactiveCommand]
    private async Task ClickActionError(int lineNumber)
    {
        if (SourceCode is not null)
        {
            // Moves the editor to the given line, typically from an error entry, and does nothing
            // when no document is loaded.
            await SourceCode.GotoLineNumberCommand.Execute(lineNumber);
        }
    }

    [ReactiveCommand]
    private async Task Compile(bool save = false)
    {
        // Null or empty text skips everything, so the player keeps whatever shader it already had.
        if (!string.IsNullOrEmpty(SourceCode?.DocumentText?.Text))
        {
            if (CurrentShader is null)
            {
                CurrentShader = new ShaderViewModel(SourceCode.DocumentText.Text, _glService);
            }
            else
            {
                CurrentShader.Compile(SourceCode.DocumentText.Text);
            }

            // A compile-and-save writes only when the compile had no errors and the document
            // already has a file and is dirty, so a new document never opens a save-as dialog from
            // here.
            if (save && CurrentShader.Errors.Any() == false)
            {
                if (!SourceCode.IsNew && SourceCode.IsDirty)
                {
                    await SaveFile();
                }
            }
            // The player receives the shader even when it has errors; the notification below only
            // reports them.
            GlPlayer.SetShader(CurrentShader);

            if (CurrentShader.Errors.Count > 0)
            {
                try
                {
                    await ShowNotificationInteraction.Handle(("Compilation ended with errors", NotificationType.Error));
                }
                catch (Exception) { }
            }
        }
    }

    [ReactiveCommand]
    private void ClearRecents()
    {
        // Both the view's list and the settings copy are cleared before saving, so the two stay in
        // step.
        RecentFiles.Clear();
        _settings.RecentFiles.Clear();
        SettingsService.Save();
    }
    public Interaction<string, IStorageFile> OpenFileInteraction { get; } = new();
    public Interaction<string, IStorageFile> SaveFileInteraction { get; } = new();

    [ReactiveCommand]
    private async Task OpenFile(string param)
    {
        var message = $"The '{CurrentShader?.Name}' has been modified. Save it before opening another shader?";
        // A non-empty parameter means the chosen file opens in another process, so the current
        // document is left alone and is not checked for unsaved changes.
        var canContinue = !string.IsNullOrEmpty(param) || await CheckIsDirtyAndSave(message);
        if (canContinue)
        {
            var file = await OpenFileInteraction.Handle("Open File");
            if (file is not null)
            {
                // A picked item with no local path yields null or empty and is silently ignored.
                var filename = file.TryGetLocalPath();
                if (!string.IsNullOrEmpty(filename))
                {
                    if (string.IsNullOrEmpty(param))
                    {
                        await OpenFileByFilename(filename);
                    }
                    else
                    {
                        OpenNewWindowByFilename(filename);
                    }
                }
            }
        }
    }

    [ReactiveCommand]
    private async Task OpenFileByFilename(string filename)
    {
        if (File.Exists(filename))
        {
            var code = File.ReadAllText(filename);

            // Replacing SourceCode updates the title; the recent entry then takes the shader name
            // produced by this compile.
            SourceCode = new(code, filename);
            await Compile();

            AddToRecentFiles(filename, CurrentShader?.Name ?? "");
        }
        else
        {
            // Not Founded
            await ShowNotificationInteraction.Handle(($"File '{filename}' not founded.", NotificationType.Error));

            // A missing file is dropped from recents so it stops being offered.
            RemoveFromRecentFiles(filename);
        }
    }

    [ReactiveCommand]
    private async Task CreateNew()
    {
        var message = $"The '{CurrentShader?.Name}' has been modified. Save it before opening another shader?";
        var canContinue = await CheckIsDirtyAndSave(message);
        if (canContinue)
        {
            // IsNew makes the first save go through SaveAsFile, so the placeholder name is never
            // written to disk as is.
            SourceCode = new(NewTemplate, "NewShader.frag") { IsNew = true };

            await Compile();
        }
    }

    [ReactiveCommand]
    private async Task SaveFile()
    {
        try
        {
            // A missing document also takes this path, and SaveAsFile then does nothing.
            if (SourceCode?.IsNew ?? true)
            {
                await SaveAsFile();
                return;
            }

            await SaveCore(SourceCode.Filename);
        }
        catch (IOException)
        {
            ShowNotificationInteraction.Handle(("Error saving file", NotificationType.Error));
        }
    }


    [ReactiveCommand]
    private async Task SaveAsFile()
    {
        if (SourceCode is not null)
        {
            var file = await SaveFileInteraction.Handle(Path.GetFileName(SourceCode.Filename));
            try
            {
                if (file is not null)
                {
                    var filename = file.TryGetLocalPath();
                    if (!string.IsNullOrEmpty(filename))
                    {
                        SourceCode.IsDirty = true;
                        SourceCode.Filename = filename;
                        await SaveCore(SourceCode.Filename);

                        // The new path also changes the title through the WhenAnyValue
                        // subscription and moves the file to the front of recents.
                        AddToRecentFiles(SourceCode.Filename, CurrentShader?.Name ?? "");
                    }
                }
            }
            catch (IOException)
            {
                ShowNotificationInteraction.Handle(("Error saving file", NotificationType.Error));
            }
        }
    }

    [ReactiveCommand]
    private void OpenNewWindowByFilename(string filename)
    {
        // Starts another instance of the running executable with the file as its first argument,
        // which that instance's constructor opens.
        var startInfo = new ProcessStartInfo(Environment.ProcessPath!);
        startInfo.ArgumentList.Add(filename);
        Process.Start(startInfo);
    }

    void RemoveFromRecentFiles(string filename)
    {
        // Entries match by exact string comparison of the path, so differently written paths to
        // the same file are kept apart.
        var item = RecentFiles.FirstOrDefault(x => x.Filename == filename);
        if (item is not null)
        {
            RecentFiles.Remove(item);
        }

        _settings.RecentFiles = RecentFiles.ToList();
        SettingsService.Save();
    }

    void AddToRecentFiles(string filename, string name)
    {
        // Removing first moves a reopened file to the front instead of duplicating it; for
        // example, [b, a] becomes [a, b] after opening a.
        RemoveFromRecentFiles(filename);

        // Add
        RecentFiles.Insert(0, new RecentFileItem(name, filename, DateTime.Now));

        // Remove if superior to Max
        if (RecentFiles.Count > MaxRecentFiles)
        {
            RecentFiles.RemoveAt(RecentFiles.Count - 1);
        }

        // Save
        _settings.RecentFiles = RecentFiles.ToList();
        SettingsService.Save();
    }

    private async Task SaveCore(string filename)
    { 
        // Failures are written to the console and shown as a notification, not rethrown, so
        // callers go on; CheckIsDirtyAndSave detects a failed save through IsDirty.
        if (SourceCode is not null)
        {
            try
            {
                await SourceCode.Save(filename);
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex);
                await ShowNotificationInteraction.Handle(($"{CurrentShader?.Name} was not saved.", NotificationType.Error));
            }
        }
        
    }


    /// <summary>
    /// Returns true when the caller may replace the document: nothing is unsaved, the user chose
    /// No, or the user chose Yes and the save left the document clean. Cancel, a closed dialog
    /// (null) or a cancelled save-as picker returns false.
    /// </summary>
    public async Task<bool> CheckIsDirtyAndSave(string message)
    {
        if (SourceCode?.IsDirty == true)
        {
            var result = await ConfirmYesNoCancelInteraction.Handle(("Confirmation", message));

            switch (result)
            {
                case ConfirmDialogResult.Yes:
                    // The caller continues after Yes only if the save completed.
                    await SaveFile();
                    if (SourceCode?.IsDirty == true)
                    {
                        return false;
                    }
                    break;
                case ConfirmDialogResult.No:
                    break;
                case ConfirmDialogResult.Cancel:
                default:
                    return false;
            }
        }
        return true;
    }
    /// <summary>
    /// The player is disposed before the GL service it was built on.
    /// </summary>
    public void Dispose()
    {
        GlPlayer?.Dispose();

        _glService.Dispose();
    }
}
