/*
 * Holds a display name and the command it stands for, as a small settable pair that the
 * constructor fills.
 */
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.FakeColorControl
{
    public class FakeColorMenuItem
    {
        public string Name { get; set; }
        public ICommand Command { get; set; } // сразу ICommand

        public FakeColorMenuItem(string name, ICommand cmd)
        {
            Name = name;
            Command = cmd;
        }
    }
}
