/*
 * Declares the toolbar vocabulary for panels: the callback raised when a panel's toolbar button is
 * pressed, the refresh modes, and the buttons that can appear. It also declares the interface a
 * panel implements to hand over its toolbar, tray, parent and click handler. A toolbar builder can
 * then place buttons and route their clicks without knowing the panel's type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MIREVEX.BaseModule
{
	public delegate void OnToolbarButtonPressedDelegate( IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs);

	public enum RefreshPanelMode
	{
		ApplyChanges,
		ForceRefresh,
		ForceReload,
		DoNothing,
		KeepLocalChanges,
		ForceTopLevelRefresh
	}

	/// <summary>
	/// Separator is the first member, value 0, so an unset ToolbarButton field reads as Separator.
	/// </summary>
	public enum ToolbarButton
	{
		Separator,
		AddLabel,
		ChartProperties,
		ClearAll,
		CopyChartImage,
		CopyToClipboard,
		ExportData,
		HideGridLines,
		NormalCursor,
        OutsideCO2Levels,
		PanCursor,
        QuickHelpButton,
		ResetView,
		SelectCursor,
        ShowAllReverbStudies,
		ShowCurrentValue,
		ShowXLine,
		ShowYLine,
		XAxisFont,
		XAxisTitle,
		XAxisTitleFont,
		XSetRange,
		YAxisFont,
		YAxisTitle,
		YAxisTitleFont,
		YSetRange,
		YAxisFontMultiple,
		YAxisTitleMultiple,
		YAxisTitleFontMultiple,
		YSetRangeMultiple,
		ZoomInCursor,
		ZoomOutCursor
	}

	public interface IToolbarSupported
	{
		#region Properties
		object Tag { get; set; }
		Cursor CurrentCursor { get; set; }
		#endregion

		ToolBarTray GetToolbarTray();
		ToolBar GetToolbar();
		Panel GetToolbarParent();
		/// <summary>
		/// The panel supplies the handler that a caller can attach to the toolbar buttons it
		/// creates for that panel.
		/// </summary>
		RoutedEventHandler GetButtonClickHandler();
	}
}
