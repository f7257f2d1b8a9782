using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using MIREVEX;
using MIREVEX.BaseModule;
using MIREVEX.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.QPanelManager
{
  /// <summary>
  /// Interaction logic for PanelEditor.xaml
  /// </summary>
  public partial class PanelEditor : Window
  {
    #region events, enums, inner classes

    public delegate void OnAllEntriesClearedDelegate();
    public event OnAllEntriesClearedDelegate OnAllEntriesCleared = delegate { };

    public static readonly PanelEditorState EmptyState = new PanelEditorState { UniqueID = Guid.Empty };

    private delegate void ChangeAllCheckboxStatDelegate(TabControl tc, bool? isChecked);

    public enum FilterVisibilityState
    {
      Hidden = 0,
      Broadband,
      Thirds,
      All
    }

    #endregion


    #region private fields

    private PanelEditorState _previousState;
    private bool _reallyClosing;
    private TabControl _entryTabs;
    private SelectionChangedEventHandler _tabControl_SelectionChanged;
    private SampleCountPanelEntry _sampleCountPanelEntry;

    #endregion

    #region ctor and static constructor

    /// <summary>
    /// Create from the VM
    /// </summary>
    public PanelEditor()
    {
      InitializeComponent();
      _previousState = EmptyState;
      _tabControl_SelectionChanged = new SelectionChangedEventHandler(tabControl_SelectionChanged);
    }

    /// <summary>
    /// to open a window "just slightly" (~ 250ms) faster.
    /// </summary>
    /// <returns></returns>
    public static PanelEditor CreatePanelEditorWindow()
    {
      PanelEditor pn = new PanelEditor();

      var origWidth = pn.Width;
      pn.Width = 0;
      pn.Height = 0;

      var inDesigner = (bool)DesignerProperties.IsInDesignModeProperty
                                                .GetMetadata(typeof(DependencyObject))
                                                .DefaultValue;

      if (!inDesigner)
      {
        pn.Owner = Application.Current.MainWindow;
      }

      pn.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      pn.ShowActivated = false;
      pn.ShowInTaskbar = false;
      pn.WindowStyle = WindowStyle.None;
      pn.Visibility = Visibility.Collapsed;

      pn.Loaded += delegate
      {
        pn.Hide();
        pn.ShowActivated = true;
        pn.WindowStyle = WindowStyle.SingleBorderWindow;
        pn.SizeToContent = SizeToContent.Height;
        pn.ResizeMode = ResizeMode.NoResize;
        pn.WindowState = WindowState.Normal;
        pn.Width = origWidth;
      };

      pn.WindowStyle = WindowStyle.None;
      pn.Show();
      return pn;
    }

    #endregion
    #region Public methods

    public bool IsPanelCurrent(PanelEditorState editorState)
    {
      bool isCurrent = _previousState != null && _previousState.UniqueID == editorState.UniqueID;
      return isCurrent;
    }

    /// <summary>
    /// Updates all the controls to match the new panel selection.
    /// </summary>
    /// <param name="title"></param>
    public void UpdateEditorPanel(string title, PanelEditorState editorState, List<BasePanelEntry> panelEntries)
    {
      this.Title = title;

      if (editorState == null || editorState == EmptyState)
      {
        _previousState = EmptyState;
        return;
      }

      // get the title
      List<BasePanelEntry> titles = BasePanelEntry.LoadAllFromType(panelEntries, typeof(TitlePanelEntry));
      this.titleEditor.DataContext = titles.Count > 0 ? titles[0] : null;

      // check if this is a duplicate call
      if (IsPanelCurrent(editorState) && !editorState.ForceRefresh)
      {
        return;
      }
      editorState.ForceRefresh = false;

      // clear any pre-existing elements
      this.selectionEntriesPanel.Children.Clear();
      this.selectionEntriesPanel.Visibility = Visibility.Hidden;

      _previousState = editorState;
      if (panelEntries == null)
      {
        this.titleEditor.Text = string.Empty;
        this.samplesGrid.Height = 0;
        return;
      }

      List<BasePanelEntry> entries = new List<BasePanelEntry>(panelEntries);
      if (editorState.WillSort)
      {
        entries.Sort();
      }

      // set up UI
      // create the base tab control
      _entryTabs = new TabControl
      {
        TabStripPlacement = Dock.Top
      };

      // add entries to all the selection grid
      bool hasGridEntries = AddEntries(entries);
      if (hasGridEntries)
      {
        // add the tab control for checked panels
        _entryTabs.SelectionChanged += _tabControl_SelectionChanged;
        this.selectionEntriesPanel.Children.Add(_entryTabs);
        DockPanel.SetDock(_entryTabs, Dock.Top);
        this.selectionEntriesPanel.Visibility = Visibility.Visible;
      }
      cbSelectAll.IsChecked = false; // reset the select all box

      List<BasePanelEntry> samples = BasePanelEntry.LoadAllFromType(entries, typeof(SampleCountPanelEntry));
      // See if we have sample data
      if (samples.Count == 0)
      {
        // no sample entry, collapse it so it doesn't get put into the curve adding
        samplesGrid.Height = 0;
        _sampleCountPanelEntry = null;
      }
      else
      {
        this.samplesGrid.Height = Double.NaN; // auto-size;
        _sampleCountPanelEntry = (SampleCountPanelEntry)samples[0];

        SetupSampleEntry();
      }

      // check to see if any of the checkboxStyled items are actually checked - or exclusive
      bool hasCheckBoxes = false;
      foreach (BasePanelEntry entry in entries)
      {
        if (entry is CheckedPanelEntry && !(entry is MutExclusiveStorageData))
        {
          hasCheckBoxes = true;
          break;
        }
      }
      cbSelectAll.Visibility = hasCheckBoxes ? Visibility.Visible : Visibility.Hidden;
      btnClearEverything.Visibility = hasCheckBoxes ? Visibility.Visible : Visibility.Hidden;

      // update it all
      InvalidateVisual();
      // wait for the UI to finish updating before we return
      Dispatcher.Invoke((Action)delegate { }, System.Windows.Threading.DispatcherPriority.Background);
    }

    #endregion

    #region private helpers

    /// <summary>
    /// And allow it to be closed for real
    /// </summary>
    public void ReallyClose()
    {
      Owner = null;
      _reallyClosing = true;
      Close();
    }

    /// <summary>
    /// Removes any subitems in the tab control.
    /// </summary>
    /// <param name="tc"></param>
    private void ClearItems(TabControl tc)
    {
      foreach (TabItem ti in tc.Items)
      {
        if (ti.Content is TabControl)
        {
          ClearItems((TabControl)ti.Content);
        }
      }
      tc.Items.Clear();
    }

    private bool AddEntries(List<BasePanelEntry> entries)
    {
      bool ret = false;
      foreach (BasePanelEntry entry in entries)
      {
        string category = entry.Category;
        if (entry.GetType() == typeof(TitlePanelEntry) || category == BasePanelEntry.SamplesCategoryName)
        {
          continue;
        }
        ret = true;
        TabItem ti = UpdateTabItem(_entryTabs, entry);
        AddItemToTabItem(ti, entry);
      }

      return ret;
    }

    /// <summary>
    /// Initializes <see cref="_sampleCountPanelEntry"/> related controls.
    /// </summary>
    private void SetupSampleEntry()
    {
      this.txtOriginalRange.Text = string.Format("{0} - {1}", _sampleCountPanelEntry.OriginalStartTime, _sampleCountPanelEntry.OriginalStopTime);
      this.dtpStart.DateTimeSelected = _sampleCountPanelEntry.StartTime;
      this.dtpStop.DateTimeSelected = _sampleCountPanelEntry.StopTime;
      txtPointsPerScreen.DataContext = _sampleCountPanelEntry;
      txtPointsPerScreen.SetBinding(NumericTextBox.TextProperty, new Binding(SampleCountPanelEntry.TotalSamplesName));

      txtSamplesPerPoint.DataContext = _sampleCountPanelEntry;
      txtSamplesPerPoint.SetBinding(NumericTextBox.TextProperty, new Binding(SampleCountPanelEntry.SamplesPerPointName));
    }

    /// <summary>
    /// Gets or updates a tab item to represent a new category.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="entry"></param>
    /// <returns></returns>
    private TabItem UpdateTabItem(TabControl parent, BasePanelEntry entry)
    {
      TabItem ti = null;

      // a tab item's content is either a TabControl or a ScrollViewer
      // find the right tab item to add this tab
      TabControl current = parent;
      for (int i = 0; i < entry.CategoryLevels.Length; ++i)
      {
        bool isTopLevel = i == entry.CategoryLevels.Length - 1;
        string category = entry.GetCategoryAtLevel(i);

        // see if we have a TabItem at this level already
        ti = FindTabItem(current, category);

        if (ti == null)
        {
          // we don't have one - make it!
          ti = new TabItem { Header = category };
          current.Items.Add(ti);

          // give it subcontent as well
          if (isTopLevel)
          {
            // put the panel directly into it
            AddTopLevelToItem(ti);
          }
          else
          {
            // make a new tab control for it
            TabControl tc = new TabControl
            {
              TabStripPlacement = Dock.Top
            };
            tc.SelectionChanged += _tabControl_SelectionChanged;
            ti.Content = tc;
          }
        }

        // is our content a TabControl?
        current = ti.Content as TabControl;
        if (current == null && !isTopLevel)
        {
          // no - we need to change it to one
          TabItem innerTopLevel = new TabItem { Header = String.Empty };
          ScrollViewer topScroll = (ScrollViewer)ti.Content;  // because we have a top-level item
          ti.Content = null;
          current = new TabControl
          {
            TabStripPlacement = Dock.Top
          };
          current.SelectionChanged += _tabControl_SelectionChanged;
          innerTopLevel.Content = topScroll;
          current.Items.Add(innerTopLevel);
          ti.Content = current;
        }
      }

      // add the top-level panel as an item to the last tab control
      if (ti.Content is TabControl)
      {
        current = (TabControl)ti.Content;
        ti = FindTabItem(current, String.Empty);
        if (ti == null)
        {
          // hi-jack the top level panel
          ti = new TabItem { Header = String.Empty };
          current.Items.Insert(0, ti);
          AddTopLevelToItem(ti);
        }
      }

      return ti;
    }

    /// <summary>
    /// Finds a child tab item in the tc. Returns null if none found.
    /// </summary>
    /// <param name="tc"></param>
    /// <param name="tabItemName"></param>
    /// <returns></returns>
    private TabItem FindTabItem(TabControl tc, string tabItemName)
    {
      TabItem ret = null;
      foreach (TabItem ti in tc.Items)
      {
        if (ti.Header.ToString() == tabItemName)
        {
          ret = ti;
          break;
        }
      }
      return ret;
    }

    /// <summary>
    /// Adds a StackPanel to a tabItem.
    /// </summary>
    /// <param name="item"></param>
    private void AddTopLevelToItem(TabItem item)
    {
      ScrollViewer scroll = new ScrollViewer
      {
        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        CanContentScroll = false
      };
      StackPanel s = new StackPanel
      {
        Orientation = Orientation.Vertical
      };
      scroll.Content = s;
      item.Content = scroll;
    }

    private void AddItemToTabItem(TabItem item, BasePanelEntry entry)
    {
      StackPanel stack;
      ScrollViewer scroll;

      if (typeof(CheckedPanelEntry).IsAssignableFrom(entry.GetType()))
      {
        CheckedPanelEntry ce = (CheckedPanelEntry)entry;

        // create the checkbox
        var checkbox = new CheckBox
        {
          DataContext = ce,
          Content = ce.ToString(),
        };

        Binding checkedBind = new Binding(CheckedPanelEntry.IsEnabledPropertyName);
        checkbox.SetBinding(CheckBox.IsCheckedProperty, checkedBind);

        scroll = (ScrollViewer)item.Content;
        stack = (StackPanel)scroll.Content;
        stack.Children.Add(checkbox);
      }
      else if (typeof(TimeSpanPanelEntry).IsAssignableFrom(entry.GetType()))
      {
        TimeSpanPanelEntry tc = (TimeSpanPanelEntry)entry;

        var tp = new TimePicker { DataContext = tc };
        Binding tpBind = new Binding("SelectedTime");
        tp.SetBinding(TimePicker.SelectedTimeProperty, tpBind);
        var sp = new StackPanel() { Orientation = Orientation.Horizontal };
        sp.Children.Add(new TextBlock { Text = tc.Name, Margin = new Thickness(0, 0, 3, 0), VerticalAlignment = VerticalAlignment.Center });
        sp.Children.Add(tp);

        scroll = (ScrollViewer)item.Content;
        stack = (StackPanel)scroll.Content;
        stack.Children.Add(sp);
      }
      else if (typeof(SelectionPanelEntry).IsAssignableFrom(entry.GetType()))
      {
        SelectionPanelEntry se = (SelectionPanelEntry)entry;

        ComboBox cb = new ComboBox { DataContext = se };
        Binding titles = new Binding("Entries");
        cb.SetBinding(ComboBox.ItemsSourceProperty, titles);

        titles = new Binding("SelectedIndex");
        cb.SetBinding(ComboBox.SelectedIndexProperty, titles);

        StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
        sp.Children.Add(new TextBlock { Text = se.Name, Margin = new Thickness(0, 0, 3, 0), VerticalAlignment = VerticalAlignment.Center });
        sp.Children.Add(cb);

        scroll = (ScrollViewer)item.Content;
        stack = (StackPanel)scroll.Content;
        stack.Children.Add(sp);
      }
      else if (typeof(TextPanelEntry).IsAssignableFrom(entry.GetType()))
      {
        TextPanelEntry te = (TextPanelEntry)entry;

        // Add a label for the name
        StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
        sp.Children.Add(new TextBlock { Text = te.Name, Margin = new Thickness(0, 0, 3, 0), VerticalAlignment = VerticalAlignment.Center });

        scroll = (ScrollViewer)item.Content;
        stack = (StackPanel)scroll.Content;
        stack.Children.Add(sp);
      }
      else
      {
        throw new InvalidOperationException("Not a supported BasePanelEntry type: " + entry.GetType().Name);
      }
    }

    /// <summary>
    /// Changes the checkstate of all checkboxes belonging to all tabs
    /// </summary>
    /// <param name="tc"></param>
    /// <param name="isChecked"></param>
    private void ChangeAllCheckboxStateForAllTabItems(TabControl tc, bool? isChecked)
    {
      int index = tc.SelectedIndex;

      foreach (TabItem ti in tc.Items)
      {
        ChangeAllTabItemCheckboxes(isChecked, ti, ChangeAllCheckboxStateForAllTabItems);
      }
    }

    /// <summary>
    /// Changes the checkstate of all checkboxes belonging to the tab
    /// </summary>
    /// <param name="tc"></param>
    /// <param name="isChecked"></param>
    private void ChangeAllCheckboxStateOnTheSelectedTabItem(TabControl tc, bool? isChecked)
    {
      //Grab the currently selected tab from the TabItems collection.
      int index = tc.SelectedIndex;
      TabItem ti = (TabItem)tc.Items[index];
      ChangeAllTabItemCheckboxes(isChecked, ti, ChangeAllCheckboxStateOnTheSelectedTabItem);
    }

    private void ChangeAllTabItemCheckboxes(bool? isChecked, TabItem ti, ChangeAllCheckboxStatDelegate del)
    {
      // has the tab been created by a user selecting an entry in the panel manager tree
      if (ti == null)
      {
        return;
      }

      if (ti.Content is TabControl)
      {
        del((TabControl)ti.Content, isChecked);
      }
      else
      {
        //Get the content out of the selected tab (should be a ScrollViewer)
        //and then grab the cb stackpanel element.
        ScrollViewer sv = (ScrollViewer)ti.Content;
        StackPanel sp = (StackPanel)sv.Content;
        foreach (var current in sp.Children)
        {
          CheckBox cb = current as CheckBox;
          if (cb != null)
          {
            var checkedEntry = (CheckedPanelEntry)cb.DataContext;
            // only change it if it's editable
            if (checkedEntry.ParticipatesInSelectAll)
            {
              bool toggle = isChecked ?? !checkedEntry.IsEnabled;
              checkedEntry.IsEnabled = toggle;
            }
          }
        }
      }
    }

    #endregion


    #region UI event handlers

    private void PanelEditor_Closing(object sender, CancelEventArgs e)
    {
      // don't really close the window until we're it tells us to
      if (!_reallyClosing)
      {
        e.Cancel = true;
        this.Hide();
      }
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      Hide();
    }

    private void cbSelectAll_Clicked(object sender, RoutedEventArgs e)
    {
      ChangeAllCheckboxStateOnTheSelectedTabItem(_entryTabs, cbSelectAll.IsChecked);
    }

    private void btnClearEverything_Clicked(object sender, RoutedEventArgs e)
    {
      if (QMessageBox.Show(
          MIREVEXLocalizer.TranslateString("Do you wish to clear all selections on all tabs?"),
          MIREVEXLocalizer.TranslateString("DMS Panel Editor"),
          QMessageBoxButton.YesNo,
          null)
        == QMessageBoxResult.Yes)
      {
        ChangeAllCheckboxStateForAllTabItems(_entryTabs, false);
        try
        {
          this.OnAllEntriesCleared();
        }
        catch { }
      }
    }

    [DllImport("user32.dll")]
    internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

    [DllImport("user32.dll")]
    internal static extern int GetWindowLong(IntPtr hwnd, int index);

    /// <summary>
    /// Remove the minimize box to avoid some issues when clicking on it.
    /// </summary>
    private void PanelEditor_SourceInitialized(object sender, EventArgs e)
    {
      var helper = new WindowInteropHelper(this);
      IntPtr handle = helper.Handle;
      long value = GetWindowLong(handle, -16); // GWL_STYLE
      // Clear the flags for WS_MINIMIZEBOX and WS_MAXIMIZEBOX
      SetWindowLong(handle, -16, (int)(value & ~0x20000L & ~0x10000L));
    }

    private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // clear the select all checkbox
      cbSelectAll.IsChecked = false;
    }

    private void btnResetTimes_Click(object sender, RoutedEventArgs e)
    {
      if (_sampleCountPanelEntry != null)
      {
        this.dtpStart.DateTimeSelected = _sampleCountPanelEntry.OriginalStartTime;
        this.dtpStop.DateTimeSelected = _sampleCountPanelEntry.OriginalStopTime;
        _sampleCountPanelEntry.ResetTimes();
      }
    }

    private void btnApplyTimes_Click(object sender, RoutedEventArgs e)
    {
      if (_sampleCountPanelEntry != null)
      {
        _sampleCountPanelEntry.SetStartStopTimes(this.dtpStart.DateTimeSelected, this.dtpStop.DateTimeSelected);
      }
    }

    #endregion
  }
}
