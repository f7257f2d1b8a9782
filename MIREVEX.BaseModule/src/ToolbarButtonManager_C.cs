/*
 * Builds and maintains WPF toolbars for panels that implement IToolbarSupported, using a static
 * table of button definitions. AddButtonList creates one Button or SplitButton for each requested
 * id and puts a ToolbarButtonCurrentState in its Tag. Every later call finds its button by
 * scanning the toolbar items and reading that Tag, so buttons must be created here first. Four
 * Y-axis ids count as multiple: they become split buttons keyed by a single mapped id, and their
 * context-menu entries are managed by AddButtonEntry, RemoveButtonEntry, ResetButtonText and
 * ClearButtonEntries. Setting or toggling a state swaps the button's image and localized tooltip,
 * and the whole toolbar is shown or hidden by attaching or detaching its tray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Windows;
using MIREVEX.Controls;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule
{
    public class ToolbarButtonManager
    {
        /// <summary>
        /// One row of the static button table: the images and tooltips a button uses in its two
        /// states, and the state it starts in. FindButtonInfo turns a matching row into a
        /// ToolbarButtonCurrentState.
        /// </summary>
        private class ToolbarButtonDefinition 
        {
            public ToolbarButton Button;
            public string NormalImageName = string.Empty;
            public string AlternateImageName = string.Empty;
            public bool DefaultState = true;
            public string NormalTooltip = string.Empty;
            public string AlternateTooltip = string.Empty;
            /// <summary>
            /// Uses the same tooltip text for both states, for buttons whose tooltip does not
            /// change when toggled.
            /// </summary>
            public ToolbarButtonDefinition(ToolbarButton button, string normalImageName, string alternateImageName, bool defaultState, string normalTooltipText) : this(button, normalImageName, alternateImageName, defaultState, normalTooltipText, normalTooltipText) { }
            public ToolbarButtonDefinition(ToolbarButton button, string normalImageName, string alternateImageName, bool defaultState, string normalTooltipText, string alternateTooltipText) 
            {
                this.Button = button;
                this.NormalImageName = normalImageName;
                this.AlternateImageName = alternateImageName;
                this.DefaultState = defaultState;
                this.NormalTooltip = normalTooltipText;
                this.AlternateTooltip = alternateTooltipText;
            }
        }

        /// <summary>
        /// Adds the toolbar buttons.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <param name="buttons">
        /// The buttons.
        /// </param>
        public static void AddButtonList(IToolbarSupported panel, ToolbarButton[] buttons)
        {
            // A null array hides the whole toolbar by detaching its tray and adds nothing. An
            // empty array makes the toolbar visible but adds no items.
            if (buttons == null)
            {
                // disabling whole toolbar
                SetToolbarVisibility(panel, false);
                return;
            }

            // New items are appended after whatever the toolbar already holds; nothing is removed
            // here.
            ToolBar bar = panel.GetToolbar();

            SetToolbarVisibility(panel, true);
            // One shared click handler serves every plain button and can tell them apart through
            // the ToolbarButtonCurrentState stored in Tag.
            RoutedEventHandler handler = panel.GetButtonClickHandler();

            foreach (ToolbarButton tbb in buttons) 
            {
                if (tbb == ToolbarButton.Separator)
                {
                    // separator
                    Separator s = new Separator() { Tag = null };
                    bar.Items.Add(s);
                }
                else
                {
                    Button button = null;

                    ToolbarButton decodedButton = tbb;
                    // A multiple id, e.g. YAxisFontMultiple, becomes a SplitButton whose
                    // definition and Tag use the mapped single id (YAxisFont). Every later lookup
                    // compares against that mapped id.
                    bool isMultiple = IsButtonMultiple(tbb);
                    if (isMultiple)
                    {
                        button = new SplitButton();
                        decodedButton = _multipleMapping[tbb];
                    }
                    else
                    {
                        button = new Button();
                    }

                    // If the id has no row in _mappings, FindButtonInfo returns an empty state
                    // with no images or tooltips, and the button is still added.
                    ToolbarButtonCurrentState buttonInfo = FindButtonInfo(decodedButton);
                    // Parent lets ToggleButtonState(buttonState) redraw this button later without
                    // searching the toolbar.
                    buttonInfo.Parent = button;
                    buttonInfo.Panel = panel;

                    SetButtonContent(button, buttonInfo);
                    button.Tag = buttonInfo;
                    // Split buttons get no Click handler. Their actions come from the context-menu
                    // items added by AddButtonEntry.
                    if (!isMultiple)
                    {
                        button.Click += handler;
                    }
                    bar.Items.Add(button);
                }
            }
        }

        /// <summary>
        /// Determines whether [is button multiple] [the specified TBB].
        /// </summary>
        /// <param name="tbb">
        /// The TBB.
        /// </param>
        /// <returns>
        /// The is button multiple.
        /// </returns>
        public static bool IsButtonMultiple(ToolbarButton tbb) 
        {
            // True only for the four multiple keys in _multipleMapping, not for the single ids
            // they map to.
            return _multipleMapping.ContainsKey(tbb);
        }

        /// <summary>
        /// Determines whether [is button mapped to multiple] [the specified TBB key].
        /// </summary>
        /// <param name="tbbKey">
        /// The TBB key.
        /// </param>
        /// <returns>
        /// The is button mapped to multiple.
        /// </returns>
        public static bool IsButtonMappedToMultiple(ToolbarButton tbbKey) 
        {
            // Checks the mapped values rather than the keys, so this is true for ids stored in
            // split buttons' Tags, e.g. YAxisTitle. A plain button created from YAxisTitle itself
            // carries the same id and also passes.
            bool state = false;
            foreach (ToolbarButton but in _multipleMapping.Values) 
            {
                if (but == tbbKey) 
                {
                    state = true;
                    break;
                }
            }
            return state;
        }

        /// <summary>
        /// Drops the context menu of every button in the toolbar, discarding all entries added by
        /// AddButtonEntry. Separators are skipped.
        /// </summary>
        public static void ClearButtonEntries(IToolbarSupported panel) 
        {
            ToolBar bar = panel.GetToolbar();
            foreach (object but in bar.Items)
            {
                Button button = but as Button;
                if (button != null) 
                {
                    button.ContextMenu = null;
                }
            }
        }

        /// <summary>
        /// Maps a multiple id to its single id first, so YSetRangeMultiple and YSetRange clear the
        /// same button. Only the first matching button loses its menu.
        /// </summary>
        public static void ClearButtonEntries(IToolbarSupported panel, ToolbarButton tbb) 
        {
            ToolbarButton decodedButton = tbb;
            if (IsButtonMultiple(decodedButton))
            {
                decodedButton = _multipleMapping[decodedButton];
            }

            ToolBar bar = panel.GetToolbar();
            foreach (object but in bar.Items)
            {
                Button button = but as Button;
                if (button != null)
                {
                    // Every Button in the toolbar must carry a ToolbarButtonCurrentState in Tag,
                    // as AddButtonList sets. Any other Tag makes this cast throw, and a null Tag
                    // fails at tbcs.Button.
                    ToolbarButtonCurrentState tbcs = (ToolbarButtonCurrentState)button.Tag;
                    if (tbcs.Button == decodedButton)
                    {
                        button.ContextMenu = null;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Renames a context-menu entry on every button whose id is a mapped single id. Within each
        /// menu, only the first entry whose header equals oldText is changed. Buttons without a
        /// menu are skipped.
        /// </summary>
        public static void ResetButtonText(IToolbarSupported panel, string oldText, string newText) 
        {
            ToolBar bar = panel.GetToolbar();
            foreach (object but in bar.Items)
            {
                Button button = but as Button;
                if (button != null)
                {
                    ToolbarButtonCurrentState tbcs = (ToolbarButtonCurrentState)button.Tag;
                    if (IsButtonMappedToMultiple(tbcs.Button)) 
                    {
                        ContextMenu cm = button.ContextMenu;
                        if (cm != null)
                        {
                            // go through items
                            foreach (MenuItem mi in cm.Items) 
                            {
                                if ((string)mi.Header == oldText)
                                {
                                    mi.Header = newText;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes the button visibility.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <param name="tbb">
        /// The TBB.
        /// </param>
        /// <param name="isVisible">
        /// The is visible.
        /// </param>
        public static void ChangeButtonVisibility(IToolbarSupported panel, ToolbarButton tbb, bool isVisible) 
        {
            // Position 0 targets the first occurrence of the id.
            ChangeButtonVisibility(panel, tbb, isVisible, 0);
        }

        /// <summary>
        /// Changes the button visibility.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <param name="tbb">
        /// The TBB.
        /// </param>
        /// <param name="isVisible">
        /// The is visible.
        /// </param>
        /// <param name="position">
        /// The position.
        /// </param>
        public static void ChangeButtonVisibility(IToolbarSupported panel, ToolbarButton tbb, bool isVisible, int position) 
        {
            // tbb is compared as given, with no multiple-to-single mapping, so a split button is
            // matched by its single id (e.g. YAxisFont). position counts occurrences of that id
            // from zero, and passing Separator counts separators instead. Example: Separator with
            // position 1 passes the first separator (ind goes from 1 to 0) and changes the second.
            // A position past the last occurrence changes nothing.
            ToolbarButton decodedButton = tbb;

            ToolBar bar = panel.GetToolbar();

            int ind = position;
            foreach (object but in bar.Items) 
            {
                Button button = but as Button;
                if (button != null)
                {
                    ToolbarButtonCurrentState tbcs = (ToolbarButtonCurrentState)button.Tag;
                    if (tbcs.Button == decodedButton)
                    {
                        if (ind == 0)
                        {
                            // Collapsed rather than Hidden, so a hidden item takes no space in the
                            // toolbar.
                            button.Visibility = (isVisible ? Visibility.Visible : Visibility.Collapsed);
                            break;
                        }
                        // Only matching items decrement the counter, so other buttons in between
                        // do not shift the position.
                        ind--;
                    }
                }
                else 
                {
                    // Separators carry no ToolbarButtonCurrentState, so they are matched by type,
                    // and only when the caller asks for Separator.
                    if (but is Separator && decodedButton == ToolbarButton.Separator) 
                    {
                        Separator s = (Separator)but;
                        if (ind == 0)
                        {
                            s.Visibility = (isVisible ? Visibility.Visible : Visibility.Collapsed);
                            break;
                        }
                        ind--;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the button entry.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <param name="tbb">
        /// The TBB.
        /// </param>
        /// <param name="text">
        /// The text.
        /// </param>
        public static void RemoveButtonEntry(IToolbarSupported panel, ToolbarButton tbb, string text) 
        {
            // Removes the first entry whose header equals text from the first button that matches
            // the mapped id. If that button has no menu or no such entry, nothing changes. Every
            // path stops after the first matching button.
            ToolbarButton decodedButton = tbb;
            if (IsButtonMultiple(decodedButton)) 
            {
                decodedButton = _multipleMapping[decodedButton];
            }
            
            ToolBar bar = panel.GetToolbar();
            foreach (object but in bar.Items) 
            {
                Button button = but as Button;
                if (button != null)
                {
                    ToolbarButtonCurrentState tbcs = (ToolbarButtonCurrentState)button.Tag;
                    if (tbcs.Button == decodedButton) 
                    {
                        ContextMenu menu = button.ContextMenu;
                        if (menu == null)
                        {
                            // stop, no context menu at all
                            break;
                        }

                        MenuItem itemToRemove = null;
                        for (int i = 0; i < menu.Items.Count; i++)
                        {
                            MenuItem item = (MenuItem)menu.Items[i];
                            if ((string)item.Header == text)
                            {
                                itemToRemove = item;
                                break;
                            }
                        }

                        if (itemToRemove == null)
                        {
                            // item not found
                            break;
                        }

                        // Removal happens after the search loop, so the Items collection is not
                        // changed while it is being walked.
                        menu.Items.Remove(itemToRemove);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the button entry.
        /// </summary>
        /// <param name="mis">
        /// The menu item storage.
        /// </param>
        /// <param name="menuitemClick">
        /// The menuitem click.
        /// </param>
        public static void AddButtonEntry(MenuItemStorage mis, RoutedEventHandler menuitemClick)
        {
            // Adds one titled entry to the context menu of the first button that matches
            // mis.Button, mapping a multiple id to its single id first. The menu is created with
            // the first entry. Nothing happens if no button matches.
            ToolbarButton decodedButton = mis.Button;
            if (IsButtonMultiple(decodedButton))
            {
                decodedButton = _multipleMapping[decodedButton];
            }

            ToolBar bar = mis.Panel.GetToolbar();
            foreach (object but in bar.Items)
            {
                Button button = but as Button;
                if (button != null)
                {
                    ToolbarButtonCurrentState tbcs = (ToolbarButtonCurrentState)button.Tag;
                    if (tbcs.Button == decodedButton)
                    {
                        ContextMenu menu = button.ContextMenu;
                        if (menu == null)
                        {
                            menu = new ContextMenu();
                            button.ContextMenu = menu;
                        }

                        // mis.Axis must not be null, because its Foreground colours the entry. Tag
                        // keeps the whole MenuItemStorage so the click handler can see which axis,
                        // title and panel the entry belongs to.
                        MenuItem item = new MenuItem()
                        {
                            Foreground = mis.Axis.Foreground,
                            Background = Brushes.LightGoldenrodYellow,
                            Header = mis.Title,
                            Tag = mis
                        };
                        menu.Items.Add(item);
                        // Each entry is wired to the caller's handler through a new delegate that
                        // wraps its Invoke.
                        item.Click += new RoutedEventHandler(menuitemClick.Invoke);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Relies on Parent, which AddButtonList sets. A state built elsewhere without Parent
        /// leaves no button to redraw, and SetButtonContent then fails on the null button.
        /// </summary>
        public static void ToggleButtonState(ToolbarButtonCurrentState buttonState) 
        {
            Button button = buttonState.Parent;
            ToggleButtonState(buttonState, button);
        }

        public static void ToggleButtonState(ToolbarButtonCurrentState buttonState, Button button)
        {
            // Flips the state and redraws, so two calls return the button to its original image
            // and tooltip.
            buttonState.CurrentStateIsNormal = !buttonState.CurrentStateIsNormal;
            SetButtonContent(button, buttonState);
        }

        /// <summary>
        /// Sets the state of the button.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <param name="tbb">
        /// The TBB.
        /// </param>
        /// <param name="isNormalState">
        /// The is normal state.
        /// </param>
        public static void SetButtonState(IToolbarSupported panel, ToolbarButton tbb, bool isNormalState)
        {
            // Sets an explicit state instead of flipping it. tbb is compared as given, so split
            // buttons are found by their single id. Only the first match is updated, and an
            // unknown id is ignored.
            ToolBar bar = panel.GetToolbar();            
            foreach (object but in bar.Items)
            {
                Button button = but as Button;
                if (button != null)
                {
                    ToolbarButtonCurrentState tbcs = (ToolbarButtonCurrentState)button.Tag;
                    if (tbcs.Button == tbb)
                    {
                        tbcs.CurrentStateIsNormal = isNormalState;
                        SetButtonContent(button, tbcs);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the tooltips.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        public static void UpdateTooltips(IToolbarSupported panel)
        {
            ToolBar bar = panel.GetToolbar();
            foreach (object but in bar.Items)
            {
                Button button = but as Button;
                if (button != null)
                {
                    ToolbarButtonCurrentState tbcs = (ToolbarButtonCurrentState)button.Tag;
                    // Uses the same crossed pairing as SetButtonContent: the normal state shows
                    // the alternate tooltip. Only tooltips are refreshed here; images stay as they
                    // are.
                    string tooltip = (!tbcs.CurrentStateIsNormal ? tbcs.NormalTooltip : tbcs.AlternateTooltip);
                    button.ToolTip = MIREVEXLocalizer.TranslateString(tooltip);
                }
            }
        }

        /// <summary>
        /// Keys are the ids callers pass to request a split button. Values are the single ids whose
        /// definitions, Tags and lookups are actually used, so each value needs its own row in
        /// _mappings.
        /// </summary>
        private static Dictionary<ToolbarButton, ToolbarButton> _multipleMapping = new Dictionary<ToolbarButton, ToolbarButton>()
        {
            { ToolbarButton.YAxisFontMultiple, ToolbarButton.YAxisFont },
            { ToolbarButton.YAxisTitleMultiple, ToolbarButton.YAxisTitle },
            { ToolbarButton.YAxisTitleFontMultiple, ToolbarButton.YAxisTitleFont },
            { ToolbarButton.YSetRangeMultiple, ToolbarButton.YSetRange }
        };
        /// <summary>
        /// FindButtonInfo uses the first row whose id matches. Rows given one tooltip use it for
        /// both states, and rows with equal image names look the same in both states. Image names
        /// are files under Images/Toolbar/. QuickHelpButton's names are empty because its icons
        /// come from the quick-help engine.
        /// </summary>
        private static ToolbarButtonDefinition[] _mappings = new ToolbarButtonDefinition[] {
            new ToolbarButtonDefinition(ToolbarButton.AddLabel, "AddLabel.png", "AddLabel.png", true, "Add label"),
            new ToolbarButtonDefinition(ToolbarButton.ChartProperties, "ChartProperties.png", "ChartProperties.png", true, "Set Chart properties"),
            new ToolbarButtonDefinition(ToolbarButton.ClearAll, "ClearAll.png", "ClearAll.png", true, "Clear Select regions and calculations"),
            new ToolbarButtonDefinition(ToolbarButton.CopyChartImage, "CopyChartImage.png", "CopyChartImage.png", true, "Copy chart image"),
            new ToolbarButtonDefinition(ToolbarButton.CopyToClipboard, "CopyChartImage.png", "CopyChartImage.png", true, "Copy data to clipboard"),
            new ToolbarButtonDefinition(ToolbarButton.ExportData, "ExportData.png", "ExportData.png", true, "Export chart data to file"),
            new ToolbarButtonDefinition(ToolbarButton.HideGridLines, "HideGridLines.png", "ShowGridLines.png", true, "Show Grid Lines", "Hide Grid Lines"),
            new ToolbarButtonDefinition(ToolbarButton.QuickHelpButton, string.Empty, string.Empty, true, "View Quick Help"),
            new ToolbarButtonDefinition(ToolbarButton.NormalCursor, "NormalCursor.png", "GreyNormalCursor.png", true, "Use Normal cursor"),
            new ToolbarButtonDefinition(ToolbarButton.OutsideCO2Levels, "OutsideCO2Levels.png", "OutsideCO2Levels.png", true, "Set outside CO2 Levels"),
            new ToolbarButtonDefinition(ToolbarButton.PanCursor, "PanCursor.png", "GreyPanCursor.png", true, "Use Pan cursor"), 
            new ToolbarButtonDefinition(ToolbarButton.ResetView, "ResetView.png", "ResetView.png", true, "Reset Pan and Zoom"),
            new ToolbarButtonDefinition(ToolbarButton.SelectCursor, "SelectCursor.png", "GreySelectCursor.png", true, "Use Select cursor"),
            new ToolbarButtonDefinition(ToolbarButton.XSetRange, "SetXRange.png", "SetXRange.png", true, "Set X Axis Range"),
            new ToolbarButtonDefinition(ToolbarButton.YSetRange, "SetYRange.png", "SetYRange.png", true, "Set Y Axis Range"),
            new ToolbarButtonDefinition(ToolbarButton.ShowCurrentValue, "ShowCurrent.png", "HideCurrent.png", true, "Show current values", "Hide current values"),
            new ToolbarButtonDefinition(ToolbarButton.ShowXLine, "ShowXLine.png", "HideLine.png", false, "Show horizontal calculation line", "Hide horizontal calculation line"),
            new ToolbarButtonDefinition(ToolbarButton.ShowYLine, "ShowYLine.png", "HideLine.png", false, "Show vertical calculation line", "Hide vertical calculation line"),
            new ToolbarButtonDefinition(ToolbarButton.XAxisFont, "AxisFont.png", "AxisFont.png", true, "Set X Axis Font"),
            new ToolbarButtonDefinition(ToolbarButton.XAxisTitle, "AxisTitle.png", "AxisTitle.png", true, "Set X Axis Title"),
            new ToolbarButtonDefinition(ToolbarButton.XAxisTitleFont, "AxisTitleFont.png", "AxisTitleFont.png", true, "Set X Axis Title Font"),
            new ToolbarButtonDefinition(ToolbarButton.YAxisFont, "AxisFont.png", "AxisFont.png", true, "Set Y Axis Font"),
            new ToolbarButtonDefinition(ToolbarButton.YAxisTitle, "AxisTitle.png", "AxisTitle.png", true, "Set Y Axis Title"),
            new ToolbarButtonDefinition(ToolbarButton.YAxisTitleFont, "AxisTitleFont.png", "AxisTitleFont.png", true, "Set Y Axis Title Font"),
            new ToolbarButtonDefinition(ToolbarButton.ZoomInCursor, "ZoomIn.png", "ZoomIn.png", true, "Use Zoom In cursor"),
            new ToolbarButtonDefinition(ToolbarButton.ZoomOutCursor, "ZoomOut.png", "ZoomOut.png", true, "Zoom Out")
        };

        /// <summary>
        /// Builds a new state object on each call, so two toolbar buttons with the same id never
        /// share state. If no row matches, the result is empty: a default id, CurrentStateIsNormal
        /// false, and null images and tooltips.
        /// </summary>
        private static ToolbarButtonCurrentState FindButtonInfo(ToolbarButton tbb) 
        {
            ToolbarButtonCurrentState info = new ToolbarButtonCurrentState();
            // Images are loaded as resources of the assembly named by Assembly.GetCallingAssembly,
            // under the Images/Toolbar/ path.
            string assemblyName = Assembly.GetCallingAssembly().GetName().Name;

            foreach (ToolbarButtonDefinition def in _mappings) 
            {
                if (def.Button == tbb) 
                {
                    Image normImage, altImage;
                    if (tbb == ToolbarButton.QuickHelpButton)
                    {
                        normImage = QuickHelpManager.QuickHelpEngine.FetchQuickHelpIcon(16);
                        altImage = QuickHelpManager.QuickHelpEngine.FetchQuickHelpIcon(16);
                    }
                    else
                    {
                        normImage = ImageUtils.LoadImage(assemblyName, "Images/Toolbar/" + def.NormalImageName);
                        altImage = ImageUtils.LoadImage(assemblyName, "Images/Toolbar/" + def.AlternateImageName);
                    }

                    // The new state starts at the row's DefaultState, so rows marked false open
                    // showing their alternate image.
                    info = new ToolbarButtonCurrentState() 
                    {
                        Button = tbb,
                        CurrentStateIsNormal = def.DefaultState,
                        NormalImage = normImage,
                        AlternateImage = altImage,
                        NormalTooltip = def.NormalTooltip,
                        AlternateTooltip = def.AlternateTooltip
                    };
                    break;
                }
            }
            return info;       
        }

        /// <summary>
        /// The shown image follows the state directly, but the tooltip is crossed: the normal state
        /// shows AlternateTooltip and the alternate state shows NormalTooltip. Example: ShowXLine
        /// starts with state false, so it shows HideLine.png with "Show horizontal calculation
        /// line". After one toggle it shows ShowXLine.png with "Hide horizontal calculation line".
        /// </summary>
        private static void SetButtonContent(Button button, ToolbarButtonCurrentState buttonState)
        {
            button.Content = buttonState.CurrentStateIsNormal ? buttonState.NormalImage : buttonState.AlternateImage;

            string tooltip = !buttonState.CurrentStateIsNormal ? buttonState.NormalTooltip : buttonState.AlternateTooltip;
            // Table text goes through the localizer each time it is shown, so the stored tooltip
            // strings stay untranslated.
            button.ToolTip = MIREVEXLocalizer.TranslateString(tooltip);
        }

        /// <summary>
        /// Gets the toolbar visibility.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <returns>
        /// The get toolbar visibility.
        /// </returns>
        private static bool GetToolbarVisibility(IToolbarSupported panel) 
        {
            // The toolbar counts as shown only while its tray is a child of the parent panel. A
            // missing tray or parent reports false.
            ToolBarTray toolbarTray = panel.GetToolbarTray();
            Panel parent = panel.GetToolbarParent();

            if (toolbarTray == null || parent == null)
            {
                return false;
            }
            
            bool isHere = parent.Children.Contains(toolbarTray);
            return isHere;
        }

        /// <summary>
        /// Sets the toolbar visibility.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        private static void SetToolbarVisibility(IToolbarSupported panel, bool state) 
        {
            // Shows or hides the toolbar by adding the tray to, or removing it from, the parent's
            // children, rather than by setting Visibility. The isHere check keeps the tray from
            // being added twice or removed when it is absent. A missing tray or parent makes this
            // a no-op.
            ToolBarTray toolbarTray = panel.GetToolbarTray();
            Panel parent = panel.GetToolbarParent();

            if (toolbarTray == null || parent == null)
            {
                return;
            }

            bool isHere = GetToolbarVisibility(panel);

            if (state && !isHere)
            {
                parent.Children.Add(toolbarTray);
            }

            if (!state) 
            {
                if (isHere) 
                {
                    parent.Children.Remove(toolbarTray);
                }
            }
        }
    }

    /// <summary>
    /// Describes one context-menu entry of a split button: the toolbar and button it goes on, its
    /// header text, and the vertical axis whose foreground colours it. AddButtonEntry stores the
    /// whole object in the entry's Tag.
    /// </summary>
    public class MenuItemStorage
    {
        public ToolbarButton Button;
        public string Title;
        public IToolbarSupported Panel;
        public VerticalAxis Axis;
        public VerticalAxisTitle AxisTitle;
    }
}
