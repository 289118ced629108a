// Stand-in for MahApps.Metro: the XML namespace that the XAML uses for its controls, and the themes (Themes/Generic.xaml)
// that give MetroWindow, Flyout and FlyoutsControl their look.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
