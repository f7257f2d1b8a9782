using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;


using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.ExportManager;
using MIREVEX.ReportDefinition;

namespace MIREVEX.BaseModule
{
	/// <remarks>The signature for the function used in notifying of a change to a panel's underlying data.</remarks>
	public delegate void PanelOnDataChangedCallback(PanelInformation panel, string whatChanged);

    /// <summary>
    /// This classes provides information about a given analysis panel.
    /// </summary>
    public class PanelInformation
    {

        /// <summary>
        /// The <see cref="MIREVEX.BaseDAL.Selection"/> currently associated with this panel.
        /// </summary>
        public Selection Selection;
		/// <summary>
		/// Gets or sets the editor state.
		/// </summary>
		/// <value>The editor state.</value>
		public PanelEditorState EditorState = new PanelEditorState();
        /// <summary>
        /// The <see cref="MIREVEX.BaseModule.PanelStorageCollection"/> currently associated with this panel.
        /// </summary>
        public PanelStorageCollection Storage;
        /// <summary>
        /// The <see cref="WorkingPanel"/> is the panel created by the <see cref="BasePanelCreator"/>. This panel is the one that will be returned from the <see cref="BasePanelCreator"/>.
        /// </summary>
        public UserControl WorkingPanel;
		private string _title = string.Empty;
		/// <remarks>A delegate to trigger if the data underlying this panel changes.</remarks>
		public event PanelOnDataChangedCallback OnDataChanged;

        private BitmapImage _image;
		private BasePanelCreator _panelCreator;
        private BaseModuleDAL _dal;
        
        /// <summary>
        /// Constructor for the <see cref="PanelInformation"/> class.
        /// </summary>
        /// <param name="bpc">The <see cref="BasePanelCreator"/> responsible for creating this <see cref="PanelInformation"/>.</param>
        public PanelInformation(BasePanelCreator bpc)
        {
            _panelCreator = bpc;
        }

        /// <summary>
        /// Second constructor for the <see cref="PanelInformation"/> class, which uses a reference of another <see cref="PanelInformation"/> object to fill its parameters.
        /// </summary>
		/// <param name="builder">The <see cref="PanelInformation"/> object which will be used to fill in the appropriate parameters.</param>
        /// <param name="dal">The <see cref="BaseModuleDAL"/> to initialize this object with.</param>
        public PanelInformation(PanelInformation builder, BaseModuleDAL dal)
		{
			if(builder != null)
            {
				_panelCreator = builder._panelCreator;
				_dal = dal;
                Selection = builder.Selection;
            }
		}
        /// <summary>
        /// Gets the pre-rendered thumbnail of the panel.
        /// </summary>
        /// <value><see cref="System.Windows.Media.Imaging.BitmapImage"/></value>
        public BitmapImage Image
        {
            get
            {
                lock(this)
                {
                    if(_panelCreator != null && _image == null)
                    {
                        _image = ImageUtils.GetBitmapImage(_panelCreator.IconLocation);
                    }
                    return _image;
                }
            }
        }
        /// <summary>
        /// Gets the descriptive text for this panel.
        /// </summary>
        /// <value>string</value>
		public string PanelDescription
		{
			get
            {
                string strOutput = string.Empty;
				if(_panelCreator != null)
				{
                    strOutput = Localizer.MIREVEXLocalizer.TranslateString(_panelCreator.GetPanelDescription(_dal, Selection));
				}
                return strOutput;
			}
		}
        /// <summary>
        /// Gets the text specified by the <see cref="BasePanelCreator"/>.  This is the same as the <see cref="PanelName"/> call.
        /// </summary>
        /// <value>string</value>
		public string Text
        {
			get { return Localizer.MIREVEXLocalizer.TranslateString(PanelName); }
		}
        /// <summary>
        /// Gets the untranslated text specified by the <see cref="BasePanelCreator"/>.
        /// </summary>
        /// <value>string</value>
		public string PanelName
		{
			get
			{
				string strOutput = string.Empty;
				if(_panelCreator != null)
				{
					strOutput = _panelCreator.GetText(_dal, Selection);
				}
				return strOutput;
			}
		}
        /// <summary>
        /// Gets the product-specific header text for this panel, the working panel can return non-sequitur in the case of a user having changed the 
        /// header manually, the default value if the working panel contains no such implementation is <see cref="Title"/>.
        /// </summary>
        /// <value>string</value>
		public string HeaderText
        {
			get
            {
                string strOutput = null;
				if(WorkingPanel != null)
				{
					var ipc = WorkingPanel as IPanelControl;
					if(ipc != null)
						strOutput = ipc.HeaderText;
				}
                return strOutput ?? _title;
            }
		}
        /// <summary>
        /// Gets the SessionName from the <see cref="MIREVEX.BaseDAL.Selection"/> object contained by the current <see cref="PanelInformation"/> object.
        /// </summary>
        /// <value></value>
		public string SessionName
		{
			get
			{
                string strOutput = Selection.Name;
                if(_dal != null)
                {
                    strOutput = Selection.IsSession ? _dal.GetSessionName(Selection.ID) : _dal.GetStudyName(Selection.ID);
                }
                return strOutput;
			}
		}
        /// <summary>
        /// Gets the string that this panel returns, from <see cref="BasePanelCreator.GetText"/>.
        /// </summary>
        /// <value></value>
		public string Title
        {
			get { return _title; }
		}
        /// <summary>
        /// Returns the <see cref="BaseModuleDAL"/> associated with this panel.
        /// </summary>
        /// <value></value>
		public BaseModuleDAL ModuleDAL
		{
			get { return _dal; }
			set { _dal = value; }
		}
        /// <summary>
        /// Returns a copy of this <see cref="PanelInformation"/> object.
        /// </summary>
        /// <param name="sel"></param>
        /// <returns></returns>
		public PanelInformation Copy(Selection sel)
        {
            PanelInformation newInfo = new PanelInformation(_panelCreator);
            newInfo.Selection = (sel != null) ? sel : Selection;
            newInfo.Selection.FileName = Selection.FileName;
            return newInfo;
        }
        /// <summary>
        /// Adds this panel to the parent frame, this method snoops for the parent frame in the visual tree of the parent module, it will 
        /// return with an exception if it can not locate the parent frame.
        /// </summary>
		public void AddPanel()
		{
			//set the title before adding the panel, so that if it is going to need it it is available
			if(_panelCreator != null)
			{
				_title = Localizer.MIREVEXLocalizer.TranslateString(_panelCreator.GetText(_dal, Selection));
				_panelCreator.AddPanel(this);
			}
		}
        /// <summary>
        /// Refreshes a panel using the <see cref="BasePanelCreator.RefreshPanel"/> method.
        /// </summary>
        /// <param name="refreshMode"></param>
        /// <returns></returns>
		public bool RefreshPanel(RefreshPanelMode refreshMode)
		{
			bool success = false;
			if(_panelCreator != null)
			{
				success = _panelCreator.RefreshPanel(this, refreshMode);
			}
			return success;
		}
        /// <summary>
        /// Calls <see cref="BasePanelCreator.CleanupPanel"/> for working panel cleanup.
        /// </summary>
        public void CleanupPanel()
        {
            if(_panelCreator != null)
            {
                _panelCreator.CleanupPanel(this);
            }
        }
		/// <summary>
		/// Extracts the template.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="isLocalTemplate">if set to <c>true</c> [is local template].</param>
		public void ExtractTemplate(XmlWriter writer, bool isLocalTemplate)
        {
            if(_panelCreator != null)
            {
				_panelCreator.ExtractTemplate(writer, this, isLocalTemplate);
            }
        }
		/// <summary>
		/// Applies the template.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="handler">The handler.</param>
		/// <param name="isLocalTemplate">if set to <c>true</c> [is local template].</param>
		/// <returns></returns>
		public bool ApplyTemplate(XmlElement node, System.ComponentModel.PropertyChangedEventHandler handler, bool isLocalTemplate)
        {
            bool successful = false;
            if(_panelCreator != null)
            {
                if (Storage != null)
                {
                    Storage.PropertyChanged -= handler;
                }
                successful = _panelCreator.ApplyTemplate(node, this, isLocalTemplate);
                if (Storage != null)
                {
                    Storage.PropertyChanged += handler;
                }
            }
            return successful;
        }
		/// <summary>
		/// Creates the report section.
		/// </summary>
		/// <param name="maxWidth">The max width.</param>
		/// <param name="maxHeight">The max height.</param>
		/// <returns></returns>
		public BaseReportSection CreateReportSection(double maxWidth, double maxHeight)
        {
            BaseReportSection section = ALLELINReport.UnknownSection;
            if(_panelCreator != null)
            {
                section = _panelCreator.CreateReportSection(this, maxWidth, maxHeight);
            }
            return section;
        }
		/// <summary>
		/// Creates the export entry.
		/// </summary>
		/// <returns></returns>
		public ExportEntry CreateExportEntry()
        {
            ExportEntry entry = null;
            if(_panelCreator != null)
            {
                entry = _panelCreator.CreateExportEntry(this);
            }
            return entry;
        }
		/// <summary>
		/// Populates the report section.
		/// </summary>
		/// <param name="brs">The brs.</param>
		public void PopulateReportSection(BaseReportSection brs)
        {
            if(_panelCreator != null)
            {
                _panelCreator.PopulateReportSection(brs, _dal, Selection);
            }
        }
        /// <summary>
        /// Deligate method the <see cref="MIREVEX.InterfaceManager.Mediator"/> will invoke in the case of a language change of the main UI.
        /// </summary>
        /// <param name="oldLanguage"></param>
        /// <param name="newLanguage"></param>
		public void HandleLanguageChange(string oldLanguage, string newLanguage)
        {
            _title = Localizer.MIREVEXLocalizer.TranslateString(_panelCreator.GetText(_dal, Selection));
        }
		/// <summary>
		/// Notifies callbacks that this panel's underlying data has changed.
		/// </summary>
		/// <param name="whatChanged">What changed.</param>
		public void NotifyDataChanged(string whatChanged)
		{
			if(OnDataChanged != null)
			{
				List<PanelOnDataChangedCallback> purge  = new List<PanelOnDataChangedCallback>();
				Delegate[] checks = OnDataChanged.GetInvocationList();
				foreach(Delegate del in checks)
				{
					PanelOnDataChangedCallback callback = (PanelOnDataChangedCallback)del;
					try { callback(this, whatChanged); }
					catch { purge.Add(callback); }
				}
				foreach(PanelOnDataChangedCallback callback in purge)
					OnDataChanged -= callback;
			}
		}
    }
}
