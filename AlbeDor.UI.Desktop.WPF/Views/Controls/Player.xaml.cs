/*
 * Hosts the player layout declared in XAML and exposes the scenario player view model as a
 * bindable ScenarioPlayer property.
 */
using AlbeDor.ViewModel.Base;
using Microsoft.Win32;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;
/// <summary>
/// Логика взаимодействия для Player.xaml
/// </summary>
public partial class Player : UserControl {
    /// <summary>
    /// This is registered with no change callback, so this class itself does nothing when the view
    /// model is replaced.
    /// </summary>
    public static readonly  DependencyProperty ScenarioPlayerProperty =
        DependencyProperty.Register(nameof(ScenarioPlayer), typeof(ScenarioPlayerVM), typeof(Player), new FrameworkPropertyMetadata(null));

    public ScenarioPlayerVM ScenarioPlayer {
        get { return (ScenarioPlayerVM)GetValue(ScenarioPlayerProperty); }
        set { SetValue(ScenarioPlayerProperty, value); }
    }

    public Player() {
        InitializeComponent();
    }
}
