/*
 * Edits a transit effect's colour stack, speed and repeat from a property grid, and shows a
 * read-only period. Setters pass the full set of values to ChangeTransitEffect with one of them
 * replaced, and the model's change events raise the notifications. The colour stack view model is
 * created on first read. It is discarded when the model's stack no longer matches it, so the next
 * read rebuilds it from the model.
 */
using System.ComponentModel;
using DevExpress.Mvvm.DataAnnotations;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects;

public class TransitVM<T> : EffectVM<T> where T : Transit {
    private ColorStackViewModel? _colorStack;
    private readonly IInteractionService _interactionService;
    
    public TransitVM(T model, IInteractionService interactionService) : base(model, interactionService) {
        _interactionService = interactionService;
        model.ColorStackChanged += OnColorStackChanged;
        model.SpeedChanged += OnSpeedChanged;
        model.RepeatChanged += OnRepeatChanged;
    }

    public ColorStackViewModel ColorStack {
        get {
            if (_colorStack == null) {
                // Built over a CompositeColorList that wraps the model's stack; its
                // ColorStackChanged sends the edited list to the command builder.
                _colorStack = new ColorStackViewModel(new AlbeDor.Model.Utils.Collections.CompositeColorList(Model.ColorStack), _interactionService);
                _colorStack.ColorStackChanged += SetColorStack;
            }
            return _colorStack;
        }
        set { }
    }
    
    public int Repeat {
        get => Model.Repeat;
        set => SetRepeat(value);
    }

    public int Speed {
        get => Model.Speed;
        set => SetSpeed(value);
    }

    public string Period {
        get {
            // A speed of zero is shown as "Infinity" instead of dividing by zero; otherwise
            // Duration / Speed is formatted to two decimal places.
            if (Speed == 0) {
                return "Infinity";
            }
            
            return (Duration / Speed).ToString("0.00");
        }
    }

    public override void Dispose() {
        Model.ColorStackChanged -= OnColorStackChanged;
        Model.SpeedChanged -= OnSpeedChanged;
        Model.RepeatChanged -= OnRepeatChanged;
        // The stack view model may never have been created, because it is built only when
        // ColorStack is first read.
        if (_colorStack != null) {
            _colorStack.ColorStackChanged -= SetColorStack;
            _colorStack.Dispose();
        }
        base.Dispose();
    }
    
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
                PropertyName = nameof(Speed), DisplayName = Resources.Repeat,
                Control = ControlEnum.NumericUpDown, Minimum = 1, Maximum = 1000000, Mask = "g0", TickFrequency = 1,
                Category = Resources.General
            },
            new ControlDescription {
                PropertyName = nameof(Period), DisplayName = Resources.Period,
                Control = ControlEnum.TextEdit, IsEnabled = false,
                Category = Resources.General
            },
            new ControlDescription {
                PropertyName = nameof(ColorStack), DisplayName = Resources.ColorStack,
                Control = ControlEnum.ColorStackEdit,
                Category = Resources.General
            }
        ];
    }

    private void SetRepeat(int value) => HistoryCommandBuilder.Current.ChangeTransitEffect(Model, Model.ColorStack, Model.Speed, value);

    private void SetSpeed(int value) => HistoryCommandBuilder.Current.ChangeTransitEffect(Model, Model.ColorStack, value, Model.Repeat);

    /// <summary>
    /// Converts the edited list to a List and passes it with the current speed and repeat.
    /// </summary>
    private void SetColorStack(AlbeDor.Model.Utils.Collections.CompositeColorList newValue)
        => HistoryCommandBuilder.Current.ChangeTransitEffect(Model, newValue.ToList(), Model.Speed, Model.Repeat);

    private void OnColorStackChanged(object sender, EventArgs e) {
        // Compares the view model's colours with the model's stack in order. If they match, the
        // view model is kept, so an edit made through it does not rebuild it. Otherwise it is
        // unhooked, disposed and cleared, and the next ColorStack read builds a fresh one.
        if (_colorStack != null && !_colorStack.ColorItemsVm.Select(c => c.Model).SequenceEqual(Model.ColorStack)) {
            _colorStack.ColorStackChanged -= SetColorStack;
            _colorStack.Dispose();
            _colorStack = null;
        }
        // Raised in both cases so the grid reads ColorStack again.
        NotifyPropertyChanged(nameof(ColorStack));
    }

    private void OnSpeedChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Speed));

    private void OnRepeatChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Repeat));
}
