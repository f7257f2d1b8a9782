/*
 * Builds and drives a chart panel that plots one logged full-spectrum reading as one bar per
 * filter band, with a time index control to step between readings. CanAddPanel decides whether the
 * panel may be created. AddPanel builds the axes, fills the panel's storage with the available
 * spectral measurements and enables a default one. RefreshPanel loads that measurement's results,
 * sets up the axes and hands the data to the index control through a FilterTimerStorage tag. Every
 * panel shares one static handler, which redraws the bars from whichever panel's tag comes with
 * the event, and CleanupPanel detaches that same delegate instance.
 */
using Interfaces = MIREVEX.BaseModule.Interfaces;
using Localizer = MIREVEX.Localizer;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.Mediator;
using System.Xml;
using MIREVEX.ReportDefinition;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational;
using MIREVEX.Controls;
using MIREVEX.Config.Properties;


namespace MIREVEX.SoundProModule
{
  /// <summary>
  /// Creates a Spectral Filter panel that gets added to a module layout.
  /// </summary>
	public class SpectralFilterChartCreator : BasePanelCreator {
		private const string			FS_MeasurementName			= "Measurement";
		private const string			FS_SettingsElementName		= "Value";
		private const	string			_text		= "Spectral Filter Chart";
		private const string			_icon = "SpectralFilterChart.png";
		private const	string			_description	= "Adds a spectral filter chart to the current layout.";

    // keep track of our event handler so we can remove it later before it goes out of scope
    private static IndexControl.IndexTimeEventHandler panel_OnGoIndexTimeHandler = new IndexControl.IndexTimeEventHandler(panel_OnGoIndexTime);

		/// <summary>
		/// Get the module name that we belong to.  Our icon will be a resource
		/// within the module group dll.
		/// </summary>
		protected override string IconModuleName
    {
			get
      {
				return typeof(SpectralFilterChartCreator).Namespace;
      }
    }
		
    /// <summary>
    /// The resource name that represents our default icon.
    /// </summary>
		protected override string IconName { get { return _icon; } }
		
		/// <summary>
		/// Get the default text to show on the Panel Selection button.
		/// <param name="dal">The Data Access Layer.</param>
		/// <param name="sel">The element to find data for.</param>
		/// <returns>The module specific name of the panel.</returns>
		/// </summary>
		public override string GetText(BaseModuleDAL dal, Selection sel)
    {
			return _text;
		}

		/// <summary>
		/// Get description of the panel.
		/// </summary>
		/// <param name="dal">The Data Access Layer.</param>
		/// <param name="sel">The element to find data for.</param>
		/// <returns>The module specific description of the panel.</returns>
		public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
    {
			return _description;
		}

		/// <summary>
		/// Do a quick check to see if the panel can be added.  For now we can
		/// check to see if any Acoustic Full Spectral Observations exist for the session.
		/// </summary>
		/// <param name="dal">The Data Access Layer.</param>
		/// <param name="sel">The element to find data for.</param>
		/// <returns>true if we can add panel</returns>
		public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
    {
			// A selection with no logged data at all never gets a panel, and the study and
			// measurement lookups below are skipped.
			if (dal.GetLoggedDataCount() == 0)
      {
				return false;			// don't add panel, no data available for session
      }

			// preset return value to allow panel to be created for session
			bool canAdd = true;

			// if studies are always shown or the session's measurement study id list is greater then 1
			// then don't create the panel
      if (sel.IsSession == true)
      {
        // This check runs only for session selections; a non-session selection goes straight to
        // the measurement lookup below.
        bool alwaysShowStudiesOn = Settings.Default.AlwaysShowStudies;
        int numOfStudyIDs = dal.LoadStudyIDList(sel.ID).Count;
        if (alwaysShowStudiesOn == true || numOfStudyIDs > 1)
        {
				  // don't allow panel to be created for session that has multiple measurement study ids, unknown how to handle it yet
					canAdd = false;
        }
			}

      if (canAdd == true)
      {
        SLM_DAL specDal = dal as SLM_DAL;
        // The same bandwidth flag is computed in AddPanel and RefreshPanel and passed to the ID
        // lookup, so all three see the same measurement list; the panel is offered only when that
        // list is non-empty.
        bool bwEnabled = specDal.GetBandwidthID(sel.IsSession, sel.ID) == 3;
        List<BasePanelEntry> allMeasurementIDs = specDal.GetLoggedAcousticFullSpectralMeasurementIDs(sel.IsSession, sel.ID, bwEnabled);
        canAdd = allMeasurementIDs.Count > 0;
     }

			return canAdd;
		}

		/// <summary>
		/// Add the panel to the module layout and make it visible.
		/// </summary>
		/// <param name="panelInfo">The info about the panel to add.</param>
		public override void AddPanel(PanelInformation panelInfo)
    {
			SLM_DAL dal				= panelInfo.ModuleDAL as SLM_DAL;
			Selection selected		= panelInfo.Selection;
			SpectralFilterPanel panel	= new SpectralFilterPanel();

      // create horizontal axis
      HorizontalAxis horAxis = new HorizontalAxis();
      horAxis.Placement = AxisPlacement.Bottom;
      HorizontalAxisTitle horTitle = new HorizontalAxisTitle { Content = Localizer.MIREVEXLocalizer.TranslateString("Filter") };

      panel.MainHorizontalAxis = horAxis;
      panel.AddChildren(new IPlotterElement[] { horTitle });
      // The shared static delegate instance is attached here so that CleanupPanel can remove
      // exactly this instance with -=.
      panel.OnGoIndexTime += panel_OnGoIndexTimeHandler;

      // create vertical axis
      VerticalAxis verAxis = new VerticalAxis();
      verAxis.Placement = AxisPlacement.Left;
      VerticalAxisTitle vertTitle = new VerticalAxisTitle { Content = Localizer.MIREVEXLocalizer.TranslateString("dB") };

      panel.MainVerticalAxis = verAxis;
      panel.AddChildren(new IPlotterElement[] {vertTitle});
      // The header starts with no measurement suffix; RefreshPanel rebuilds it with the selected
      // measurement's name.
      panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, String.Empty);
      panel.FamilyType = dal.FamilyType;

      panelInfo.WorkingPanel = panel;

      // create a storage collection of all logged observation data
      bool bwEnabled = dal.GetBandwidthID(selected.IsSession, selected.ID) == 3;
      // Each returned entry becomes a selectable item in the panel's storage, grouped under the
      // panel title.
      List<BasePanelEntry> allMeasurementIDs = dal.GetLoggedAcousticFullSpectralMeasurementIDs(selected.IsSession, selected.ID, bwEnabled);
      PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
      storage.SetStorage(allMeasurementIDs, panelInfo.Title);

      panelInfo.Storage = storage;

      // try to set selection to Leq or Lpk by default
      List<BasePanelEntry> entries = storage.PanelEntries;
      List<BasePanelEntry> checkedEntries = BasePanelEntry.LoadAllFromType(entries, typeof(CheckedPanelEntry));

      if (checkedEntries.Count > 0)
      {
        // We need to first find the index of the default entry.
        int selectedIndex = 0;
        // Picks the first checked entry whose measurement is Leq or Lpk; if neither is
        // present, selectedIndex stays 0 and the first checked entry is enabled. Only one entry is
        // ever switched on here, and every checked entry is cast to SpectralChartEntry, so they
        // must all be of that type.
        for (int ii = 0; ii < checkedEntries.Count; ii++)
        {
          SpectralChartEntry panelEntry = (SpectralChartEntry)checkedEntries[ii];
          if (panelEntry.MeasurementID == MeasurementIDs.Leq || panelEntry.MeasurementID == MeasurementIDs.Lpk)
          {
            selectedIndex = ii;
            break;
          }
        }
        ((CheckedPanelEntry)checkedEntries[selectedIndex]).IsEnabled = true;
      }
		}

    /// <summary>
    /// We need to get rid of our event handler.
    /// </summary>
    /// <param name="panelInfo">The panel to cleanup.</param>
    public override void CleanupPanel(PanelInformation panelInfo)
    {
      // A null panelInfo or a missing working panel skips the detach, but BaseCleanup still runs.
      if (panelInfo != null)
      {
        SpectralFilterPanel panel = (SpectralFilterPanel)panelInfo.WorkingPanel;
        if (panel != null)
        {
          // Processing is stopped, and the shared handler is removed using the same delegate
          // instance that AddPanel attached.
          panel.StopProcessing();
          panel.OnGoIndexTime -= panel_OnGoIndexTimeHandler;
        }
      }
      BaseCleanup(panelInfo);
    }

    /// <summary>
		/// Refresh the Spectral Filter Panel with spectral filters from loaded data.
		/// </summary>
		/// <param name="panelInfo">The info about the panel to refresh.</param>
    /// <param name="refreshMode"></param>
    /// <returns>true if the panel refresh succeeded</returns>
    public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
    {
			SLM_DAL dal				            = panelInfo.ModuleDAL as SLM_DAL;
			Selection selected		        = panelInfo.Selection;
      SpectralFilterPanel filterPanel   = (SpectralFilterPanel)panelInfo.WorkingPanel;
      PanelStorageCollection storageCollection = panelInfo.Storage;

			int index = 0;
			// ManageList writes the selected position into index. That value is used as an index
			// into the list filtered to SpectralChartEntry items, so both lists must order the
			// entries the same way.
			storageCollection.ManageList(ref index);

      // get the panel entry of interest
      List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storageCollection.PanelEntries, typeof(SpectralChartEntry));
      SpectralChartEntry panelEntry = (SpectralChartEntry)entries[index];
      bool bwEnabled = dal.GetBandwidthID(selected.IsSession, selected.ID) == 3;
      string fileHeader = entries[index].Name;

      // get full spectra results based on the selected measurement ID
			SpectralResultSet resultSet = dal.GetLoggedAcousticFullSpectralData(selected.IsSession, selected.ID, panelEntry.MeasurementID);
      List<SpectralResults> results = resultSet.Results;

      // add data to spectral filter panel
      if (results.Count > 0)
      {
        // The number of filter names is used as the count of values per reading for the rest of
        // the refresh and in the index handler.
        List<SpectralFilterNames> freqNames = dal.GetFilterNames(bwEnabled);

        // make minimum value multiples of 10 and max values multiples of 5
        double maxY = 5*Math.Ceiling(resultSet.MaxDb/5);
        // The top is rounded up to a multiple of 5 and the bottom down to a multiple of 10. For
        // example, MaxDb 87.2 gives 5*ceil(17.44)=90 and MinDb 23.4 gives 10*floor(2.34)=20, so
        // the y range runs from 20 to 90.
        double minY = 10*Math.Floor(resultSet.MinDb/10);
        
        // set visible plot rectangle for the panel
        filterPanel.SetConstraints(new FixedXYConstraint() { ConstraintsRect = DataRect.Create(0, minY, freqNames.Count, maxY) });
        filterPanel.SetVisible(0, minY, results.Count, maxY - minY);

        // set up horizontal axis ticks (1/3 octaves)
        filterPanel.SetDataTemplate("SpectralFilterBar");
        // Tick labels come from each filter's name and tick positions from its Coordinate. Each
        // label is rotated -90 degrees so that it reads vertically under its bar.
        GenericLocationalLabelProvider<SpectralFilterNames, double> filterLabelProvider = new GenericLocationalLabelProvider<SpectralFilterNames, double>(freqNames, entry => entry.FilterName);
        filterLabelProvider.SetCustomView((li, uiElement) =>
        {
          FrameworkElement TickElement = uiElement as FrameworkElement;
          TickElement.LayoutTransform = new RotateTransform(-90, 0, 0);
        });
        GenericLocationalTicksProvider<SpectralFilterNames, double> horTicksProvider = new GenericLocationalTicksProvider<SpectralFilterNames, double>(freqNames, entry => entry.Coordinate);

        HorizontalAxis hAxis = (HorizontalAxis)filterPanel.MainHorizontalAxis;
        hAxis.TicksProvider = horTicksProvider;
        hAxis.LabelProvider = filterLabelProvider;

        // keep data so that we can do graphing on the indexcontrol time update
        FilterTimerStorage timerStorage = new FilterTimerStorage()
        {
          PanelInfo = panelInfo,
          Results = results,
          MeasurementName = fileHeader,
          FilterCount = freqNames.Count
        };
        // The tag carries everything the static handler needs. Its Results field is the same list
        // reference, so the sort below also reorders what later slider moves read from. The
        // reading at index 0 is then drawn right away through a temporary IndexControl whose Tag
        // is this storage.
        filterPanel.SetIndexControlTag(timerStorage);

        // set reading for index time 0
        panel_OnGoIndexTime(new IndexControl() { Tag = timerStorage }, new IndexControl.IndexTimeEventArgs(results[0].Timestamp, 0));

        // move index control
        int dataPointCount = results.Count / freqNames.Count - 1;
        // dataPointCount is the last reading index: 330 results over 33 bands give 10 readings, so
        // the value is 9. After sorting, the last and first results supply the index control's end
        // and start times.
        results.Sort();
        filterPanel.ResetIndexControl(results[results.Count - 1].Timestamp, results[0].Timestamp, dataPointCount);
      }

      // add the measurement name to the header
      string fileHeaderData = String.Empty;
      // With an empty entry name the header gets no suffix; otherwise the translated name is
      // appended after " - ".
      if (!String.IsNullOrEmpty(fileHeader))
      {
        fileHeaderData = fileHeaderData + " - "  + Localizer.MIREVEXLocalizer.TranslateString(fileHeader);
      }
      filterPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, storageCollection.Title, fileHeaderData);

      // This always returns true, even when the measurement has no results and the chart data is
      // left as it was.
      return true;
    }
		
    /// <summary>
    /// Extract the panel and store its current state in a template for this
    /// module's panel creator.  We need to save the measurement name that is
    /// displayed by the panel.
    /// </summary>
    /// <param name="writer">The writer to use to store the data.</param>
    /// <param name="panelInfo">The panel and its settings.</param>
    /// <param name="isLocalTemplate">true if saving this template for the current session only.</param>
    public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
    {
      PanelStorageCollection storageCollection = panelInfo.Storage;
      // Without storage or a writer nothing is written, not even the base template data.
      if (storageCollection == null || writer == null)
      {
        return;
      }
      
      // need to find out which data set we are loading
      int index = storageCollection.FindSelectedIndex();

      // get the entry of interest
      List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storageCollection.PanelEntries, typeof(SpectralChartEntry));
      string measurementName = entries[index].Name;
      // Base settings come before the Value element; ApplyTemplate applies the base settings first
      // and then looks up Value.
      BaseExtractTemplate(writer, storageCollection.Title);

      // store our settings in our own element
      writer.WriteStartElement(FS_SettingsElementName);
        writer.WriteAttributeString(FS_MeasurementName, measurementName);
      writer.WriteEndElement();
    }

		/// <summary>
		/// Apply the template to the panel and module layout.
    /// XML nodes are in the format:
    /// Value element with a Measurement attribute = measurement name
		/// </summary>
		/// <param name="node">The XML information to apply.</param>
		/// <param name="panelInfo">The panel to apply the settings to.</param>
		/// <param name="isLocalTemplate">true if template was saved locally and not via file</param>
		/// <returns>true if successful, false on error</returns>
    public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
    {
      // Verify the xml node exists
			if(node == null || panelInfo == null)
      {
				return false;
			}

			PanelStorageCollection panelStorage = panelInfo.Storage;

			//Verify the panelStorage exists.
			if (panelStorage == null)
      {
				return true;	//This really would not be an error.  This simply means the
								// data has not been downloaded.
			}

			// Base settings are applied first, then the measurement is selected by name. A
			// template without the Value element or Measurement attribute leaves the selection
			// that BaseApplyTemplate produced.
			BaseApplyTemplate(node, panelStorage);

			// Retrieve any other information and apply it to the panel
			XmlNode childNode	= node.SelectSingleNode(FS_SettingsElementName);
			if (childNode != null)
      {
				XmlAttribute attr = childNode.Attributes[FS_MeasurementName];
				if (attr != null)
        {
					string measurementName = attr.Value;
					panelStorage.SetNameAsSelected(measurementName);
				}
			}
			// The refresh runs whether or not a measurement name was found, so the chart shows
			// whichever entry is now selected.
			RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

			return true;
		}

		/// <summary>
		/// Create the report section for a Chart Panel.
		/// </summary>
		/// <param name="panelInfo">The spectral filter panel.</param>
		/// <param name="maxWidth">The max width of the report.</param>
		/// <param name="maxHeight">The max height of the report.</param>
		/// <returns>The report section to be included in the report.</returns>
		public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight) {
			SpectralFilterPanel SpectrPanel = (SpectralFilterPanel)panelInfo.WorkingPanel;
			ChartPanelReportSection cprs = new ChartPanelReportSection();
			// The report holds an image rendered from the live panel within the given width and
			// height limits.
			CreateImageFileForReporting(SpectrPanel, cprs, maxWidth, maxHeight);
			return cprs;
		}

    /// <summary>
    /// Handler for when the index control is moved.
    /// </summary>
    /// <param name="sender">The index control.</param>
    /// <param name="e">Arguments about the control.</param>
    private static void panel_OnGoIndexTime(object sender, IndexControl.IndexTimeEventArgs e)
    {
      // One static handler serves every panel, so all of its state comes from the sender's Tag; a
      // sender that is not an IndexControl, or has no FilterTimerStorage tag, is ignored.
      IndexControl control = sender as IndexControl;
      if (control == null)
      {
        return;
      }

      FilterTimerStorage timerStorage = control.Tag as FilterTimerStorage;
      if (timerStorage == null)
      {
        return;
      }

      List<SpectralResults> results = timerStorage.Results;
      PanelInformation panelInfo = timerStorage.PanelInfo;
      SpectralFilterPanel filterPanel = (SpectralFilterPanel)panelInfo.WorkingPanel;
      // Readings are stored back to back with FilterCount values each, so reading e.Index starts
      // at e.Index * FilterCount. With 33 bands, index 2 reads results 66 to 98.
      List<double> yArray = new List<double>(timerStorage.FilterCount);

      // get the series for the time index
      int dataIndex = e.Index * timerStorage.FilterCount;

      double xInterval = 1.0;  // use 1/3 octaves
      double xCoordinate = 0;

      // Each band gets x = 0, 1, 2 … to fit the 0-to-band-count range set in RefreshPanel, and
      // that coordinate is written back onto the shared result objects.
      for (int index = 0; index < timerStorage.FilterCount; index++)
      {
        int resultIndex = dataIndex + index;
        SpectralResults result = results[resultIndex];

        yArray.Add(result.LogValue);

        // set the x coordinates of the spectral data
        result.Coordinate = xCoordinate;
        
        // next x coordinate
        xCoordinate += xInterval;
      }

      // populate the filter panel
      filterPanel.SetSeries(timerStorage.MeasurementName, yArray);
    }

    /// <summary>
    /// Store values for use on OnGoIndexTimeCallback.
    /// </summary>
    private class FilterTimerStorage
    {
      /// <summary>
      /// Filled in RefreshPanel and read only by the index handler; FilterCount is the number of
      /// values in one reading.
      /// </summary>
      public PanelInformation PanelInfo;
      public List<SpectralResults> Results;
      public string MeasurementName;
      public int FilterCount;
    }
	}
}
