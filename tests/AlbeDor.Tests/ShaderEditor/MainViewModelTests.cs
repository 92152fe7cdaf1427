/*
 * Runs MainViewModel's commands in Avalonia headless tests, with every dialog answered from this
 * class. Handlers registered on its interactions take the next path from _pickedFiles for the open
 * and save pickers and the next answer from _confirmAnswers for the yes/no/cancel dialog; they
 * also record each notification. A queued null stands for a cancelled picker. Queue.Dequeue throws
 * when the queue is empty, so a dialog a test did not expect fails it, and an empty queue at the
 * end shows every prepared answer was used. Each test writes its shaders into its own folder, and
 * Dispose releases the view model.
 */
using System.Reactive.Linq;
using Avalonia.Controls.Notifications;
using Avalonia.Headless.XUnit;
using AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;
using AlbeDor.ShaderEditor.Services.Utils;
using AlbeDor.ShaderEditor.ViewModels;
using Xunit;

namespace AlbeDor.Tests.ShaderEditor;

/// <summary>
/// The editor's jobs through MainViewModel as its views drive it: the file picker, the save picker,
/// the confirm dialog and the notifications are the interactions' handlers here.
/// </summary>
public sealed class MainViewModelTests : IDisposable
{
    private const string WavesShader = """
        #version 330 core

        /* LCMETA Name 'Waves' */
        /* LCMETA Categories 'Abstract, Color' */

        out vec4 fragColor;
        uniform vec3 iResolution;
        uniform float iTime;
        uniform float RED;     /* LCCONTROL 'Red' 1.0 1.0 0.0 'Red' */
        uniform float GREEN;   /* LCCONTROL 'Green' 0.0 1.0 0.0 'Green' */

        void main()
        {
            fragColor = vec4(RED, GREEN, 0.0, 1.0);
        }
        """;

    /// <summary>
    /// Kept under the test application's config folder, one folder per test.
    /// </summary>
    private readonly string _folder = Path.Combine(ShaderEditorTestApp.ConfigFolder, Guid.NewGuid().ToString("N"));
    private readonly List<(string Message, NotificationType Type)> _notifications = new();
    private readonly Queue<string?> _pickedFiles = new();
    private readonly Queue<ConfirmDialogResult> _confirmAnswers = new();
    private MainViewModel? _viewModel;

    public MainViewModelTests()
    {
        Directory.CreateDirectory(_folder);
    }

    public void Dispose()
    {
        _viewModel?.Dispose();
    }

    private MainViewModel CreateViewModel()
    {
        var viewModel = new MainViewModel();
        viewModel.ShowNotificationInteraction.RegisterHandler(context =>
        {
            // Each notification is kept with its type for the error assertions.
            _notifications.Add(context.Input);
            context.SetOutput(true);
        });
        // A queued null returns null, which the view model gets as a cancelled pick.
        viewModel.OpenFileInteraction.RegisterHandler(context =>
            context.SetOutput(_pickedFiles.Dequeue() is { } path ? TestStorageFile.Create(path) : null!));
        viewModel.SaveFileInteraction.RegisterHandler(context =>
            context.SetOutput(_pickedFiles.Dequeue() is { } path ? TestStorageFile.Create(path) : null!));
        viewModel.ConfirmYesNoCancelInteraction.RegisterHandler(context =>
            context.SetOutput(_confirmAnswers.Dequeue()));
        _viewModel = viewModel;
        return viewModel;
    }

    private string WriteShader(string name, string source = WavesShader)
    {
        var path = Path.Combine(_folder, name);
        File.WriteAllText(path, source);
        return path;
    }

    private static (byte B, byte G, byte R) FirstPixel(MainViewModel viewModel, float iTime)
    {
        // Sends the uniform values edited in the view model before drawing, so an edit shows in
        // the very next frame read here.
        viewModel.CurrentShader.UpdateUniforms();
        var pixels = viewModel.CurrentShader.DrawShader(iTime, 2, iTime % 2);
        Assert.NotNull(pixels);
        // The first three bytes of the drawn pixels, in blue, green, red order.
        return (pixels![0], pixels[1], pixels[2]);
    }

    [AvaloniaFact]
    public async Task CreateNew_CompilesTheTemplateAndShowsIt()
    {
        var viewModel = CreateViewModel();

        await viewModel.CreateNewCommand.Execute();

        Assert.True(viewModel.SourceCode.IsNew);
        // A new shader gets the default file name in the title, and its template declares RED,
        // GREEN and BLUE.
        Assert.Equal("NewShader.frag - AlbeDor.ShaderEditor", viewModel.Title);
        Assert.Equal("New AlbeDor shader", viewModel.CurrentShader.Name);
        Assert.Empty(viewModel.CurrentShader.Errors);
        Assert.Equal(new[] { "RED", "GREEN", "BLUE" }, viewModel.CurrentShader.Uniforms.Select(u => u.UniformName));
        // Red 1 times (.75 - .5 sin(2 iTime)): 0.75 at time 0, 0.25 at time pi/4 (BGR bytes).
        var atStart = FirstPixel(viewModel, 0);
        var later = FirstPixel(viewModel, MathF.PI / 4);
        // 0.75 of 255 is 191.25 and 0.25 of 255 is 63.75, and each range allows two steps either
        // side for rounding.
        Assert.InRange(atStart.R, 189, 193);
        Assert.InRange(later.R, 62, 66);
        Assert.Equal(0, atStart.G);
    }

    [AvaloniaFact]
    public async Task OpenFile_ReadsCompilesAndRemembersTheFile()
    {
        var path = WriteShader("waves.frag");
        var viewModel = CreateViewModel();
        _pickedFiles.Enqueue(path);

        // The empty argument sends the command to the file picker, which the queued path answers.
        await viewModel.OpenFileCommand.Execute(string.Empty);

        Assert.Equal(path, viewModel.SourceCode.Filename);
        Assert.Equal(WavesShader, viewModel.SourceCode.DocumentText.Text);
        Assert.False(viewModel.SourceCode.IsDirty);
        Assert.Equal("Waves", viewModel.CurrentShader.Name);
        Assert.Equal(new[] { "Abstract", "Color" }, viewModel.CurrentShader.Categories);
        Assert.Equal("waves.frag - AlbeDor.ShaderEditor", viewModel.Title);
        Assert.Equal(path, viewModel.RecentFiles[0].Filename);
        Assert.Equal("Waves", viewModel.RecentFiles[0].Name);
        // The recent files are already written to the settings file when the open completes.
        Assert.Contains(path, File.ReadAllText(SpecialFolders.SettingsFilename));
    }

    [AvaloniaFact]
    public async Task OpenRecentFile_ThatIsGone_IsReportedAndDroppedFromTheRecentFiles()
    {
        var kept = WriteShader("kept.frag");
        var gone = WriteShader("gone.frag");
        var viewModel = CreateViewModel();
        await viewModel.OpenFileByFilenameCommand.Execute(kept);
        await viewModel.OpenFileByFilenameCommand.Execute(gone);
        // Both files are in the recent list before one of them is deleted.
        File.Delete(gone);

        await viewModel.OpenFileByFilenameCommand.Execute(gone);

        // The error names the missing path.
        Assert.Contains(_notifications, n => n.Type == NotificationType.Error && n.Message.Contains(gone));
        Assert.DoesNotContain(viewModel.RecentFiles, item => item.Filename == gone);
        Assert.Contains(viewModel.RecentFiles, item => item.Filename == kept);
        var settings = File.ReadAllText(SpecialFolders.SettingsFilename);
        // Dropping the entry also rewrites the settings file.
        Assert.DoesNotContain("gone.frag", settings);
        Assert.Contains("kept.frag", settings);
        // The shader that was open stays open.
        Assert.Equal(gone, viewModel.SourceCode.Filename);
    }

    [AvaloniaFact]
    public async Task SaveFile_WritesTheEditedDocumentAndClearsTheDirtyFlag()
    {
        var path = WriteShader("edited.frag");
        var viewModel = CreateViewModel();
        await viewModel.OpenFileByFilenameCommand.Execute(path);
        viewModel.SourceCode.DocumentText.Insert(0, "// edited\n");
        // The test marks the document dirty itself rather than relying on the edit to do it.
        viewModel.SourceCode.IsDirty = true;

        await viewModel.SaveFileCommand.Execute();

        Assert.Equal("// edited\n" + WavesShader, File.ReadAllText(path));
        Assert.False(viewModel.SourceCode.IsDirty);
        // Nothing was queued and the queue is still empty, so saving a named file asked no picker.
        Assert.Empty(_pickedFiles);
    }

    [AvaloniaFact]
    public async Task SaveFile_OfANewShader_SavesAsThePickedFile()
    {
        var viewModel = CreateViewModel();
        await viewModel.CreateNewCommand.Execute();
        var target = Path.Combine(_folder, "saved-as.frag");
        _pickedFiles.Enqueue(target);

        // A new shader has no file yet, so Save behaves as Save As and takes the queued target.
        await viewModel.SaveFileCommand.Execute();

        Assert.Equal(viewModel.SourceCode.DocumentText.Text, File.ReadAllText(target));
        Assert.Equal(target, viewModel.SourceCode.Filename);
        Assert.False(viewModel.SourceCode.IsNew);
        Assert.False(viewModel.SourceCode.IsDirty);
        Assert.Equal("saved-as.frag - AlbeDor.ShaderEditor", viewModel.Title);
        // The saved file also goes to the top of the recent list.
        Assert.Equal(target, viewModel.RecentFiles[0].Filename);
    }

    [AvaloniaFact]
    public async Task SaveAsFile_CancelledPicker_WritesNothing()
    {
        var path = WriteShader("unchanged.frag");
        var viewModel = CreateViewModel();
        await viewModel.OpenFileByFilenameCommand.Execute(path);
        viewModel.SourceCode.DocumentText.Insert(0, "// edited\n");
        viewModel.SourceCode.IsDirty = true;
        _pickedFiles.Enqueue(null);

        // The queued null cancels the picker, so the file keeps its text and the document keeps
        // its name and its dirty flag.
        await viewModel.SaveAsFileCommand.Execute();

        Assert.Equal(WavesShader, File.ReadAllText(path));
        Assert.Equal(path, viewModel.SourceCode.Filename);
        Assert.True(viewModel.SourceCode.IsDirty);
    }

    [AvaloniaFact]
    public async Task CreateNew_OverADirtyDocument_AsksFirst()
    {
        var path = WriteShader("dirty.frag");
        var viewModel = CreateViewModel();
        await viewModel.OpenFileByFilenameCommand.Execute(path);
        viewModel.SourceCode.DocumentText.Insert(0, "// edited\n");
        viewModel.SourceCode.IsDirty = true;

        // Cancel keeps the document as it is.
        _confirmAnswers.Enqueue(ConfirmDialogResult.Cancel);
        await viewModel.CreateNewCommand.Execute();
        Assert.Equal(path, viewModel.SourceCode.Filename);
        Assert.Equal(WavesShader, File.ReadAllText(path));

        // Yes saves it, then the new shader replaces it.
        _confirmAnswers.Enqueue(ConfirmDialogResult.Yes);
        await viewModel.CreateNewCommand.Execute();
        Assert.Equal("// edited\n" + WavesShader, File.ReadAllText(path));
        Assert.True(viewModel.SourceCode.IsNew);
        // Each confirm question used exactly one queued answer.
        Assert.Empty(_confirmAnswers);
    }

    [AvaloniaFact]
    public async Task CreateNew_AfterYesWithTheSaveAsCancelled_KeepsTheEditedShader()
    {
        var viewModel = CreateViewModel();
        await viewModel.CreateNewCommand.Execute();
        var edited = viewModel.SourceCode;
        edited.DocumentText.Insert(0, "// edited\n");
        edited.IsDirty = true;
        _confirmAnswers.Enqueue(ConfirmDialogResult.Yes);
        _pickedFiles.Enqueue(null);

        // Yes leads to a save, and a new shader has no file, so the picker is asked and the queued
        // null cancels it.
        await viewModel.CreateNewCommand.Execute();

        // The same edited document object stays in place and is still dirty, so cancelling the
        // save cancels the new shader too.
        Assert.Same(edited, viewModel.SourceCode);
        Assert.True(edited.IsDirty);
        Assert.Empty(_pickedFiles);
    }

    [AvaloniaFact]
    public async Task Compile_SendsEditedUniformsAndReportsErrorsByLine()
    {
        var path = WriteShader("compile.frag");
        var viewModel = CreateViewModel();
        await viewModel.OpenFileByFilenameCommand.Execute(path);
        var shader = viewModel.CurrentShader;
        // Before any edit the first pixel is full red, 255 in the last byte.
        Assert.Equal((0, 0, 255), ToTuple(FirstPixel(viewModel, 0)));

        // An edited uniform reaches the shader on the next frame.
        shader.Uniforms.Single(u => u.UniformName == "RED").Value = "0";
        shader.Uniforms.Single(u => u.UniformName == "GREEN").Value = "1";
        // RED 0 and GREEN 1 give full green, 255 in the middle byte.
        Assert.Equal((0, 255, 0), ToTuple(FirstPixel(viewModel, 0)));

        // A syntax error on line 14 is listed with its line, notified, and nothing is drawn.
        viewModel.SourceCode.DocumentText.Replace(viewModel.SourceCode.DocumentText.Text.IndexOf("fragColor = vec4"), 0, "error here; ");
        viewModel.SourceCode.IsDirty = true;
        await viewModel.CompileCommand.Execute(true);

        // A failed compile keeps the same shader object, which now holds the errors.
        Assert.Same(shader, viewModel.CurrentShader);
        Assert.Contains(shader.Errors, error => error.LineNumber == "14");
        Assert.Contains(_notifications, n => n.Type == NotificationType.Error);
        // With errors present, DrawShader returns null instead of pixels.
        Assert.Null(shader.DrawShader(0, 2, 0));
        // Save & run saves only a clean compile.
        Assert.Equal(WavesShader, File.ReadAllText(path));
    }

    /// <summary>
    /// Widens the bytes to int so that the tuples compare equal to int literal tuples, which are a
    /// different tuple type.
    /// </summary>
    private static (int B, int G, int R) ToTuple((byte B, byte G, byte R) pixel) => (pixel.B, pixel.G, pixel.R);
}
