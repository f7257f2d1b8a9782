/*
 * Lets a user enter alternative parameter values beside their originals in a draggable panel that
 * also shows a sortable summary list. A WhatIfSnapshot carries both sets of values. Assigning
 * Snapshot pushes them into labels and inputs, and reading Snapshot or pressing Apply parses the
 * inputs back into it. Apply, Reset and dosimeter selection are raised as events for the host to
 * handle. The Update methods re-invoke themselves on the control's dispatcher when called from
 * another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses;
using MIREVEX.Controls;
using MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.BaseModule
{
  /// <summary>
  /// Pairs a response ID with its display name; ToString returns the name, which is what the
  /// response combo box shows.
  /// </summary>
  public class WhatIfResponseEntry
  {
    public int  ID;
    public string Name;
    public WhatIfResponseEntry( int id, string name )
    {
      ID = id;
      Name = name;
    }

    public override string ToString()
    {
      return Name;
    }
  }

  public class WhatIfSnapshotSummary
  {
    public string Description { get; set; }
    public double RawValue { get; set; }
    public string OrigValue { get; set; }
    public string NewValue { get; set; }
    public MeasurementIDs MeasurementID;
  }

  /// <summary>
  /// Keeps each parameter twice: the working value edited in the panel and the Original value shown
  /// for comparison. ProjectedTime is in minutes.
  /// </summary>
  public class WhatIfSnapshot
  {
    public double CriterionLevel { get; set; }
    public double ProjectedTime { get; set;}
    public double ThresholdLevel { get; set; }
    public int ExchangeRate { get; set; }
    public int Response { get; set; }
    public double OriginalCriterionLevel { get; set; }
    public double OriginalProjectedTime { get; set; }
    public double OriginalThresholdLevel { get; set; }
    public int OriginalExchangeRate { get; set; }
    public int OriginalResponse { get; set; }
    public List<int> DosimeterList { get; set; }
    public bool ParametersAreValid { get; set; }

    /// <summary>
    /// Copies the originals over the working values; DosimeterList and ParametersAreValid are left
    /// as they are.
    /// </summary>
    public void Reset()
    {
      CriterionLevel = OriginalCriterionLevel;
      ProjectedTime = OriginalProjectedTime;
      ThresholdLevel = OriginalThresholdLevel;
      ExchangeRate = OriginalExchangeRate;
      Response = OriginalResponse;
    }
  }

  /// <summary>
  /// Interaction logic for WhatIfPanel.xaml
  /// </summary>
  public partial class WhatIfPanel : IDraggablePanel, IPanelControl
  {
    public delegate void OnApplyPressedDelegate( WhatIfPanel panel );
    public delegate void OnResetPressedDelegate( WhatIfPanel panel );
    public delegate void OnDosimiterChangedDelegate( WhatIfPanel panel, int selectedDosimeter );
    public event OnApplyPressedDelegate OnApplyPressed;
    public event OnResetPressedDelegate OnResetPressed;
    public event OnDosimiterChangedDelegate OnDosimiterChanged;

    private List<int> _dosimeterList = new List<int>();

    GridViewColumn _lastColumnSorted;
    WhatIfSnapshot _snapshot;
    List<WhatIfResponseEntry> _responseList;

    public WhatIfPanel()
    {
      InitializeComponent();

      _snapshot = new WhatIfSnapshot();
      _responseList = new List<WhatIfResponseEntry>();
    }

    /// <summary>
    /// Assigning a list refills the dosimeter combo box and selects its first item; changing the
    /// current list in place does not.
    /// </summary>
    public List<int> DosimeterList
    {
      get
      {
        return _dosimeterList;
      }
      set
      {
        _dosimeterList = value;
        UpdateDosimeterList();
      }
    }

    public virtual int SelectedDosimeter
    {
      set
      {
        cmbDosimiter.SelectedIndex = value;
      }
      get
      {
        return cmbDosimiter.SelectedIndex;
      }
    }

    /// <summary>
    /// The getter parses the input controls into the snapshot first, so it can throw when a text
    /// box holds non-numeric text. The setter replaces the snapshot object and refreshes every
    /// label and input from it.
    /// </summary>
    public WhatIfSnapshot Snapshot
    {
      get
      {
        UpdateToSnapshotValues();
        return _snapshot;
      }
      set
      {
        _snapshot = value;
        UpdateFromSnapshotValues();
      }
    }

    public List<WhatIfResponseEntry> ResponseList
    {
      get
      {
        return _responseList;
      }
      set
      {
        _responseList = value;
        UpdateResponseList();
      }
    }

    public List<WhatIfSnapshotSummary> SummaryList { get; set; }

    public bool IsDraggableFromPoint( Point point )
    {
      return _panel.IsPointInHeader( point );
    }

    public string HeaderText
    {
      get
      {
        return _panel.Header.ToString();
      }
      set
      {
        _panel.Header = value;
      }
    }

    public string FamilyType
    {
      get
      {
        return _panel.FamilyType;
      }
      set
      {
        _panel.FamilyType = value;
      }
    }

    /// <summary>
    /// Values are parsed before the handler runs so that it sees the current inputs; a parse error
    /// or handler exception is shown in a message box. With no subscriber nothing is parsed.
    /// </summary>
    private void btnApply_Click( object sender, RoutedEventArgs e )
    {
      if ( OnApplyPressed != null )
      {
        try
        {
          UpdateToSnapshotValues();
          OnApplyPressed( this );
        }
        catch ( Exception ex )
        {
          MessageBox.Show( ex.Message );
        }
      }
    }

    /// <summary>
    /// Only raises the event; restoring values is left to the handler, for example by calling
    /// Reset. Any exception from the handler is discarded.
    /// </summary>
    private void btnReset_Click( object sender, RoutedEventArgs e )
    {
      if ( OnResetPressed != null )
      {
        try
        {
          OnResetPressed( this );
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Items are dosimeter numbers stored as strings, so the selection is converted back to an int.
    /// Clearing the items leaves SelectedItem null, which the guard skips; selecting index 0 after
    /// a refill raises the event.
    /// </summary>
    private void cmbDosimiter_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if ( OnDosimiterChanged != null && ((ComboBox)sender).SelectedItem != null )
      {
        ComboBox cmb = (ComboBox)sender;
        try
        {
          OnDosimiterChanged( this, Convert.ToInt32(cmb.SelectedItem) );
        }
        catch ( Exception ex )
        {
          MessageBox.Show( ex.Message );
        }
      }
    }

    /// <summary>
    /// Clicks that do not come from a column header are ignored, as are headers that have no
    /// column.
    /// </summary>
    private void lv_HeaderClick( object sender, RoutedEventArgs e )
    {
      GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;

      if ( header != null && header.Column != null )
      {
        GridViewColumn column = header.Column;

        // clear last sort arrow if there is one
        if ( _lastColumnSorted != null )
        {
          // Removing the old arrow first leaves at most one header showing a sort direction.
          _lastColumnSorted.HeaderTemplate = null;
        }

        SortDescriptionCollection sorts = lvList.Items.SortDescriptions;

        // render sort and set last column
        RenderSort( sorts, column, GetSortDirection( sorts, column ) );
      }
    }

    /// <summary>
    /// Passing true disables the response, threshold, exchange rate and criterion level inputs; the
    /// projected time picker and the dosimeter selector stay enabled.
    /// </summary>
    public void RestrictControls( bool state )
    {
      cmbNewResponse.IsEnabled = !state;
      txtNewThreshold.IsEnabled = !state;
      nudNewExchangeRate.IsEnabled = !state;
      txtNewCriterionLevel.IsEnabled = !state;
    }

    public void BindSummaryData( List<WhatIfSnapshotSummary> summaryList ) 
    {
      lvList.ItemsSource = summaryList;
      // Cache this list so that our column sorting and resorting works correctly.
      SummaryList = summaryList;
    }

    public void Reset() 
    {
      _snapshot.Reset();
      UpdateFromSnapshotValues();
    }
    
    private void UpdateResponseList()
    {
      // Off the UI thread, the call is replayed synchronously on the dispatcher and this
      // invocation returns; the other Update methods follow the same pattern.
      if ( !( cmbNewResponse.Dispatcher.CheckAccess() ) )
      {
        cmbNewResponse.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action( () =>
          {
            UpdateResponseList();
          }
        ) );

        return;
      }

      cmbNewResponse.Items.Clear();

      for ( int i = 0; i < _responseList.Count; i++ )
      {
        WhatIfResponseEntry entry = _responseList[i];
        cmbNewResponse.Items.Add(entry);
      }
    }

    private void UpdateSelectedResponse(int selectedResponse)
    {
      if ( !( cmbNewResponse.Dispatcher.CheckAccess() ) )
      {
        cmbNewResponse.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action( () =>
          {
            UpdateSelectedResponse( selectedResponse );
          }
        ) );

        return;
      }

      int selectedIndex = -1;

      // Duplicate IDs resolve to the first matching entry.
      for ( int i = 0; i < _responseList.Count; i++ )
      {
        WhatIfResponseEntry entry = _responseList[i];
        if ( entry.ID.Equals( selectedResponse ) )
        {
          selectedIndex = i;
          break;
        }
      }
      
      // Which would be -1 itf no match.
      cmbNewResponse.SelectedIndex = selectedIndex;
    }

    private void UpdateDosimeterList()
    {
      if ( !(cmbDosimiter.Dispatcher.CheckAccess() ) )
      {
        cmbDosimiter.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action( () =>
          {
            UpdateDosimeterList();
          } ) );

        return;
      }

      cmbDosimiter.Items.Clear();
      foreach ( int i in _dosimeterList ) 
      {
        cmbDosimiter.Items.Add(i.ToString());
      }

      // Example: for dosimeters [5, 9] the box shows "5" and "9" and selects "5", which raises
      // OnDosimiterChanged with 5; an empty list leaves nothing selected.
      cmbDosimiter.SelectedIndex = ( _dosimeterList.Count > 0 ? 0 : -1 );
    }

    private void UpdateToSnapshotValues()
    {
      if ( !(lvList.Dispatcher.CheckAccess() ) )
      {
        lvList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action( () =>
          {
            UpdateToSnapshotValues();
          } ) );

        return;
      }


      // With no SelectedValuePath set, SelectedValue is the WhatIfResponseEntry itself; if nothing
      // is selected, Response keeps its previous value.
      WhatIfResponseEntry entry = (WhatIfResponseEntry) cmbNewResponse.SelectedValue;
      if ( entry != null )
      {
        _snapshot.Response = Convert.ToInt32( entry.ID );
      }   

      _snapshot.ThresholdLevel = Convert.ToDouble( txtNewThreshold.Text );
      _snapshot.ExchangeRate = Convert.ToInt32( nudNewExchangeRate.Value );
      _snapshot.CriterionLevel = Convert.ToDouble(  txtNewCriterionLevel.Text );
      _snapshot.ProjectedTime = tpNewProjectedTime.SelectedTime.TotalMinutes;
    }

    private void UpdateFromSnapshotValues()
    {
      if ( !(lvList.Dispatcher.CheckAccess() ) )
      {
        lvList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action( () =>
          {
            UpdateFromSnapshotValues();
          } ) );
        return;
      }

      // Originals go to read-only labels and working values to editable inputs; an original
      // response ID that is not in the response list shows as Unknown.
      lblOrigResponse.Text = FindResponseText( _snapshot.OriginalResponse);
      lblOrigThreshold.Text = _snapshot.OriginalThresholdLevel.ToString();
      lblOrigExchangeRate.Text = _snapshot.OriginalExchangeRate.ToString();
      lblOrigCriterionLevel.Text = _snapshot.OriginalCriterionLevel.ToString();
      lblOrigProjectedTime.Text = FormatTimespan( _snapshot.OriginalProjectedTime );

      txtNewThreshold.Text = _snapshot.ThresholdLevel.ToString();
      nudNewExchangeRate.Value = _snapshot.ExchangeRate;
      txtNewCriterionLevel.Text = _snapshot.CriterionLevel.ToString();
      SetupTimepicker( tpNewProjectedTime, _snapshot.ProjectedTime );

      // The list is rebuilt before selecting, because UpdateSelectedResponse looks the ID up in
      // the current list and sets an index into the combo box items.
      UpdateResponseList();
      UpdateSelectedResponse( _snapshot.Response );
    }

    /// <summary>
    /// Only whole hours and minutes are kept; for example, 150.75 minutes becomes 2:30, with
    /// seconds forced to 0.
    /// </summary>
    private void SetupTimepicker( TimePicker picker, double projectedTime )
    {
      TimeSpan time = TimeSpan.FromMinutes( projectedTime );
      picker.SelectedHour = time.Hours;
      picker.SelectedMinute = time.Minutes;
      picker.SelectedSecond = 0;
    }

    /// <summary>
    /// Formats minutes as zero-padded hours and minutes, so 150 gives 02:30. TimeSpan.Hours is the
    /// hour within a day, so 1500 minutes gives 01:00.
    /// </summary>
    private string FormatTimespan( double projectedTime )
    {
      TimeSpan time = TimeSpan.FromMinutes( projectedTime );
      int hours = time.Hours;
      return hours.ToString("00")+":"+time.Minutes.ToString("00");
    }
    
    private int FindResponseIndex(int responseID)
    {
      int index = -1;

      for ( int i = 0; i < _responseList.Count; i++ )
      {
        WhatIfResponseEntry entry = _responseList[i];
        if ( entry.ID.Equals( responseID ) )
        {
          index = i;
          break;
        }
      }
    
      return index;
    }
    
    private string FindResponseText(int responseID)
    {
      string result = "Unknown";

      foreach(WhatIfResponseEntry entry in _responseList)
      {
        if ( entry.ID.Equals( responseID ) )
        {
          result = entry.Name;
          break;
        }
      }

      return result;
    }

    #region List View Sorting

    /// <summary>
    /// Repeated clicks on the same column alternate between ascending and descending, and a new
    /// column starts ascending. sorts[0] exists whenever _lastColumnSorted is set, because
    /// RenderSort assigns it only after adding a description.
    /// </summary>
    private ListSortDirection GetSortDirection( SortDescriptionCollection sorts, GridViewColumn column )
    {
      if ( column.Equals( _lastColumnSorted ) )
      {
        if ( ( sorts[0].Direction ).Equals( ListSortDirection.Ascending ) )
        {
          return ListSortDirection.Descending;
        }
      }

      return ListSortDirection.Ascending;
    }

    private void RenderSort( SortDescriptionCollection sorts, GridViewColumn column, ListSortDirection direction )
    {
      // The resource keys are HeaderTemplateAscending and HeaderTemplateDescending; FindResource
      // throws if the list view cannot find them.
      column.HeaderTemplate = (DataTemplate)lvList.FindResource( "HeaderTemplate" + direction );

      Binding binding = column.DisplayMemberBinding as Binding;

      // Columns without a plain Binding get the arrow template but are not sorted and do not
      // become the last sorted column.
      if ( binding != null )
      {
        // Clearing keeps a single sort key, so the list is ordered only by the clicked column.
        sorts.Clear();
        sorts.Add( new SortDescription( binding.Path.Path, direction ) );

        _lastColumnSorted = column;
      }
    }

    #endregion
  }

}
