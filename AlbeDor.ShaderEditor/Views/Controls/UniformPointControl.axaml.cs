/*
 * Edits a two-component float vector through two numeric boxes, _xValue and _yValue. Changes to
 * Value, Minimum or Maximum pass through static class handlers into both boxes as decimals. An
 * edit in either box rebuilds Value from both boxes, and the default two-way binding carries it
 * back to the bound source. Clicking a button copies its text content to the clipboard.
 */
using System;
using System.Numerics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;

namespace AlbeDor.ShaderEditor.Views.Controls;

public partial class UniformPointControl : UserControl
{
    /// <summary>
    /// All three properties bind two-way by default. Value starts at the zero vector, and the
    /// bounds start at Vector2's default, which is also zero.
    /// </summary>
    public static readonly StyledProperty<Vector2> ValueProperty =
        AvaloniaProperty.Register<UniformPointControl, Vector2>(nameof(Value),  Vector2.Zero, defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<Vector2> MaximumProperty =
        AvaloniaProperty.Register<UniformPointControl, Vector2>(nameof(Maximum), defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<Vector2> MinimumProperty =
        AvaloniaProperty.Register<UniformPointControl, Vector2>(nameof(Minimum), defaultBindingMode: BindingMode.TwoWay);
    
    public Vector2 Value
    {
        get => GetValue(ValueProperty) ;
        set => SetValue(ValueProperty,value);
    }
    public Vector2 Maximum
    {
        get => GetValue(MaximumProperty) ;
        set => SetValue(MaximumProperty,value);
    }
    public Vector2 Minimum
    {
        get => GetValue(MinimumProperty) ;
        set => SetValue(MinimumProperty,value);
    }
    
    /// <summary>
    /// These class handlers are registered once per type and route each property change to the
    /// instance that changed, which keeps its boxes in step.
    /// </summary>
    static UniformPointControl()
    {
        ValueProperty.Changed.AddClassHandler<UniformPointControl>(OnValueChanged);
        MaximumProperty.Changed.AddClassHandler<UniformPointControl>(OnMaximumChanged);
        MinimumProperty.Changed.AddClassHandler<UniformPointControl>(OnMinimumChanged);
    }

    public UniformPointControl()
    {
        InitializeComponent();
    }

    private static void OnMinimumChanged(UniformPointControl control, AvaloniaPropertyChangedEventArgs e)
    { 
        // A new value that is not a Vector2 is ignored. Each float component is cast to decimal
        // because the boxes hold decimals.
        if (e.NewValue is Vector2 vector)
        { 
            control._xValue.Minimum = (decimal)vector.X;
            control._yValue.Minimum = (decimal)vector.Y; 
        } 
    }

    private static void OnMaximumChanged(UniformPointControl control, AvaloniaPropertyChangedEventArgs e)
    { 
        if (e.NewValue is Vector2 vector)
        { 
            control._xValue.Maximum = (decimal)vector.X;
            control._yValue.Maximum = (decimal)vector.Y; 
        } 
    }

    private static void OnValueChanged(UniformPointControl control, AvaloniaPropertyChangedEventArgs e)
    { 
        if (e.NewValue is Vector2 vector)
        { 
            control._xValue.Value = (decimal)vector.X;
            control._yValue.Value = (decimal)vector.Y; 
        } 
    }

    private void _xValue_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        // If either box is empty, Value stays as it was. For example, with Y cleared, typing X=2
        // leaves Value unchanged.
        if (e.NewValue != null && _yValue.Value != null)
        {
            // Y is read from the sibling box, so editing X keeps the current Y.
            Value = new Vector2((float)e.NewValue.Value, (float)_yValue.Value.Value);
        }
    }

    private void _yValue_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (e.NewValue != null && _xValue.Value != null)
        {
            Value = new Vector2((float)_xValue.Value.Value, (float)e.NewValue.Value);
        }
    }

    private async void Button_OnClick(object? sender, RoutedEventArgs e)
    {
        // Nothing is copied unless the control has a top level with a clipboard and the sender's
        // content is a string.
        if (sender is ContentControl button && TopLevel.GetTopLevel(this)?.Clipboard is { } clipboard)
        {
            if (button.Content is string text)
            {
                await clipboard.SetTextAsync(text);
            }
        }
    }
}
