// Stand-in for DevExpress.Mvvm (not served by any registry): the XAML namespace that this project's
// views use for the MVVM services and behaviours (xmlns:dxmvvm).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI.Interactivity")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "dxmvvm")]
