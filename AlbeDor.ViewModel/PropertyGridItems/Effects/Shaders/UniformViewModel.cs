/*
 * Wraps one shader uniform for editing as a string value and keeps its raw default so a command
 * can restore it. For enum uniforms it pairs each label with its value to make selectable entries,
 * and it shows the default by its label.
 */
using AlbeDor.ShaderEffects.LCShaders;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects.Shaders;

public class UniformViewModel : Notifier {
    private string _value;
    private readonly string _defaultValue;
    
    public IInteractionService InteractionService { get; set; }

    public string Name { get; init; }

    public string UniformName { get; init; }

    public string Description { get; init; }

    public string Value {
        get => _value;
        set {
            if (_value != value) {
                _value = value;
                NotifyPropertyChanged();
            }
        }
    }

    public string? Maximum { get; set; } 
    
    public string? Minimum { get; set; } 
    
    public LCUniformType UniformType { get; init; }

    public List<UniformEnumValue> EnumValues { get; set; }

    public string DefaultValue { get; }

    public RelayCommand SetDefaultUniformCommand { get; }

    public UniformViewModel(LCUniform uniform, IInteractionService interactionService) {
        Name = uniform.Name!;
        UniformName = uniform.UniformName!;
        Value = uniform.Value!;
        Maximum = uniform.MaxValue!;
        Minimum = uniform.MinValue!;
        UniformType = uniform.Type!;
        Description = uniform.Label!;
        InteractionService = interactionService;
        _defaultValue = uniform.DefaultValue;
        DefaultValue = _defaultValue;

        // Enum entries are built only when both lists exist and have equal length, so Zip pairs
        // each label with the value at the same index.
        if (UniformType == LCUniformType.Enum && uniform.Labels != null && uniform.Values != null && uniform.Labels.Count == uniform.Values.Count) {
            EnumValues = uniform.Labels.Zip(uniform.Values, (label, value) => 
                new UniformEnumValue { Name = label, Key = value.ToString() }).ToList();

            // DefaultValue shows the label whose key matches the raw default, or an empty string
            // when none matches; _defaultValue still holds the raw key.
            DefaultValue = EnumValues.Find(x => x.Key == _defaultValue)?.Name ?? "";
        }
        
        SetDefaultUniformCommand = new RelayCommand(DoSetDefaultUniform);
    }

    /// <summary>
    /// Restores the raw default rather than the displayed label, so for enums Value becomes a key;
    /// the Value setter raises the change notification.
    /// </summary>
    private void DoSetDefaultUniform(object parameter) => Value = _defaultValue;

    public class UniformEnumValue {
        public string Name { get; set; }

        public string Key { get; set; }
    }
}
