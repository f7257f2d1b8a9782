// Stand-in for the markers assembly of the third-party chart library DynamicDataDisplay, which no package registry
// serves: maps the library's XAML namespace to the CLR namespaces of the marker charts.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts.Markers")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "DynamicDataDisplay.Markers")]
