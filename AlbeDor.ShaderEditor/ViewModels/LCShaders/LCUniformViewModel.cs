/*
 * Holds the editable state of one shader uniform, copied from a model by Update, and tracks
 * whether the value changed since it was last applied. Update fills the fields, builds enum
 * options, records the loaded value as the default, checks the min/max range and clamps the
 * model's value. Subscriptions set up in the constructor mark the uniform dirty on every Value
 * change and turn an enum selection into its numeric Value; Dispose releases both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reactive;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System.Reactive.Linq;
using AlbeDor.ShaderEffects.Extensions;
using AlbeDor.ShaderEffects.LCShaders;

namespace AlbeDor.ShaderEditor.ViewModels.LCShaders;

public partial class LCUniformViewModel : ViewModelBase
{
    private IDisposable? _valueSubscription;
    private IDisposable? _selectedEnumValueSubscription;

    [Reactive] private string _name;
    [Reactive] private string _uniformName;
    [Reactive] private string _description;
    [Reactive] private LCUniformType _uniformType = LCUniformType.Float;
    [Reactive] private bool _isCorrect = true;
    private string _value;
    [Reactive] private string _max;
    [Reactive] private string _min;
    private string _defaultValue = string.Empty;
    [Reactive] private List<EnumValueItem> _enumValues = [];
    [Reactive] private EnumValueItem _selectedEnumValue;
    [Reactive] private bool _isDirty;

    /// <summary>
    /// For enums the stored default is the numeric value, so it is mapped back to its label; with
    /// no matching option the result is empty.
    /// </summary>
    public string DefaultValue =>
        UniformType switch
        {
            LCUniformType.Enum =>
                EnumValues?.FirstOrDefault(x => x.Value.ToString() == _defaultValue)?.Name ?? "",
            _ => _defaultValue
        };

    public string Value
    {
        get => _value;
        set => this.RaiseAndSetIfChanged(ref _value, value);
    }

    public LCUniformViewModel(LCUniform uniform)
    {
        Update(uniform);

        // WhenAnyValue also emits the current value on subscribe, so a new instance starts dirty
        // and its value is applied on the first push.
        _valueSubscription = this.WhenAnyValue(viewModel => viewModel.Value)
            .Do(_ => MarkDirty())
            .Subscribe();

        // Choosing an option writes its number into Value, which in turn marks the uniform dirty
        // through the first subscription.
        _selectedEnumValueSubscription = this.WhenAnyValue(viewModel => viewModel.SelectedEnumValue)
            .WhereNotNull()
            .Do(x => Value = x.Value.ToString())
            .Subscribe();
    }

    public void Dispose()
    {
        _selectedEnumValueSubscription?.Dispose();
        _valueSubscription?.Dispose();
    }

    public void Update(LCUniform uniform)
    {
        UniformName = uniform.UniformName;
        Name = uniform.Name;
        Description = uniform.Label;
        UniformType = uniform.Type;
        Value = uniform.Value;
        Max = uniform.MaxValue;
        Min = uniform.MinValue;

        // Options are built only when labels and values pair up one to one; otherwise EnumValues
        // keeps its previous list.
        if (uniform.Type is LCUniformType.Enum && uniform.Values.Count == uniform.Labels.Count)
        {
            EnumValues =
                uniform.Labels.Zip(uniform.Values, (v, s) =>
                        new EnumValueItem(v, s))
                    .ToList();
        }

        // The default is whatever value the model had when loaded, so SetByDefault restores that
        // loaded value.
        _defaultValue = Value;

        SetEnumValue(Value);

        IsCorrect = CheckRange(uniform);

        CorrectValue(uniform);
    }

    public void MarkDirty()
    {
        IsDirty = true;
    }

    [ReactiveCommand]
    public void SetByDefault()
    {
        Value = _defaultValue;

        SetEnumValue(Value);

        MarkDirty();
    }

    private void SetEnumValue(string value)
    {
        if (UniformType is LCUniformType.Enum)
        {
            SelectedEnumValue =
                EnumValues.FirstOrDefault(x => x.Value.ToString() == value);
        }
    }

    /// <summary>
    /// Float and Int need parsable bounds with max strictly above min, so Min "0" and Max "0" fail;
    /// Point needs both components strictly larger, Enum needs equal label and value counts, and
    /// other types always pass.
    /// </summary>
    private static bool CheckRange(LCUniform uniform)
    {
        bool CheckEnum(LCUniform u)
        {
            return u.Labels.Count == u.Values.Count;
        }

        bool CheckFloatRange(LCUniform u)
        {
            return float.TryParse(u.MaxValue, CultureInfo.InvariantCulture, out var max) &&
                   float.TryParse(u.MinValue, CultureInfo.InvariantCulture, out var min) &&
                   max > min;
        }

        bool CheckIntRange(LCUniform u)
        {
            return int.TryParse(u.MaxValue, CultureInfo.InvariantCulture, out var max) &&
                   int.TryParse(u.MinValue, CultureInfo.InvariantCulture, out var min) &&
                   max > min;
        }

        bool CheckPointRange(LCUniform u)
        {
            var min = u.MinValue.ToVector2(",");
            var max = u.MaxValue.ToVector2(",");

            return max != null && min != null && max.Value.X > min.Value.X && max.Value.Y > min.Value.Y;
        }

        return uniform.Type switch
        {
            LCUniformType.Float => CheckFloatRange(uniform),
            LCUniformType.Int => CheckIntRange(uniform),
            LCUniformType.Point => CheckPointRange(uniform),
            LCUniformType.Enum => CheckEnum(uniform),
            _ => true
        };
    }

    /// <summary>
    /// Bounds and value are all parsed as float for both Float and Int; with Min "0", Max "10" and
    /// Value "12" the model's Value becomes "10". Text that fails to parse leaves it unchanged.
    /// </summary>
    private static void CorrectValue(LCUniform uniform)
    {
        if (uniform.Type is LCUniformType.Float or LCUniformType.Int)
            if (float.TryParse(uniform.MaxValue, CultureInfo.InvariantCulture, out var max) &&
                float.TryParse(uniform.MinValue, CultureInfo.InvariantCulture, out var min) &&
                float.TryParse(uniform.Value, CultureInfo.InvariantCulture, out var value))
            {
                if (value > max)
                    uniform.Value = uniform.MaxValue;

                if (value < min)
                    uniform.Value = uniform.MinValue;
            }
    }
}
