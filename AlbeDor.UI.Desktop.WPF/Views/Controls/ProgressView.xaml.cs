/*
 * Drives the progressBar editor declared in XAML through two dependency properties. Percentage is
 * written into the bar's EditValue as a string, and Active switches the bar between visible and
 * hidden.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls; 
public partial class ProgressView : UserControl {
    public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage", typeof(float), typeof(ProgressView),
                new FrameworkPropertyMetadata(0.0f, OnPercentageChanged));

    public static readonly DependencyProperty ActiveProperty =
            DependencyProperty.Register("Active", typeof(bool), typeof(ProgressView),
                new FrameworkPropertyMetadata(false, OnActiveChanged));

    public float Percentage {
        get { return (float)GetValue(PercentageProperty); }
        set { SetValue(PercentageProperty, value); }
    }

    public bool Active {
        get { return (bool)GetValue(ActiveProperty); }
        set { SetValue(ActiveProperty, value); }
    }

    public ProgressView() {
        InitializeComponent();
        // Property-changed callbacks do not run for Active's default value of false, so the bar is
        // hidden here to match it.
        progressBar.Visibility = Visibility.Hidden;
    }

    static void OnPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as ProgressView).progressBar.EditValue = e.NewValue.ToString();
    }
    static void OnActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        // Hidden, unlike Collapsed, keeps the bar's layout space reserved, so toggling Active does
        // not shift the content around it.
        if ((bool)e.NewValue) {
            (d as ProgressView).progressBar.Visibility = Visibility.Visible;
        } else {
            (d as ProgressView).progressBar.Visibility = Visibility.Hidden;
        }
    }
}
