/*
 * Delegate signatures for the session finder's events: analyze and print requests share one
 * event-args type, four other events carry their own args, and the family selection change carries
 * plain routed event args.
 */
using System.Windows;

namespace SessionFinderControl
{
    /// <summary>
    /// Same argument type as PrintRequestedEventHandler, so analyze and print requests carry the
    /// same data.
    /// </summary>
    public delegate void AnalyzeRequestedEventHandler(object sender, AnalyzePrintRequestedEventArgs e);

    public delegate void CombineDataEventHandler(object sender, CombineDataEventArgs e);

    public delegate void ExportRequestedEventHandler(object sender, ExportRequestedEventArgs e);

    public delegate void IsFileInUseRequestedEventHandler(object sender, IsFileInUseRequestedEventArgs e);

    public delegate void IsFolderInUseRequestedEventHandler(object sender, IsFolderInUseRequestedEventArgs e);

    public delegate void PrintRequestedEventHandler(object sender, AnalyzePrintRequestedEventArgs e);

    /// <summary>
    /// Carries only RoutedEventArgs, with no extra data about the selections.
    /// </summary>
    public delegate void SelectionsByFamilyChangedEventHandler(object sender, RoutedEventArgs e);
}
