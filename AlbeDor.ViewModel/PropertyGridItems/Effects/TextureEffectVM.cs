/*
 * Edits a texture effect's file, speed, angle, floating-angle and stretch settings from a property
 * grid. Setters never write the model. Each one passes every current texture setting, with one of
 * them replaced, to HistoryCommandBuilder.Current.ChangeTextureEffect, and the model's change
 * events then raise the matching notifications. A file is chosen either from a combo of files in
 * the resource folder or from an open-file dialog. The last folder used is kept in application
 * settings.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects;

public class TextureEffectVM<T> : BaseMediaEffectVM<T> where T : Texture {
    /// <summary>
    /// Extensions that filter the resource folder for the file combo; the open-file dialog uses its
    /// own image filter instead.
    /// </summary>
    private readonly string[] _fileExtensions = [".jpg", ".png", ".bmp"];

    public TextureEffectVM(T model, IProjectManager projectManager, IInteractionService interactionService, ISettingsService settingsService)
        : base(model, settingsService, interactionService, projectManager) {
        Model.AngleChanged += OnAngleChanged;
        Model.IsFloatingAngleChanged += OnIsFloatingAngleChanged;
        Model.IsStretchedChanged += OnIsStretchedChanged;
        Model.SpeedChanged += OnSpeedChanged;
    }

    public int Speed {
        get => Model.Speed;
        set => SetSpeed(value);
    }

    public int Angle {
        get => Model.Angle;
        set => SetAngle(value);
    }

    public bool IsFloatingAngle {
        get => Model.IsFloatingAngle;
        set => SetIsFloatingAngle(value);
    }

    public bool IsStretched {
        get => Model.IsStretched;
        set => SetIsStretched(value);
    }
    
    /// <summary>
    /// Recomputed through the base lookup on every read, so it is not cached between reads.
    /// </summary>
    public Dictionary<string, string> ItemSource => GetFilesFromResourceFolderByExtension(_fileExtensions);

    public override string LastOpenedResourcesFolderPath {
        get => ApplicationSettings.ImagesResourcesFolderPath.Value;
        set => ApplicationSettings.ImagesResourcesFolderPath.Value = value;
    }

    public override void Dispose() {
        Model.AngleChanged -= OnAngleChanged;
        Model.IsFloatingAngleChanged -= OnIsFloatingAngleChanged;
        Model.IsStretchedChanged -= OnIsStretchedChanged;
        Model.SpeedChanged -= OnSpeedChanged;

        base.Dispose();
    }
    
    /// <summary>
    /// The standard list also shows the canvas size read-only and the canvas offset, which is
    /// disabled while the texture is stretched. IsEnabled is read once when the list is built, so
    /// it tracks IsStretched only after the list is built again.
    /// </summary>
    protected override List<ControlDescription> GetStandardPropertyColl() {
        var propertyColl = base.GetStandardPropertyColl();
        propertyColl.Add(new ControlDescription {
            PropertyName = nameof(CanvasSize),
            Control = ControlEnum.IntPointControl,
            DisplayName = Resources.EffectCanvasSize,
            Category = Resources.General,
            IsEnabled = false
        });
        propertyColl.Add(new ControlDescription {
            PropertyName = nameof(CanvasOffset),
            Control = ControlEnum.IntPointControl,
            DisplayName = Resources.EffectCanvasOffset,
            Category = Resources.General,
            IsEnabled = !IsStretched
        });
        propertyColl.AddRange(GetOwnPropertyColl());
            
        return propertyColl;
    }
    
    protected override List<ControlDescription> GetDialogPropertyColl() {
        var propertyColl = base.GetDialogPropertyColl();
        propertyColl.AddRange(GetOwnPropertyColl());
            
        return propertyColl;
    }
    
    /// <summary>
    /// The angle slider's IsEnabled is taken from IsFloatingAngle when the rows are built, so the
    /// angle can be edited only while the angle is not floating.
    /// </summary>
    private List<ControlDescription> GetOwnPropertyColl() {
        return [
            new ControlDescription { 
                PropertyName = nameof(FileName), 
                DisplayName = Resources.FileName,
                Control = ControlEnum.ComboBoxLoadFile, 
                ItemSource = ItemSource,
                Action = SelectFile,
                Category = Resources.General
            },
            new ControlDescription { 
                PropertyName = nameof(Speed), DisplayName = Resources.Repeat,
                Control = ControlEnum.NumericUpDown, 
                Maximum = 1000, Minimum = 0, TickFrequency = 1,
                Mask = "g0", Category = Resources.General
            },
            new ControlDescription {
                PropertyName = nameof(IsStretched), DisplayName = Resources.Stretch,
                Control = ControlEnum.CheckBox, Category = Resources.General
            },
            new ControlDescription {
                PropertyName = nameof(IsFloatingAngle), DisplayName = Resources.FloatingAngle,
                Control = ControlEnum.CheckBox, Category = Resources.General
            },
            new ControlDescription {
                PropertyName = nameof(Angle), IsEnabled = !IsFloatingAngle,
                DisplayName = Resources.Angle,
                Control = ControlEnum.Slider, Maximum = 360, Minimum = 0, TickFrequency = 5,
                Mask = "g0", Category = Resources.General
            }
        ];
    }
    
    /// <summary>
    /// Keeps speed, angle, floating angle and stretch as they are and replaces only the file name.
    /// </summary>
    protected override void SetFileName(string newValue) 
        => HistoryCommandBuilder.Current.ChangeTextureEffect(Model, Model.Speed, Model.Angle, Model.IsFloatingAngle, Model.IsStretched, newValue);

    private void OnSpeedChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Speed));

    private void OnIsStretchedChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(IsStretched));

    /// <summary>
    /// DoRefresh runs before the notification because the angle row's IsEnabled depends on this
    /// flag and is read only when the rows are built.
    /// </summary>
    private void OnIsFloatingAngleChanged(object sender, EventArgs e) {
        DoRefresh();
        NotifyPropertiesChanged(nameof(IsFloatingAngle));
    }

    private void OnAngleChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Angle));
    
    /// <summary>
    /// An empty string from the dialog is treated as a cancel and changes nothing; any other path
    /// goes to the base OnNewFileSelected.
    /// </summary>
    private void SelectFile() {
        var fileName = InteractionService.ShowNewOpenFileDialog(Resources.FileDialog_image_filter, LastOpenedResourcesFolderPath);
        if (!fileName.Equals(string.Empty)) {
            OnNewFileSelected(fileName);
        }
    }

    /// <summary>
    /// Each setter sends all five settings with one of them replaced. For example, setting Speed to
    /// 10 while the angle is 90 sends 10, 90 and the current floating-angle flag, stretch flag and
    /// file name.
    /// </summary>
    private void SetSpeed(int newValue) 
        => HistoryCommandBuilder.Current.ChangeTextureEffect(Model, newValue, Model.Angle, Model.IsFloatingAngle, Model.IsStretched, Model.FileName);

    private void SetAngle(int newValue) 
        => HistoryCommandBuilder.Current.ChangeTextureEffect(Model, Model.Speed, newValue, Model.IsFloatingAngle, Model.IsStretched, Model.FileName);

    private void SetIsFloatingAngle(bool newValue)
      => HistoryCommandBuilder.Current.ChangeTextureEffect(Model, Model.Speed, Model.Angle, newValue, Model.IsStretched, Model.FileName);

    private void SetIsStretched(bool newValue) 
        => HistoryCommandBuilder.Current.ChangeTextureEffect(Model, Model.Speed, Model.Angle, Model.IsFloatingAngle, newValue, Model.FileName);
}
