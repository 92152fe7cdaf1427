/*
 * Presents a Stars effect in a property grid and dialog. Getters read the model, and every setter
 * makes one StarsEffectChange call to HistoryCommandBuilder carrying all six settings: the edited
 * one replaced, the rest taken from the model. Model events come back as property notifications.
 * Background and colour stack changes also replace or drop the sub view models that wrap those
 * values. Background edits arrive through a CompositeColorVM and colour stack edits through a
 * lazily built ColorStackViewModel, and both forward to the same history call.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using AlbeDor.UI.Strings;
using AlbeDor.Model.Utils.Collections;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects;

public class StarsEffectVM<T> : Base.EffectVM<T> where T : Stars
{
    /// <summary>
    /// The background wrapper is built here; the colour stack wrapper is built only on the first
    /// read of ColorStack.
    /// </summary>
    public StarsEffectVM(T model, IInteractionService interactionService) : base(model, interactionService)
    {
        _interactionService = interactionService;
        _background = new CompositeColorVM(model.Background, _interactionService);
        _background.ColorChanged += Background_ColorChanged;
        // Subscribe to model properties
        model.ColorStackChanged += Model_ColorStackChanged;
        model.FillingChanged += Model_FillingChanged;
        model.IsColorMixChanged += Model_IsColorMixChanged;
        model.LifeTimeChanged += Model_LifeTimeChanged;
        model.ModulationChanged += Model_ModulationChanged;
        model.BackgroundChanged += Model_BackgroundChanged;
    }
    /// <summary>
    /// There is no equality check or clamping, so every write, even of the current value, issues a
    /// history change. The 1 to 100 range exists only in the slider's control description.
    /// </summary>
    public int Filling
    {
        get => Model.Filling;
        set
        {
            SetFilling(value); 
        }
    }
    public int LifeTime
    {
        get => Model.LifeTime;
        set
        {
            SetLifeTime(value);
        }
    }
    public bool Modulation
    {
        get => Model.Modulation;
        set
        {
            SetModulation(value);
        }
    }
    public bool IsColorMix
    {
        get => Model.IsColorMix;
        set
        {
            SetIsColorMix(value);

        }
    }
    /// <summary>
    /// The setter discards its value. Edits arrive through the wrapper's ColorChanged event, and
    /// Model_BackgroundChanged swaps the wrapper when the model's background changes.
    /// </summary>
    public CompositeColorVM Background
    {
        get => _background;
        set { }
    }
    /// <summary>
    /// Built on first read, and its list wraps a copy of the model's colour stack. Later model
    /// changes that differ from its list discard this instance, so the next read rebuilds it from
    /// the model.
    /// </summary>
    public ColorStackViewModel ColorStack
    {
        // SetColorStack is subscribed only while _colorStack is non-null, which is why Dispose and
        // Model_ColorStackChanged check for null before removing it.
        get
        {
            if (_colorStack == null)
            {
                _colorStack = new ColorStackViewModel(new CompositeColorList(Model.ColorStack), _interactionService);
                _colorStack.ColorStackChanged += SetColorStack;
            }
            return _colorStack;
        }
        set { }
    }

    /// <summary>
    /// The base class is disposed first, then the model and wrapper handlers are removed. The
    /// colour stack wrapper is disposed only if it was ever built.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        Model.ModulationChanged -= Model_ModulationChanged;
        Model.ColorStackChanged -= Model_ColorStackChanged;
        Model.FillingChanged -= Model_FillingChanged;
        Model.IsColorMixChanged -= Model_IsColorMixChanged;
        Model.LifeTimeChanged -= Model_LifeTimeChanged;
        Model.BackgroundChanged -= Model_BackgroundChanged;
        _background.ColorChanged -= Background_ColorChanged;

        if (_colorStack != null)
        {
            _colorStack.ColorStackChanged -= SetColorStack;
            _colorStack.Dispose();
        }

    }
    protected override List<ControlDescription> GetStandardPropertyColl()
    {
        var list = base.GetStandardPropertyColl();
        list.AddRange(GetOwnPropertyColl());
        return list;
    }
    protected override List<ControlDescription> GetDialogPropertyColl()
    {
        var list = base.GetDialogPropertyColl();
        list.AddRange(GetOwnPropertyColl());
        return list;
    }
    /// <summary>
    /// The same six controls serve the grid and the dialog. The slider bounds limit only what the
    /// control offers: 1 to 100 for Filling and 1 to 60 for LifeTime, in steps of 1.
    /// </summary>
    private List<ControlDescription> GetOwnPropertyColl()
    {
        return
        [
            new ControlDescription()
            {
                PropertyName = nameof(Filling),
                DisplayName = Resources.Filling,
                Control = ControlEnum.Slider,
                Minimum = 1, 
                Maximum = 100, 
                TickFrequency = 1,
                Mask = "g0",
                Category = Resources.General
            },
            new ControlDescription()
            {
                PropertyName = nameof(LifeTime),
                DisplayName = Resources.Lifetime,
                Control = ControlEnum.Slider,
                Minimum = 1, 
                Maximum = 60, 
                TickFrequency = 1,
                Mask = "g0",
                Category = Resources.General
            },
            new ControlDescription()
            {
                PropertyName = nameof(Modulation),
                DisplayName = Resources.Modulation,
                Control = ControlEnum.CheckBox,
                Category = Resources.General
            },
            new ControlDescription()
            {
                PropertyName = nameof(IsColorMix),
                DisplayName = Resources.ColorMix,
                Control = ControlEnum.CheckBox,
                Category = Resources.General
            },
            new ControlDescription()
            {
                PropertyName = nameof(Background),
                DisplayName = Resources.BackgroundColor,
                Control = ControlEnum.CompositeColorPopup,
                Category = Resources.General
            },
            new ControlDescription()
            {
                PropertyName = nameof(ColorStack),
                DisplayName = Resources.ColorStack,
                Control = ControlEnum.ColorStackEdit,
                Category = Resources.General
            },
        ];
    }
    #region Privates
    
    /// <summary>
    /// Passes the wrapper's Model as the new background value, with the other five settings read
    /// from the model.
    /// </summary>
    private void Background_ColorChanged(object sender, EventArgs e)
    {
        SetBackground(_background.Model);
    }

    /// <summary>
    /// Moves the subscription to a new wrapper over the model's current background. The old wrapper
    /// then no longer sends edits, and the Background notification makes the grid bind to the new
    /// one.
    /// </summary>
    private void Model_BackgroundChanged(object sender, EventArgs e)
    {
        _background.ColorChanged -= Background_ColorChanged;
        _background = new CompositeColorVM(Model.Background, _interactionService);
        _background.ColorChanged += Background_ColorChanged;
        NotifyPropertyChanged(nameof(Background));
    }

    private void Model_ModulationChanged(object sender, EventArgs e)
    {
        NotifyPropertyChanged(nameof(Modulation));
    }

    private void Model_LifeTimeChanged(object sender, EventArgs e)
    {
        NotifyPropertyChanged(nameof(LifeTime));
    }

    private void Model_IsColorMixChanged(object sender, EventArgs e)
    {
        NotifyPropertyChanged(nameof(IsColorMix));
    }

    private void Model_FillingChanged(object sender, EventArgs e)
    {
        NotifyPropertyChanged(nameof(Filling));
    }

    /// <summary>
    /// Keeps the wrapper when its items match the model's stack in the same order, compared with
    /// the items' own equality. Otherwise, for example with a wrapper holding A,B,C and a model
    /// holding A,B, the wrapper is detached, disposed and nulled so the next read of ColorStack
    /// rebuilds it. The notification is raised in both cases.
    /// </summary>
    private void Model_ColorStackChanged(object sender, EventArgs e)
    {
        if (_colorStack != null && !_colorStack.ColorItemsVm.Select(c => c.Model).SequenceEqual(Model.ColorStack))
        {
            _colorStack.ColorStackChanged -= SetColorStack;
            _colorStack.Dispose();
            _colorStack = null;
        }
        NotifyPropertyChanged(nameof(ColorStack));
    }

    /// <summary>
    /// Sends the edited stack as a new list, together with the model's other five current settings.
    /// </summary>
    private void SetColorStack(CompositeColorList newValue)
    {
        HistoryCommandBuilder.Current.StarsEffectChange(Model, Filling, LifeTime, Modulation, IsColorMix, Model.Background, newValue.ToList());
    }

    private void SetFilling(int value)
    {
        // ToList gives the history call a separate list of the model's current colour stack, not
        // the model's own collection.
        HistoryCommandBuilder.Current.StarsEffectChange(Model, value, LifeTime, Modulation, IsColorMix, Model.Background, Model.ColorStack.ToList());
    }

    private void SetLifeTime(int value)
    {
        HistoryCommandBuilder.Current.StarsEffectChange(Model, Filling, value, Modulation, IsColorMix, Model.Background, Model.ColorStack.ToList());
    }

    private void SetModulation(bool value)
    {
        HistoryCommandBuilder.Current.StarsEffectChange(Model, Filling, LifeTime, value, IsColorMix, Model.Background, Model.ColorStack.ToList());
    }

    private void SetBackground(CommonEntities.Color.CompositeColor value)
    {
        HistoryCommandBuilder.Current.StarsEffectChange(Model, Filling, LifeTime, Modulation, IsColorMix, value, Model.ColorStack.ToList());
    }

    private void SetIsColorMix(bool value)
    {
        HistoryCommandBuilder.Current.StarsEffectChange(Model, Filling, LifeTime, Modulation, value, Model.Background, Model.ColorStack.ToList());
    }

    private readonly IInteractionService _interactionService;
    /// <summary>
    /// Null until ColorStack is first read, and null again after Model_ColorStackChanged drops a
    /// wrapper that no longer matches the model.
    /// </summary>
    private ColorStackViewModel? _colorStack;
    /// <summary>
    /// Replaced, not changed in place, whenever the model reports a new background.
    /// </summary>
    private CompositeColorVM _background;
    #endregion
}
