/*
 * Builds, previews, prints and saves reports as a WPF user control. GenerateReport fills an
 * ALLELINReport in one of two ways: from the sections listed in ReportSections.xslt (template
 * mode, OptionSelection Two) or from the panel layout that PanelManager.CreateReport produces
 * (layout mode). It then serializes the report to XML in _reportXML. ApplyReportTemplate runs the
 * chosen XSLT over that XML to get FlowDocument XAML, kept in _xaml. LoadReportPreviewerDocument
 * paginates _xaml with header, footer, watermark and cover-page callbacks taken from user
 * Settings, and renders the pages into an in-memory XPS package for the viewer. Print, Save As and
 * Customize all start from _xaml, while the combo box and radio handlers rebuild the report and
 * use the handleSelection and handleChecked flags to skip the events they raise themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Xml;
using System.Xml.Xsl;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Controls;
using MIREVEX.Config.Properties;
using MIREVEX.Localizer;
using MIREVEX.QPanelManager;
using MIREVEX.ReportDefinition;
using MIREVEX.ModuleManager;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// Interaction logic for ReportManager.xaml
    /// </summary>
    public partial class ReportManager : UserControl
    {
        /// <summary>
        /// Panel manager passed to the last GenerateReport call. The selection and radio handlers
        /// reuse it to rebuild the report, and they only act once it or _module is non-null.
        /// </summary>
        private PanelManager _pm;
        /// <summary>
        /// Module, DAL and selection used by template mode. They are set by SetupStaticInformation
        /// or SetupBuildReportSelections; when _module is still null, GenerateReport takes them
        /// from the panel manager's selected module and first panel.
        /// </summary>
        private QBaseModule _module = null;
        private BaseModuleDAL _dal = null;
        private Selection _selection = null;

        /// <summary>
        /// Sizes are WPF device-independent units of 1/96 inch, so 768 x 1056 is an 8 x 11 inch
        /// page.
        /// </summary>
        private const double PAGE_HEIGHT = 1056.0;
        private const double PAGE_WIDTH = 768.0;
        /// <summary>
        /// 48 units is half an inch; GetDocumentPaginator passes the same 48 as a literal
        /// Thickness.
        /// </summary>
        private const double MARGIN = 48.0;

        /// <summary>
        /// HEADER_ORIGIN_X of 336 is half the content width: (768 - 2 * 48) / 2 = 672 / 2 = 336, so
        /// centred header text lands mid-page. The negative Y draws the header 24 units above the
        /// drawing origin.
        /// </summary>
        private const double HEADER_HEIGHT = 110.4;
        private const double HEADER_ORIGIN_X = 336;
        private const double HEADER_ORIGIN_Y = -24.0;

	    private const double FOOTER_HEIGHT = 48.0;
        /// <summary>
        /// FOOTER_ORIGIN_Y of 960 equals PAGE_HEIGHT minus both margins (1056 - 96), and the footer
        /// shares the header's centre X of 336.
        /// </summary>
        private const double FOOTER_ORIGIN_X = 336;
        private const double FOOTER_ORIGIN_Y = 960.0;

        /// <summary>
        /// The watermark image is drawn at 20% opacity and decoded to 200 pixels wide, which bounds
        /// its memory use whatever the source size.
        /// </summary>
        private const double WATERMARK_OPACITY = 0.2;
        private const int WATERMARK_DECODEPIXELWIDTH = 200;

		/// <summary>
		/// Header and footer logos are decoded to 75 pixels wide, so large source images are scaled
		/// down at load.
		/// </summary>
		private const int HEADERIMAGE_DECODEPIXELWIDTH = 75;

		private const int FOOTERIMAGE_DECODEPIXELWIDTH = 75;

        /// <summary>
        /// Catalog of report sections that template mode reads; it lives in the template folders
        /// but is excluded from the list of user report templates.
        /// </summary>
        private const string ReportSectionsXsltFileName = "ReportSections.xslt";

        /// <summary>
        /// Re-entrancy guards. A handler that resets a combo box or radio button clears the
        /// matching flag first, so the event this raises skips regeneration; the nested handler
        /// then sets the flag back to true.
        /// </summary>
        private bool handleSelection = true;
        private bool handleChecked = true;
        /// <summary>
        /// Copied from the last built report and passed to every paginator, so preview, print and
        /// save repeat table headers consistently.
        /// </summary>
        private bool _repeatingTableHeaders;
        /// <summary>
        /// Set by SetupBuildReportSelections. While true, template mode builds sections for every
        /// selection in _reportSelectionsToBuild instead of the single _selection;
        /// SetupStaticInformation does not clear it.
        /// </summary>
        private bool bBuildReportSelections;
        /// <summary>
        /// Set once a customization is accepted. While true, changing template, style or mode first
        /// asks the user to confirm losing the edits.
        /// </summary>
        private bool HasBeenCustomized;

        private List<Selection> _reportSelectionsToBuild = new List<Selection>();

        private string _xpsFile = string.Empty;
        /// <summary>
        /// _reportXML is the serialized report before the XSLT runs. _xaml is the current
        /// FlowDocument XAML behind preview, print and save. _oldXaml holds the XAML from before
        /// the last accepted customization, for Undo.
        /// </summary>
        private string _reportXML = string.Empty;
        private string _xaml = string.Empty;
        private string _oldXaml = string.Empty;

        /// <summary>
        /// _xpsDocumentPath starts as the full path of an opened XPS file, and is reduced to its
        /// bare name when DisableNormalView has subscribers. _previewDocumentName is the pack URI
        /// under which the current preview package is registered in PackageStore.
        /// </summary>
        private string _xpsDocumentPath;
        private XpsDocument _xpsPackage;
        private XpsDocument _xpsDocument;
        private string _previewDocumentName;

		private String _contentDir; // Where new (non Xps) documents will be saved

		private SaveHelper _saveHelper; // Performs saves

		/// <summary>
		/// Written by GetContainerPathFromDialog from the chosen file filter and read by
		/// SaveButtonHelper to pick the save format.
		/// </summary>
		private eGuiMode _currentMode; // Indication of what kind of document
									  // is currently loaded

        public event EventHandler SetDataViewMode;
        /// <summary>
        /// DisableNormalView is raised after an XPS file opens, with the file name (no folder, no
        /// .xps) as sender. CloseDataViewTabItem is raised by OnClose. SetDataViewMode is raised
        /// when the mode radio buttons switch, with the new OptionSelection as sender.
        /// </summary>
        public event EventHandler DisableNormalView;
        public event EventHandler CloseDataViewTabItem;

        /// <summary>
        /// OptionSelection selects the build path (Two for template, One for layout). In template
        /// mode, a ReportMode of Two also marks the report as single-meter.
        /// </summary>
        public static readonly DependencyProperty OptionSelectionProperty =
            DependencyProperty.Register("OptionSelection", typeof(ReportTypeOption), typeof(ReportManager));
        public static readonly DependencyProperty ReportModeProperty =
            DependencyProperty.Register("ReportMode", typeof(ReportTypeOption), typeof(ReportManager));
        public static readonly DependencyProperty FamilyTypeProperty =
            DependencyProperty.Register("FamilyType", typeof(String), typeof(ReportManager));

        /// <summary>
        /// Wires the routed commands and undo/redo key gestures, then fills the style list. The
        /// last style index is restored from settings as a string through Convert.ToInt32, so a
        /// non-numeric setting throws here. The template combo is only given items later, in
        /// GenerateReport.
        /// </summary>
        public ReportManager()
        {
            InitializeComponent();

            CommandBinding printBinding = new CommandBinding(MyAppCommands.RoutedCommandPrint, OnPrint);
            CommandBindings.Add(printBinding);
            CommandBinding saveAsBinding = new CommandBinding(MyAppCommands.RoutedCommandSaveAs, OnSaveAs);
            CommandBindings.Add(saveAsBinding);
            CommandBinding helpBinding = new CommandBinding(MyAppCommands.RoutedCommandHelp, OnHelp);
            CommandBindings.Add(helpBinding);
            CommandBinding customizeBinding = new CommandBinding(MyAppCommands.RoutedCommandCustomize, CustomizeExecute);
            CommandBindings.Add(customizeBinding);

            KeyBinding undoKeyBinding = new KeyBinding(MyAppCommands.RoutedCommandUndo, MyAppCommands.KeyGestureUndo);
            InputBindings.Add(undoKeyBinding);
            KeyBinding redoKeyBinding = new KeyBinding(MyAppCommands.RoutedCommandRedo, MyAppCommands.KeyGestureRedo);
            InputBindings.Add(redoKeyBinding);

            cbReportStyle.ItemsSource = LoadDefaultReportStyles();
            cbReportStyle.SelectedIndex = Convert.ToInt32(Properties.Settings.Default.LastSelectedReportStyleIndex);
            Properties.SettingsExtensions.GetReportTemplatesImagesFolder(Properties.Settings.Default);
            cbReportTemplate.SelectedValue = LastSelectedReportType;

            reportCaptionClose.ReportManager = this;
            windowIcon.ReportManager = this;
            mainFrame.NavigationFailed += mainFrame_NavigationFailed;
            // Saved reports folder; the save dialog opens there and each SaveHelper is rooted
            // there.
            _contentDir = Settings.Default.SavedReportsFolderUser;
        }

        public static void UpgradeConfigSettings()
        {
            Properties.Settings.Default.Upgrade();
        }

        public static void RemoveReportTemplatesFolder()
        {
            Settings.Default.RemoveReportTemplatesFolder();
        }

        /// <summary>
        /// Value of OptionSelectionProperty; GenerateReport, the radio handlers and
        /// UserControl_Loaded all branch on it.
        /// </summary>
        public MIREVEX.CommonClasses.Enumerations.ReportTypeOption OptionSelection
        {
            get { return (ReportTypeOption)GetValue(OptionSelectionProperty); }
            set { SetValue(OptionSelectionProperty, value); }
        }
        public MIREVEX.CommonClasses.Enumerations.ReportTypeOption ReportMode
        {
            get { return (ReportTypeOption)GetValue(ReportModeProperty); }
            set { SetValue(ReportModeProperty, value); }
        }
        /// <summary>
        /// Set by GenerateReport from the DAL's family type in the same expression that reloads the
        /// template list.
        /// </summary>
        public String FamilyType
        {
            get { return (String)GetValue(FamilyTypeProperty); }
            set { SetValue(FamilyTypeProperty, value); }
        }

        /* Determines the type of report being displayed. */
        private enum eGuiMode
        {
            SingleFlowDocument,
            PdfDocument,
            RtfDocument,
            TextDocument,
            MultipleFixedContentDocument
        }

        /// <summary>
        /// Template chosen last in template mode, recorded by cbReportTemplate_SelectionChanged.
        /// fromTemplate_Checked restores it when the user switches back from layout mode.
        /// </summary>
        private ReportTypeSelection LastSelectedReportType { get; set; }
        private ReportStyleSelection SelectedReportStyle { get; set; }

        /// <summary>
        /// A progress bar instance.
        /// </summary>
        static ProgressBar Progress { get; set; }

        /// <summary>
        /// Saved Non Customized section Report Types that can be loaded programically
        /// </summary>
        /// <param name="familyType">Family type</param>
        /// <returns></returns>
        public Dictionary<ReportTypeSelection, string> LoadDefaultReportTypes(string familyType)
        {
            // Built-in entries depend on the family. "Noise" gets four (Default, two dosimetry
            // reports, Summary), "EVM", "Sound" and "HeatStress" get only Default, and any other
            // family gets none. User templates for the family are then added, so "Sound" with two
            // matching user files yields three entries.
            Dictionary<ReportTypeSelection, string> reportTypeList =
                new Dictionary<ReportTypeSelection, string>();

            switch (familyType)
            {
                case "Noise":
                    reportTypeList.Add(ReportTypeSelection.SessionReportDefault, MIREVEXLocalizer.TranslateString("Default"));
                    reportTypeList.Add(ReportTypeSelection.SessionReportOSHA, MIREVEXLocalizer.TranslateString("Dosimetry Report #1"));
                    reportTypeList.Add(ReportTypeSelection.SessionReportPrintout, MIREVEXLocalizer.TranslateString("Dosimetry Report #2"));
                    reportTypeList.Add(ReportTypeSelection.SessionReportSummary, MIREVEXLocalizer.TranslateString("Summary (Session)"));
                    break;

                case "EVM":
                case "Sound":
                case "HeatStress":
                    reportTypeList.Add(ReportTypeSelection.SessionReportDefault, MIREVEXLocalizer.TranslateString("Default"));
                    break;
            }

            LoadUserReportTypes(ref reportTypeList, familyType);
            return reportTypeList;
        }

        /// <summary>
        /// Scans the user template folder for .xslt files other than ReportSections.xslt. A file is
        /// kept when its root "id" attribute contains the family name as a substring, so an id
        /// listing two families matches both. Each kept file gets the next enum value from
        /// SessionReportUser1 upward; the counter only advances on a match, and once it reaches
        /// SessionReportUserMax the remaining files are not read. The dictionary value is the file
        /// name, which SelectXslt later joins to the folder.
        /// </summary>
        private void LoadUserReportTypes(ref Dictionary<ReportTypeSelection, string> reportTypeList, string familyType)
        {
            FileSearch fileSearch = new FileSearch();
            fileSearch.SearchExtensions.AddRange( new string[] { ".xslt" } );
            List<FileInfo> fileInfoList = fileSearch.Search( Settings.Default.ReportTemplatesFolderUser );
            int i = 0;
            foreach (FileInfo fi in fileInfoList)
            {
                if( fi.Name != ReportSectionsXsltFileName && (ReportTypeSelection.SessionReportUser1 + i) < ReportTypeSelection.SessionReportUserMax )
                {
                    XmlDocument reportTemplate = new XmlDocument();
                    // With no resolver, loading the template does not fetch external DTDs or
                    // entities.
                    reportTemplate.XmlResolver = null;
                    using( FileStream fs = new FileStream( Path.Combine( Settings.Default.ReportTemplatesFolderUser, fi.Name ), FileMode.Open, FileAccess.Read ) )
                    {
                        reportTemplate.Load( fs );
                    }
                    XmlElement allelin = reportTemplate.DocumentElement;
                    if( allelin.Attributes["id"] != null && allelin.Attributes["id"].Value.Contains( familyType ))
                    {
                        reportTypeList.Add( ReportTypeSelection.SessionReportUser1 + i, fi.Name );
                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// Available pre-canned CSS styles
        /// </summary>
        /// <returns></returns>
        public Dictionary<ReportStyleSelection, string> LoadDefaultReportStyles()
        {
            // The display string of each entry is also the Name that GetReportStyleNode looks up
            // in ReportStyles.xslt and the StyleName stamped on the report, so it must match the
            // style file. Two of the entries are not translated.
            return  new Dictionary<ReportStyleSelection, string>()
            {
                { ReportStyleSelection.Classic, MIREVEXLocalizer.TranslateString("Classic")},
                { ReportStyleSelection.Contemporary, MIREVEXLocalizer.TranslateString("Contemporary")},
                { ReportStyleSelection.Eco, "Eco" },
                { ReportStyleSelection.Quest, "PELDERIO" }
            };
        }

        public void SetupStaticInformation(QBaseModule module, BaseModuleDAL dal, Selection selection)
        {
            _module = module;
            _dal = dal;
            _selection = selection;
        }

        /// <summary>
        /// Replaces any earlier list and switches template mode to multi-selection building.
        /// </summary>
        public void SetupBuildReportSelections(QBaseModule module, BaseModuleDAL dal, List<Selection> selections)
        {
            _module = module;
            _dal = dal;
            _reportSelectionsToBuild.Clear();
            _reportSelectionsToBuild.AddRange(selections);
            bBuildReportSelections = true;
        }

        /// <summary>
        /// Returns 1 on success and 0 when layout mode has no panels or any step throws; the
        /// exception text is then shown in a message box. Template mode builds sections from
        /// ReportSections.xslt for each selection, fills them through PanelManager.PopulateReport
        /// and drops sections left without a Model. Layout mode takes the report from the panel
        /// manager and stamps style and family onto each section. Both modes then run
        /// ApplyReportTemplate, which catches its own errors, so a failed XSLT step still returns
        /// 1.
        /// </summary>
        public int GenerateReport(PanelManager pMgr)
        {
            _pm = pMgr;
            // Cleared first, so a failed build leaves no earlier report XAML behind in _xaml.
            _xaml = string.Empty;

            try
            {
                if (OptionSelection == ReportTypeOption.Two)
                {
                    if (_module == null)
                    {
                        // With no module set up beforehand, the selected module and the first
                        // panel's selection drive the report.
                        ModuleStorage storage = pMgr.GetSelectedModule();
                        _module = storage.Module;
                        _dal = storage.ModuleDAL;
                        _selection = _pm.PanelInfoList[0].Selection;
                    }

                    string deviceName = _dal.FamilyCategoryName;
                    string deviceModelType = _dal.DeviceModeTypeID.ToString();
                    // Meter IDs for the current session; every section receives this same list.
                    List<int> availMeters = _dal.GetSessionAvailableMeters( _dal.LoadSessionID(), string.Empty );

                    // Rebuilds the template list for the DAL's family and stores that family in
                    // FamilyType in one step.
                    cbReportTemplate.ItemsSource = LoadDefaultReportTypes( FamilyType = _dal.FamilyType );
                    ALLELINReport allelinReport = new ALLELINReport(_dal.DeviceModeTypeID);

                    //Set some identifier fields on the report
                    allelinReport.StyleName = ((KeyValuePair<ReportStyleSelection, string>)cbReportStyle.SelectedItem).Value;
                    allelinReport.DeviceFamily = deviceName;

                    List<Selection> lstSelections = new List<Selection>();
                    if ( bBuildReportSelections )
                    {
                        lstSelections.AddRange( _reportSelectionsToBuild );
                    }
                    else
                    {
                        lstSelections.Add( _selection );
                    }

                    allelinReport.Sections = CreateReportSections( deviceName, deviceModelType, availMeters, lstSelections );
                    PanelManager.PopulateReport(allelinReport, _module, _dal);
                    // Sections that PopulateReport could not fill keep a null Model and are
                    // removed here, so they never reach the XML.
                    allelinReport.Sections.RemoveAll(item => item.Model == null);
                    _reportXML = allelinReport.ExtractAsXML();
                    // Recorded for the paginators that LoadReportPreviewerDocument, print and save
                    // create later.
                    _repeatingTableHeaders = allelinReport.RepeatingTableHeaders;
                }
                else
                {
                    if (pMgr.PanelInfoList.Count > 0)
                    {
                        cbReportTemplate.ItemsSource = LoadDefaultReportTypes(FamilyType = pMgr.PanelInfoList[0].ModuleDAL.FamilyType);
                        // Layout-mode reports are laid out for the same 768 x 1056 page that the
                        // paginator uses.
                        ALLELINReport allelinReport = pMgr.CreateReport(PAGE_WIDTH, PAGE_HEIGHT);
                        allelinReport.StyleName = ((KeyValuePair<ReportStyleSelection, string>)cbReportStyle.SelectedItem).Value;
                        allelinReport.DeviceFamily = pMgr.PanelInfoList[0].ModuleDAL.FamilyCategoryName;

                        XmlDocument xmlDoc = null;
                        XmlNodeList reportSectionNodes = GetReportSectionNodes( "//allelin:Section", ref xmlDoc );

                        // This is where all the report sections are assigned a Report Style.
                        foreach (BaseReportSection section in allelinReport.Sections)
                        {
                            // Sections get the style combo's SelectedValue as text, while the
                            // report's StyleName uses the entry's display string.
                            section.StyleResourceName = cbReportStyle.SelectedValue.ToString();
                            section.Family = pMgr.PanelInfoList[0].ModuleDAL.FamilyCategoryName;                                	
                        }

                        _reportXML = allelinReport.ExtractAsXML();
                        _repeatingTableHeaders = allelinReport.RepeatingTableHeaders;
                    }
                    else
                    {
                        // With no panels nothing is built and _xaml stays empty.
                        return 0;
                    }
                }
                // Turns _reportXML into _xaml and refreshes the preview.
                ApplyReportTemplate();
            }
            catch (Exception e)
            {
                string message = MIREVEXLocalizer.TranslateString("There was a problem loading the specified report text.\n\n");
                message += "\n\nException details:\n\n";
                message += e.Message;
                MessageBox.Show(message);
                return 0;
            }

            return 1;
        }

		/// <summary>
		/// Creates one section per qualifying node of ReportSections.xslt for each selection, in
		/// selection order and then document order. With 2 selections and 5 qualifying nodes that
		/// is up to 10 sections. Calibration History is left out for study selections and whenever
		/// the GenerateCalibrationHistory setting is off. Nodes lacking a Type attribute are
		/// skipped. Each section class is created by reflection from its full type name.
		/// </summary>
		public List<BaseReportSection> CreateReportSections( string deviceFamilyName, string deviceModelType
			, List<int> availableMeters, List<Selection> selectionAndChildren)
        {
            List<BaseReportSection> sections = new List<BaseReportSection>();

            XmlDocument xmlDoc = null;
            // The predicate keeps nodes that have no QuickReport attribute and drops only those
            // marked 'False'.
            XmlNodeList reportSectionNodes = GetReportSectionNodes( "//allelin:Section[not(@QuickReport='False')]", ref xmlDoc );

			foreach (Selection selection in selectionAndChildren)
			{
				foreach (XmlNode node in reportSectionNodes)
				{
					if (selection.IsStudy && (node.Attributes["Name"].Value == "Calibration History"))
					{
						continue;
					}

					if ((!Settings.Default.GenerateCalibrationHistory) && (node.Attributes["Name"].Value == "Calibration History"))
					{
						// Skip the Calibration History section if not requested by the user
						continue;
					}

					XmlAttribute name = node.Attributes["Name"];
					XmlAttribute type = node.Attributes["Type"];
					if (name != null && type != null)
					{
						// The section class is looked up by the full name in the node's Type
						// attribute, in the assembly whose name is given here.
						Assembly assembly = Assembly.Load( "Report Definition" );
						Type sectionType = assembly.GetType( type.Value );
						BaseReportSection reportSection = null;
						if ((reportSection = (BaseReportSection)Activator.CreateInstance( sectionType )) == null)
						{
							throw new Exception( MIREVEXLocalizer.TranslateString( "Failed to create a report section." ) );
						}
						reportSection.Name = name.Value;
						// Every qualifying node also needs a Display attribute, which is
						// translated for the user.
						reportSection.Display = MIREVEXLocalizer.TranslateString( node.Attributes["Display"].Value );
						reportSection.Family = deviceFamilyName;
						reportSection.StyleResourceName = cbReportStyle.SelectedValue.ToString();
						reportSection.Selection = selection;
						reportSection.AvailableMeters = availableMeters;

						// create a name space manager
						XmlNamespaceManager nsMgr = new XmlNamespaceManager( xmlDoc.NameTable );
						// Gives ParseTemplateSectionElements the prefix it needs to query the
						// template's section child elements.
						nsMgr.AddNamespace( "allelin", "urn:schemas-quest-com" );

						//some report sections are charts, but their data tables are also included in the report; 
						//e.g., LoggedDataChartPanelReportSection
						XmlNode xmlNode = null;
						// A logged-data chart section is parsed from the logged-data table
						// section's node, so its table definition comes from there. XmlNodeList's
						// indexer returns null when no such node exists, and then the chart's own
						// node is used.
						if (reportSection.GetType() == typeof( LoggedDataChartPanelReportSection ))
						{
							XmlNodeList chartNodeList = GetReportSectionNodes( "//allelin:Section[@Type='MIREVEX.ReportDefinition.LoggedDataTablePanelReportSection']", ref xmlDoc );
							xmlNode = chartNodeList[0];
						}

						// Single-meter only when the template path is active and ReportMode is
						// also Two.
						bool isSingleMeterReport = ( OptionSelection == ReportTypeOption.Two && ReportMode == ReportTypeOption.Two );
						reportSection.ParseTemplateSectionElements( (XmlElement)( xmlNode != null ? xmlNode : node ), nsMgr, deviceModelType, isSingleMeterReport );

						sections.Add( reportSection );
					}
				}
            }

            return sections;
        }

        /// <summary>
        /// Re-reads ReportSections.xslt from the templates folder on every call and returns the
        /// matching nodes. The loaded document goes back through the ref parameter so callers can
        /// build namespace managers on its NameTable. The xsl, msxsl and allelin prefixes are
        /// registered, so queries may use any of them.
        /// </summary>
        private static XmlNodeList GetReportSectionNodes(string sNodes, ref XmlDocument xmlDocReport)
        {
            // Load the report builder document
            XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load( XmlReader.Create( Settings.Default.GetReportTemplatesFolder() + "\\" + ReportSectionsXsltFileName ) );
            xmlDocReport = xmlDoc;

            // create a name space manager
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsMgr.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
            nsMgr.AddNamespace("msxsl", "urn:schemas-microsoft-com:xslt");
            nsMgr.AddNamespace("allelin", "urn:schemas-quest-com");

			XmlNodeList list = xmlDoc.SelectNodes(sNodes, nsMgr);

            return list;
        }

		/// <summary>
		/// Returns the children of the saved cover page's root element as XML text, dropping the
		/// root so the content can go into a Section. Returns an empty string when the cover page
		/// option is off. A setting that is not well-formed XML makes LoadXml throw.
		/// </summary>
		private static string GetReportCoverPage()
		{
			string reportXaml = string.Empty;

			if (Properties.Settings.Default.CoverPageChecked)
			{
				// Apply cover page
				reportXaml = Properties.Settings.Default.LastSelectedCoverPage;

				XmlDocument reportCoverPage = new XmlDocument();
				XmlNamespaceManager nsMgr1 = new XmlNamespaceManager( reportCoverPage.NameTable );
				nsMgr1.RemoveNamespace( "xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation" );

				// load the report xslt file to an XML document
				reportCoverPage.LoadXml( reportXaml );

				reportXaml = reportCoverPage.DocumentElement.InnerXml;
			}
			return reportXaml;
		}

		/// <summary>
		/// Uses the current report XAML; the static overload takes any XAML string.
		/// </summary>
		private string AddReportCoverPage()
		{
			return AddReportCoverPage(_xaml);
		}

		/// <summary>
		/// Wraps the cover content in a Section tagged "CoverPage" and places it right after the
		/// FlowDocument.Resources element, or first when there is none, so resources still come
		/// before content. The new Section has no namespace, which makes it serialize with xmlns=""
		/// that GetDocumentPaginator strips before parsing. InsertAfter requires the resources
		/// element to be a direct child of the root and throws otherwise. The "Contemporary" cover
		/// style also gets a background image when that option is checked.
		/// </summary>
		private static string AddReportCoverPage(string reportXaml)
		{
			XmlDocument reportDoc = new XmlDocument();
			reportDoc.LoadXml( reportXaml );

			XmlElement coverPageSection = reportDoc.CreateElement( "Section" );
			coverPageSection.SetAttribute( "Tag", "CoverPage");
			coverPageSection.InnerXml = GetReportCoverPage();

			XmlNode resourceRoot = null;
			XmlNodeList nl = reportDoc.DocumentElement.SelectNodes( "//*" );
			foreach (XmlNode node in nl)
			{
				if( node.Name == "FlowDocument.Resources" )
				{
					resourceRoot = node;
					break;
				}
			}

			if( resourceRoot != null )
			{
				reportDoc.DocumentElement.InsertAfter( coverPageSection, resourceRoot );
			}
			else
			{
				reportDoc.DocumentElement.PrependChild( coverPageSection );
			}

			string coverPageStyle = Properties.Settings.Default.LastSelectedCoverPageName;
			switch (coverPageStyle)
			{
				case "Contemporary":
					if( Properties.Settings.Default.CoverPageImageChecked )
					    AddCoverPageImage( ref reportDoc );
					break;
				default:
					// nothing to do
					break;
			}

			return reportDoc.DocumentElement.OuterXml;

		}

		/// <summary>
		/// Copies into blkElement the inner XML of the first BlockUIContainer in
		/// ReportSections.xslt whose text equals blkText. blkElement is left unchanged when none
		/// matches.
		/// </summary>
		private static void CreateTextBlock( string blkText, ref XmlElement blkElement )
		{
			XmlDocument xmlDoc = null;
			XmlNodeList blockNodes = GetReportSectionNodes( "//allelin:BlockUIContainer", ref xmlDoc );
			foreach( XmlNode node in blockNodes )
			{
				if( node.InnerText == blkText )
				{
					blkElement.InnerXml = node.InnerXml;
					break;
				}
			}
		}


		/// <summary>
		/// Inserts a FlowDocument.Background property element before the cover Section, or as the
		/// first child when no cover Section exists. The brush inside it uses absolute viewbox and
		/// viewport units with no tiling or stretching. The unprefixed XPath finds the Section
		/// because AddReportCoverPage created it without a namespace.
		/// </summary>
		private static void AddCoverPageImage( ref XmlDocument docFlowDocument )
		{
			// Create the background image element
			XmlElement idElement = docFlowDocument.CreateElement( "FlowDocument.Background" );

			XmlNode node = docFlowDocument.DocumentElement.SelectSingleNode("Section[@Tag='CoverPage']");
			if (node != null)
			{
				docFlowDocument.DocumentElement.InsertBefore(idElement, node);
			}
			else
			{
				docFlowDocument.DocumentElement.PrependChild(idElement);
			}

			// Create the image brush of the background
			XmlElement resourceElement = docFlowDocument.CreateElement( "ImageBrush" );
			resourceElement.SetAttribute( "ImageSource", @"C:\Users\Public\Pictures\Sample Pictures\tulips.jpg" );
			resourceElement.SetAttribute( "Viewbox", @"258,0,430,530" );
			resourceElement.SetAttribute( "ViewboxUnits", @"Absolute" );
			resourceElement.SetAttribute( "Viewport", @"40,54,936,290" );
			resourceElement.SetAttribute( "ViewportUnits", @"Absolute" ); 
			resourceElement.SetAttribute( "TileMode", @"None" ); 
			resourceElement.SetAttribute( "Stretch", @"None" ); 
			idElement.AppendChild( resourceElement );
		}

		/// <summary>
		/// Returns _xaml with every element tagged "CoverPage" removed, wherever it sits; _xaml
		/// itself is not changed here. GetDocumentPaginator adds the cover back at pagination time
		/// when the option is on.
		/// </summary>
		private string RemoveReportCoverPage()
		{
			XmlDocument reportDoc = new XmlDocument();
			reportDoc.LoadXml( _xaml );

			XmlElement xmlSection = reportDoc.DocumentElement;
			XmlNodeList nodes = xmlSection.SelectNodes("//*[@Tag='CoverPage']");
			foreach (XmlNode node in nodes)
			{
				node.ParentNode.RemoveChild( node );
			}

			return reportDoc.DocumentElement.OuterXml;

		}


        /// <summary>
        /// Returns an empty string when headers are off, the setting is empty, or the header XML
        /// has no text. Otherwise it returns the header root's XML with "[Company Name]" replaced,
        /// ready for XamlReader. A header made only of markup and no text is therefore skipped by
        /// GetHeaderVisual.
        /// </summary>
        private static string GetReportHeader()
        {
            string reportHeader = string.Empty;

			if( Properties.Settings.Default.HeaderFooterChecked )
			{
				reportHeader = ReplaceUserSettingsMarkers(Properties.Settings.Default.HeaderText);
				if( reportHeader != null && reportHeader.Length > 0 )
				{
					XmlDocument reportHeaderDef = new XmlDocument();

					// load the report xslt file to an XML document
					reportHeaderDef.LoadXml( reportHeader );

					if( reportHeaderDef.DocumentElement.InnerText == string.Empty )
					{
						return string.Empty;
					}

					reportHeader = reportHeaderDef.DocumentElement.OuterXml;
				}
			}

            return reportHeader;
        }

        /// <summary>
        /// Same as GetReportHeader but without the empty-text check; ApplyFooter checks the text
        /// itself before drawing.
        /// </summary>
        private static string GetReportFooter()
        {
            string reportFooter = string.Empty;

			if( Properties.Settings.Default.HeaderFooterChecked )
			{
				reportFooter = ReplaceUserSettingsMarkers(Properties.Settings.Default.FooterText);
				if( reportFooter != null && reportFooter.Length > 0 )
				{
					XmlDocument reportFooterDef = new XmlDocument();

					// load the report xslt file to an XML document
					reportFooterDef.LoadXml( reportFooter );

					reportFooter = reportFooterDef.DocumentElement.OuterXml;
				}
			}
            return reportFooter;
        }

        /// <summary>
        /// The company name is XML-escaped before insertion, so "A &amp; B" becomes "A &amp;amp; B"
        /// and the header or footer XML still parses.
        /// </summary>
        private static string ReplaceUserSettingsMarkers( string footerText )
        {
            return footerText.Replace("[Company Name]", SecurityElement.Escape(Settings.Default.CompanyName));
        }

        /// <summary>
        /// Returns the image path when the image option is on, otherwise the watermark text.
        /// Returns an empty string when watermarks are off, and ApplyWatermark treats that as "draw
        /// nothing".
        /// </summary>
        private static string GetReportWatermark()
        {
            if (Properties.Settings.Default.WatermarkIncludedChecked)
            {
                if (Properties.Settings.Default.WatermarkImageChecked)
                {
                    return Properties.Settings.Default.WatermarkImage;
                }
                return Properties.Settings.Default.WatermarkText;
            }
            return string.Empty;
        }

		private static string GetHeaderImage()
		{
			if( Properties.Settings.Default.HeaderFooterChecked )
			{
				return Properties.Settings.Default.HeaderImage;
			}
			return string.Empty;
		}

		private static string GetFooterImage()
		{
			if( Properties.Settings.Default.HeaderFooterChecked )
			{
				return Properties.Settings.Default.FooterImage;
			}
			return string.Empty;
		}

        /// <summary>
        /// Loads ReportStyles.xslt and returns the first allelin:Style under the root's
        /// allelin:ReportStyles whose Name equals sNode, or null when none matches.
        /// </summary>
        private XmlNode GetReportStyleNode(string sNode, ref XmlDocument xmlDocReport)
        {
            // Load the report builder document
            XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load( XmlReader.Create( Settings.Default.GetReportTemplatesFolder() + "\\ReportStyles.xslt" ) );
            xmlDocReport = xmlDoc;

            // create a name space manager
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsMgr.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
            nsMgr.AddNamespace("msxsl", "urn:schemas-microsoft-com:xslt");
            nsMgr.AddNamespace("allelin", "urn:schemas-quest-com");

            // get the document root element
			XmlElement root = xmlDoc.DocumentElement;

            return root.SelectSingleNode("./allelin:ReportStyles/allelin:Style[@Name='" + sNode + "']", nsMgr);
        }

        /// <summary>
        /// Parses _reportXML and removes elements that have neither attributes nor child nodes. The
        /// node list is taken once, so in &lt;A&gt;&lt;B/&gt;&lt;/A&gt; only B goes and A stays,
        /// now empty. It then copies the chosen style's Name and Source onto ReportInfo, runs the
        /// selected XSLT to produce XAML in _xaml and reloads the preview. XAML parse errors and
        /// all other errors are shown as messages, and GenerateReport is not told of them.
        /// </summary>
        private void ApplyReportTemplate()
        {
            try
            {
                // try to load target XML data into an XML document
                XmlDocument reportDoc = new XmlDocument();
                reportDoc.LoadXml( _reportXML );

                XmlElement root = reportDoc.DocumentElement;
                // Matches elements with no attributes and no child nodes; a text child counts as a
                // child node.
                XmlNodeList nl = reportDoc.SelectNodes("//*[not(@*|node())]");
                foreach (XmlNode node in nl)
                {
                    node.ParentNode.RemoveChild( node );
                }

                XmlDocument xmlDocStyle = null;
                XmlNode styleNode = GetReportStyleNode( ((KeyValuePair<ReportStyleSelection, string>)cbReportStyle.SelectedItem).Value, ref xmlDocStyle );

                XmlNode reportNode = root.SelectSingleNode("./ReportInfo");
                // ReportInfo and both of its attributes must already exist in the report XML. If
                // they or the style node are missing, the resulting null access is reported
                // through the general catch.
                reportNode.Attributes["Style"].Value = styleNode.Attributes["Name"].Value;
                reportNode.Attributes["Resource"].Value = styleNode.Attributes["Source"].Value;

                // initialize a settings document for the transformation
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.OmitXmlDeclaration = true;
                // Auto conformance lets the transform write either a whole document or a fragment
                // without the writer throwing.
                writerSettings.ConformanceLevel = ConformanceLevel.Auto;
                StringWriter sw = new StringWriter();
                XmlWriter xmlAssembler = XmlWriter.Create(sw, writerSettings);

                XmlUrlResolver resolver = new XmlUrlResolver();
                Uri uriXslt = new Uri( SelectXslt() );
                resolver.ResolveUri(uriXslt, ReportSectionsXsltFileName);

                XslCompiledTransform myxslt = new XslCompiledTransform();
                // TrustedXslt enables the document() function and embedded script in templates,
                // and the resolver handles their includes and document() calls.
                myxslt.Load( uriXslt.LocalPath, XsltSettings.TrustedXslt, resolver);

                myxslt.Transform(reportDoc, xmlAssembler);
                xmlAssembler.Flush();
                xmlAssembler.Close();

                _xaml = sw.ToString();

                // Create report document
                _xaml = _xaml.Replace( "xmlns=\"\"", "" );

                LoadReportPreviewerDocument();
            }
            catch (XamlParseException e)
            {
                string message = MIREVEXLocalizer.TranslateString("There was a problem parsing the specified report text.\n\n");
                message += "\n\nException details:\n\n";
                message += e.Message;
                MessageBox.Show(message);
            }
            catch (Exception e)
            {
                string message = MIREVEXLocalizer.TranslateString("There was a problem loading the specified report text.\n\n");
                message += "\n\nException details:\n\n";
                message += e.Message;
                MessageBox.Show(message);
            }
        }

        /// <summary>
        /// Built-in templates (below SessionReportUser1) map to "&lt;enum name&gt;.xslt" in the
        /// templates folder; SessionReportOSHA, for example, gives "SessionReportOSHA.xslt". User
        /// templates use the file name stored as the item's value, joined to the user template
        /// folder.
        /// </summary>
        private string SelectXslt()
        {
            string selectedXslt = string.Empty;
            if( ((ReportTypeSelection) cbReportTemplate.SelectedValue) < ReportTypeSelection.SessionReportUser1 )
            {
                selectedXslt = Settings.Default.GetReportTemplatesFolder() + "\\" + cbReportTemplate.SelectedValue.ToString() + ".xslt";
            }
			else
            {
                string sReportTemplateName = ((KeyValuePair<ReportTypeSelection, string>)cbReportTemplate.SelectedItem).Value;
                selectedXslt = System.IO.Path.Combine( Settings.Default.ReportTemplatesFolderUser, sReportTemplateName );
			}
            return selectedXslt;
        }

        private void OnOpen(object target, ExecutedRoutedEventArgs args)
        {
            System.Windows.Forms.OpenFileDialog opendlg = new System.Windows.Forms.OpenFileDialog();
            opendlg.InitialDirectory = Settings.Default.SavedReportsFolderUser;
            opendlg.CheckFileExists = true;
            opendlg.Filter = "XPS Document files (*.xps)|*.xps|XAML FlowDocument files (*.xaml)|*.xaml";
            if (opendlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                OpenFile(opendlg.FileName);
            }
        }

        /// <summary>
        /// Throws on a null name, shows a message and returns false for a missing file, and returns
        /// false for any extension other than .xps or .xaml. The EndsWith checks are
        /// case-sensitive, so "REPORT.XPS" is not opened. XAML files go straight into _xaml and the
        /// preview.
        /// </summary>
        private bool OpenFile(string fileName)
        {
            bool isOpen = false;
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (!File.Exists(fileName))
            {
                MessageBox.Show("File not found: " + fileName, GetType().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (fileName.EndsWith(".xps"))
            {
                isOpen = OpenFromXps(fileName);
            }
            else if (fileName.EndsWith(".xaml"))
            {
                _xaml = File.ReadAllText(fileName);
                LoadReportPreviewerDocument();
                isOpen = true;
            }

            return isOpen;
        }

        /// <summary>
        /// Opens the file read-only and shows its fixed document sequence. An access error or a
        /// missing sequence shows a message and returns false; other exceptions propagate. An
        /// opened XPS cannot be saved again or customized, and report creation controls are
        /// disabled.
        /// </summary>
        public bool OpenFromXps(string filename)
        {
            _xpsDocumentPath = filename;
            try
            {
                _xpsDocument = new XpsDocument(filename, FileAccess.Read);
            }
            catch (UnauthorizedAccessException)
            {
                // File was probably read-only - annotation need to store into document.
                string message = filename + "\n\nThe specified file is Read-Only which prevents storing user annotations.";
                QMessageBox.Show(message, "Read-Only file", QMessageBoxButton.OK, QMessageBoxImage.Error);
                return false;
            }

            FixedDocumentSequence fds = _xpsDocument.GetFixedDocumentSequence();
            if (fds == null)
            {
                string message = filename + "\n\nThe document package within the specified file does not contain a FixedDocumentSequence.";
                QMessageBox.Show(message, "Package Error");
                return false;
            }

            ReportPreviewer.Document = fds;

            // (Needed here to support navigating content opened from xps)
            ((FixedDocumentSequence)ReportPreviewer.Document).AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnClickHyperlink));

            menuFileClose.IsEnabled = true;
            menuFileSaveAs.IsEnabled = false;
            menuEditCustomize.IsEnabled = false;

            EnableReportCreationUI(false);

            if (DisableNormalView != null)
            {
                // "C:\r\a.xps" becomes "a", which is passed to DisableNormalView as the sender.
                string[] words = _xpsDocumentPath.Split('\\');
                _xpsDocumentPath = words[words.Length-1].Replace(".xps", "");
                DisableNormalView( _xpsDocumentPath, new EventArgs() );
            }

            return true;
        }

        public void OnClose(object target, ExecutedRoutedEventArgs args)
        {
            CloseDocument();
            if (CloseDataViewTabItem != null)
            {
                CloseDataViewTabItem("Click", new EventArgs());
            }
        }

        /// <summary>
        /// Detaches the viewer first, then closes any opened XPS package.
        /// </summary>
        public void CloseDocument()
        {
            ReportPreviewer.Document = null;

            if (_xpsDocument != null)
            {
                _xpsDocument.Close();
            }
        }

        void OnPrint(object target, ExecutedRoutedEventArgs args)
        {
            PrintDocument();
        }

        /// <summary>
        /// Prints the current _xaml, then rebuilds the preview from the same XAML.
        /// </summary>
        public void PrintDocument()
        {
            if (ReportPreviewer == null)
            {
                return;
            }

            DoThePrint( _xaml );
            LoadReportPreviewerDocument();
        }

	    /// <summary>
	    /// Starts an asynchronous save and rebuilds the preview.
	    /// </summary>
	    private void OnSaveAs(object target, ExecutedRoutedEventArgs e)
	    {
		    SaveButtonHelper( true );
            LoadReportPreviewerDocument();
	    }

        void OnHelp(object target, ExecutedRoutedEventArgs e)
        {
            QMessageBox.Show(MIREVEXLocalizer.TranslateString("Help under construction."), MIREVEXLocalizer.TranslateString("Report Creation Options Help"),
                QMessageBoxButton.OK, QMessageBoxImage.Error);
        }

        private void LoadReportPreviewerDocument()
        {
            LoadReportPreviewerDocument(_xaml);
        }

        /// <summary>
        /// Paginates the XAML with the current header, footer, watermark and cover settings, then
        /// serializes every page into a new XPS package held in a MemoryStream. The package is
        /// registered in PackageStore under a fresh pack URI so XpsDocument can find its parts, and
        /// the previous preview's URI is removed so registrations do not pile up. The viewer then
        /// shows the resulting fixed document sequence.
        /// </summary>
        private void LoadReportPreviewerDocument(string thisXaml)
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                DocumentPaginator pdp = GetDocumentPaginator( _repeatingTableHeaders,thisXaml, null );

                //Paginator it
                pdp.ComputePageCount();

                MemoryStream memoryStream = new MemoryStream();
                Package package = System.IO.Packaging.Package.Open( memoryStream, FileMode.Create
                    , System.IO.FileAccess.ReadWrite);

                // A new GUID per call keeps each preview's URI unique, so re-registering never
                // clashes with the package being replaced.
                string documentName = "pack://" + Guid.NewGuid().ToString() + "temp.xps";
                if (_previewDocumentName != null) // the previous preview's package leaves the store
                    System.IO.Packaging.PackageStore.RemovePackage(new Uri( _previewDocumentName ));
                System.IO.Packaging.PackageStore.AddPackage(new Uri( documentName ), package );
                _previewDocumentName = documentName;

                XpsDocument xpsDocument = new XpsDocument( package, System.IO.Packaging.CompressionOption.SuperFast
					, documentName );

				// The serialization manager runs in non-batch mode and writes through the
				// packaging policy into the in-memory package.
				XpsSerializationManager xpsSm = new XpsSerializationManager( new XpsPackagingPolicy( xpsDocument ), false );

				xpsSm.SaveAsXaml( pdp );

                ReportPreviewer.Document = xpsDocument.GetFixedDocumentSequence();

                // (Needed here to support navigating content opened from xps)
                ((FixedDocumentSequence)ReportPreviewer.Document).AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnClickHyperlink));
            }

        }

        /// <summary>
        /// Opens the customization dialog on the current report with its cover page removed. The
        /// stripped XAML is stored in _xaml before the dialog shows, so it stays stripped even when
        /// the user cancels. The code reads DialogResult right after Show, so it relies on Show
        /// returning only once the dialog has closed. On accept, the pre-edit XAML goes to _oldXaml
        /// for Undo, the edited document is saved back into _xaml, and the report is marked
        /// customized.
        /// </summary>
        private void CustomizeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            IModalDialogHost dialogHost = new ReportCustomizationsDialogHost( null );
            dialogHost.Title = MIREVEXLocalizer.TranslateString("Add Report Customizations");
            dialogHost.HostedContent = new ReportCustomizationsDialog();
            
            _xaml = RemoveReportCoverPage();
            ((ReportCustomizationsDialog)dialogHost.HostedContent).txtEditor.EditorDocument = "";
            ((ReportCustomizationsDialog)dialogHost.HostedContent).txtEditor.TextEditorDocument = (FlowDocument)XamlReader.Parse(_xaml);
            dialogHost.Show(new DialogClosed(this.CustomizationsDialogClosedHandler));
            
            if (dialogHost.DialogResult == false)
                return;
            
            _oldXaml = _xaml;
            _xaml = XamlWriter.Save(((ReportCustomizationsDialog)dialogHost.HostedContent).txtEditor.TextEditorDocument);
            LoadReportPreviewerDocument();

            menuEditUndo.IsEnabled = true;
            menuEditRedo.IsEnabled = true;

            // A synthetic left-button mouse-down is raised on the focused previewer after the
            // reload.
            MouseButtonEventArgs mbargs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            mbargs.RoutedEvent = Mouse.MouseDownEvent;

            ReportPreviewer.Focus();
            ReportPreviewer.RaiseEvent(mbargs);
            HasBeenCustomized = true;
        }

        /// <summary>
        /// Shows _oldXaml in the preview but leaves _xaml alone, so print and save still use the
        /// customized report.
        /// </summary>
        private void UndoChanges(object sender, ExecutedRoutedEventArgs e)
        {
            LoadReportPreviewerDocument(_oldXaml);
        }

        /// <summary>
        /// Redisplays _xaml, the customized XAML, after an Undo.
        /// </summary>
        private void RedoChanges(object sender, ExecutedRoutedEventArgs e)
        {
            LoadReportPreviewerDocument(_xaml);
        }

        /// <summary>
        /// Stores the cover page chosen in the dialog as settings: index as text, name, and editor
        /// content. GetReportCoverPage and AddReportCoverPage read them back.
        /// </summary>
        private void CustomizationsDialogClosedHandler(IModalDialogHost dialogHost)
        {
            Properties.Settings.Default.LastSelectedCoverPageIndex = ((ReportCustomizationsDialog)dialogHost.HostedContent).cbSavedCoverPages.SelectedIndex.ToString();
            Properties.Settings.Default.LastSelectedCoverPageName = ((ReportCustomizationsDialog)dialogHost.HostedContent).cbSavedCoverPages.SelectedValue.ToString();
            Properties.Settings.Default.LastSelectedCoverPage = ((ReportCustomizationsDialog)dialogHost.HostedContent).coverPageEditor.EditorDocument;
        }

		/// <summary>
		/// Common save for both save as and save. Can expect the
		/// current doc type in _currentMode.
		/// </summary>
		/// <param name="async">To save async or not. The same.</param>
		private void SaveButtonHelper( bool async )
		{
			// First get the path.
			String path = GetContainerPathFromDialog();
			if( path == null )
				return;

			// A new helper is made for each save, rooted at the saved-reports folder.
			SaveHelper saveHelper = new SaveHelper( _contentDir );

			// Save as is async only when needed. It avoids showing
			// the owner window and then showing progress window.
			if( async )
			{
				// Kept in a field so AsyncCancelButton_Click can cancel this save; progress starts
				// at 1 with the target path shown.
				this._saveHelper = saveHelper;
				EnableSaveUI( System.Windows.Visibility.Visible );
				this._saveHelper.OnAsyncSaveChange += new SaveHelper.AsyncSaveChangeHandler( this.AsyncSaveEvent );
				this.AsyncSaveProgress.Value = 1;
				this.AsyncSavePathLabel.Content = String.Concat( MIREVEXLocalizer.TranslateString("Saving "), path );
			}

			using( new OverrideCursor( Cursors.Wait ) )
			{
				bool ok = false;
				// PDF and XPS are built from a paginator with the same settings as the preview;
				// RTF and text are given the raw XAML and a format name.
				switch( _currentMode )
				{
					case eGuiMode.SingleFlowDocument:
						ok = saveHelper.SaveFlowDocument( GetDocumentPaginator( _repeatingTableHeaders, this._xaml, null ), path, async );
						break;
					case eGuiMode.PdfDocument:
						ok = saveHelper.SaveAsPDF( GetDocumentPaginator( _repeatingTableHeaders, this._xaml, null ), path, async );
						break;
					case eGuiMode.TextDocument:
						ok = saveHelper.SaveAsText( this._xaml, path, "Text" );
						break;
					case eGuiMode.RtfDocument:
						ok = saveHelper.SaveAsText( this._xaml, path, "Rtf" );
						break;
				}
				// ok stays false when the save did not start or when _currentMode has no case
				// above.
				if( !ok )
				{
					EnableSaveUI( System.Windows.Visibility.Collapsed ); // Didn't start, need to close progress indication GUI
				}
			}
		}


		/// <summary>
		/// Enables/Disables the control responsible for saving
		/// depending on specified visibility for the given group
		/// box.
		/// </summary>
		/// <param name="visibility"></param>
		private void EnableSaveUI( Visibility visibility )
		{
			// The group box holds the save progress controls, so hide or show it as a whole
			this.AsyncSaveGroup.Visibility = visibility;
			// Cancel is only clickable while the progress group is visible.
			this.AsyncCancelButton.IsEnabled = visibility == Visibility.Visible;
		}

        /// <summary>
        /// Turns off template, customization and style controls, as for an opened XPS, or turns
        /// them back on.
        /// </summary>
        private void EnableReportCreationUI(bool bEnabled)
        {
            gbCreateReports.IsEnabled = bEnabled;
            gbCustomizeReports.IsEnabled = bEnabled;
            gbReportStyles.IsEnabled = bEnabled;
            btnReportStyleSaveAs.IsEnabled = bEnabled;
        }


		/// <summary>
		/// Get file save path from a save dialog. Also sets the
		/// _currentMode that is needed later by the saving algorithm.
		/// </summary>
		/// <returns>The selected path.</returns>
		private String GetContainerPathFromDialog()
		{
			System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

			dlg.Filter = "PDF Document files (*.pdf)|*.pdf|XPS Document files (*.xps)|*.xps|Rich Text (*.rtf)|*.rtf|Text (*.txt)|*.txt";

			// Filter indexes are 1-based: 1 PDF, 2 XPS (saved as SingleFlowDocument), 3 RTF, 4
			// text.
			dlg.FilterIndex = 1;
			dlg.InitialDirectory = this._contentDir;
			if( dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK )
			{
				switch( dlg.FilterIndex )
				{
					case 1:
						this._currentMode = eGuiMode.PdfDocument;
						break;
					case 2:
						this._currentMode = eGuiMode.SingleFlowDocument;
						break;
					case 3:
						this._currentMode = eGuiMode.RtfDocument;
						break;
					case 4:
						this._currentMode = eGuiMode.TextDocument;
						break;
					default: // Probably won't happen.
						this._currentMode = eGuiMode.PdfDocument;
						break;
				}

				return dlg.FileName;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// The save helper may raise this off the UI thread. In that case Dispatcher.Invoke runs
		/// the same method synchronously on the UI thread, so the controls are only touched there.
		/// On completion the final status is shown in a message box and the progress group is
		/// hidden; otherwise only progress and status are updated.
		/// </summary>
		private void AsyncSaveEvent( Object saveHelper, AsyncSaveEventArgs asyncInformation )
		{
			if( this.AsyncSaveProgress.Dispatcher.CheckAccess() )
			{
				if( asyncInformation.Completed )
				{
					this.AsyncSaveProgress.Value = asyncInformation.ProgressValue;
					this.AsyncSaveStatus.Content = asyncInformation.Status;
					QMessageBox.Show(asyncInformation.Status, MIREVEXLocalizer.TranslateString("Save Report"), QMessageBoxButton.OK, QMessageBoxImage.Information);
					this.EnableSaveUI( System.Windows.Visibility.Collapsed );
				}
				else
				{
					this.AsyncSaveProgress.Value = asyncInformation.ProgressValue;
					this.AsyncSaveStatus.Content = asyncInformation.Status;
				}
			}
			else
			{
				this.AsyncSaveProgress.Dispatcher.Invoke( ( Action )( () => this.AsyncSaveEvent( saveHelper, asyncInformation ) ) );
			}
		}

        /// <summary>
        /// CreateXpsDocumentWriter shows the print dialog and returns null when the user cancels,
        /// in which case nothing is printed. Otherwise it fills in the printer's imageable area and
        /// the chosen page range. The paginator actually written is built afresh from the XAML by
        /// GetDocumentPaginator with that page range, and its page size is set to the printer's
        /// full media size before the asynchronous write.
        /// </summary>
        private void DoThePrint(string xaml)
        {
            FlowDocument document = (FlowDocument)XamlReader.Parse(xaml);

            LocalPrintServer printServer = new LocalPrintServer();
            PrintQueue printQueue = printServer.DefaultPrintQueue;
            PrintTicket printTicket = printQueue.UserPrintTicket;

            System.Printing.PrintDocumentImageableArea pageImageableArea = null;
            PageRange pageRange = default(PageRange);
            PageRangeSelection pageRangeSelection = PageRangeSelection.UserPages;
            System.Windows.Xps.XpsDocumentWriter xpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter(ref pageImageableArea, ref pageRangeSelection, ref pageRange);
            if (xpsDocumentWriter != null && pageImageableArea != null)
            {
                printTicket.PageOrientation = PageOrientation.Landscape;
                Thickness adjustedPadding = new Thickness(72);

                // take margin values from windows.
                document.PagePadding = new Thickness(
                    Math.Max(pageImageableArea.OriginWidth, adjustedPadding.Left),
                    Math.Max(pageImageableArea.OriginHeight, adjustedPadding.Top),
                    Math.Max(pageImageableArea.MediaSizeWidth - (pageImageableArea.OriginWidth + pageImageableArea.ExtentWidth), adjustedPadding.Right),
                    Math.Max(pageImageableArea.MediaSizeHeight - (pageImageableArea.OriginHeight + pageImageableArea.ExtentHeight), adjustedPadding.Bottom));
                document.ColumnWidth = double.PositiveInfinity;

                DocumentPaginator dp = ((IDocumentPaginatorSource)document).DocumentPaginator;
                dp = GetDocumentPaginator( _repeatingTableHeaders,xaml, pageRange);
                dp.PageSize = new Size(pageImageableArea.MediaSizeWidth, pageImageableArea.MediaSizeHeight);
                xpsDocumentWriter.WriteAsync(dp);
            }
        }

        /// <summary>
        /// Always starts from a 768 x 1056 page with 48-unit margins. Header/footer enables the
        /// header visual, logo, footer image and footer text; page numbers alone enable just the
        /// footer. Watermarks add their own callback. With a cover page the XAML is parsed again
        /// with the cover inserted. A XAML error there is shown and any other error is ignored, and
        /// either way the document without a cover is used. pageRange is either null or a boxed
        /// PageRange.
        /// </summary>
        private static DocumentPaginator GetDocumentPaginator( bool repeatingTableHeaders, string xaml, object pageRange)
        {
            DocumentPaginatorWrapper.Definition definition = new DocumentPaginatorWrapper.Definition(new Size(PAGE_WIDTH, PAGE_HEIGHT), new Thickness(48));
            definition.RepeatTableHeaders = repeatingTableHeaders;

            if (Properties.Settings.Default.HeaderFooterChecked)
            {
                // new header approach
                definition.HeaderHeight = HEADER_HEIGHT;
                definition.HeaderVisual = GetHeaderVisual;
				definition.Logo = ApplyHeaderImage;

                definition.FooterHeight = FOOTER_HEIGHT;
				definition.FooterImage = ApplyFooterImage;
                definition.Footer = ApplyFooter;
            }

            if (Properties.Settings.Default.PageNoChecked)
            {
                definition.FooterHeight = FOOTER_HEIGHT;
                definition.Footer = ApplyFooter;
            }

            if (Properties.Settings.Default.WatermarkIncludedChecked)
            {
                definition.Watermark = ApplyWatermark;
            }

            FlowDocument document = (FlowDocument)XamlReader.Parse(xaml);

            if (Properties.Settings.Default.CoverPageChecked)
            {
                string reportXaml = AddReportCoverPage(xaml);
                // Removes the empty namespace left by the cover Section and the literal
                // BaseUri="{x:Null}" attribute text before parsing.
                reportXaml = reportXaml.Replace("xmlns=\"\"", "");
                reportXaml = reportXaml.Replace("BaseUri=\"{x:Null}\"", "");

                try
                {
                    document = (FlowDocument)XamlReader.Parse(reportXaml);
                }
                catch (XamlParseException e)
                {
                    string message = MIREVEXLocalizer.TranslateString("There was a problem parsing the specified report text.\n\n");
                    message += "\n\nException details:\n\n";
                    message += e.Message;
                    MessageBox.Show(message);
                }
                catch (Exception)
                {
                }

            }

            DocumentPaginator ret;
            if( pageRange == null )
            {
                ret = new DocumentPaginatorWrapper( document, definition );
            }
            else
            {
                ret = new DocumentPaginatorWrapper( document, definition, (PageRange)pageRange );
            }

            return ret;
        }

        /// <summary>
        /// Draws the header text in bold 14-point type centred at the header origin, and returns
        /// early when GetReportHeader yields nothing.
        /// </summary>
        private void ApplyHeader(DrawingContext context, Rect bounds, int pageNo)
        {
            string reportHeader = GetReportHeader();
            if (reportHeader == string.Empty)
            {
                return;
            }

            XmlDocument reportHeaderDef = new XmlDocument();
            reportHeaderDef.LoadXml(reportHeader);

            XmlNamespaceManager nsMgr = new XmlNamespaceManager(reportHeaderDef.NameTable);
            nsMgr.AddNamespace(string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");

            Typeface font = new Typeface(new FontFamily("Times New Roman"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);

            FormattedText text = new FormattedText(MIREVEXLocalizer.TranslateString(reportHeaderDef.DocumentElement.InnerText),
                                                    CultureInfo.CurrentCulture,
                                                    FlowDirection.LeftToRight,
                                                    font , 14, Brushes.Black);

            // With centre alignment and no MaxTextWidth, the DrawText point becomes the text's
            // horizontal centre, so X 336 centres it in the 672-wide content area.
            text.TextAlignment = TextAlignment.Center;

            context.DrawText(text, new Point(HEADER_ORIGIN_X, HEADER_ORIGIN_Y));
        }

        /// <summary>
        /// Draws nothing when the watermark setting yields an empty string; otherwise it draws
        /// either the image or the text, depending on WatermarkImageChecked.
        /// </summary>
        private static void ApplyWatermark(DrawingContext context, Rect bounds, int pageNo)
        {
            string watermark = GetReportWatermark();
            if( watermark == string.Empty)
            {
                return;
            }

            if (Properties.Settings.Default.WatermarkImageChecked)
            {
                DrawWatermarkImage(context, bounds, watermark);
                return;
            }
            DrawWatermarkText(context, bounds, watermark);
        }

		/// <summary>
		/// Centres the image in the bounds. With bounds 672 wide and a 200-unit-wide image, x = 336
		/// - 100 = 236. The same calculation gives y.
		/// </summary>
		private static void DrawWatermarkImage( DrawingContext context, Rect bounds, string waterMarkImagePath)
		{
			BitmapImage bitMap = ImageUtils.GetBitmapImage( waterMarkImagePath, WATERMARK_DECODEPIXELWIDTH );

			ImageBrush imageBrush = new ImageBrush( bitMap );
			imageBrush.Opacity = WATERMARK_OPACITY;

            // Center the watermark on the page.
            double xCenter = bounds.Width / 2 - bitMap.Width / 2;
            double yCenter = bounds.Height / 2 - bitMap.Height / 2;

			context.DrawRectangle( imageBrush, null, new Rect( xCenter, yCenter, bitMap.Width, bitMap.Height) );
		}

        /// <summary>
        /// Font family, weight, size, colour and angle come from settings. The alpha is fixed at
        /// 150 of 255 whatever colour is chosen. The text is centred on the bounds: with bounds 672
        /// x 960 and text 200 wide, it starts at x 236 and its baseline sits on y 480. Rotation is
        /// about that same centre point.
        /// </summary>
        private static void DrawWatermarkText( DrawingContext context, Rect bounds, string waterMark)
        {
            bool fontItalics = false;
            FontFamily fontFamily = Properties.Settings.Default.WatermarkFontFamily;
            bool fontWeight = Properties.Settings.Default.WatermarkFontWeight;
            double fontSize = Convert.ToDouble(Properties.Settings.Default.WatermarkFontSize);
            // The text "System.Windows.Media.Color" is removed before ColorConverter parses the
            // stored colour.
            Color fontColor = (Color)ColorConverter.ConvertFromString( Properties.Settings.Default.WatermarkFontColorName.Replace("System.Windows.Media.Color", "") );
            double angle = Convert.ToDouble(Properties.Settings.Default.WatermarkRotate);

            // Center the watermark on the page.
            double xCenter = bounds.Width  / 2;
            double yCenter = bounds.Height / 2;

            Typeface fontType = new Typeface(fontFamily, FontStyles.Normal, fontWeight ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            SolidColorBrush brush = new SolidColorBrush( Color.FromArgb(150, fontColor.R, fontColor.G, fontColor.B) );
            FormattedText text = new FormattedText(waterMark, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, fontType, fontSize*1, brush);
            if (fontItalics)
            {
                text.SetFontStyle(FontStyles.Italic);
            }
            if (fontWeight)
            {
                text.SetFontWeight(FontWeights.Bold);
            }
            double yPos = yCenter - text.Baseline;
            if (angle != 0)
            {
                // Create a rotate transform and set it's rotation point 
                // to be the center of the page.
                Transform transform = new RotateTransform(angle, xCenter, yCenter);
                // The rotation is pushed and popped around this single DrawText, so later drawing
                // on the page is not rotated.
                context.PushTransform(transform);
                context.DrawText(text, new Point(xCenter - (text.Width / 2), yPos));
                context.Pop();
            }
            else
            {
                context.DrawText(text, new Point(xCenter - (text.Width / 2), yPos));
            }
        }

        /// <summary>
        /// Draws footer text, when it has any, centred at (336, 960), and page numbers below it.
        /// Page numbers are 1-based from the 0-based pageNo, so the third page reads "Page 3". It
        /// is drawn at y 980 when footer text is present and at 960 when not.
        /// </summary>
        private static void ApplyFooter(DrawingContext context, Rect bounds, int pageNo)
        {
            // Default height.
            double footerTextOffset = 0;

            // Draw the footer
            string footer = GetReportFooter();
            if (!string.IsNullOrEmpty(footer))
            {
                XmlDocument reportFooterDef = new XmlDocument();
                reportFooterDef.LoadXml( footer );

                XmlNamespaceManager nsMgr = new XmlNamespaceManager(reportFooterDef.NameTable);
                nsMgr.AddNamespace(string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");

                if (reportFooterDef.DocumentElement.InnerText != string.Empty)
                {
                    FormattedText text = new FormattedText(MIREVEXLocalizer.TranslateString(reportFooterDef.DocumentElement.InnerText),
                                                            CultureInfo.CurrentCulture,
                                                            FlowDirection.LeftToRight,
                                                            new Typeface("Times New Roman"), 14, Brushes.Black);
                    text.TextAlignment = TextAlignment.Center;
                    context.DrawText(text, new Point(FOOTER_ORIGIN_X, FOOTER_ORIGIN_Y));

                    // Set the height of the page "No." text.
                    footerTextOffset = 20;
                }
            }


            // Draw the Page No.
            if (Properties.Settings.Default.PageNoChecked)
            {
                FormattedText text = new FormattedText(MIREVEXLocalizer.TranslateString("Page") + " " + (pageNo + 1),
                                                        CultureInfo.CurrentCulture,
                                                        FlowDirection.LeftToRight,
                                                        new Typeface("Times New Roman"), 14, Brushes.Black);
                text.TextAlignment = TextAlignment.Center;
                context.DrawText(text, new Point(FOOTER_ORIGIN_X, FOOTER_ORIGIN_Y + footerTextOffset));
             }
        }

        /// <summary>
        /// Parses the header XAML as a FlowDocument, so the header setting must have a FlowDocument
        /// root, and uses its first page's visual. The offset centres the first child's content on
        /// X 336: a 200-wide header gets offset (236, -24). Returns null when there is no header.
        /// </summary>
        public static ContainerVisual GetHeaderVisual()
        {
            ContainerVisual cv = null;

            string headerText = GetReportHeader();
            if (string.IsNullOrEmpty(headerText))
            {
                return cv;
            }

            FlowDocument headerDoc = (FlowDocument)XamlReader.Parse(headerText);

            DocumentPage headerPg = ((IDocumentPaginatorSource)headerDoc).DocumentPaginator.GetPage(0);
            cv = (ContainerVisual)headerPg.Visual;
            cv.Offset = new Vector(HEADER_ORIGIN_X - ((ContainerVisual)VisualTreeHelper.GetChild(cv, 0)).DescendantBounds.Width / 2, HEADER_ORIGIN_Y);

            return cv;
        }

        /// <summary>
        /// The image is fully decoded at EndInit (OnLoad) to 75 pixels wide. Left justification
        /// places it at bounds.Left. Right and any other value place it at bounds.Width -
        /// bounds.Left - half the image width: with bounds 0..672 and a 75-wide image, that is
        /// 634.5. Its top is the header origin, -24.
        /// </summary>
        private static void ApplyHeaderImage(DrawingContext context, Rect bounds, int pageNo)
        {
            string filename = GetHeaderImage();
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            BitmapImage imageFromFile = new BitmapImage();
            imageFromFile.BeginInit();
            imageFromFile.CacheOption = BitmapCacheOption.OnLoad;
            imageFromFile.CreateOptions = BitmapCreateOptions.None;
			imageFromFile.UriSource = new Uri( Properties.Settings.Default.HeaderImage, UriKind.RelativeOrAbsolute );
            imageFromFile.DecodePixelWidth = HEADERIMAGE_DECODEPIXELWIDTH;
            imageFromFile.EndInit();

            double imageLeft = 0;
            switch (Properties.Settings.Default.HeaderImageJustify)
            {
                case Justification.Right:
                    imageLeft = bounds.Width - bounds.Left - (imageFromFile.Width / 2);
                    break;
                case Justification.Left:
                    imageLeft = bounds.Left;
                    break;
                default:
                    imageLeft = bounds.Width - bounds.Left - (imageFromFile.Width / 2);
                    break;
            }

            double imageTop = HEADER_ORIGIN_Y;
            Rect rr = new Rect(imageLeft, imageTop, imageFromFile.Width, imageFromFile.Height);
            context.DrawImage(imageFromFile, rr);
        }

		/// <summary>
		/// Same placement as ApplyHeaderImage, but using the footer image settings, with the top at
		/// the footer origin Y of 960.
		/// </summary>
		private static void ApplyFooterImage(DrawingContext context, Rect bounds, int pageNo)
		{
			string filename = GetFooterImage();
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}

			BitmapImage imageFromFile = new BitmapImage();
			imageFromFile.BeginInit();
			imageFromFile.CacheOption = BitmapCacheOption.OnLoad;
			imageFromFile.CreateOptions = BitmapCreateOptions.None;
			imageFromFile.UriSource = new Uri( Properties.Settings.Default.FooterImage, UriKind.RelativeOrAbsolute );
			imageFromFile.DecodePixelWidth = FOOTERIMAGE_DECODEPIXELWIDTH;
			imageFromFile.EndInit();

			double imageLeft = 0;
			switch( Properties.Settings.Default.FooterImageJustify )
			{
				case Justification.Right:
					imageLeft = bounds.Width - bounds.Left - ( imageFromFile.Width / 2 );
					break;
				case Justification.Left:
					imageLeft = bounds.Left;
					break;
				default:
					imageLeft = bounds.Width - bounds.Left - ( imageFromFile.Width / 2 );
					break;
			}
            double imageTop = FOOTER_ORIGIN_Y;
			Rect rr = new Rect( imageLeft, imageTop, imageFromFile.Width, imageFromFile.Height );
			context.DrawImage( imageFromFile, rr );
		}

        void AsyncCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // _saveHelper is set only by an asynchronous save, and the button is enabled only
            // while that save's progress group is shown.
            _saveHelper.CancelAsync();
        }

        /// <summary>
        /// Matches the radio buttons to OptionSelection with handleChecked off, so their Checked
        /// handlers do not rebuild the report.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            handleChecked = false;
            rbFromTemplate.IsChecked = (OptionSelection == ReportTypeOption.Two);
            cbReportTemplate.IsEnabled = rbFromTemplate.IsChecked.Value;
            rbFromLayout.IsChecked = (OptionSelection == ReportTypeOption.One);
            handleChecked = true;
        }

        private QMessageBoxResult HasBeenCustomizedHelper()
        {
            return QMessageBox.Show(
                            MIREVEXLocalizer.TranslateString("Report Customizations will be lost. \nChoose OK to continue. Choose Cancel to keep changes.")
                            , MIREVEXLocalizer.TranslateString("Changes will be lost")
                            , QMessageBoxButton.OKCancel
                            , QMessageBoxImage.Warning );
        }

        /// <summary>
        /// Does nothing until a module or panel manager is present. If the report was customized
        /// and the user cancels, the removed item is put back with handleSelection off; the nested
        /// SelectionChanged then skips regeneration and sets the flag back at its end. Otherwise
        /// the report is rebuilt under a wait cursor and the customized mark is cleared.
        /// </summary>
        private void SelectionChangedHelper(object sender, SelectionChangedEventArgs e)
        {
            if (_module != null || _pm != null)
            {
                if (handleSelection)
                {
                    if( HasBeenCustomized &&  ( QMessageBoxResult.Cancel == HasBeenCustomizedHelper() ) )
                    {
                        ComboBox cb = sender as ComboBox;
                        handleSelection = false;
                        cb.SelectedItem = e.RemovedItems[0];
                        return;
                    }
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        GenerateReport( _pm );
                    }
                    HasBeenCustomized = false;
                }
                
                // Re-arms handling after each event, so a cleared flag suppresses only one
                // SelectionChanged.
                handleSelection = true;
            }
        }

        private void cbReportTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early when the box shows the empty string.
            if (cbReportTemplate.SelectionBoxItem == string.Empty)
            {
                return;
            }

            // Remembers the choice so fromTemplate_Checked can restore it after a trip through
            // layout mode.
            LastSelectedReportType = (ReportTypeSelection)cbReportTemplate.SelectedValue;
            SelectionChangedHelper(sender, e);
        }

        private void cbReportStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbReportStyle.SelectionBoxItem == string.Empty)
            {
                return;
            }
            SelectionChangedHelper(sender, e);
        }

        /// <summary>
        /// On cancel, this button is unchecked and the layout button is checked with handleChecked
        /// off, so its handler skips work and re-arms the flag. Otherwise the handler switches to
        /// template mode, restores the last template and rebuilds. When customized, handleSelection
        /// is cleared so the template reset does not prompt or rebuild a second time. Subscribers
        /// are told of the new mode before the rebuild.
        /// </summary>
        private void fromTemplate_Checked(object sender, RoutedEventArgs e)
        {
            if (_module != null || _pm != null)
            {
                if (handleChecked)
                {
                    if (HasBeenCustomized && (QMessageBoxResult.Cancel == HasBeenCustomizedHelper()))
                    {
                        (sender as RadioButton).IsChecked = false;
                        handleChecked = false;
                        rbFromLayout.IsChecked = true;
                        return;
                    }

                    using (new OverrideCursor(Cursors.Wait))
                    {
                        OptionSelection = ReportTypeOption.Two;

                        if (HasBeenCustomized)
                        {
                            handleSelection = false;
                        }
                        cbReportTemplate.SelectedValue = LastSelectedReportType;
                        cbReportTemplate.IsEnabled = true;

                        if (SetDataViewMode != null)
                        {
                            SetDataViewMode(OptionSelection, null);
                        }

                        GenerateReport( _pm );
                        HasBeenCustomized = false;
                    }
                }
                handleChecked = true;
            }
        }

        /// <summary>
        /// Mirror of fromTemplate_Checked for layout mode. On cancel it re-checks the template
        /// button, and on proceeding it resets the template to SessionReportDefault before
        /// rebuilding.
        /// </summary>
        private void fromLayout_Checked(object sender, RoutedEventArgs e)
        {
            if (_module != null || _pm != null)
            {
                if (handleChecked)
                {
                    if (HasBeenCustomized && (QMessageBoxResult.Cancel == HasBeenCustomizedHelper()))
                    {
                        (sender as RadioButton).IsChecked = false;
                        handleChecked = false;
                        rbFromTemplate.IsChecked = true;
                        return;
                    }

                    using (new OverrideCursor(Cursors.Wait))
                    {
                        OptionSelection = ReportTypeOption.One;

                        if (HasBeenCustomized)
                        {
                            handleSelection = false;
                        }
                        cbReportTemplate.SelectedValue = ReportTypeSelection.SessionReportDefault;

                        if (SetDataViewMode != null)
                        {
                            SetDataViewMode(OptionSelection, null);
                        }

                        GenerateReport( _pm );
                        HasBeenCustomized = false;
                    }
                }
                handleChecked = true;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both indexes are stored as strings; the constructor reads the style index back with
            // Convert.ToInt32.
            Properties.Settings.Default.LastSelectedReportStyleIndex = cbReportStyle.SelectedIndex.ToString();
            Properties.Settings.Default.LastSelectedReportTemplateIndex = cbReportTemplate.SelectedIndex.ToString();
        }

		/// <summary>
		/// Each CanExecute handler here marks its command as always available and handles the
		/// query.
		/// </summary>
		private void CanExecuteOpen( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = true;
			e.Handled = true;
		}

		private void CanExecuteClose( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = true;
			e.Handled = true;
		}

		private void CanExecutePrint( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = true;
			e.Handled = true;
		}

		private void CanExecuteSaveAs( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = true;
			e.Handled = true;
		}

        private void CanExecuteCustomize(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void CanExecuteUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void CanExecuteRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

		/// <summary>
		/// Starts loading linked document.
		/// </summary>
		/// <param name="sender">Navigator object.</param>
		/// <param name="e">RoutedEventArgs instance
		/// containing the event data. Expected to be Uri instance.
		/// </param>
        private void OnClickHyperlink(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent.OwnerType == typeof(Hyperlink))
            {
                e.Handled = true;
                mainFrame.Navigate(((RequestNavigateEventArgs)e).Uri);
            }
        }

		/// <summary>
		/// Shows the grid consisting of frame and close
		/// button once content has loaded.
		/// </summary>
		/// <param name="sender">Navigator object.</param>
		/// <param name="e">NavigatedEventArgs instance
		/// containing the event data.</param>
		private void mainFrame_Navigated(object sender, NavigationEventArgs e)
		{
			// The frame grid is shown only when navigation produced content.
			if (e.Content != null)
				frameGrid.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Handles failure to navigate. Shows an error dialog.
		/// </summary>
		/// <param name="sender">Navigator object.</param>
		/// <param name="e">NavigationFailedEventArgs instance
		/// containing the event data.</param>
		private void mainFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
            string message = string.Format("{0}\n\n{1}", MIREVEXLocalizer.TranslateString(e.Exception.Message), MIREVEXLocalizer.TranslateString("Please verify your hyperlink URL. To remove the hyperlink click \"Undo\" on the \"Customize Report Content\" toolbar.\n\n"));
            QMessageBox.Show(message, MIREVEXLocalizer.TranslateString("Hyperlink"));
            // Marking the failure handled stops WPF from rethrowing the navigation exception after
            // the message.
            e.Handled = true;
		}

		private void btnCloseFrame_Click(object sender, RoutedEventArgs e)
		{
			OnCloseFrame();
		}

		/// <summary>
		/// Clears window and hides it.
		/// </summary>
		public void OnCloseFrame()
		{
			// Clearing Source empties the frame before its grid is hidden.
			this.mainFrame.Source = null;
			this.frameGrid.Visibility = Visibility.Hidden;
		}

    }
}
