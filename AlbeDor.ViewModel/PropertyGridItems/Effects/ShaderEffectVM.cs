/*
 * Presents a shader effect in a property grid. Each uniform of the model is wrapped in a
 * UniformViewModel, and every edit goes through HistoryCommandBuilder commands rather than being
 * written to the model directly. Init fills the Uniforms collection and wires both directions:
 * uniform view model changes become ChangeUniformCommand instances, and model events push values
 * and property notifications back to the grid. The canvas size, raster-size and fit-to-raster
 * events also call DoRefresh. Init runs from the constructor and again after RefreshShader reloads
 * the shader, so it detaches old handlers before adding new ones, and Dispose detaches them all.
 */
using System.Linq;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.CommandBuilder.Commands.ShaderEffectCommands;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.ChangeEffect;
using AlbeDor.ViewModel.PropertyGridItems.Effects.Shaders;
using AlbeDor.ViewModel.Services;
using System.Collections.ObjectModel;
using System.IO;
using AlbeDor.Global;
using AlbeDor.ShaderEffects.LCShaders;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects;

public class ShaderEffectVM<T> : Base.EffectVM<T> where T : ShaderEffect
{
    /// <summary>
    /// Init clears and refills this same instance instead of assigning a new one, so the ItemSource
    /// handed to the uniforms list control stays current after a shader refresh.
    /// </summary>
    public ObservableCollection<UniformViewModel> Uniforms
    {
        get => _uniforms;
        set
        {
            if (value != _uniforms)
            {
                _uniforms = value;
                NotifyPropertyChanged(nameof(Uniforms));
            }
        }
    }
    public string Description
    {
        get => _description;
        set
        {
            if (value != _description)
            {
                _description = value;
                NotifyPropertyChanged(nameof(Description));
            }
        }
    }
    public bool IsDefaultUniform { get; set; }
    public bool IsCustom
    {
        get => _isCustom;
        set
        {
            if(value != _isCustom)
            {
                _isCustom = value;
                NotifyPropertyChanged(nameof(IsCustom));
            }
                
        }
    }

    /// <summary>
    /// Reads straight from the model. A new value is sent as a FitToRasterCommand and the grid is
    /// refreshed. The notification for this property is not raised here but by OnFitToRasterChanged
    /// when the model reports the change.
    /// </summary>
    public bool FitToRaster
    {
        get => Model.FitToRaster;
        set
        {
            if(value != Model.FitToRaster)
            {
                SetFitToRaster(value);
                DoRefresh();
            }
        }
    }
    #region Commands

    private RelayCommand SetDefaultUniformCommandRelay { get; }
    private RelayCommand OpenInEditorCommandRelay { get; }
    private RelayCommand RefreshCommandRelay { get; }

    #endregion
    /// <summary>
    /// Uniforms needs an empty collection before Init, because Init unsubscribes from and clears
    /// whatever the collection already holds.
    /// </summary>
    public ShaderEffectVM(T model, IInteractionService interactionService) : base(model, interactionService)
    {
        _interactionService = interactionService;
        Uniforms = [];
        
        Init(model);

        SetDefaultUniformCommandRelay = new RelayCommand(_ => SetDefaultUniform());
        OpenInEditorCommandRelay = new RelayCommand(_ => OpenInEditor());
        RefreshCommandRelay = new RelayCommand(_ => RefreshShader());
    }
    #region Overrides

    /// <summary>
    /// Builds the main grid: canvas size and offset, the fit-to-raster checkbox, the uniforms list,
    /// and an icon panel whose Default, OpenInEditor and Refresh buttons run the three relay
    /// commands. The canvas controls read FitToRaster once, while the list is built, so they are
    /// disabled when the effect fits the raster.
    /// </summary>
    protected override List<Utils.ControlDescription> GetStandardPropertyColl()
    {
        var list = base.GetStandardPropertyColl();
        
        // General
        list.Add(new Utils.ControlDescription()
        {
            PropertyName = nameof(CanvasSize),
            Control = Utils.ControlEnum.IntPointControl,
            DisplayName = Resources.EffectCanvasSize,
            Category = Resources.General,
            IsEnabled = !FitToRaster
        });
        list.Add(new Utils.ControlDescription()
        {
            PropertyName = nameof(CanvasOffset),
            Control = Utils.ControlEnum.IntPointControl,
            DisplayName = Resources.EffectCanvasOffset,
            Category = Resources.General,
            IsEnabled = !FitToRaster
        });
        list.AddRange(GetOwnPropertyColl());
        
        var uniformSource = new List<ButtonsPanelItem<CustomShaderAction>>
        {
            new ()
            {
                ActionType = CustomShaderAction.Default,
                Action = SetDefaultUniformCommandRelay
            },
            new ()
            {
                ActionType = CustomShaderAction.OpenInEditor,
                Action = OpenInEditorCommandRelay
            },
            new ()
            {
                ActionType = CustomShaderAction.Refresh,
                Action = RefreshCommandRelay
            }
        };
        var uniform = new Utils.ControlDescription
        {
            PropertyName = nameof(IsDefaultUniform),
            Category = Resources.ShaderUniforms,
            Control = Utils.ControlEnum.ButtonsIconsPanelWithoutHeader,
            ItemSource = uniformSource
        };
        
        list.Add(uniform);
        
        return list;
    }
    /// <summary>
    /// Dialog layout: it leaves out the canvas controls, and its Default button calls
    /// SetDefaultUniform directly instead of through a relay command.
    /// </summary>
    protected override List<Utils.ControlDescription> GetDialogPropertyColl()
    {
        var list = base.GetDialogPropertyColl();
        list.AddRange(GetOwnPropertyColl());
        var setDefaultUniformDescription = new Utils.ControlDescription()
        {
            PropertyName = nameof(IsDefaultUniform),
            Category = Resources.ShaderUniforms,
            Control = Utils.ControlEnum.UniformStandaloneButton,
            ActionTitle = Resources.Default,
            Action = SetDefaultUniform
        };
        
        list.Add(setDefaultUniformDescription);
        
        return list;
    }
    /// <summary>
    /// Shared by both layouts, so the checkbox and the uniforms list appear in the grid and the
    /// dialog alike, checkbox first.
    /// </summary>
    private List<Utils.ControlDescription> GetOwnPropertyColl()
    {
        var uniformsDescription = new Utils.ControlDescription()
        {
            PropertyName = nameof(Uniforms), DisplayName = Resources.ShaderUniforms, Category = Resources.ShaderUniforms,
            ItemSource = Uniforms, Control = Utils.ControlEnum.UniformsList
        };
        
        var fitToRasterDescription = new Utils.ControlDescription()
        {
            PropertyName = nameof(FitToRaster),
            DisplayName = Resources.FitToRaster,
            Control = Utils.ControlEnum.CheckBox,
            Category = Resources.General
        };
        return [fitToRasterDescription, uniformsDescription];
    }
    /// <summary>
    /// Removes every handler that Init attached, on the uniform view models and on the model,
    /// before the base class disposes.
    /// </summary>
    public override void Dispose()
    {
        foreach (var uVM in Uniforms)
        {
            uVM.PropertyChanged -= OnVMUniformChanged;
        }

        Model.UniformChanged -= UniformChangedHandler;
        Model.FitToRasterChanged -= OnFitToRasterChanged;
        Model.CanvasSizeChanged -= ModelOnCanvasSizeChanged;
        Model.CanvasOffsetChanged -= ModelOnCanvasOffsetChanged;
        Model.UseRasterSizeChanged -= ModelOnUseRasterSizeChanged;
        
        base.Dispose();
    }
    #endregion
    
    #region Privates
    private readonly IInteractionService _interactionService;
    
    private ObservableCollection<UniformViewModel> _uniforms;
    private string _description;
    private bool _isCustom;
    
    /// <summary>
    /// A null Uniforms on the model leaves the collection empty. The Select is lazy, so the new
    /// view models are created only when AddRange enumerates it, after the old ones were
    /// unsubscribed and cleared. When RefreshShader passes Model itself, the FitToRaster assignment
    /// finds the same value and sends no command.
    /// </summary>
    private void Init(T model)
    {
        var collection = model.Uniforms?.Select(u => new UniformViewModel(u, _interactionService)) 
                         ?? new List<UniformViewModel>();

        //отписка
        foreach (var uO in Uniforms)
        {
            uO.PropertyChanged -= OnVMUniformChanged;
        }

        Uniforms.Clear();
        Uniforms.AddRange(collection);
        Description = model.Description;
        IsCustom = model.IsCustom;
        FitToRaster = model.FitToRaster;
        // Attached after the fill so each new uniform view model carries one OnVMUniformChanged
        // handler, which the next Init or Dispose removes.
        foreach (var uO in Uniforms)
        {
            uO.PropertyChanged += OnVMUniformChanged;
        }
            
        // These subscriptions are removed before being added on every Init, so each RefreshShader
        // keeps a single copy of each handler.
        model.UniformChanged -= UniformChangedHandler;
        model.FitToRasterChanged -= OnFitToRasterChanged;
        model.CanvasSizeChanged -= ModelOnCanvasSizeChanged;
        model.CanvasOffsetChanged -= ModelOnCanvasOffsetChanged;
        model.UseRasterSizeChanged -= ModelOnUseRasterSizeChanged;
        model.UniformChanged += UniformChangedHandler;
        model.FitToRasterChanged += OnFitToRasterChanged;
        
        model.CanvasSizeChanged += ModelOnCanvasSizeChanged;
        model.CanvasOffsetChanged += ModelOnCanvasOffsetChanged;
        model.UseRasterSizeChanged += ModelOnUseRasterSizeChanged;
    }

    /// <summary>
    /// Refreshes the grid first, then notifies the inherited UseRasterSizeForCanvas property.
    /// </summary>
    private void ModelOnUseRasterSizeChanged(object sender, EventArgs e)
    {
        DoRefresh();
        NotifyPropertiesChanged( nameof(UseRasterSizeForCanvas));
    }

    /// <summary>
    /// Offset changes only raise the notification; unlike size and raster-size changes they do not
    /// call DoRefresh.
    /// </summary>
    private void ModelOnCanvasOffsetChanged(object sender, EventArgs e)
    {
        NotifyPropertiesChanged( nameof(CanvasOffset));
    }

    private void ModelOnCanvasSizeChanged(object sender, EventArgs e)
    {
        DoRefresh();
        NotifyPropertiesChanged( nameof(CanvasSize));
    }

    private void OnFitToRasterChanged(object sender, EventArgs e)
    {
        DoRefresh();
        NotifyPropertyChanged(nameof(FitToRaster));
    }

    /// <summary>
    /// Reacts to any property of the uniform view model, not only Value, and records that view
    /// model's current name and value as a ChangeUniformCommand in the history.
    /// </summary>
    private void OnVMUniformChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is UniformViewModel vm)
        {
            var changeValueCommand = new ChangeUniformCommand(Model, vm.UniformName, vm.Value);
            HistoryCommandBuilder.Current.ChangeUniformValue(changeValueCommand);
        }
            
    }
    private void SetFitToRaster(bool value)
    {
        var command = new FitToRasterCommand(Model, value);
        HistoryCommandBuilder.Current.SetShaderEffectFitToRaster(command);
    }
    /// <summary>
    /// Looks up the view model by UniformName and takes the first match; a uniform with no matching
    /// view model is ignored.
    /// </summary>
    private void UniformChangedHandler(object sender, LCUniform e)
    {
        var uniformVM = Uniforms.FirstOrDefault(u => u.UniformName == e.UniformName);
        if (uniformVM != null)
        {
            // Writing Value raises PropertyChanged, which OnVMUniformChanged turns into a
            // ChangeUniformCommand. The history drops it, as the model changes here only inside
            // a command, an undo or a redo.
            uniformVM.Value = e.Value;
            NotifyPropertiesChanged(nameof(Uniforms));
        }
    }
    /// <summary>
    /// Sends a SetDefaultUniformValuesCommand for the model through the history builder.
    /// </summary>
    private void SetDefaultUniform()
    {
        var command = new SetDefaultUniformValuesCommand(Model);
        HistoryCommandBuilder.Current.SetDefaultUniforms(command);
    }
    
    /// <summary>
    /// The model must have a FilenameInProject that exists on disk. Otherwise the ProjectNeedSave
    /// error notification is shown, its callback does nothing, and no editor is started.
    /// </summary>
    private void OpenInEditor()
    {
        // internal shader - not exist in project
        if (string.IsNullOrEmpty(Model.FilenameInProject) || !File.Exists(Model.FilenameInProject))
        {
            _interactionService.ShowNotification(
                Resources.ApplicationName,
                Resources.ProjectNeedSave,
                () => { },
                NotificationType.Error);

            return;
        }
        
        if (File.Exists(LCFileManager.ShaderEditorPath))
        {
            // The path goes through the argument-list overload, so a path containing spaces
            // reaches the editor as a single argument.
            System.Diagnostics.Process.Start(LCFileManager.ShaderEditorPath, [Model.FilenameInProject]);
        }
        else
        {
            _interactionService.ShowErrorBox(Resources.ShaderEditorNotFound, Resources.Error);
        }
            
    }
    
    /// <summary>
    /// Applies the same saved-file check as OpenInEditor. The model then reloads its shader, and
    /// Init rebuilds the uniform view models from the reloaded uniforms.
    /// </summary>
    private void RefreshShader()
    {
        // internal shader - not exist in project
        if (string.IsNullOrEmpty(Model.FilenameInProject) || !File.Exists(Model.FilenameInProject))
        {
            _interactionService.ShowNotification(
                Resources.ApplicationName,
                Resources.ProjectNeedSave,
                () => { },
                NotificationType.Error);

            return;
        }
        
        Model.RefreshShader();
        Init(Model);
    }

    #endregion
}
