/*
 * Exposes a static-colour effect's background colour to a property grid through a
 * CompositeColorVM. An edit flows outward: the child's ColorChanged sends its colour to
 * HistoryCommandBuilder. When the model raises BackgroundColorChanged, the child is rebuilt from
 * the model's current colour and the grid is notified. Dispose removes both subscriptions.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects;

public class StaticColorVM<T> : EffectVM<T> where T : StaticColor {
    private CompositeColorVM _background;
    private readonly IInteractionService _interactionService;

    public StaticColorVM(T model, IInteractionService interactionService) : base(model, interactionService) {
        _interactionService = interactionService;
        _background = new CompositeColorVM(Model.BackgroundColor, _interactionService);
        _background.ColorChanged += Background_ColorChanged;
        Model.BackgroundColorChanged += OnBackgroundColorChanged;
    }

    public CompositeColorVM BackgroundColor {
        get => _background;
        set { }
    }

    public override void Dispose() {
        base.Dispose();
        Model.BackgroundColorChanged -= OnBackgroundColorChanged;
        _background.ColorChanged -= Background_ColorChanged;
    }
    
    /// <summary>
    /// Appends the background colour row after the base rows; the dialog list below adds the same
    /// row.
    /// </summary>
    protected override List<ControlDescription> GetStandardPropertyColl() {
        var propertyColl = base.GetStandardPropertyColl();
        propertyColl.AddRange(GetOwnPropertyColl());
            
        return propertyColl;
    }
    
    protected override List<ControlDescription> GetDialogPropertyColl() {
        var propertyColl = base.GetDialogPropertyColl();
        propertyColl.AddRange(GetOwnPropertyColl());
            
        return propertyColl;
    }
    
    private List<ControlDescription> GetOwnPropertyColl() {
         return [
             new ControlDescription {
                 PropertyName = nameof(BackgroundColor), DisplayName = Resources.Color,
                 Control = ControlEnum.CompositeColorPopup, Category = Resources.General
             },
         ];
    }
    
    private void OnBackgroundColorChanged(object sender, EventArgs e) {
        // The old child is unhooked before it is replaced, so a stale view model cannot push
        // colour changes to the model.
        _background.ColorChanged -= Background_ColorChanged;
        _background = new CompositeColorVM(Model.BackgroundColor, _interactionService);
        _background.ColorChanged += Background_ColorChanged;
        NotifyPropertyChanged(nameof(BackgroundColor));
    }
    
    /// <summary>
    /// Sends the child's current colour model through the command builder as the new background,
    /// rather than writing it to the model.
    /// </summary>
    private void Background_ColorChanged(object sender, EventArgs e) => SetBackgroundColor(_background.Model);

    private void SetBackgroundColor(CommonEntities.Color.CompositeColor newValue) 
        => HistoryCommandBuilder.Current.ChangeStaticColorEffect(Model, newValue);
}
