using System.Windows.Markup;

// The XML namespace under which XAML files name the program's controls.
[assembly: XmlnsDefinition("http://schemas.elsatec.com/winfx/2006/xaml/presentation/controls", "MIREVEX.Controls")]
