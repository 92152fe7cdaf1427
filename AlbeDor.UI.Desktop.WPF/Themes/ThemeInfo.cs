using System.Windows;

// The default styles of the custom controls (NewRasterControl, FakeColorControl, AddressMapControl,
// which set DefaultStyleKey) are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
