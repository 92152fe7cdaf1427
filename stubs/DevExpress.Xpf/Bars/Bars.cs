// Plain stand-in for DevExpress.Xpf.Bars (not served by any registry): thin WPF types that let the
// project's code compile and run; no vendor code. The tool bar and main menu are the WPF ToolBar and
// Menu; the bar manager hosts its content and saves/restores which of its Bars are visible as XML:
// <BarLayout><Bar Name="..." Visible="true|false" /></BarLayout>.
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace DevExpress.Xpf.Bars
{
    public class ToolBarControl : ToolBar
    {
    }

    public class MainMenuControl : Menu
    {
    }

    /// <summary>A named bar of the manager; only its visibility is kept in the layout.</summary>
    public class Bar : FrameworkContentElement
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(nameof(Caption), typeof(string), typeof(Bar));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(Bar),
            new PropertyMetadata(true));

        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
    }

    public class BarManager : ContentControl
    {
        public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();

        /// <summary>Writes the named bars and whether each is visible.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            var bars = Bars.Where(b => !string.IsNullOrEmpty(b.Name))
                .Select(b => new XElement("Bar", new XAttribute("Name", b.Name), new XAttribute("Visible", b.Visible)));
            new XDocument(new XElement("BarLayout", bars)).Save(stream);
        }

        /// <summary>Shows or hides the named bars as the saved layout says; an empty stream changes nothing.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            if (stream == null || (stream.CanSeek && stream.Length == 0))
                return;
            var document = XDocument.Load(stream);
            foreach (var element in document.Root?.Elements("Bar") ?? Enumerable.Empty<XElement>())
            {
                var bar = Bars.FirstOrDefault(b => b.Name == (string)element.Attribute("Name"));
                if (bar != null)
                    bar.Visible = (bool?)element.Attribute("Visible") ?? true;
            }
        }
    }
}
