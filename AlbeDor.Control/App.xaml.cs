/*
 * WPF application class with an empty constructor and no added startup logic.
 */
using System.Windows;

namespace AlbeDor.Control;

public partial class App : Application {
    public App() {
    }
}
