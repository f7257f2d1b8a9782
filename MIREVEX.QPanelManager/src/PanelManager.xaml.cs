/*
 * Hosts the panel workspace. LoadPanels builds a module for each session file through
 * QModuleManager and records which panels each session and study offers, then may lay out panels
 * from a stored or default template. Users add panels from a list or by drag and drop; each one is
 * wrapped, placed on the DynamicCanvas and tied back to its PanelInformation through the control's
 * Tag. Most lookups go through the shared state in _modules (keyed by session file name),
 * _panelInfoList (keyed by selection ID) and _currentSelection, so a session must be loaded and
 * selected before panels, templates or device queries work. Panel data and storage changes, and
 * mediator messages for language, units and date formats, trigger refreshes guarded against
 * re-entry. Canvas order, read top row first and then left to right, drives reports, exports,
 * saved templates, e-mail attachments and snap-to-grid layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;

using Microsoft.Win32;

using BralaNex.Diagnostics;

using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Controls.DragDropper;
using MIREVEX.ExportManager;
using MIREVEX.MAPIManager;
using MIREVEX.MasterFileList;
using MIREVEX.Mediator;
using MIREVEX.ModuleManager;
using MIREVEX.ReportDefinition;
using MIREVEX.Localizer;

namespace MIREVEX.QPanelManager
{
	/// <summary>
	/// Interaction logic for PanelManager.xaml
	/// </summary>
	public partial class PanelManager : UserControl, IManageTemplates, IHandleMessages, INotifyPropertyChanged
	{
		#region Constants

		public const string IsLoadedPanelsListNotEmptyPropertyName = "IsLoadedPanelsListNotEmpty";
		/// <summary>
		/// These names must match the x:Key and Name values in PanelManager.xaml, because menu
		/// items are found by string comparison at run time rather than through generated fields.
		/// </summary>
		public const string RememberSettingsMenuItemName = "RememberSettingsMenuItem";
		public const string ForgetSettingsMenuItemName = "ForgetSettingsMenuItem";
		public const string CmPanelOptionsName = "cmPanelOptions";
		public const string MenuItemSnapToGridName = "menuItemSnapToGrid";
		/// <summary>
		/// Margins of the first layout slot and the gap kept between panels, shared by
		/// ReorderPanels and FindNextSpot.
		/// </summary>
		const double TopEdge = 5.0;
		const double LeftEdge = 5.0;
		const double PanelSpacing = 7;

		#endregion Constants

		#region Private Readonly Fields

		/// <summary>
		/// Holds a static method because a field initializer cannot refer to instance members; it
		/// is handed to QModuleManager so module loading can write progress text to the status bar.
		/// </summary>
		private readonly LogNotificationMessageCallback NotifyCallback = NotifyStatusBar;

		#endregion Private Readonly Fields

		#region Public Events

		public event EventHandler PanelsLoaded;
		public event EventHandler PanelRefreshed;
		/// <summary>
		/// Backed by the routed PanelSelectedEvent, which bubbles, so handlers can also be attached
		/// on any ancestor element; OnPanelSelected raises it when a canvas child is selected.
		/// </summary>
		public event PanelSelectedEventHandler PanelSelected
		{
			add { AddHandler(PanelSelectedEvent, value); }
			remove { RemoveHandler(PanelSelectedEvent, value); }
		}

		#endregion Public Events

		#region Public Properties

		public ObservableCollection<PanelInformation> LoadedPanels
		{
			get { return _loadedPanels; }
		}

		/// <summary>
		/// Built lazily from the storage of the current selection and cached until
		/// SetCurrentPanelSelections or ClearPanels sets the cache back to null. Each listed panel
		/// has its Selection overwritten with the current selection, so AddPanel later looks up the
		/// module by that selection's file name. With no selection the list is empty.
		/// </summary>
		public ObservableCollection<PanelInformation> PanelInfoList
		{
			get
			{
				//check to see if this collection already has panel informations in it - that would mean it has been already built
				if (_currentPanelOptions == null)
				{
					_currentPanelOptions = new ObservableCollection<PanelInformation>();

					if (_currentSelection != null)
					{
						PanelInfoStorage storage = FindCurrentStorage();

						bool isSessionSelection = _currentSelection.IsSession;
						// Session selections get the session panel list and study selections get
						// the study list, both taken from the shared storage for that session.
						List<PanelInformation> panels = storage.SelectPanelInfo(isSessionSelection);
						foreach (PanelInformation panel in panels)
						{
							panel.Selection = _currentSelection;
							_currentPanelOptions.Add(panel);
						}
					}
				}
				return _currentPanelOptions;
			}
		}

		public DragDropHelper DDHelper
		{
			get { return _ddHelper; }
			// Detaches the moved-items handler from the previous helper before attaching it to the
			// new one, so only the current helper can add dropped panels; dropping is enabled on
			// the control at the same time.
			set
			{
				if ((_ddHelper != null) && (_ddHelper != value))
				{
					_ddHelper.OnItemsMoved -= _itemsMovedHandler;
				}
				_ddHelper = value;
				_ddHelper.OnItemsMoved += _itemsMovedHandler;
				this.AllowDrop = true;
			}
		}

		/// <summary>
		/// The Export and Send email toolbar buttons bind IsEnabled to this property; the toolbar's
		/// DataContext is set to this control on Loaded. PropertyChanged is raised only when the
		/// value actually changes.
		/// </summary>
		public bool IsLoadedPanelsListNotEmpty
		{
			get
			{
				return _isLoadedPanelsListNotEmpty;
			}

			set
			{
				if (_isLoadedPanelsListNotEmpty != value)
				{
					_isLoadedPanelsListNotEmpty = value;
					this.NotifyPropertyChanged(IsLoadedPanelsListNotEmptyPropertyName);
				}
			}
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Expects a ListBox whose selected item is a PanelInformation taken from PanelInfoList;
		/// any other sender or an empty selection does nothing. The panel's session file must
		/// already be in _modules, because its ModuleDAL is read without a null check. After
		/// placement, any matching template entry is applied, and the panel computes its data
		/// before PanelsLoaded tells listeners that the panel count changed.
		/// </summary>
		public void AddPanel(object sender)
		{
			using (OverrideCursor cursor = new OverrideCursor(Cursors.Wait))
			{
				ListBox lb = sender as ListBox;
				if (lb != null)
				{
					PanelInformation panel = lb.SelectedItem as PanelInformation;
					if (panel != null)
					{
						ModuleStorage storage = null;
						_modules.TryGetValue(panel.Selection.FileName, out storage);
						PanelInformation newPanelInformation = AddPanelToCanvas(panel, null, storage.ModuleDAL, false);
						TryToAddCurrentTemplate(newPanelInformation);
						newPanelInformation.RefreshPanel(RefreshPanelMode.ForceRefresh);
						if (PanelsLoaded != null)
						{
							PanelsLoaded(this, new EventArgs());
						}
					}
				}
			}
		}

		public void SelectPanelAndBringIntoView(PanelInformation panel)
		{
			_panelsCanvas.SelectChild(panel.WorkingPanel);
			panel.WorkingPanel.BringIntoView();
		}

		/// <summary>
		/// Resets the whole workspace. Besides removing and cleaning up the placed panels, it also
		/// drops the loaded modules, the cached option list and every available panel list, and
		/// detaches the data-changed callback from them so the discarded lists no longer call back
		/// into this control.
		/// </summary>
		public void ClearPanels()
		{
			_panelsCanvas.ClearChildren();
			_currentSelectedPanel = null;
			foreach (PanelInformation panelInfo in _loadedPanels)
			{
				panelInfo.CleanupPanel();
			}
			_loadedPanels.Clear();
			foreach (string fileName in _modules.Keys)
			{
				MasterFileListSingleton.Instance.Remove(fileName);
			}
			_modules.Clear();
			SetEditorStatus(null); //hide it and clean it
			_currentPanelOptions = null;
			foreach (PanelInfoStorage storage in _panelInfoList.Values)
			{
				foreach (PanelInformation panel in storage.SessionPanels)
				{
					panel.OnDataChanged -= _onPanelChangedData;
					panel.Storage = null;
				}
				foreach (PanelInformation panel in storage.StudyPanels)
				{
					panel.OnDataChanged -= _onPanelChangedData;
					panel.Storage = null;
				}
			}
			_panelInfoList.Clear();
		}

		/// <summary>
		/// Detaches the storage listener before removing the panel so later property changes of
		/// that storage no longer trigger refreshes. The remaining panels are re-flowed when snap
		/// to grid is on, and the editor is emptied and hidden.
		/// </summary>
		public void ClosePanel(PanelInformation panel)
		{
			if (panel.Storage != null)
			{
				panel.Storage.PropertyChanged -= _propertyChangedHandler;
			}
			_panelsCanvas.RemoveChild(panel.WorkingPanel);
			_loadedPanels.Remove(panel);
			_currentSelectedPanel = null;
			panel.CleanupPanel();
			if (Settings.Default.SnapToGrid)
			{
				ReorderPanels(_currentCanvasWidth);
			}
			SetEditorStatus(null);
		}

		/// <summary>
		/// Clears everything first so that the selection IDs of the new sessions can be added to
		/// _panelInfoList again without duplicate-key failures. Only the first selection gets a
		/// template applied and becomes the current selection; the sessions after it only
		/// contribute modules and panel lists.
		/// </summary>
		public bool LoadPanels(List<Selection> sessionSelections)
		{
			bool result = false;

			ClearPanels();
			bool applyTemplate = true;  //only apply on first session

			using (OverrideCursor cursor = new OverrideCursor(Cursors.Wait))
			{
				foreach (Selection selection in sessionSelections)
				{
					result |= LoadASingleSession(selection, applyTemplate);
					applyTemplate = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Sections follow the canvas reading order and are named after the panel, which is the
		/// name PopulateReport matches on later. A panel that returns no section is skipped. An
		/// exception stops the loop, but the sections already added are kept and returned.
		/// </summary>
		public ALLELINReport CreateReport(double pageWidth, double pageHeight)
		{
			ALLELINReport result = new ALLELINReport();
			List<UserControl> panelList = OrderPanelsByXY();
			try
			{
				foreach (UserControl control in panelList)
				{
					PanelInformation panel = control.Tag as PanelInformation;
					if (panel != null)
					{
						BaseReportSection reportSection = panel.CreateReportSection(pageWidth, pageHeight);
						if (reportSection != null)
						{
							reportSection.Name = panel.PanelName;
							reportSection.Display = panel.HeaderText;
							result.Sections.Add(reportSection);
						}
					}
				}
			}
			catch (Exception exc)
			{
				QMessageBox.Show("Failed to create report: " + exc.Message);
			}
			return result;
		}

		/// <summary>
		/// Builds entries in canvas reading order for OnExportToFile. Panels returning null are
		/// left out, and an exception stops the loop while keeping the entries gathered so far.
		/// </summary>
		public List<ExportEntry> CreateExportEntries()
		{
			List<ExportEntry> result = new List<ExportEntry>();
			List<UserControl> panelList = OrderPanelsByXY();
			try
			{
				foreach (UserControl control in panelList)
				{
					PanelInformation panel = control.Tag as PanelInformation;
					if (panel != null)
					{
						ExportEntry exportEntry = panel.CreateExportEntry();
						if (exportEntry != null)
						{
							result.Add(exportEntry);
						}
					}
				}
			}
			catch (Exception exc)
			{
				QMessageBox.Show("Failed to create export entry: " + exc.Message);
			}

			return result;
		}

		/// <summary>
		/// Requires at least one section, because the available panels are fetched with the first
		/// section's selection. Each section takes the first panel whose PanelName equals the
		/// section Name; sections without a match are left unpopulated. A failure in one section is
		/// shown in a message box and the loop goes on with the next section.
		/// </summary>
		public static void PopulateReport(ALLELINReport report, QBaseModule module, BaseModuleDAL dal)
		{
			List<PanelInformation> panelList = module.PanelCreator.RetrievePanelList(dal, report.Sections[0].Selection);
			foreach (BaseReportSection baseReportSection in report.Sections)
			{
				PanelInformation foundPanel = null;
				foreach (PanelInformation panel in panelList)
				{
					if (panel.PanelName == baseReportSection.Name)
					{
						foundPanel = panel;
						panel.ModuleDAL = dal;
						panel.Selection = baseReportSection.Selection;
						break;
					}
				}
				try
				{
					if (foundPanel != null)
					{
						baseReportSection.Model = foundPanel.ModuleDAL.DeviceModeTypeID.ToString();
						foundPanel.PopulateReportSection(baseReportSection);
					}
				}
				catch (Exception exc)
				{
					QMessageBox.Show("Failed to populate report: " + exc.Message);
				}
			}
		}

		/// <summary>
		/// Evaluates the module of the current selection, using the selection of the first session
		/// panel in the current storage. It returns null when no module is found. The current
		/// selection must be loaded and must offer at least one session panel.
		/// </summary>
		public HPDHelper EvaluateHPD(object sender)
		{
			HPDHelper result = null;
			ModuleStorage module = FindFirstModule();
			if (module != null)
			{
				BaseModuleDAL dal = module.ModuleDAL;
				QBaseModule qbaseModule = module.Module;
				PanelInfoStorage storage = FindCurrentStorage();
				PanelInformation panelInfo = storage.SessionPanels[0];
				Selection selection = panelInfo.Selection;
				result = qbaseModule.HPDEvaulation(dal, selection.IsSession, selection.ID);
			}
			return result;
		}

		/// <summary>
		/// Ignored until some session is loaded. Clearing the cached options makes PanelInfoList
		/// rebuild for the new selection, and PanelsLoaded lets listeners reread it.
		/// </summary>
		public void SetSelection(Selection sel)
		{
			if (_panelInfoList.Count == 0)
			{
				return;
			}
			SetCurrentPanelSelections(sel);
			if (PanelsLoaded != null)
			{
				PanelsLoaded(this, new EventArgs());
			}
		}

		/// <summary>
		/// Returns the module that happens to be enumerated first. First throws
		/// InvalidOperationException when no module is loaded.
		/// </summary>
		public ModuleStorage GetSelectedModule()
		{
			return _modules.First().Value;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Re-entry guard shared by the refresh, property-change and drop handlers. Each of them
		/// sets the flag before its work and clears it afterwards, so calls nested inside that work
		/// return early instead of refreshing again.
		/// </summary>
		private bool AlreadyInsideThePanelRefresh
		{
			get { lock (this) { return _alreadyInsideThePanelRefresh; } }
		}

		/// <summary>
		/// Storage is keyed by the selection ID as a string. The session and all of its studies map
		/// to the same storage, and the result is null when the ID was never loaded.
		/// </summary>
		private PanelInfoStorage FindCurrentStorage()
		{
			string storageKey = _currentSelection.ID.ToString();
			PanelInfoStorage storage = null;
			_panelInfoList.TryGetValue(storageKey, out storage);
			return storage;
		}

		#endregion Private Methods

		#region Private Inner Types

		/// <summary>
		/// Available panels for one session: SessionPanels apply to the session selection, and
		/// StudyPanels to any of its studies.
		/// </summary>
		private class PanelInfoStorage
		{
			public List<PanelInformation> SessionPanels = new List<PanelInformation>();
			public List<PanelInformation> StudyPanels = new List<PanelInformation>();
			public List<PanelInformation> SelectPanelInfo(bool isSession)
			{
				return isSession ? SessionPanels : StudyPanels;
			}
		}

		#endregion Private Inner Types

		#region Private Methods

		/// <summary>
		/// Setting the options cache to null forces PanelInfoList to rebuild for this selection the
		/// next time it is read.
		/// </summary>
		private void SetCurrentPanelSelections(Selection sel)
		{
			_currentSelection = sel;
			_currentPanelOptions = null;
		}

		private void CreateEditorWindow()
		{
			if (_editor == null)
			{
				_editor = PanelEditor.CreatePanelEditorWindow();
				_editor.OnAllEntriesCleared += delegate() { };
			}
		}

		private void ReallyCloseEditorWindow()
		{
			if (_editor != null)
			{
				_editor.ReallyClose();
				_editor = null;
			}
		}

		/// <summary>
		/// Assumes the editor exists. It is created in the constructor and again in
		/// panel_ShowPanelEditor, and set to null only on dispatcher shutdown.
		/// </summary>
		private void ShowEditorWindow()
		{
			_editor.Show();
			_editor.BringIntoView();
			_editor.Focus();
		}

		private void HideEditorWindow()
		{
			if (_editor != null)
			{
				_editor.Hide();
			}
		}

		/// <summary>
		/// With a panel, the editor shows that panel's header, state and entries, sorted in place
		/// first when its state asks for it. With null, the editor gets the empty state and a null
		/// list and is then hidden. Nothing happens when no editor exists.
		/// </summary>
		private void SetEditorStatus(PanelInformation panel)
		{
			if (_editor != null)
			{
				List<BasePanelEntry> entryList = null;
				string title = string.Empty;
				PanelEditorState state = panel != null ? panel.EditorState : PanelEditor.EmptyState;

				if (panel != null)
				{
					entryList = panel.Storage.PanelEntries;
					if (panel.EditorState.WillSort)
					{
						entryList.Sort();
					}
					title = panel.HeaderText;
				}
				_editor.UpdateEditorPanel(title, state, entryList);

				if (entryList == null)
				{
					HideEditorWindow();
				}
			}
		}

		#endregion Private Methods

		#region Private Fields

		/// <summary>
		/// Keyed by selection ID string; a session and each of its study IDs map to one shared
		/// PanelInfoStorage.
		/// </summary>
		private Dictionary<string, PanelInfoStorage> _panelInfoList = new Dictionary<string, PanelInfoStorage>();

		private double _currentCanvasWidth;

		private ObservableCollection<PanelInformation> _loadedPanels = new ObservableCollection<PanelInformation>();
		/// <summary>
		/// Keyed by session file name, so several selections from one file share one module and
		/// DAL.
		/// </summary>
		private Dictionary<string, ModuleStorage> _modules = new Dictionary<string, ModuleStorage>();
		private Selection _currentSelection;
		/// <summary>
		/// Cache behind PanelInfoList; null means it must be rebuilt.
		/// </summary>
		private ObservableCollection<PanelInformation> _currentPanelOptions;
		private MessageMediator _mediator = MessageMediator.Instance;
		private PropertyChangedEventHandler _propertyChangedHandler;
		private bool _isLoadedPanelsListNotEmpty;
		private DragDropHelper _ddHelper;
		private PanelOnDataChangedCallback _onPanelChangedData;
		private bool _alreadyInsideThePanelRefresh;
		private PanelEditor _editor;
		private TemplateHelper.UpdatePanelTemplateDelegate _handleUpdatePanel;
		private DragDropHelper.MoveItemsDelegate _itemsMovedHandler;
		/// <summary>
		/// Panel last selected on the canvas or opened in the editor; RefreshAllPanels pushes it
		/// back to the editor.
		/// </summary>
		private PanelInformation _currentSelectedPanel;

		#endregion Private Fields

		#region Public Fields

		public static RoutedEvent PanelSelectedEvent =
			EventManager.RegisterRoutedEvent("PanelSelected", RoutingStrategy.Bubble,
			typeof(PanelSelectedEventHandler), typeof(PanelManager));

		#endregion Public Fields

		#region Construction

		/// <summary>
		/// The property-changed and template-update delegates are stored once so that the same
		/// instances can later be attached to and detached from panels and passed to
		/// TemplateHelper. Registrations with the mediator are undone in
		/// Dispatcher_ShutdownStarted.
		/// </summary>
		public PanelManager()
		{
			_propertyChangedHandler += new PropertyChangedEventHandler(OnPropertyChanged);

			_handleUpdatePanel = new TemplateHelper.UpdatePanelTemplateDelegate(OnUpdatePanelTemplate);

			InitializeComponent();

			_panelsCanvas.OnChildSelected += new DynamicCanvas.SelectedChildDelegate(panels_OnChildSelected);
			_panelsCanvas.OnChildHasMoved += new DynamicCanvas.ChildHasMovedDelegate(_panelsCanvas_OnChildHasMoved);
			_panelsCanvas.OnChildSizeChanged += new DynamicCanvas.ChildSizedChangedDelegate(_panelsCanvas_OnChildSizeChanged);

			this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);

			CreateEditorWindow();
			_onPanelChangedData = new PanelOnDataChangedCallback(OnPanelDataChanged);

			_mediator.Register(this, typeof(LanguageChangedCommand));
			_mediator.Register(this, typeof(UnitsChangedCommand));
			_mediator.Register(this, typeof(ChartDateTimeFormatChangedCommand));
			_itemsMovedHandler = new DragDropHelper.MoveItemsDelegate(DragDropHelper_ItemDropped);
		}

		#endregion Construction

		#region Private

		/// <summary>
		/// Unlike ClearPanels, this keeps the loaded modules and the available panel lists, so a
		/// template can be applied again to the same sessions.
		/// </summary>
		private void RemoveAllPanelsFromCanvas()
		{
			_panelsCanvas.ClearChildren();
			_currentSelectedPanel = null;
			foreach (PanelInformation panelInfo in _loadedPanels)
			{
				panelInfo.CleanupPanel();
			}
			_loadedPanels.Clear();
			SetEditorStatus(null); //hide it and clean it
		}

		/// <summary>
		/// Loads one session's module and records its panel lists: session panels come from the
		/// session selection, and study panels come only from the first child study, and that one
		/// list is shared by every study ID. Dictionary.Add throws if a selection ID was already
		/// loaded. When asked, the selection becomes current and the module's template lays out the
		/// panels. The status bar is set back to the ready text on every path.
		/// </summary>
		private bool LoadASingleSession(Selection sessionSelection, bool applyTemplate)
		{
			bool result = false;
			ModuleStorage storage = QModuleManager.BuildAndLoadModule(sessionSelection.FileName, null, NotifyCallback);
			// An empty storage is rejected silently; only a null storage produces the error
			// message.
			if (ModuleStorage.IsNullOrEmpty(storage))
			{
				if (storage == null)
				{
					QMessageBox.Show(MIREVEXLocalizer.TranslateString("Error making module for") + "  '" + sessionSelection.FileName + "'.", ApplicationAttributes.ProductName);
				}
				result = false;
			}
			else
			{
				QBaseModule module = storage.Module;
				BaseModuleDAL dal = storage.ModuleDAL;
				result = true;

				IPanelCreator panelCreator = module.PanelCreator;

				PanelInfoStorage pStorage = new PanelInfoStorage();
				_panelInfoList.Add(sessionSelection.ID.ToString(), pStorage);

				List<PanelInformation> panelList = panelCreator.RetrievePanelList(dal, sessionSelection);
				pStorage.SessionPanels.AddRange(panelList);

				for (int i = 0; i < sessionSelection.Children.Count; i++)
				{
					Selection studySel = sessionSelection.Children[i];
					if (i == 0)
					{
						panelList = panelCreator.RetrievePanelList(dal, sessionSelection.Children[0]);
						pStorage.StudyPanels.AddRange(panelList);
					}
					_panelInfoList.Add(studySel.ID.ToString(), pStorage);
				}

				// The current selection must be set before the template runs, because
				// OnUpdatePanelTemplate finds its panel list through FindCurrentStorage.
				if (applyTemplate)
				{
					SetCurrentPanelSelections(sessionSelection);
				}

				if (_modules.ContainsKey(sessionSelection.FileName) == false)
				{
					_modules.Add(sessionSelection.FileName, storage);
					MasterFileListSingleton.Instance.Add(sessionSelection.FileName);
				}
				SetEditorStatus(null); // hide it and clean it

				if (applyTemplate)
				{
					bool isLocalTemplate = false;
					string templateContent = this.LocateTemplateContent(storage, out isLocalTemplate);
					if (string.IsNullOrEmpty(templateContent) == false)
					{
						try
						{
							CreatePanelsViaTemplate(sessionSelection, templateContent, isLocalTemplate);
							if (this.PanelsLoaded != null)
							{
								this.PanelsLoaded(this, new EventArgs());
							}
						}
						catch (Exception exc)
						{
							QMessageBox.Show("Failed to load template: " + exc.Message);
						}
					}
				}
			}
			NotifyStatusBar(LogNotificationType.Complete, sessionSelection.FileName, Settings.Default.StatusReadyText, 0);
			return result;
		}

		private void OnPanelSelected(PanelInformation panel)
		{
			if (panel != null)
			{
				PanelSelectedEventArgs args = new PanelSelectedEventArgs(panel);
				args.RoutedEvent = PanelSelectedEvent;
				this.RaiseEvent(args);
			}
		}
		#endregion Private

		#region Methods -- via template

		/// <summary>
		/// Wraps the chosen panel definition in a new PanelInformation bound to the given DAL and
		/// builds its control. If no control is produced, the PanelInformation is still returned
		/// but is not placed or listed. The control's Tag points back to the PanelInformation, and
		/// every canvas and editor handler relies on that link.
		/// </summary>
		private PanelInformation AddPanelToCanvas(PanelInformation panelBuilder, XmlElement ele, BaseModuleDAL dal, bool useTemplatedXY)
		{
			PanelInformation panelInfo = new PanelInformation(panelBuilder, dal);
			ManageReadonlySettings(panelInfo);

			panelInfo.OnDataChanged += _onPanelChangedData;
			panelInfo.AddPanel();
			UserControl ucPanel = panelInfo.WorkingPanel;
			if (ucPanel != null)
			{

				if (panelInfo.Storage != null)
				{
					panelInfo.Storage.PropertyChanged += _propertyChangedHandler;
				}
				ucPanel.Tag = panelInfo;

				//bind up some events with this control
				PanelControl ctrl = ucPanel.Content as PanelControl;
				ctrl.ClosePanel += new PanelControl.ClosePanelDelegate(panel_ClosePanel);
				ctrl.ShowPanelEditor += new PanelControl.ShowPanelEditorDelegate(panel_ShowPanelEditor);


				// Computed before the new control is added, so FindNextSpot only considers the
				// panels already placed. The Point carries the top offset in X and the left offset
				// in Y, which is why SetTop receives X below.
				Point nextPoint = FindNextSpot(_currentCanvasWidth, ucPanel.Width);

				Size NewSize = new Size(ucPanel.Width, ucPanel.Height);
				int zIndex = -1;

				_panelsCanvas.AddChild(ucPanel);
				// With templated positions, the element may override location, size and z-order.
				// Otherwise only the size is taken from it: the point and z-index are read into
				// throwaway copies, so zIndex stays -1 and the panel is brought to the front.
				if (useTemplatedXY)
				{
					TemplateHelper.UpdateLocation(ele, ref nextPoint, ref NewSize, ref zIndex);
				}
				else
				{
					var pt = new Point(); //don't use this result
					int z = zIndex;

					TemplateHelper.UpdateLocation(ele, ref pt, ref NewSize, ref z);
				}
				_loadedPanels.Add(panelInfo);
				DynamicCanvas.SetTop(ucPanel, nextPoint.X);
				DynamicCanvas.SetLeft(ucPanel, nextPoint.Y);
				svMainPanelArea.ScrollToBottom();

				ucPanel.Width = NewSize.Width;
				ucPanel.Height = NewSize.Height;
				if (zIndex != -1)
				{
					Panel.SetZIndex(ucPanel, zIndex);
				}
				else
				{
					_panelsCanvas.BringToFront(ucPanel);
				}
				if (Settings.Default.SnapToGrid)
				{
					ReorderPanels(_currentCanvasWidth);
				}

				// Ensures the canvas panel has updated to fit children
				// This enables the scroll bars to appear properly after adding children
				this.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(delegate() { }));
			}
			return panelInfo;
		}

		/// <summary>
		/// Applies the template element to the panel's settings and attaches the storage listener
		/// through the panel, then shows the panel in the editor.
		/// </summary>
		private void ApplySingleTemplate(PanelInformation panel, XmlElement ele, bool isLocalTemplate)
		{
			panel.ApplyTemplate(ele, _propertyChangedHandler, isLocalTemplate);
			this.SetEditorStatus(panel);
		}

		/// <summary>
		/// Empties the canvas so that only panels named in the template remain; TemplateHelper adds
		/// each one through the OnUpdatePanelTemplate callback.
		/// </summary>
		private void CreatePanelsViaTemplate(Selection sessionSelection, string template, bool isLocalTemplate)
		{
			_panelsCanvas.ClearChildren();
			_loadedPanels.Clear();
			TemplateHelper.ApplyTemplateToPanels(sessionSelection, template, _handleUpdatePanel, isLocalTemplate);
		}

		/// <summary>
		/// Called by TemplateHelper for each template entry. The panel is found by name in the
		/// current storage's session or study list and copied for the given selection; names that
		/// are not found are ignored. The current selection must have loaded storage, and the
		/// panel's session file must be in _modules.
		/// </summary>
		private void OnUpdatePanelTemplate(string panelName, bool isSession, XmlElement ele, bool isLocalTemplate, Selection sel, bool useTemplatedXY)
		{
			PanelInfoStorage storage = FindCurrentStorage();
			List<PanelInformation> panelList = storage.SelectPanelInfo(isSession);

			PanelInformation foundPanel = null;
			foreach (PanelInformation panel in panelList)
			{
				if (panel.PanelName == panelName)
				{
					foundPanel = panel.Copy(sel);
					break;
				}
			}
			if (foundPanel != null)
			{
				ModuleStorage storage2 = null;
				_modules.TryGetValue(foundPanel.Selection.FileName, out storage2);

				PanelInformation panelInfo = AddPanelToCanvas(foundPanel, ele, storage2.ModuleDAL, useTemplatedXY);

				ApplySingleTemplate(panelInfo, ele, isLocalTemplate);
			}
		}

		/// <summary>
		/// Looks for a template entry with the panel's name in the module's stored or default
		/// template. When one is found it is applied. Otherwise, including when the module is
		/// missing or the template fails to load, the editor is opened on the new panel instead.
		/// </summary>
		private void TryToAddCurrentTemplate(PanelInformation panelInfo)
		{
			Selection sel = panelInfo.Selection;
			ModuleStorage storage2 = null;

			bool showToolbarOnMissingTemplate = true;
			_modules.TryGetValue(sel.FileName, out storage2);
			if (storage2 != null)
			{
				bool isSelectedDeviceTemplate = false;
				string templateContent = this.LocateTemplateContent(storage2, out isSelectedDeviceTemplate);
				if (string.IsNullOrEmpty(templateContent) == false)
				{
					try
					{
						XmlElement ele = TemplateHelper.FindTemplateElement(panelInfo.Selection.IsSession, templateContent, panelInfo.PanelName);
						if (ele != null)
						{
							this.ApplySingleTemplate(panelInfo, ele, isSelectedDeviceTemplate);
							showToolbarOnMissingTemplate = false;
						}
					}
					catch (Exception exc)
					{
						QMessageBox.Show("Failed to load template: " + exc.Message);
					}
				}
			}

			if (showToolbarOnMissingTemplate)
			{
				this.SetEditorStatus(panelInfo);
				this.ShowEditorWindow();
			}

		}

		/// <summary>
		/// A template stored in the DAL for this file wins and is reported as local. Otherwise the
		/// module's default for the device type is used, and isLocalTemplate becomes false.
		/// OnRememberSettingTemplateClick and OnForgetSettingTemplateClick write and clear that
		/// stored template.
		/// </summary>
		private string LocateTemplateContent(ModuleStorage moduleStorage, out bool isLocalTemplate)
		{
			isLocalTemplate = true;
			BaseModuleDAL dal = moduleStorage.ModuleDAL;
			QBaseModule module = moduleStorage.Module;
			string result = dal.Template;
			if (string.IsNullOrEmpty(result))
			{
				result = module.GetDefaultTemplate(dal.FindDeviceType());
				isLocalTemplate = false;
			}
			return result;
		}

		/// <summary>
		/// Resolves the module through the first session panel of the current storage and returns
		/// null if there are none. The current selection must be loaded, because the storage is
		/// used without a null check.
		/// </summary>
		private ModuleStorage FindFirstModule()
		{
			PanelInfoStorage storage = FindCurrentStorage();
			List<PanelInformation> panelList = storage.SelectPanelInfo(true);
			ModuleStorage result = null;
			if (panelList.Count > 0)
			{
				PanelInformation panel = panelList[0];
				Selection sel = panel.Selection;
				_modules.TryGetValue(sel.FileName, out result);
			}
			return result;
		}

		/// <summary>
		/// Groups the placed controls by session file name. Each list keeps the order of
		/// _loadedPanels, and callers sort it when they need position order.
		/// </summary>
		private Dictionary<string, List<UserControl>> FindAllModules()
		{
			Dictionary<string, List<UserControl>> result = new Dictionary<string, List<UserControl>>();
			foreach (PanelInformation panel in _loadedPanels)
			{
				Selection selSession = panel.Selection;
				List<UserControl> panels = null;
				result.TryGetValue(selSession.FileName, out panels);
				if (panels == null)
				{
					panels = new List<UserControl>();
					result.Add(selSession.FileName, panels);
				}
				panels.Add(panel.WorkingPanel);
			}
			return result;
		}

		/// <summary>
		/// Walks the canvas children rather than _loadedPanels, refreshing each one and re-sending
		/// the selected panel to the editor. PanelRefreshed is raised only if at least one child
		/// carried a PanelInformation.
		/// </summary>
		private void RefreshAllPanels(RefreshPanelMode refreshMode)
		{
			if (AlreadyInsideThePanelRefresh)
			{
				return;
			}
			_alreadyInsideThePanelRefresh = true;
			bool panelsWereEvaluated = false;
			foreach (UserControl ucPanel in _panelsCanvas.Children)
			{
				PanelInformation panel = ucPanel.Tag as PanelInformation;
				if (panel != null)
				{
					panel.RefreshPanel(refreshMode);
					this.SetEditorStatus(_currentSelectedPanel);
					panelsWereEvaluated = true;
				}
			}
			if (panelsWereEvaluated && (this.PanelRefreshed != null))
			{
				this.PanelRefreshed(this, new EventArgs());
			}
			_alreadyInsideThePanelRefresh = false;
		}

		#endregion Methods - via template

		#region IManageTemplates Members

		public BaseDAL.Enumerations.DeviceModelTypes SelectedDevice
		{
			get
			{
				BaseDAL.Enumerations.DeviceModelTypes result = BaseDAL.Enumerations.DeviceModelTypes.Unknown;
				ModuleStorage module = FindFirstModule();
				if (module != null)
				{
					BaseModuleDAL dal = module.ModuleDAL;
					result = dal.DeviceModeTypeID;
				}
				return result;
			}
		}

		/// <summary>
		/// Storing a name equal to the system template name is recorded as an empty name, so a
		/// value that matches the system template is never saved under its own name. Both accessors
		/// do nothing, or return empty, when no module is found.
		/// </summary>
		public string DefaultTemplateName
		{
			set
			{
				ModuleStorage module = FindFirstModule();
				if (module != null)
				{
					BaseModuleDAL dal = module.ModuleDAL;
					QBaseModule qbaseModule = module.Module;
					BaseDAL.Enumerations.DeviceModelTypes dmt = dal.FindDeviceType();
					string systemTemplateName = value;
					if (string.Compare(systemTemplateName, qbaseModule.GetSystemTemplateName(dmt)) == 0)
					{
						systemTemplateName = string.Empty;
					}
					qbaseModule.SetDefaultTemplateName(dal.FindDeviceType(), systemTemplateName);
				}
			}
			get
			{
				string result = string.Empty;
				ModuleStorage module = FindFirstModule();
				if (module != null)
				{
					BaseModuleDAL dal = module.ModuleDAL;
					QBaseModule qbaseModule = module.Module;
					result = qbaseModule.GetDefaultTemplateName(dal.FindDeviceType());
				}
				return result;
			}
		}

		public string SystemTemplate
		{
			get
			{
				string result = string.Empty;
				ModuleStorage module = FindFirstModule();
				if (module != null)
				{
					BaseModuleDAL dal = module.ModuleDAL;
					QBaseModule qbaseModule = module.Module;
					result = qbaseModule.GetSystemTemplate(dal.FindDeviceType());
				}
				return result;
			}
		}

		public string SystemTemplateName
		{
			get
			{
				string result = string.Empty;
				ModuleStorage module = FindFirstModule();
				if (module != null)
				{
					BaseModuleDAL dal = module.ModuleDAL;
					QBaseModule qbaseModule = module.Module;
					result = qbaseModule.GetSystemTemplateName(dal.FindDeviceType());
				}
				return result;
			}
		}

		/// <summary>
		/// Panels are written in canvas reading order, with the header's model type taken from the
		/// first module. Nothing is written when no module is found.
		/// </summary>
		public void SaveCurrentLayoutAsTemplateFile(string fileName, TemplateHeaderInfo thi)
		{
			List<UserControl> panelList = OrderPanelsByXY();

			//get the Device Type
			ModuleStorage module = FindFirstModule();
			if (module != null)
			{
				BaseModuleDAL dal = module.ModuleDAL;
				BaseDAL.Enumerations.DeviceModelTypes dmt = dal.DeviceModeTypeID;
				thi.ModelType = dmt;

				TemplateHelper.WriteTemplateToFile(fileName, panelList, thi, false);
			}
		}

		/// <summary>
		/// Templates are applied from the session level, so a current study selection is replaced
		/// by its parent session before the panels are rebuilt.
		/// </summary>
		public void ApplyTemplateToPanels(string template, bool isLocalTemplate)
		{
			this.RemoveAllPanelsFromCanvas();

			Selection sel = _currentSelection;

			if ((sel != null) && (sel.IsStudy))
			{
				sel = sel.Parent;
			}

			TemplateHelper.ApplyTemplateToPanels(sel, template, _handleUpdatePanel, isLocalTemplate);
		}

		#endregion IManageTemplates Members

		#region Event Handlers

		/// <summary>
		/// Any panel's data change refreshes every panel without recalculating gathered data.
		/// </summary>
		private void OnPanelDataChanged(PanelInformation panelInfo, string whatChanged)
		{
			RefreshAllPanels(RefreshPanelMode.DoNothing);
		}

		/// <summary>
		/// Requires Application.Current.Properties to hold a TextBlock under "MainStatusBar". Only
		/// the message is shown; the event type, file name and progress are not used.
		/// </summary>
		private static void NotifyStatusBar(LogNotificationType eventType, string filename, string message, int progress)
		{
			TextBlock block = Application.Current.Properties["MainStatusBar"] as TextBlock;
			block.Text = message;
			Application.Current.DoEvents();
		}

		private void btnExport_Click(object sender, RoutedEventArgs e)
		{
			OnExportToFile(sender, e);
		}

		private void btnManageTemplates_Click(object sender, RoutedEventArgs e)
		{
			OnManageTemplatesClick(sender, e);
		}

		private void btnSendEMail_Click(object sender, RoutedEventArgs e)
		{
			OnSendEmailClick(sender, e);
		}

		private void loadedPanels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			ObservableCollectionIsNotEmptyConverter converter = new ObservableCollectionIsNotEmptyConverter();
			this.IsLoadedPanelsListNotEmpty = (bool)converter.Convert(_loadedPanels, typeof(bool), null, null);
		}

		/// <summary>
		/// Binds the toolbar to this control so the Export and Send email buttons follow
		/// IsLoadedPanelsListNotEmpty, and sets the snap-to-grid check mark from the saved setting.
		/// </summary>
		private void PanelManager_Loaded(object sender, RoutedEventArgs e)
		{
			_loadedPanels.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(loadedPanels_CollectionChanged);
			ToolbarStrip.DataContext = this;

			ContextMenu cm = this.FindResource(CmPanelOptionsName) as ContextMenu;

			if (cm != null)
			{
				foreach (object o in cm.Items)
				{
					MenuItem mi = o as MenuItem;
					if ((mi != null) && (mi.Name.Equals(MenuItemSnapToGridName)))
					{
						mi.IsChecked = Settings.Default.SnapToGrid;
					}
				}
			}
		}

		/// <summary>
		/// Opens the options menu on a left click, anchored to the button; marking the event
		/// handled keeps the button from processing the click further.
		/// </summary>
		private void btnPanelOptions_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				Button b = sender as Button;
				ContextMenu cm = btnPanelOptions.ContextMenu;

				if (b != null)
				{

					cm.PlacementTarget = b;
					cm.IsOpen = true;

					e.Handled = true;
				}

			}

		}

		/// <summary>
		/// Raised by a placed panel's storage collection, which must be a PanelStorageCollection;
		/// only the owning panel is refreshed, in pseudonym-change mode, before the editor is
		/// updated.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (AlreadyInsideThePanelRefresh)
			{
				return;
			}
			_alreadyInsideThePanelRefresh = true;
			PanelStorageCollection storage = (PanelStorageCollection)sender;
			PanelInformation panelInfo = storage.GetParent();
			panelInfo.RefreshPanel(RefreshPanelMode.ApplyChanges);
			if (this.PanelRefreshed != null)
			{
				this.PanelRefreshed(this, new EventArgs());
			}
			SetEditorStatus(panelInfo);
			_alreadyInsideThePanelRefresh = false;
		}

		#region TESTS for moving panels

		/// <summary>
		/// Follows the same path as AddPanel for a dropped PanelInformation. PanelsLoaded is raised
		/// even when the dropped object is of another type.
		/// </summary>
		private void DragDropHelper_ItemDropped(Object movedObject, int insertionIndex)
		{
			if (this.AlreadyInsideThePanelRefresh)
			{
				return;
			}
			_alreadyInsideThePanelRefresh = true;

			if (movedObject is PanelInformation)
			{
				PanelInformation panel = movedObject as PanelInformation;
				ModuleStorage storage = null;
				_modules.TryGetValue(panel.Selection.FileName, out storage);
				PanelInformation newPanelInformation = AddPanelToCanvas(panel, null, storage.ModuleDAL, false);
				TryToAddCurrentTemplate(newPanelInformation);
				newPanelInformation.RefreshPanel(RefreshPanelMode.ForceRefresh);
			}

			// Panel Count has changed, fire off Event alerting new count
			if (this.PanelsLoaded != null)
			{
				this.PanelsLoaded(this, new EventArgs());
			}
			_alreadyInsideThePanelRefresh = false;
		}

		#endregion TESTS for moving panels

		#region Event Handlers (Panel)

		private void panels_OnChildSelected(object sender)
		{
			UserControl control = (UserControl)sender;
			_currentSelectedPanel = (PanelInformation)control.Tag;
			ManageReadonlySettings(_currentSelectedPanel);
			SetEditorStatus(_currentSelectedPanel);
			OnPanelSelected(_currentSelectedPanel);
		}

		/// <summary>
		/// Remember and Forget write the template stored in the DAL, so both menu items are
		/// disabled while the selected panel's DAL is read-only.
		/// </summary>
		private void ManageReadonlySettings(PanelInformation panel)
		{
			//The 'RememberSettingsMenuItemName' and 'ForgetSettingsMenuItemName' context menu items
			//	need to be enabled and disabled, depending on whether the panel is Read Only.
			bool panelIsReadOnly = panel.ModuleDAL.IsReadonly;

			//this code crawls to the cmPanelOptions Context Menu, and enables/disables it's options
			ContextMenu cm = this.FindResource(CmPanelOptionsName) as ContextMenu;
			if (cm != null)
			{
				foreach (object o in cm.Items)
				{
					MenuItem mi = o as MenuItem;
					if (mi != null)
					{
						if ((mi.Name.Equals(RememberSettingsMenuItemName)) || (mi.Name.Equals(ForgetSettingsMenuItemName)))
						{
							mi.IsEnabled = !panelIsReadOnly;
						}
					}
				}
			}
		}

		private void _panelsCanvas_OnChildHasMoved(object sender)
		{
			if (Settings.Default.SnapToGrid)
			{
				ReorderPanels(_currentCanvasWidth);
			}
		}

		private void _panelsCanvas_OnChildSizeChanged(object sender)
		{
			if (Settings.Default.SnapToGrid)
			{
				ReorderPanels(_currentCanvasWidth);
			}
		}

		private void panel_ClosePanel(object sender, ExecutedRoutedEventArgs args)
		{
			UserControl ctrl = (UserControl)sender;
			PanelInformation panel = (PanelInformation)ctrl.Tag;
			this.ClosePanel(panel);
		}

		/// <summary>
		/// Acts as a toggle: the editor is shown when it holds a different panel or is hidden, and
		/// hidden when it already shows this panel.
		/// </summary>
		private void panel_ShowPanelEditor(object sender, ExecutedRoutedEventArgs args)
		{
			CreateEditorWindow();
			UserControl ctrl = (UserControl)sender;

			PanelInformation panel = ctrl.Tag as PanelInformation;
			_currentSelectedPanel = panel;
			bool editorChanged = !_editor.IsPanelCurrent(panel.EditorState) ||
				(_editor.Visibility == Visibility.Hidden);
			SetEditorStatus(panel);
			if (editorChanged)
			{
				ShowEditorWindow();
			}
			else
			{
				HideEditorWindow();
			}
		}

		/// <summary>
		/// Only width changes matter, since row wrapping in ReorderPanels and FindNextSpot depends
		/// only on the canvas width.
		/// </summary>
		private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (_currentCanvasWidth != e.NewSize.Width)
			{
				_currentCanvasWidth = e.NewSize.Width;
				if (Settings.Default.SnapToGrid)
				{
					ReorderPanels(_currentCanvasWidth); ;
				}
			}
		}

		#endregion Event Handlers (Panel)

		#region Event Handlers (ContextMenu)

		/// <summary>
		/// For each session file with placed panels, serializes those panels in reading order into
		/// a template string and stores it in that file's DAL. LocateTemplateContent then prefers
		/// it as the local template on the next load.
		/// </summary>
		private void OnRememberSettingTemplateClick(object sender, RoutedEventArgs e)
		{
			Dictionary<string, List<UserControl>> panelsByModule = FindAllModules();
			if (panelsByModule.Count == 0)
			{
				return;
			}
			foreach (KeyValuePair<string, List<UserControl>> kvp in panelsByModule)
			{
				string fileName = kvp.Key;
				ModuleStorage storage = null;
				_modules.TryGetValue(fileName, out storage);
				BaseDAL.Enumerations.DeviceModelTypes dmt = storage.ModuleDAL.DeviceModeTypeID;
				List<UserControl> panelList = OrderPanelsByXY(kvp.Value);

				TemplateHeaderInfo thi = new TemplateHeaderInfo();
				thi.ModelType = dmt;
				thi.LastSavedTime = DateTime.UtcNow;

				string template = TemplateHelper.WriteTemplateToString(panelList, thi, true);
				storage.ModuleDAL.Template = template;
			}
		}

		/// <summary>
		/// Clearing the stored template makes LocateTemplateContent fall back to the module's
		/// default template for the device type.
		/// </summary>
		private void OnForgetSettingTemplateClick(object sender, RoutedEventArgs e)
		{
			Dictionary<string, List<UserControl>> panelsByModule = FindAllModules();
			if (panelsByModule.Count == 0)
			{
				return;
			}
			foreach (KeyValuePair<string, List<UserControl>> kvp in panelsByModule)
			{
				string fileName = kvp.Key;
				ModuleStorage storage = null;
				_modules.TryGetValue(fileName, out storage);
				storage.ModuleDAL.Template = string.Empty;
			}
		}

		private void OnArrangePanelsClick(object sender, RoutedEventArgs e)
		{
			ReorderPanels(_currentCanvasWidth);
		}

		/// <summary>
		/// Cancelling the dialog returns before any entries are built. Success and failure are both
		/// reported in the same information box, and failures are also traced.
		/// </summary>
		private void OnExportToFile(object sender, RoutedEventArgs e)
		{
			string title = MIREVEXLocalizer.TranslateString("Export");

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

			//  Use the "Export" as a default title instead of "Save As"
			dlg.Title = title;

			dlg.FileName = "Export"; // Default file name
			dlg.AddExtension = true; // Append extension if not supplied
			dlg.Filter = QExportManager.GetExportFilter(false); // Filter files by extension

			// Show save file dialog box
			if (dlg.ShowDialog(Application.Current.MainWindow) != true)
			{
				return;
			}

			// Save document
			string fileName = dlg.FileName;

			List<ExportEntry> results = CreateExportEntries();

			string details;
			try
			{
				QExportManager.ExportToFile(results, fileName);
				details = String.Format(MIREVEXLocalizer.TranslateString("Successful export to: {0}"), fileName);
			}
			catch (Exception ex)
			{
				details = String.Format(MIREVEXLocalizer.TranslateString("Failed on export to: {0} because {1}"), fileName, ex.Message);
				BralaNex.Diagnostics.ExTrace.WriteLineIf(true, details);
			}

			// Display result
			QMessageBox.Show(details, MIREVEXLocalizer.TranslateString("Export to file"), QMessageBoxButton.OK, QMessageBoxImage.Information);

		}

		/// <summary>
		/// Attaches each distinct session file once, in the reading order of its first panel.
		/// SendMailPopup returning 0 counts as success; only failures are reported to the user.
		/// </summary>
		private void OnSendEmailClick(object sender, RoutedEventArgs e)
		{
			string title = MIREVEXLocalizer.TranslateString("Sending output file");
			string subject = MIREVEXLocalizer.TranslateString("Sending output file");
			List<string> sessionFileList = new List<string>();
			List<UserControl> panelList = OrderPanelsByXY();
			foreach (UserControl ctrl in panelList)
			{
				PanelInformation panel = ctrl.Tag as PanelInformation;
				if (panel != null)
				{
					string fileName = panel.Selection.FileName;
					if (!sessionFileList.Contains(fileName))
					{
						sessionFileList.Add(fileName);
					}
				}
			}
			MAPI client = new MAPI();
			for (int i = 0; i < sessionFileList.Count; i++)
			{
				client.AddAttachment(sessionFileList[i]);
			}

			QMessageBoxImage imageBox = QMessageBoxImage.Error;
			string message = MIREVEXLocalizer.TranslateString("Failed to send: ");

			try
			{
				int nError = client.SendMailPopup(title, subject);
				if (nError == 0)
				{
					message = MIREVEXLocalizer.TranslateString("Success");
					imageBox = QMessageBoxImage.Information;
				}
				else
				{
					message = message + client.GetLastError();
				}
			}
			catch (Exception ex)
			{
				message = message + ex.Message;
			}

			if (imageBox == QMessageBoxImage.Error)
			{
				QMessageBox.Show(message, MIREVEXLocalizer.TranslateString("Send email"), QMessageBoxButton.OK, imageBox);
			}
		}
		#endregion Event Handlers (ContextMenu)

		#region Event Handlers (Window)

		/// <summary>
		/// Counterpart of the constructor: closes the editor window for good and ends the mediator
		/// registrations.
		/// </summary>
		private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
		{
			ReallyCloseEditorWindow();
			_mediator.Unregister(this, typeof(LanguageChangedCommand));
			_mediator.Unregister(this, typeof(UnitsChangedCommand));
			_mediator.Unregister(this, typeof(ChartDateTimeFormatChangedCommand));
		}

		private void PanelManager_Unloaded(object sender, RoutedEventArgs e)
		{
			HideEditorWindow();
		}

		/// <summary>
		/// The checkable menu item has already toggled IsChecked when Click fires, so its state is
		/// copied into the settings and saved, and the panels are re-flowed at once if snapping is
		/// now on.
		/// </summary>
		private void SnapToGridClick(object sender, RoutedEventArgs e)
		{
			ContextMenu cm = this.FindResource(CmPanelOptionsName) as ContextMenu;
			if (cm != null)
			{
				foreach (object o in cm.Items)
				{
					MenuItem mi = o as MenuItem;
					if ((mi != null) && (mi.Name.Equals(MenuItemSnapToGridName)))
					{
						Settings.Default.SnapToGrid = mi.IsChecked;
					}
				}
			}

			Settings.Default.Save();
			if (Settings.Default.SnapToGrid)
			{
				ReorderPanels(_currentCanvasWidth);
			}
		}

		private void OnManageTemplatesClick(object sender, RoutedEventArgs e)
		{
			TemplateManagerWindow win = new TemplateManagerWindow(this);
			win.Owner = Application.Current.MainWindow;
			win.ShowDialog();
		}

		#endregion Event Handlers (Window)

		#endregion Event Handlers

		#region Private Methods (Panel Location/Movement

		/// <summary>
		/// Arranges all panels on the canvas in rows that fit into the given width
		/// </summary>
		/// <param name="canvasWidth"></param>
		private void ReorderPanels(double canvasWidth)
		{
			// Lays panels out in reading order, wrapping to a new row when a panel plus spacing
			// would pass canvasWidth. Example, with width 500 and panels 200 wide and 100, 150 and
			// 120 high: the first goes at left 5, the second at left 212, and the third needs
			// 419+207=626 > 500, so it starts a new row at top 5+150+7=162, left 5.
			double nextSpotX = LeftEdge;  //default left edge of the canvas
			double nextSpotY = TopEdge; //default top edge of the canvas

			double maxHeightInRow = 0;
			List<UserControl> panels = OrderPanelsByXY();
			foreach (UserControl uc in panels)
			{
				double thatwidth = uc.Width + PanelSpacing;

				if ((nextSpotX + thatwidth) > canvasWidth)
				{
					nextSpotY += maxHeightInRow + PanelSpacing;
					nextSpotX = LeftEdge;
					maxHeightInRow = 0;
				}
				maxHeightInRow = Math.Max(maxHeightInRow, uc.Height);
				DynamicCanvas.SetLocation(uc, nextSpotY, nextSpotX);
				nextSpotX += uc.Width + PanelSpacing;
			}
		}

		/// <summary>
		/// Returns a sorted copy so the canvas's own child order is left untouched.
		/// </summary>
		private List<UserControl> OrderPanelsByXY()
		{
			List<UserControl> panels = new List<UserControl>();
			foreach (UserControl uc in _panelsCanvas.Children)
			{
				panels.Add(uc);
			}
			panels.Sort(new PanelXYSorter());

			return panels;
		}

		private List<UserControl> OrderPanelsByXY(List<UserControl> panels)
		{
			List<UserControl> result = new List<UserControl>();
			foreach (UserControl uc in panels)
			{
				result.Add(uc);
			}
			result.Sort(new PanelXYSorter());

			return result;
		}

		internal class PanelXYSorter : IComparer<UserControl>
		{
			/// <summary>
			/// Orders by top offset, then by left offset; panels at identical positions compare
			/// equal, and List.Sort may leave them in any order.
			/// </summary>
			public int Compare(UserControl x, UserControl y)
			{
				double xTop = DynamicCanvas.GetTop(x);
				double yTop = DynamicCanvas.GetTop(y);

				if (xTop > yTop)
				{
					return 1;
				}

				if (xTop < yTop)
				{
					return -1;
				}

				double xLeft = DynamicCanvas.GetLeft(x);
				double yLeft = DynamicCanvas.GetLeft(y);
				if (xLeft > yLeft)
				{
					return 1;
				}

				if (xLeft < yLeft)
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Returns top in X and left in Y. The proposed spot is to the right of the last panel in
		/// reading order, on that panel's top line. If that left offset exceeds canvasWidth, a new
		/// row starts at LeftEdge below the lowest bottom edge of all children. Example: with the
		/// last panel at left 300 and width 200 on a 450 canvas, 507 &gt; 450; with children
		/// bottoms at 105 and 155, the top becomes 162. An empty canvas gives (5, 5).
		/// </summary>
		private Point FindNextSpot(double canvasWidth, double objectWidth)
		{
			double nextSpotX = LeftEdge;  //default left edge of the canvas
			double nextSpotY = TopEdge; //default top edge of the canvas

			List<UserControl> panels = OrderPanelsByXY();
			if (panels.Count > 0)
			{
				UserControl uc = panels.Last();

				double thatx = DynamicCanvas.GetTop(uc);
				double thatwidth = uc.Width;
				double thaty = DynamicCanvas.GetLeft(uc);

				nextSpotX = thatx;
				nextSpotY = thaty + thatwidth + PanelSpacing;

				if (nextSpotY > canvasWidth)
				{
					nextSpotY = LeftEdge;
					nextSpotX = PanelSpacing;

					foreach (UserControl ctrl in _panelsCanvas.Children)
					{
						thatx = DynamicCanvas.GetTop(ctrl);
						double thatHeight = ctrl.Height;
						nextSpotX = Math.Max(nextSpotX, thatx + thatHeight + PanelSpacing);
					}
				}
			}
			return new Point(nextSpotX, nextSpotY);
		}

		#endregion Private Methods (Panel Location/Movement

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged(string property)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		#endregion INotifyPropertyChanged Members

		#region IHandleMessages Members

		/// <summary>
		/// Messages may come from other threads. They are re-run synchronously on the UI thread
		/// through Dispatcher.Invoke and then return. A language change only needs a redraw with
		/// translated text and tooltips, while unit and date-format changes recalculate the
		/// gathered data.
		/// </summary>
		public void ProcessMessage(CommandObject command)
		{
			if (this.Dispatcher.CheckAccess() == false)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
					new System.Action
					(
					delegate()
					{
						this.ProcessMessage(command);
					}));
				return;
			}

			if (command is LanguageChangedCommand)
			{
				LanguageChangedCommand lang = (LanguageChangedCommand)command;

				//go thru all the panels
				foreach (UserControl ucPanel in _panelsCanvas.Children)
				{
					PanelInformation panel = ucPanel.Tag as PanelInformation;
					if (panel != null)
					{
						panel.HandleLanguageChange(lang.OldLanguage, lang.NewLanguage);
						UserControl panelCtrl = panel.WorkingPanel;
						IToolbarSupported supportedPanelControl = panelCtrl as IToolbarSupported;
						if (supportedPanelControl != null)
						{
							ToolbarButtonManager.UpdateTooltips(supportedPanelControl);
						}
					}
				}
				RefreshAllPanels(RefreshPanelMode.DoNothing);
			}
			else if (command is UnitsChangedCommand)
			{
				RefreshAllPanels(RefreshPanelMode.ForceRefresh);
			}
			else if (command is ChartDateTimeFormatChangedCommand)
			{
				RefreshAllPanels(RefreshPanelMode.ForceRefresh);
			}

		}

		/// <summary>
		/// IHandleMessages interface method.
		/// No vetting occurs in this control
		/// </summary>
		/// <param name="clientType"></param>
		/// <returns></returns>
		public bool OnRegistered(Type clientType)
		{
			return true;
		}

		/// <summary>
		/// IHandleMessages interface method.
		/// No purging occurs in this control
		/// </summary>
		/// <param name="clientType"></param>
		/// <returns></returns>
		public bool OnUnregistered(Type clientType)
		{
			return true;
		}

		#endregion IHandleMessages Members
	}
}
