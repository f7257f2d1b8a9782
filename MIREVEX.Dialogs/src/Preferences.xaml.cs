/*
 * Preferences window that copies application settings into editable properties and controls, lets
 * the user change them, and writes them back when the user confirms. The constructor builds the
 * date and time format radio buttons, and Window_Loaded loads everything else from
 * Settings.Default before binding the window to itself. The Is*Changed methods compare those
 * working copies with the stored settings so that Window_Closing knows whether to prompt.
 * ValidateAndSaveChanges is reached from OK or from a Yes answer on closing. It validates folders
 * and date/time format strings, writes Settings.Default, saves it, and sends mediator messages so
 * other parts of the program react to changed folders, chart formats and units. The Download
 * Folders tab builds its folder picker only the first time that tab is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using MIREVEX.MasterFileList;
using Infralution.Localization.Wpf;


namespace MIREVEX.Dialogs
{
    public partial class Preferences
    {
        /// <summary>
        /// Fixed sample instant used for every format preview, so the examples on the radio buttons
        /// and in formattedDateTime stay the same while the window is open. From its 8:15:45.123
        /// time part, the 24-hour choice previews as 08:15:45 and the 12-hour choice as 8:15:45
        /// followed by the culture's AM designator.
        /// </summary>
        private static readonly DateTime ExampleDateTime = new DateTime(2012, 10, 31, 8, 15, 45, 123);

        /// <summary>
        /// Flat list of pairs: each even index holds an untranslated label and the next odd index
        /// holds its time format string. This is why the constructor steps by two and reads i and i
        /// + 1. A new entry needs both halves, or the constructor reads past the end.
        /// </summary>
        private readonly string[] _timeStrings = new[] { "12 hour", "%h:mm tt", "24 hour", "HH:mm" };
        /// <summary>
        /// Date formats offered as radio buttons. The stored LogChartDateFormat must equal one of
        /// these exactly for its button to start checked; otherwise none is checked, and the stored
        /// value is kept as long as the user picks nothing.
        /// </summary>
        private readonly string[] _dateStrings = new[] { "yyyy MMM %d", "MMM %d, yyyy", "MM/dd/yyyy", "dd/MM/yyyy", "MM/dd/yy", "dd/MM/yy" };
        /// <summary>
        /// Working copy of the browse folders shown in lvBrowseFolders. It is filled from settings
        /// before its change handler is attached. AreAllBrowseFoldersValid may replace it with a
        /// rebuilt collection, so code must read the field each time rather than keep an older
        /// reference.
        /// </summary>
        private ObservableCollection<string> _browseFolders = new ObservableCollection<string>();
        /// <summary>
        /// Mediator used to announce saved changes to folders and chart formats to the rest of the
        /// program.
        /// </summary>
        private readonly MessageMediator _mediator = MessageMediator.Instance;
        /// <summary>
        /// Caption for browse-folder validation warnings, translated once when the window is
        /// constructed.
        /// </summary>
        private readonly string _errorCaption = MIREVEXLocalizer.TranslateString("Browse Folders Error");
        /// <summary>
        /// Set by any change to _browseFolders after InitBrowseFoldersTab. It makes Window_Closing
        /// prompt and makes ValidateAndSaveChanges validate and store the list. It is cleared only
        /// after the list has been stored.
        /// </summary>
        private bool _isBrowseFoldersCollectionChanged;
        /// <summary>
        /// Folder picker for the Download Folders tab. It stays null until that tab is first
        /// selected, so btnNewDownloadFolder_Click checks it before use.
        /// </summary>
        private QFolderPicker _qfpDownloadFolder;
        /// <summary>
        /// Guards InitDownloadFoldersTabWhenVisible so the picker is created and added to
        /// spQfpPlaceHolder only once.
        /// </summary>
        private bool _downloadFoldersTabInitialized;
        /// <summary>
        /// Storyboard played after a preset from cmbLogChartDateFormats fills the format fields.
        /// </summary>
        private Storyboard _sbFormatsSetFadeInOutAnimation;



        #region dependency properties
        /// <summary>
        /// Each dependency property below holds the window's editable copy of one setting.
        /// Window_Loaded or PopulateLogChartDateFormatControls loads it from Settings.Default, and
        /// the XAML binds to it once DataContext is set. The Is*Changed methods compare it with the
        /// stored value, and ValidateAndSaveChanges writes it back. None registers metadata, so
        /// string ones start as null and bool ones as false until loaded.
        /// </summary>
        public static readonly DependencyProperty CompanyNameProperty =
            DependencyProperty.Register("CompanyName", typeof(string), typeof(Preferences));
        public string CompanyName {
            get { return (string)GetValue(CompanyNameProperty); }
            set { SetValue(CompanyNameProperty, value); }
        }

        public static readonly DependencyProperty CompanyPhoneProperty =
            DependencyProperty.Register("CompanyPhone", typeof(string), typeof(Preferences));
        public string CompanyPhone {
            get { return (string)GetValue(CompanyPhoneProperty); }
            set { SetValue(CompanyPhoneProperty, value); }
        }

        public static readonly DependencyProperty CompanyUrlProperty =
            DependencyProperty.Register("CompanyUrl", typeof(string), typeof(Preferences));
        public string CompanyUrl {
            get { return (string)GetValue(CompanyUrlProperty); }
            set { SetValue(CompanyUrlProperty, value); }
        }

        public static readonly DependencyProperty CompanyAddress1Property =
            DependencyProperty.Register("CompanyAddress1", typeof(string), typeof(Preferences));
        public string CompanyAddress1 {
            get { return (string)GetValue(CompanyAddress1Property); }
            set { SetValue(CompanyAddress1Property, value); }
        }

        public static readonly DependencyProperty CompanyAddress2Property =
            DependencyProperty.Register("CompanyAddress2", typeof(string), typeof(Preferences));
        public string CompanyAddress2 {
            get { return (string)GetValue(CompanyAddress2Property); }
            set { SetValue(CompanyAddress2Property, value); }
        }

        public static readonly DependencyProperty CompanyCityProperty =
            DependencyProperty.Register("CompanyCity", typeof(string), typeof(Preferences));
        public string CompanyCity {
            get { return (string)GetValue(CompanyCityProperty); }
            set { SetValue(CompanyCityProperty, value); }
        }

        public static readonly DependencyProperty CompanyStateProperty =
            DependencyProperty.Register("CompanyState", typeof(string), typeof(Preferences));
        public string CompanyState {
            get { return (string)GetValue(CompanyStateProperty); }
            set { SetValue(CompanyStateProperty, value); }
        }

        public static readonly DependencyProperty CompanyZipProperty =
            DependencyProperty.Register("CompanyZip", typeof(string), typeof(Preferences));
        public string CompanyZip {
            get { return (string)GetValue(CompanyZipProperty); }
            set { SetValue(CompanyZipProperty, value); }
        }

        /// <summary>
        /// Pending download folder. Once the Download Folders tab is opened, it is bound two-way to
        /// the picker, and btnNewDownloadFolder_Click sets it directly. Closing and saving compare
        /// it with MostRecentDownloadFolder, and a save that finds a difference sends
        /// OnDownloadFolderChangedCommand.
        /// </summary>
        public static readonly DependencyProperty DownloadFolderProperty =
            DependencyProperty.Register("DownloadFolder", typeof(string), typeof(Preferences));
        public string DownloadFolder {
            get { return (string)GetValue(DownloadFolderProperty); }
            set { SetValue(DownloadFolderProperty, value); }
        }

        /// <summary>
        /// Loaded from SavedReportsFolderUser and compared in IsReportsChanged. The save path
        /// itself reads txtSavedReportsFolder.Text and checks that the folder exists.
        /// </summary>
        public static readonly DependencyProperty SavedReportsFolderProperty =
            DependencyProperty.Register("SavedReportsFolder", typeof(string), typeof(Preferences));
        public string SavedReportsFolder {
            get { return (string)GetValue(SavedReportsFolderProperty); }
            set { SetValue(SavedReportsFolderProperty, value); }
        }

        /// <summary>
        /// Loaded from ReportTemplatesFolderUser and compared in IsReportsChanged. The save path
        /// reads txtCustomReportTemplatesFolder.Text instead.
        /// </summary>
        public static readonly DependencyProperty CustomReportTemplatesFolderProperty =
            DependencyProperty.Register("CustomReportTemplatesFolder", typeof(string), typeof(Preferences));
        public string CustomReportTemplatesFolder {
            get { return (string)GetValue(CustomReportTemplatesFolderProperty); }
            set { SetValue(CustomReportTemplatesFolderProperty, value); }
        }

        /// <summary>
        /// Miscellaneous flags that ValidateAndSaveChanges writes without any check; IsMiscChanged
        /// compares them for the closing prompt.
        /// </summary>
        public static readonly DependencyProperty TemplateAppliesToAllStudiesProperty =
            DependencyProperty.Register("TemplateAppliesToAllStudies", typeof(bool), typeof(Preferences));
        public bool TemplateAppliesToAllStudies {
            get { return (bool)GetValue(TemplateAppliesToAllStudiesProperty); }
            set { SetValue(TemplateAppliesToAllStudiesProperty, value); }
        }

        public static readonly DependencyProperty SkipSessionDownloadDispatcherProperty =
            DependencyProperty.Register("SkipSessionDownloadDispatcher", typeof(bool), typeof(Preferences));
        public bool SkipSessionDownloadDispatcher {
            get { return (bool)GetValue(SkipSessionDownloadDispatcherProperty); }
            set { SetValue(SkipSessionDownloadDispatcherProperty, value); }
        }

        /// <summary>
        /// Fourteen format strings in total: a major and a minor one for each span from year down
        /// to millisecond. They are loaded from settings and overwritten together by the Set*Format
        /// presets. They are checked by ValidateDateTimeFormat and written by
        /// ProcessAnyLogDateFormatChanges only while rbAdvanced is checked.
        /// </summary>
        public static readonly DependencyProperty LogChartMajorDifferenceInYearFormatProperty =
            DependencyProperty.Register("LogChartMajorDifferenceInYearFormat", typeof(string), typeof(Preferences));
        public string LogChartMajorDifferenceInYearFormat {
            get { return (string)GetValue(LogChartMajorDifferenceInYearFormatProperty); }
            set { SetValue(LogChartMajorDifferenceInYearFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMajorDifferenceInMonthFormatProperty =
            DependencyProperty.Register("LogChartMajorDifferenceInMonthFormat", typeof(string), typeof(Preferences));
        public string LogChartMajorDifferenceInMonthFormat {
            get { return (string)GetValue(LogChartMajorDifferenceInMonthFormatProperty); }
            set { SetValue(LogChartMajorDifferenceInMonthFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMajorDifferenceInDayFormatProperty =
            DependencyProperty.Register("LogChartMajorDifferenceInDayFormat", typeof(string), typeof(Preferences));
        public string LogChartMajorDifferenceInDayFormat {
            get { return (string)GetValue(LogChartMajorDifferenceInDayFormatProperty); }
            set { SetValue(LogChartMajorDifferenceInDayFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMajorDifferenceInHourFormatProperty =
            DependencyProperty.Register("LogChartMajorDifferenceInHourFormat", typeof(string), typeof(Preferences));
        public string LogChartMajorDifferenceInHourFormat {
            get { return (string)GetValue(LogChartMajorDifferenceInHourFormatProperty); }
            set { SetValue(LogChartMajorDifferenceInHourFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMajorDifferenceInMinuteFormatProperty =
            DependencyProperty.Register("LogChartMajorDifferenceInMinuteFormat", typeof(string), typeof(Preferences));
        public string LogChartMajorDifferenceInMinuteFormat {
            get { return (string)GetValue(LogChartMajorDifferenceInMinuteFormatProperty); }
            set { SetValue(LogChartMajorDifferenceInMinuteFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMajorDifferenceInSecondFormatProperty =
            DependencyProperty.Register("LogChartMajorDifferenceInSecondFormat", typeof(string), typeof(Preferences));
        public string LogChartMajorDifferenceInSecondFormat {
            get { return (string)GetValue(LogChartMajorDifferenceInSecondFormatProperty); }
            set { SetValue(LogChartMajorDifferenceInSecondFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMajorDifferenceInMillisecondFormatProperty =
            DependencyProperty.Register("LogChartMajorDifferenceInMillisecondFormat", typeof(string), typeof(Preferences));
        public string LogChartMajorDifferenceInMillisecondFormat {
            get { return (string)GetValue(LogChartMajorDifferenceInMillisecondFormatProperty); }
            set { SetValue(LogChartMajorDifferenceInMillisecondFormatProperty, value); }
        }

        /// <summary>
        /// Minor counterparts of the major formats above. The single-axis presets put the whole
        /// axis label in these and set the major ones to an empty string.
        /// </summary>
        public static readonly DependencyProperty LogChartMinorDifferenceInYearFormatProperty =
            DependencyProperty.Register("LogChartMinorDifferenceInYearFormat", typeof(string), typeof(Preferences));
        public string LogChartMinorDifferenceInYearFormat {
            get { return (string)GetValue(LogChartMinorDifferenceInYearFormatProperty); }
            set { SetValue(LogChartMinorDifferenceInYearFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMinorDifferenceInMonthFormatProperty =
            DependencyProperty.Register("LogChartMinorDifferenceInMonthFormat", typeof(string), typeof(Preferences));
        public string LogChartMinorDifferenceInMonthFormat {
            get { return (string)GetValue(LogChartMinorDifferenceInMonthFormatProperty); }
            set { SetValue(LogChartMinorDifferenceInMonthFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMinorDifferenceInDayFormatProperty =
            DependencyProperty.Register("LogChartMinorDifferenceInDayFormat", typeof(string), typeof(Preferences));
        public string LogChartMinorDifferenceInDayFormat {
            get { return (string)GetValue(LogChartMinorDifferenceInDayFormatProperty); }
            set { SetValue(LogChartMinorDifferenceInDayFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMinorDifferenceInHourFormatProperty =
            DependencyProperty.Register("LogChartMinorDifferenceInHourFormat", typeof(string), typeof(Preferences));
        public string LogChartMinorDifferenceInHourFormat {
            get { return (string)GetValue(LogChartMinorDifferenceInHourFormatProperty); }
            set { SetValue(LogChartMinorDifferenceInHourFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMinorDifferenceInMinuteFormatProperty =
            DependencyProperty.Register("LogChartMinorDifferenceInMinuteFormat", typeof(string), typeof(Preferences));
        public string LogChartMinorDifferenceInMinuteFormat {
            get { return (string)GetValue(LogChartMinorDifferenceInMinuteFormatProperty); }
            set { SetValue(LogChartMinorDifferenceInMinuteFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMinorDifferenceInSecondFormatProperty =
            DependencyProperty.Register("LogChartMinorDifferenceInSecondFormat", typeof(string), typeof(Preferences));
        public string LogChartMinorDifferenceInSecondFormat {
            get { return (string)GetValue(LogChartMinorDifferenceInSecondFormatProperty); }
            set { SetValue(LogChartMinorDifferenceInSecondFormatProperty, value); }
        }

        public static readonly DependencyProperty LogChartMinorDifferenceInMillisecondFormatProperty =
            DependencyProperty.Register("LogChartMinorDifferenceInMillisecondFormat", typeof(string), typeof(Preferences));
        public string LogChartMinorDifferenceInMillisecondFormat {
            get { return (string)GetValue(LogChartMinorDifferenceInMillisecondFormatProperty); }
            set { SetValue(LogChartMinorDifferenceInMillisecondFormatProperty, value); }
        }
        #endregion



        /// <summary>
        /// Chains to the owner constructor with null, which falls back to the application's main
        /// window as owner.
        /// </summary>
        public Preferences()
            : this(null)
        {
        }

        /// <summary>
        /// Builds the time and date format radio buttons and shows the first preview. The other
        /// settings are loaded later in Window_Loaded. InitializeComponent must run first because
        /// the panels used below come from the XAML.
        /// </summary>
        public Preferences(Window owner)
        {
            InitializeComponent();

            Owner = owner;

            // A null owner is replaced with Application.Current.MainWindow so the dialog always
            // gets an owner window here.
            if (owner == null)
                Owner = Application.Current.MainWindow;

            // FindResource throws if the key is missing, so the window's resources must define
            // FormatsSetFadeInOutAnimation.
            _sbFormatsSetFadeInOutAnimation = (Storyboard)FindResource("FormatsSetFadeInOutAnimation");

            // Stored choices, used below to pre-check the matching radio buttons.
            var logChartTimeFormat = Settings.Default.LogChartTimeFormat;
            var logChartDateFormat = Settings.Default.LogChartDateFormat;

            // Steps through the label/format pairs. With four entries this makes two buttons: 12
            // hour with %h:mm tt, and 24 hour with HH:mm.
            for (var i = 0; i < _timeStrings.Length; i += 2)
            {
                // Only the label is translated; the format stays as written because it is a .NET
                // custom format string.
                var label = MIREVEXLocalizer.TranslateString(_timeStrings[i]) + ": ";
                var format = _timeStrings[i + 1];

                // The tag keeps the label and the raw format, so later code reads the format back
                // as tag[1] without parsing the displayed text.
                var rb = new RadioButton { Content = string.Empty, Tag = new[] { label, format } };
                // The button shows seconds although the stored format has none: %h:mm tt becomes
                // %h:mm:ss tt before ExampleDateTime is formatted.
                rb.Content = label + ExampleDateTime.ToString(AddSecondsToTimeString(format));
                // Checked is attached before IsChecked is set, so pre-checking the stored choice
                // already calls rb_Checked. At that point the date panel is still empty, so the
                // call falls back to the stored date format.
                rb.Checked += rb_Checked;
                // Exact, case-sensitive match with the stored format; if nothing matches, no time
                // button starts checked.
                rb.IsChecked = (logChartTimeFormat == format);
                timeFormats.Children.Add(rb);
            }

            foreach (var format in _dateStrings)
            {
                // Date buttons carry an empty label in the tag; only tag[1], the format, is ever
                // read.
                var rb = new RadioButton { Content = string.Empty, Tag = new[] { string.Empty, format } };
                rb.Content = ExampleDateTime.ToString(format);
                // Here IsChecked is set before the handler is attached, so pre-checking raises no
                // preview update; the explicit call after the loop covers that.
                rb.IsChecked = (logChartDateFormat == format);
                rb.Checked += rb_Checked;
                dateFormats.Children.Add(rb);
            }

            // The null arguments are harmless because rb_Checked never reads its parameters and
            // rescans both panels itself.
            rb_Checked(null, null); // Initial showing of the date/time example string.
        }



        /// <summary>
        /// Maps stored integer unit codes to radio buttons. For temperature, code 1 checks
        /// Centigrade and any other value checks Fahrenheit. For dust, PID/PPM and PID/PPB, code 0
        /// checks the first option and any other value checks the second. IsUnitsChanged and
        /// ProcessAnyUnitChanges apply the reverse mapping.
        /// </summary>
        private void PopulateUnitControls()
        {
            if (Settings.Default.DMSTemperatureUnits == 1)
            {
                rbTemperatureUnitsCentigrade.IsChecked = true;
            }
            else
            {
                rbTemperatureUnitsFarenheit.IsChecked = true;
            }

            if (Settings.Default.DMSDustUnits == 0)
            {
                rbDustUnitsMgM3.IsChecked = true;
            }
            else
            {
                rbDustUnitsUgM3.IsChecked = true;
            }

            if (Settings.Default.DMSPIDPPMUnits == 0)
            {
                rbPIDPPMUnitsPPM.IsChecked = true;
            }
            else
            {
                rbPIDPPMUnitsPID.IsChecked = true;
            }

            if (Settings.Default.DMSPIDPPBUnits == 0)
            {
                rbPIDPPBUnitsPPB.IsChecked = true;
            }
            else
            {
                rbPIDPPBUnitsPID.IsChecked = true;
            }
        }

        /// <summary>
        /// Reads the unit radio buttons back into codes and writes each code that differs from its
        /// setting. It collects one name per changed unit and sends all of them in a single
        /// UnitsChangedCommand, but only if at least one changed. Saving Settings.Default is left
        /// to the caller.
        /// </summary>
        private void ProcessAnyUnitChanges()
        {
            var unitsThatChanged = new List<string>();

            // Temperature is written as 1 or 2 only. A stored code such as 0, shown as Fahrenheit,
            // is therefore rewritten to 2 and counted as a change.
            var tempUnits = (rbTemperatureUnitsCentigrade.IsChecked == true) ? 1 : 2;
            if (tempUnits != Settings.Default.DMSTemperatureUnits)
            {
                Settings.Default.DMSTemperatureUnits = tempUnits;
                unitsThatChanged.Add("Temperature");
            }

            var dustUnits = (rbDustUnitsMgM3.IsChecked == true) ? 0 : 1;
            if (dustUnits != Settings.Default.DMSDustUnits)
            {
                Settings.Default.DMSDustUnits = dustUnits;
                unitsThatChanged.Add("Dust");
            }

            // For both PID settings the code is 1 when the PID button is checked and 0 otherwise.
            // This matches PopulateUnitControls, where 0 selects the PPM or PPB button.
            var pidPpmsUnits = (rbPIDPPMUnitsPID.IsChecked == true) ? 1 : 0;
            if (pidPpmsUnits != Settings.Default.DMSPIDPPMUnits)
            {
                Settings.Default.DMSPIDPPMUnits = pidPpmsUnits;
                unitsThatChanged.Add("PID/PPM");
            }

            var pidsPpbsUnits = (rbPIDPPBUnitsPID.IsChecked == true) ? 1 : 0;
            if (pidsPpbsUnits != Settings.Default.DMSPIDPPBUnits)
            {
                Settings.Default.DMSPIDPPBUnits = pidsPpbsUnits;
                unitsThatChanged.Add("PID/PPB");
            }

            // No message is sent when nothing changed.
            if (unitsThatChanged.Count > 0)
            {
                MessageMediator.Instance.SendMessage(new UnitsChangedCommand(unitsThatChanged));
            }
        }

        /// <summary>
        /// Fills the preset combo box and loads the fourteen format properties and the
        /// basic/advanced choice from settings. The first item, tagged NotSpecified, is the resting
        /// selection that cmbLogChartDateFormats_SelectionChanged returns to after every pick.
        /// </summary>
        private void PopulateLogChartDateFormatControls()
        {
            var pleaseSelect = MIREVEXLocalizer.TranslateString("Please select...");
            // Each tag carries the StandardLogChartDateFormats value the selection handler
            // switches on; only the placeholder text is translated.
            var comboBoxItems = new[]
                {
                    new ComboBoxItem { Content = pleaseSelect, IsSelected = true, Tag = StandardLogChartDateFormats.NotSpecified },
                    new ComboBoxItem { Content = "US - Single Axis", Tag = StandardLogChartDateFormats.UsSingle },
                    new ComboBoxItem { Content = "US - Dual Axis", Tag = StandardLogChartDateFormats.UsDual },
                    new ComboBoxItem { Content = "Military - Single Axis", Tag = StandardLogChartDateFormats.MilitarySingle },
                    new ComboBoxItem { Content = "Military - Dual Axis", Tag = StandardLogChartDateFormats.MilitaryDual },
                    new ComboBoxItem { Content = "European - Single Axis", Tag = StandardLogChartDateFormats.EuropeanSingle },
                    new ComboBoxItem { Content = "European - Dual Axis", Tag = StandardLogChartDateFormats.EuropeanDual }
                };
            foreach (var cbi in comboBoxItems)
                cmbLogChartDateFormats.Items.Add(cbi);
            LogChartMajorDifferenceInYearFormat = Settings.Default.LogChartMajorDifferenceInYearFormat;
            LogChartMajorDifferenceInMonthFormat = Settings.Default.LogChartMajorDifferenceInMonthFormat;
            LogChartMajorDifferenceInDayFormat = Settings.Default.LogChartMajorDifferenceInDayFormat;
            LogChartMajorDifferenceInHourFormat = Settings.Default.LogChartMajorDifferenceInHourFormat;
            LogChartMajorDifferenceInMinuteFormat = Settings.Default.LogChartMajorDifferenceInMinuteFormat;
            LogChartMajorDifferenceInSecondFormat = Settings.Default.LogChartMajorDifferenceInSecondFormat;
            LogChartMajorDifferenceInMillisecondFormat = Settings.Default.LogChartMajorDifferenceInMillisecondFormat;
            LogChartMinorDifferenceInYearFormat = Settings.Default.LogChartMinorDifferenceInYearFormat;
            LogChartMinorDifferenceInMonthFormat = Settings.Default.LogChartMinorDifferenceInMonthFormat;
            LogChartMinorDifferenceInDayFormat = Settings.Default.LogChartMinorDifferenceInDayFormat;
            LogChartMinorDifferenceInHourFormat = Settings.Default.LogChartMinorDifferenceInHourFormat;
            LogChartMinorDifferenceInMinuteFormat = Settings.Default.LogChartMinorDifferenceInMinuteFormat;
            LogChartMinorDifferenceInSecondFormat = Settings.Default.LogChartMinorDifferenceInSecondFormat;
            LogChartMinorDifferenceInMillisecondFormat = Settings.Default.LogChartMinorDifferenceInMillisecondFormat;
            // rbBasic gets the opposite value, so exactly one of the two starts checked; a null
            // IsChecked on rbAdvanced counts as not checked.
            rbAdvanced.IsChecked = Settings.Default.AdvanceLogDataChartAxisManagement;
            rbBasic.IsChecked = !(rbAdvanced.IsChecked == true);
        }
        
        /// <summary>
        /// Writes the advanced flag and the checked date and time formats to Settings.Default. In
        /// advanced mode it also writes each differing major and minor format. If anything changed,
        /// it sends one ChartDateTimeFormatChangedCommand. It runs only after
        /// ValidateTheDifferenceInValues succeeds and does not call Save.
        /// </summary>
        private void ProcessAnyLogDateFormatChanges()
        {
            var fireEvent = false;
            var advanceMgtEnabled = (rbAdvanced.IsChecked == true);
            if (advanceMgtEnabled != Settings.Default.AdvanceLogDataChartAxisManagement)
            {
                Settings.Default.AdvanceLogDataChartAxisManagement = advanceMgtEnabled;
                fireEvent = true;
            }
            // Starts from the stored value, so the setting stays unchanged if no date button is
            // checked.
            var logChartDateFormat = Settings.Default.LogChartDateFormat;
            foreach (var child in dateFormats.Children)
            {
                var radio = child as RadioButton;
                if (radio != null && radio.IsChecked == true)
                {
                    var tag = (string[])radio.Tag;
                    var format = tag[1];
                    logChartDateFormat = format;
                    break;
                }
            }
            if (Settings.Default.LogChartDateFormat != logChartDateFormat)
            {
                Settings.Default.LogChartDateFormat = logChartDateFormat;
                fireEvent = true;
            }
            // The same local now tracks the time format. It is reset to the stored time format
            // first, so the setting stays unchanged if no time button is checked.
            logChartDateFormat = Settings.Default.LogChartTimeFormat;
            foreach (var child in timeFormats.Children)
            {
                var radio = child as RadioButton;
                if (radio != null && radio.IsChecked == true)
                {
                    var tag = (string[])radio.Tag;
                    var format = tag[1];
                    logChartDateFormat = format;
                    break;
                }
            }
            if (Settings.Default.LogChartTimeFormat != logChartDateFormat)
            {
                Settings.Default.LogChartTimeFormat = logChartDateFormat;
                fireEvent = true;
            }
            // The fourteen properties are compared and written only in advanced mode; in basic
            // mode their stored values stay as they were.
            if (advanceMgtEnabled)
            {
                if (LogChartMajorDifferenceInYearFormat != Settings.Default.LogChartMajorDifferenceInYearFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMajorDifferenceInYearFormat = LogChartMajorDifferenceInYearFormat;
                }
                if (LogChartMajorDifferenceInMonthFormat != Settings.Default.LogChartMajorDifferenceInMonthFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMajorDifferenceInMonthFormat = LogChartMajorDifferenceInMonthFormat;
                }
                if (LogChartMajorDifferenceInDayFormat != Settings.Default.LogChartMajorDifferenceInDayFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMajorDifferenceInDayFormat = LogChartMajorDifferenceInDayFormat;
                }
                if (LogChartMajorDifferenceInHourFormat != Settings.Default.LogChartMajorDifferenceInHourFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMajorDifferenceInHourFormat = LogChartMajorDifferenceInHourFormat;
                }
                if (LogChartMajorDifferenceInMinuteFormat != Settings.Default.LogChartMajorDifferenceInMinuteFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMajorDifferenceInMinuteFormat = LogChartMajorDifferenceInMinuteFormat;
                }
                if (LogChartMajorDifferenceInSecondFormat != Settings.Default.LogChartMajorDifferenceInSecondFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMajorDifferenceInSecondFormat = LogChartMajorDifferenceInSecondFormat;
                }
                if (LogChartMajorDifferenceInMillisecondFormat != Settings.Default.LogChartMajorDifferenceInMillisecondFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMajorDifferenceInMillisecondFormat = LogChartMajorDifferenceInMillisecondFormat;
                }
                if (LogChartMinorDifferenceInYearFormat != Settings.Default.LogChartMinorDifferenceInYearFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMinorDifferenceInYearFormat = LogChartMinorDifferenceInYearFormat;
                }
                if (LogChartMinorDifferenceInMonthFormat != Settings.Default.LogChartMinorDifferenceInMonthFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMinorDifferenceInMonthFormat = LogChartMinorDifferenceInMonthFormat;
                }
                if (LogChartMinorDifferenceInDayFormat != Settings.Default.LogChartMinorDifferenceInDayFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMinorDifferenceInDayFormat = LogChartMinorDifferenceInDayFormat;
                }
                if (LogChartMinorDifferenceInHourFormat != Settings.Default.LogChartMinorDifferenceInHourFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMinorDifferenceInHourFormat = LogChartMinorDifferenceInHourFormat;
                }
                if (LogChartMinorDifferenceInMinuteFormat != Settings.Default.LogChartMinorDifferenceInMinuteFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMinorDifferenceInMinuteFormat = LogChartMinorDifferenceInMinuteFormat;
                }
                if (LogChartMinorDifferenceInSecondFormat != Settings.Default.LogChartMinorDifferenceInSecondFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMinorDifferenceInSecondFormat = LogChartMinorDifferenceInSecondFormat;
                }
                if (LogChartMinorDifferenceInMillisecondFormat != Settings.Default.LogChartMinorDifferenceInMillisecondFormat)
                {
                    fireEvent = true;
                    Settings.Default.LogChartMinorDifferenceInMillisecondFormat = LogChartMinorDifferenceInMillisecondFormat;
                }
            }

            // One message covers any number of changed values.
            if (fireEvent)
            {
                _mediator.SendMessage(new ChartDateTimeFormatChangedCommand());
            }
        }

        /// <summary>
        /// Runs on every close, including the one that follows setting DialogResult. It prompts
        /// only while an Is*Changed check, the browse-folder flag or the download folder still
        /// differs from the settings, so a close right after a full save passes through silently.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (IsCompanyInfoChanged() || _isBrowseFoldersCollectionChanged || 
                    DownloadFolder != Settings.Default.MostRecentDownloadFolder || 
                    IsReportsChanged() || IsMiscChanged() || 
                    IsLogDataChartFormatChanged() || IsUnitsChanged())
            {
                // Yes saves and closes with a true result unless saving fails, No discards the
                // changes and closes with false, and any other answer keeps the window open.
                var result = QMessageBox.Show(MIREVEXLocalizer.TranslateString("There are pending changes.  Do you wish to update?"),
                                            MIREVEXLocalizer.TranslateString("Updates Pending"),
                                            QMessageBoxButton.YesNoCancel,
                                            QMessageBoxImage.Question, this);
                if (QMessageBoxResult.Yes == result)
                {
                    //Save all updates.
                    //Validate the updated Data Folder setting.
                    if (!ValidateAndSaveChanges())
                    {
                        // A failed save keeps the window open so the user can correct the reported
                        // problem. Sections that were valid have already been written and saved by
                        // then.
                        e.Cancel = true;
                        return;
                    }
                    // Records the true result that the caller of ShowDialog receives.
                    DialogResult = true;
                }
                else if (QMessageBoxResult.No == result)
                {
                    // Closes without writing anything; the working copies are discarded with the
                    // window.
                    DialogResult = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }


        /// <summary>
        /// Loads every setting the constructor did not handle into the properties and controls.
        /// DataContext is set last, so the bindings read values that are already loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the browse-folder list and only then attaches its change handler, so this
            // initial load does not mark the list as changed.
            InitBrowseFoldersTab();

            //Initialize Company Info
            CompanyName = Settings.Default.CompanyName;
            CompanyPhone = Settings.Default.CompanyPhone;
            CompanyUrl = Settings.Default.CompanyURL;
            CompanyAddress1 = Settings.Default.CompanyAddress1;
            CompanyAddress2 = Settings.Default.CompanyAddress2;
            CompanyCity = Settings.Default.CompanyCity;
            CompanyState = Settings.Default.CompanyState;
            CompanyZip = Settings.Default.CompanyZip;

            //Initialize Download Folders
            DownloadFolder = Settings.Default.MostRecentDownloadFolder;

            //Reporting
            SavedReportsFolder = Settings.Default.SavedReportsFolderUser;
            CustomReportTemplatesFolder = Settings.Default.ReportTemplatesFolderUser;

            //Miscellaneous
            TemplateAppliesToAllStudies = Settings.Default.TemplateAppliesToAllStudies;
            SkipSessionDownloadDispatcher = Settings.Default.SkipSessionDownloadDispatcher;

            //Log Chart Date Formats
            PopulateLogChartDateFormatControls();

            //Units
            PopulateUnitControls();

            DataContext = this; //Bind the controls.
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502: Avoid excessive complexity")]
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only if every validation passed. Otherwise it stays open with the
            // warnings already shown, although sections that passed were still written and saved.
            if (ValidateAndSaveChanges())
                DialogResult = true;
        }

        /// <summary>
        /// Builds the Download Folders picker the first time that tab is selected. SelectionChanged
        /// is a routed event, so selections in nested lists and combo boxes also arrive here; the
        /// as-cast turns their items into null, and they are ignored.
        /// </summary>
        private void tcMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var ti = e.AddedItems[0] as TabItem;

                //Show Download Folders tab
                if (ti != null)
                {
                    if (ti == tiDownloadFolders)
                    {
                        if (!_downloadFoldersTabInitialized)
                        {
                            InitDownloadFoldersTabWhenVisible();
                        }
                    }
                }
            }
        }

        void _browseFolders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add or remove marks the list as changed. The flag stays set even if the user
            // later undoes the change by hand.
            _isBrowseFoldersCollectionChanged = true;
        }

        /// <summary>
        /// Adds the typed folder unless the list already has it, comparing in lower case, so Data
        /// and data count as the same entry. The text is not checked for existence here;
        /// AreAllBrowseFoldersValid does that on save.
        /// </summary>
        private void btnAddBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            if (txtBrowseFolder.Text.Length > 0)
            {
                var alreadyAdded = false;
                foreach (string item in lvBrowseFolders.Items)
                {
                    if (item.ToLower() == txtBrowseFolder.Text.ToLower())
                    {
                        alreadyAdded = true;
                        break;
                    }
                }

                if (!alreadyAdded)
                {
                    _browseFolders.Add(txtBrowseFolder.Text);
                    // If the added folder is the default data folder under UserDataRootPath, the
                    // add-default button is disabled so that folder cannot be added a second time.
                    var defaultFolder = Path.Combine(ApplicationAttributes.UserDataRootPath, Settings.Default.DataFolderDefault);
                    if (txtBrowseFolder.Text.ToLower() == defaultFolder.ToLower())
                    {
                        btnAddDefaultBrowseFolder.IsEnabled = false;
                    }
                    // Selects the new last item and clears the text box for the next entry.
                    lvBrowseFolders.SelectedIndex = _browseFolders.Count - 1;
                    txtBrowseFolder.Text = String.Empty;
                }
            }
        }

        /// <summary>
        /// Adds the default data folder without a duplicate check. It depends on the button being
        /// disabled whenever that folder is listed, which InitBrowseFoldersTab and the add and
        /// remove handlers maintain.
        /// </summary>
        private void btnAddDefaultBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            var defaultFolder = Path.Combine(ApplicationAttributes.UserDataRootPath, Settings.Default.DataFolderDefault);
            _browseFolders.Add(defaultFolder);
            btnAddDefaultBrowseFolder.IsEnabled = false;
            lvBrowseFolders.SelectedIndex = _browseFolders.Count - 1;
        }

        /// <summary>
        /// Only fills the text box; the user still presses Add to put the chosen folder in the
        /// list.
        /// </summary>
        private void btnBrowseFoldersBrowse_Click(object sender, RoutedEventArgs e)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog
                                {
                                    Description = MIREVEXLocalizer.TranslateString("Pick a folder:"),
                                    ShowNewFolderButton = true,
                                    RootFolder = Environment.SpecialFolder.MyComputer
                                };
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtBrowseFolder.Text = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Removes the selected folder once IsOkayToDetach agrees, and re-enables the add-default
        /// button if the default folder was removed. Selection moves to the previous item: removing
        /// index 3 selects 2, removing index 0 selects the new first item, and an empty list gets
        /// no selection.
        /// </summary>
        private void btnRemoveBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            var selectedIndex = lvBrowseFolders.SelectedIndex;
            if (selectedIndex >= 0)
            {
                var selectedFolder = (string)lvBrowseFolders.SelectedItem;
                if (IsOkayToDetach(selectedFolder))
                {
                    _browseFolders.Remove(selectedFolder);
                    var defaultFolder = Path.Combine(ApplicationAttributes.UserDataRootPath, Settings.Default.DataFolderDefault);
                    if (selectedFolder.ToLower() == defaultFolder.ToLower())
                    {
                        btnAddDefaultBrowseFolder.IsEnabled = true;
                    }
                    if (lvBrowseFolders.Items.Count > 0)
                    {
                        lvBrowseFolders.SelectedIndex = selectedIndex > 0 ? selectedIndex - 1 : 0;
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1720: Identifier contains type name")]
        private bool IsOkayToDetach(string folder)
        {
            var isOkay = false;
            var caption = MIREVEXLocalizer.TranslateString("Detach Folder Error");
            var mflSingleton = MasterFileListSingleton.Instance;
            var folderToDetach = new DirectoryInfo(folder);
            // Both paths are wrapped in DirectoryInfo so that the comparison below uses FullName
            // for each, ignoring case under the UI culture.
            var downloadFolder = new DirectoryInfo(Settings.Default.MostRecentDownloadFolder);
            if (mflSingleton.IsFolderInUse(folderToDetach.FullName))
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be detached because it or one of its descendent folders contains a file that is currently in use. Please close the file first."), caption, QMessageBoxButton.OK, QMessageBoxImage.Warning);
            }
            else if (String.Compare(folderToDetach.FullName, downloadFolder.FullName, true, CultureManager.UICulture) == 0)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be detached because it is the current Download Folder. Please change the Download Folder setting before detaching this folder."), caption, QMessageBoxButton.OK, QMessageBoxImage.Warning);
            }
            else if (folderToDetach.IsAncestorOf(downloadFolder))
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be detached because the current Download Folder is set to one of its descendants. Please change the Download Folder setting before detaching this folder."), caption, QMessageBoxButton.OK, QMessageBoxImage.Warning);
            }
            else if (QMessageBoxResult.Yes == QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Are you sure you want to detach the '{0}' folder from the Browse Folders list?"), folderToDetach.FullName), MIREVEXLocalizer.TranslateString("Confirm Folder Detach"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, QMessageBoxResult.No))
            {
                isOkay = true;
            }
            // Stays false for every refusal and for any answer other than Yes.
            return isOkay;
        }

        /// <summary>
        /// Remove is enabled whenever the list has items, even with none selected;
        /// btnRemoveBrowseFolder_Click then does nothing because SelectedIndex is -1.
        /// </summary>
        private void lvBrowseFolders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnRemoveBrowseFolder.IsEnabled = lvBrowseFolders.Items.Count > 0;
        }

        /// <summary>
        /// Return adds the typed folder. Any other key enables Add and takes the default-button
        /// role from OK while the box has text, so Enter is not routed to OK while a folder is
        /// being typed. Once the box is empty, the default role goes back to OK.
        /// </summary>
        private void txtBrowseFolder_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (txtBrowseFolder.Text.Length > 0)
                {
                    // The null event args are never read by btnAddBrowseFolder_Click.
                    btnAddBrowseFolder_Click(txtBrowseFolder, null);
                }
            }
            else
            {
                if (txtBrowseFolder.Text.Length > 0)
                {
                    btnAddBrowseFolder.IsEnabled = true;
                    btnOK.IsDefault = false;
                }
                else
                {
                    btnAddBrowseFolder.IsEnabled = false;
                    btnOK.IsDefault = true;
                }
            }
        }

        /// <summary>
        /// Applies the same enabling rule as the non-Return branch of txtBrowseFolder_KeyUp, this
        /// time on caret and selection changes.
        /// </summary>
        private void txtBrowseFolder_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (txtBrowseFolder.Text.Length > 0)
            {
                btnAddBrowseFolder.IsEnabled = true;
                btnOK.IsDefault = false;
            }
            else
            {
                btnAddBrowseFolder.IsEnabled = false;
                btnOK.IsDefault = true;
            }
        }

        /// <summary>
        /// Works as a one-shot action list. Picking a preset overwrites all fourteen format
        /// properties and plays the fade animation, then the selection is reset to the placeholder.
        /// That reset raises this handler again with the NotSpecified item, which matches no case
        /// and plays no animation.
        /// </summary>
        private void cmbLogChartDateFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBoxItem = cmbLogChartDateFormats.SelectedItem as ComboBoxItem;
            if (comboBoxItem != null && comboBoxItem.Tag != null)
            {
                var comboBoxType = (StandardLogChartDateFormats)comboBoxItem.Tag;
                var showSetAnimation = comboBoxType != StandardLogChartDateFormats.NotSpecified;
                switch (comboBoxType)
                {
                    case StandardLogChartDateFormats.UsSingle:
                        SetUsStandardSingleFormat();
                        break;
                    case StandardLogChartDateFormats.UsDual:
                        SetUsStandardDualFormat();
                        break;
                    case StandardLogChartDateFormats.MilitarySingle:
                        SetMilitaryStandardSingleFormat();
                        break;
                    case StandardLogChartDateFormats.MilitaryDual:
                        SetMilitaryStandardDualFormat();
                        break;
                    case StandardLogChartDateFormats.EuropeanSingle:
                        SetEuropeanStandardSingleFormat();
                        break;
                    case StandardLogChartDateFormats.EuropeanDual:
                        SetEuropeanStandardDualFormat();
                        break;
                }
                if (showSetAnimation && _sbFormatsSetFadeInOutAnimation != null)
                {
                    _sbFormatsSetFadeInOutAnimation.Begin(this);
                }
            }
            // Returning to index 0 lets the same preset be picked again later, since reselecting
            // an item that is already selected raises no SelectionChanged.
            cmbLogChartDateFormats.SelectedIndex = 0;
        }





        /// <summary>
        /// Opens NewFolder inside the current DownloadFolder. On a true result it adds the created
        /// folder to the picker if that tab was built, makes it the pending download folder, and
        /// announces the creation at once. A null ShowDialog result counts as false.
        /// </summary>
        private void btnNewDownloadFolder_Click(object sender, RoutedEventArgs e)
        {
            var nf = new NewFolder { CreateInFolder = DownloadFolder };
            var oldVal = nf.ShowDialog() ?? false;
            if (oldVal)
            {
                if (_qfpDownloadFolder != null)
                {
                    _qfpDownloadFolder.UpdateFolderTreeWithNewFolder(nf.CreatedFolder);
                }
                // Only pending here; MostRecentDownloadFolder changes when the dialog saves.
                DownloadFolder = nf.CreatedFolder;
                _mediator.SendMessage(new OnNewFolderCreatedCommand(nf.CreatedFolder));
            }
        }


        /// <summary>
        /// Starts the dialog at the stored folder, not at the text box value, and only writes the
        /// choice into txtSavedReportsFolder; existence is checked on save.
        /// </summary>
        private void btnBrowseSavedReportFolders_Click(object sender, RoutedEventArgs e)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = MIREVEXLocalizer.TranslateString("Pick a folder for saved reports:"),
                ShowNewFolderButton = true,
                SelectedPath = Settings.Default.SavedReportsFolderUser
            };
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtSavedReportsFolder.Text = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Same pattern as the saved-reports browse button, for the custom report templates folder
        /// and its text box.
        /// </summary>
        private void btnBrowseCustomReportTemplateFolders_Click(object sender, RoutedEventArgs e)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = MIREVEXLocalizer.TranslateString("Pick a folder for saved custom report templates:"),
                ShowNewFolderButton = true,
                SelectedPath = Settings.Default.ReportTemplatesFolderUser
            };
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtCustomReportTemplatesFolder.Text = folderDialog.SelectedPath;
            }

        }

        /// <summary>
        /// Rebuilds the combined preview from whichever time and date buttons are checked, falling
        /// back to the stored formats when a panel has none checked. Seconds are added to the time
        /// format, and time and date are joined into one custom format applied to ExampleDateTime.
        /// For example, 24 hour with dd/MM/yy shows 08:15:45 on the first line and two-digit day,
        /// month and year on the second.
        /// </summary>
        private void rb_Checked(object sender, RoutedEventArgs e)
        {
            var selectedTime = Settings.Default.LogChartTimeFormat;
            foreach (var child in timeFormats.Children)
            {
                var radio = child as RadioButton;
                if (radio != null && radio.IsChecked == true)
                {
                    var tag = (string[])radio.Tag;
                    selectedTime = tag[1];
                    selectedTime = AddSecondsToTimeString(selectedTime);
                    break;
                }
            }

            var selectedDate = Settings.Default.LogChartDateFormat;
            foreach (var child in dateFormats.Children)
            {
                var radio = child as RadioButton;
                if (radio != null && radio.IsChecked == true)
                {
                    var tag = (string[])radio.Tag;
                    selectedDate = tag[1];
                    break;
                }
            }

            // CR and LF are not format specifiers, so ToString copies them through as a literal
            // line break.
            var formatted = selectedTime + "\r\n" + selectedDate;
            formattedDateTime.Text = ExampleDateTime.ToString(formatted);
        }

        /// <summary>
        /// useBasic is true when rbAdvanced is checked; in that case basicSelection collapses and
        /// advancedSelection shows, and the reverse otherwise.
        /// </summary>
        private void rb_SelectionChecked(object sender, RoutedEventArgs e)
        {
            var useBasic = (rbAdvanced.IsChecked == true);
            basicSelection.Visibility = useBasic ? Visibility.Collapsed : Visibility.Visible;
            advancedSelection.Visibility = useBasic ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Adds a seconds field to a time format for previews. With a space before tt, %h:mm tt
        /// becomes %h:mm:ss tt, and every such occurrence is replaced. Without one, seconds are
        /// appended at the end, so HH:mm becomes HH:mm:ss.
        /// </summary>
        private static string AddSecondsToTimeString(string currentTimeFormat)
        {
            if (currentTimeFormat.Contains(" tt"))
            {
                currentTimeFormat = currentTimeFormat.Replace(" tt", ":ss tt");
            }
            else
            {
                currentTimeFormat = currentTimeFormat + ":ss";
            }
            return currentTimeFormat;
        }

        /// <summary>
        /// Cleans and checks the browse-folder list before it is stored. It removes empty entries
        /// and drops case-insensitive duplicates, then requires every folder to exist and no folder
        /// to contain another. It stops at the first failure of each kind, shows one warning and
        /// returns false. On success, the possibly rebuilt _browseFolders is what
        /// ValidateAndSaveChanges stores.
        /// </summary>
        private bool AreAllBrowseFoldersValid()
        {
            var allAreValid = true;
            // Repeats the removal because Remove takes out only the first match; the loop ends
            // when no empty entry is left.
            while (_browseFolders.Contains(String.Empty))
            {
                _browseFolders.Remove(String.Empty);
            }
            // An index is marked when any later entry equals it ignoring case, so only the last
            // entry of each duplicate group survives. With A at 0, a at 2 and A at 4, indexes 0
            // and 2 are dropped and index 4 is kept.
            var duplicateIndexes = new List<int>();
            for (var i = 0; i < _browseFolders.Count; i++)
            {
                var current = _browseFolders[i];
                for (var j = i + 1; j < _browseFolders.Count; j++)
                {
                    if (String.Compare(current, _browseFolders[j], true, CultureManager.UICulture) == 0)
                    {
                        duplicateIndexes.Add(i);
                        break;
                    }
                }
            }
            if (duplicateIndexes.Count > 0)
            {
                var newFolders = new List<string>();
                for (var x = 0; x < _browseFolders.Count; x++)
                {
                    if (!duplicateIndexes.Contains(x))
                    {
                        newFolders.Add(_browseFolders[x]);
                    }
                }
                // The rebuilt list replaces the field and becomes the list view's source, so the
                // view shows the cleaned list.
                _browseFolders = new ObservableCollection<string>(newFolders);
                lvBrowseFolders.ItemsSource = _browseFolders;
            }

            foreach (var folder in _browseFolders)
            {
                // Constructing DirectoryInfo can throw for malformed paths, such as ones with
                // invalid characters. That case is reported as not valid rather than as not
                // existing.
                try
                {
                    var dirInfo = new DirectoryInfo(folder);

                    if (!dirInfo.Exists)
                    {
                        allAreValid = false;
                        // Switches to the Browse Folders tab so the user sees the list the warning
                        // refers to.
                        tiBrowseFolders.IsSelected = true;
                        QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' does not exist."), dirInfo.FullName), _errorCaption, QMessageBoxButton.OK, QMessageBoxImage.Warning, this);
                        break;
                    }
                }
                catch (Exception)
                {
                    allAreValid = false;
                    tiBrowseFolders.IsSelected = true;
                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' is not valid."), folder), _errorCaption, QMessageBoxButton.OK, QMessageBoxImage.Warning, this);
                    break;
                }
            }

            //Make sure no folders are children of each other.
            if (allAreValid)
            {
                // Compares every pair once and tests containment in both directions with
                // IsAncestorOf. The first nested pair found is reported, naming the descendant
                // first, and ends the search; the remaining outer passes skip the inner loop
                // because allAreValid is already false.
                for (var idx = 0; idx < _browseFolders.Count; idx++)
                {
                    var folder1 = new DirectoryInfo(_browseFolders[idx]);
                    if (allAreValid)
                    {
                        for (var jdx = idx + 1; jdx < _browseFolders.Count; jdx++)
                        {
                            var folder2 = new DirectoryInfo(_browseFolders[jdx]);

                            if (folder2.IsAncestorOf(folder1))
                            {
                                allAreValid = false;
                                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' is a descendant of the folder '{1}'. Please remove '{0}'."), folder1.FullName, folder2.FullName), _errorCaption, QMessageBoxButton.OK, QMessageBoxImage.Warning);
                                break;
                            }
                            if (folder1.IsAncestorOf(folder2))
                            {
                                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' is a descendant of the folder '{1}'. Please remove '{0}'."), folder2.FullName, folder1.FullName), _errorCaption, QMessageBoxButton.OK, QMessageBoxImage.Warning);
                                allAreValid = false;
                                break;
                            }
                        }
                    }
                }
            }
            return allAreValid;
        }

        /// <summary>
        /// True if any company field differs from its stored setting. String != is an ordinal,
        /// case-sensitive comparison, so a change of letter case alone counts as a change.
        /// </summary>
        private bool IsCompanyInfoChanged()
        {
            var isChanged = (Settings.Default.CompanyName != CompanyName ||
                                Settings.Default.CompanyPhone != CompanyPhone ||
                                Settings.Default.CompanyURL != CompanyUrl ||
                                Settings.Default.CompanyAddress1 != CompanyAddress1 ||
                                Settings.Default.CompanyAddress2 != CompanyAddress2 ||
                                Settings.Default.CompanyCity != CompanyCity ||
                                Settings.Default.CompanyState != CompanyState ||
                                Settings.Default.CompanyZip != CompanyZip);
            return isChanged;
        }

        /// <summary>
        /// Finds the checked date and time formats the same way ProcessAnyLogDateFormatChanges
        /// does, then reports whether they, the advanced flag or any of the fourteen format
        /// properties differ from settings. All fourteen are compared even in basic mode, so a
        /// preset picked there still triggers the closing prompt.
        /// </summary>
        private bool IsLogDataChartFormatChanged()
        {
            var logChartTimeFormat = Settings.Default.LogChartTimeFormat;
            var logChartDateFormat = Settings.Default.LogChartDateFormat;
            foreach (var child in dateFormats.Children)
            {
                var radio = child as RadioButton;
                if (radio != null && radio.IsChecked == true)
                {
                    var tag = (string[])radio.Tag;
                    logChartDateFormat = tag[1];
                    break;
                }
            }
            foreach (var child in timeFormats.Children)
            {
                var radio = child as RadioButton;
                if (radio != null && radio.IsChecked == true)
                {
                    var tag = (string[])radio.Tag;
                    logChartTimeFormat = tag[1];
                    break;
                }
            }


            var isChanged = (Settings.Default.LogChartMajorDifferenceInYearFormat != LogChartMajorDifferenceInYearFormat ||
                              Settings.Default.LogChartMajorDifferenceInMonthFormat != LogChartMajorDifferenceInMonthFormat ||
                              Settings.Default.LogChartMajorDifferenceInDayFormat != LogChartMajorDifferenceInDayFormat ||
                              Settings.Default.LogChartMajorDifferenceInHourFormat != LogChartMajorDifferenceInHourFormat ||
                              Settings.Default.LogChartMajorDifferenceInMinuteFormat != LogChartMajorDifferenceInMinuteFormat ||
                              Settings.Default.LogChartMajorDifferenceInSecondFormat != LogChartMajorDifferenceInSecondFormat ||
                              Settings.Default.LogChartMajorDifferenceInMillisecondFormat != LogChartMajorDifferenceInMillisecondFormat ||
                              Settings.Default.LogChartMinorDifferenceInYearFormat != LogChartMinorDifferenceInYearFormat ||
                              Settings.Default.LogChartMinorDifferenceInMonthFormat != LogChartMinorDifferenceInMonthFormat ||
                              Settings.Default.LogChartMinorDifferenceInDayFormat != LogChartMinorDifferenceInDayFormat ||
                              Settings.Default.LogChartMinorDifferenceInHourFormat != LogChartMinorDifferenceInHourFormat ||
                              Settings.Default.LogChartMinorDifferenceInMinuteFormat != LogChartMinorDifferenceInMinuteFormat ||
                              Settings.Default.LogChartMinorDifferenceInSecondFormat != LogChartMinorDifferenceInSecondFormat ||
                              Settings.Default.LogChartMinorDifferenceInMillisecondFormat != LogChartMinorDifferenceInMillisecondFormat ||
                              Settings.Default.AdvanceLogDataChartAxisManagement != (rbAdvanced.IsChecked == true) ||
                              Settings.Default.LogChartDateFormat != logChartDateFormat ||
                              Settings.Default.LogChartTimeFormat != logChartTimeFormat);
            return isChanged;
        }

        /// <summary>
        /// True if either miscellaneous flag differs from its stored value.
        /// </summary>
        private bool IsMiscChanged()
        {
            var isChanged = (Settings.Default.TemplateAppliesToAllStudies != TemplateAppliesToAllStudies ||
                                Settings.Default.SkipSessionDownloadDispatcher != SkipSessionDownloadDispatcher);
            return isChanged;
        }

        /// <summary>
        /// Compares the folder properties, not the text boxes that ValidateAndSaveChanges reads.
        /// </summary>
        private bool IsReportsChanged()
        {
            var isChanged = (Settings.Default.SavedReportsFolderUser != SavedReportsFolder ||
                                Settings.Default.ReportTemplatesFolderUser != CustomReportTemplatesFolder);
            return isChanged;
        }

        /// <summary>
        /// Repeats the radio-to-code mapping of ProcessAnyUnitChanges without writing anything. The
        /// two must stay in step, or the closing prompt and the save will disagree about whether
        /// units changed.
        /// </summary>
        private bool IsUnitsChanged()
        {
            var tempUnits = (rbTemperatureUnitsCentigrade.IsChecked == true) ? 1 : 2;
            var dustUnits = (rbDustUnitsMgM3.IsChecked == true) ? 0 : 1;
            var pidPpmsUnits = (rbPIDPPMUnitsPID.IsChecked == true) ? 1 : 0;
            var pidsPpbsUnits = (rbPIDPPBUnitsPID.IsChecked == true) ? 1 : 0;
            var isChanged = (tempUnits != Settings.Default.DMSTemperatureUnits ||
                                dustUnits != Settings.Default.DMSDustUnits ||
                                pidPpmsUnits != Settings.Default.DMSPIDPPMUnits ||
                                pidsPpbsUnits != Settings.Default.DMSPIDPPBUnits);
            return isChanged;
        }

        /// <summary>
        /// Loads the stored folders through DataFolders(false) and notes, comparing in lower case,
        /// whether the default data folder is among them. Only then does it attach the change
        /// handler and bind the list view.
        /// </summary>
        private void InitBrowseFoldersTab()
        {
            var hasDefaultAlready = false;
            var defaultFolder = Path.Combine(ApplicationAttributes.UserDataRootPath, Settings.Default.DataFolderDefault);

            foreach (var folder in Settings.Default.DataFolders(false))
            {
                _browseFolders.Add(folder);
                hasDefaultAlready |= (folder.ToLower() == defaultFolder.ToLower());
            }
            btnAddDefaultBrowseFolder.IsEnabled = !hasDefaultAlready;

            // Attached after the fill so the initial load does not set
            // _isBrowseFoldersCollectionChanged.
            _browseFolders.CollectionChanged += _browseFolders_CollectionChanged;
            lvBrowseFolders.ItemsSource = _browseFolders;
        }

        /// <summary>
        /// Creates the download folder picker in code and binds its SelectedFolder two-way to
        /// DownloadFolder, updating on every property change. A click in the tree updates
        /// DownloadFolder at once, and a DownloadFolder set elsewhere, as in
        /// btnNewDownloadFolder_Click, moves the picker.
        /// </summary>
        private void InitDownloadFoldersTabWhenVisible()
        {
            _qfpDownloadFolder = new QFolderPicker
                {
                    Name = "qfpDownloadFolder",
                    Background = Brushes.White,
                    TabIndex = 1400
                };
            var downloadFolderBinding = new Binding
                {
                    Path = new PropertyPath(DownloadFolderProperty),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = this
                };
            _qfpDownloadFolder.SetBinding(QFolderPicker.SelectedFolderProperty, downloadFolderBinding);
            // The picker goes into the placeholder panel from the XAML; the flag below prevents a
            // second picker on later tab selections.
            spQfpPlaceHolder.Children.Add(_qfpDownloadFolder);
            _downloadFoldersTabInitialized = true;
        }

        /// <summary>
        /// Dual-axis presets put a short label in each minor format and a fuller one in the
        /// matching major format. With ExampleDateTime, the minor second format ss 's' yields 45 s
        /// and the minor millisecond format fff 'ms' yields 123 ms; the quoted parts are literal
        /// text.
        /// </summary>
        private void SetUsStandardDualFormat()
        {
            LogChartMinorDifferenceInYearFormat = "yyyy";
            LogChartMajorDifferenceInYearFormat = "yyyy";
            LogChartMinorDifferenceInMonthFormat = "MMM";
            LogChartMajorDifferenceInMonthFormat = "MMMM yyyy";
            // The % makes d a custom day-of-month specifier; a lone d as the whole format would be
            // read as the standard short date pattern.
            LogChartMinorDifferenceInDayFormat = "%d";
            LogChartMajorDifferenceInDayFormat = "%d MMMM yyyy";
            LogChartMinorDifferenceInHourFormat = "%h:mm tt";
            LogChartMajorDifferenceInHourFormat = "%h:mm tt %d MMMM yyyy";
            LogChartMinorDifferenceInMinuteFormat = "%h:mm tt";
            LogChartMajorDifferenceInMinuteFormat = "%h:mm tt %d MMMM yyyy";
            LogChartMinorDifferenceInSecondFormat = "ss 's'";
            LogChartMajorDifferenceInSecondFormat = "%h:mm:ss tt %d MMMM yyyy";
            LogChartMinorDifferenceInMillisecondFormat = "fff 'ms'";
            LogChartMajorDifferenceInMillisecondFormat = "fff 'ms'";
        }

        /// <summary>
        /// Single-axis presets set every major format to an empty string and put the full label in
        /// the minor format. In this preset, from the day span down, the label is two lines, time
        /// above date, joined with CR LF.
        /// </summary>
        private void SetUsStandardSingleFormat()
        {
            LogChartMinorDifferenceInYearFormat = "yyyy";
            LogChartMajorDifferenceInYearFormat = "";
            LogChartMinorDifferenceInMonthFormat = "MMMM yyyy";
            LogChartMajorDifferenceInMonthFormat = "";
            // The concatenated constants form one format string with a line break between the
            // 12-hour time and the date.
            LogChartMinorDifferenceInDayFormat = "%h:mm tt" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInDayFormat = "";
            LogChartMinorDifferenceInHourFormat = "%h:mm tt" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInHourFormat = "";
            LogChartMinorDifferenceInMinuteFormat = "%h:mm tt" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInMinuteFormat = "";
            LogChartMinorDifferenceInSecondFormat = "%h:mm:ss tt" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInSecondFormat = "";
            LogChartMinorDifferenceInMillisecondFormat = "%h:mm:ss.fff tt" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInMillisecondFormat = "";
        }

        /// <summary>
        /// Same layout as the US dual preset, but with 24-hour HH:mm times and no AM/PM designator.
        /// </summary>
        private void SetMilitaryStandardDualFormat()
        {
            LogChartMinorDifferenceInYearFormat = "yyyy";
            LogChartMajorDifferenceInYearFormat = "yyyy";
            LogChartMinorDifferenceInMonthFormat = "MMM";
            LogChartMajorDifferenceInMonthFormat = "MMMM yyyy";
            LogChartMinorDifferenceInDayFormat = "%d";
            LogChartMajorDifferenceInDayFormat = "%d MMMM yyyy";
            LogChartMinorDifferenceInHourFormat = "HH:mm";
            LogChartMajorDifferenceInHourFormat = "HH:mm %d MMMM yyyy";
            LogChartMinorDifferenceInMinuteFormat = "HH:mm";
            LogChartMajorDifferenceInMinuteFormat = "HH:mm %d MMMM yyyy";
            LogChartMinorDifferenceInSecondFormat = "ss 's'";
            LogChartMajorDifferenceInSecondFormat = "HH:mm:ss %d MMMM yyyy";
            LogChartMinorDifferenceInMillisecondFormat = "fff 'ms'";
            LogChartMajorDifferenceInMillisecondFormat = "fff  'ms'";
        }

        /// <summary>
        /// Like the US single preset with 24-hour times, except that the day span shows only the
        /// date on one line.
        /// </summary>
        private void SetMilitaryStandardSingleFormat()
        {
            LogChartMinorDifferenceInYearFormat = "yyyy";
            LogChartMajorDifferenceInYearFormat = "";
            LogChartMinorDifferenceInMonthFormat = "MMMM yyyy";
            LogChartMajorDifferenceInMonthFormat = "";
            LogChartMinorDifferenceInDayFormat = "yyyy MMM dd";
            LogChartMajorDifferenceInDayFormat = "";
            LogChartMinorDifferenceInHourFormat = "HH:mm" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInHourFormat = "";
            LogChartMinorDifferenceInMinuteFormat = "HH:mm" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInMinuteFormat = "";
            LogChartMinorDifferenceInSecondFormat = "HH:mm:ss" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInSecondFormat = "";
            LogChartMinorDifferenceInMillisecondFormat = "HH:mm:ss.fff" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInMillisecondFormat = "";
        }

        /// <summary>
        /// Assigns the same values as SetMilitaryStandardDualFormat apart from the spacing in the
        /// major millisecond format.
        /// </summary>
        private void SetEuropeanStandardDualFormat()
        {
            LogChartMinorDifferenceInYearFormat = "yyyy";
            LogChartMajorDifferenceInYearFormat = "yyyy";
            LogChartMinorDifferenceInMonthFormat = "MMM";
            LogChartMajorDifferenceInMonthFormat = "MMMM yyyy";
            LogChartMinorDifferenceInDayFormat = "%d";
            LogChartMajorDifferenceInDayFormat = "%d MMMM yyyy";
            LogChartMinorDifferenceInHourFormat = "HH:mm";
            LogChartMajorDifferenceInHourFormat = "HH:mm %d MMMM yyyy";
            LogChartMinorDifferenceInMinuteFormat = "HH:mm";
            LogChartMajorDifferenceInMinuteFormat = "HH:mm %d MMMM yyyy";
            LogChartMinorDifferenceInSecondFormat = "ss 's'";
            LogChartMajorDifferenceInSecondFormat = "HH:mm:ss %d MMMM yyyy";
            LogChartMinorDifferenceInMillisecondFormat = "fff 'ms'";
            LogChartMajorDifferenceInMillisecondFormat = "fff 'ms'";
        }

        /// <summary>
        /// Assigns the same values as SetMilitaryStandardSingleFormat.
        /// </summary>
        private void SetEuropeanStandardSingleFormat()
        {
            LogChartMinorDifferenceInYearFormat = "yyyy";
            LogChartMajorDifferenceInYearFormat = "";
            LogChartMinorDifferenceInMonthFormat = "MMMM yyyy";
            LogChartMajorDifferenceInMonthFormat = "";
            LogChartMinorDifferenceInDayFormat = "yyyy MMM dd";
            LogChartMajorDifferenceInDayFormat = "";
            LogChartMinorDifferenceInHourFormat = "HH:mm" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInHourFormat = "";
            LogChartMinorDifferenceInMinuteFormat = "HH:mm" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInMinuteFormat = "";
            LogChartMinorDifferenceInSecondFormat = "HH:mm:ss" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInSecondFormat = "";
            LogChartMinorDifferenceInMillisecondFormat = "HH:mm:ss.fff" + "\r\n" + "yyyy MMM dd";
            LogChartMajorDifferenceInMillisecondFormat = "";
        }

        /// <summary>
        /// Writes every section in turn and returns whether all validations passed. Company info,
        /// the download folder and the miscellaneous flags are written without checks. The browse
        /// folders, report folders and chart formats are written only if valid; each failing
        /// section shows its own warning while later sections still run. Settings.Default.Save runs
        /// at the end whether or not anything failed.
        /// </summary>
        private bool ValidateAndSaveChanges()
        {
            var allSucceeded = true;
            //Save Company Info
            Settings.Default.CompanyName = CompanyName;
            Settings.Default.CompanyPhone = CompanyPhone;
            Settings.Default.CompanyURL = CompanyUrl;
            Settings.Default.CompanyAddress1 = CompanyAddress1;
            Settings.Default.CompanyAddress2 = CompanyAddress2;
            Settings.Default.CompanyCity = CompanyCity;
            Settings.Default.CompanyState = CompanyState;
            Settings.Default.CompanyZip = CompanyZip;

            // Browse folders are validated and stored only when the list was edited in this
            // window.
            if (_isBrowseFoldersCollectionChanged)
            {
                if (AreAllBrowseFoldersValid())
                {
                    // Collects the folders not already among the stored ones, compared by full
                    // path ignoring case. ReloadSessionFinderCommand gets only these newly added
                    // folders, while SetDataFolders receives the whole list.
                    var newFolders = new StringCollection();
                    foreach (var folder in _browseFolders)
                    {
                        var dirInfo = new DirectoryInfo(folder);
                        var isCurrent = false;
                        foreach (var current in Settings.Default.DataFolders(false))
                        {
                            var currentDirInfo = new DirectoryInfo(current);
                            if (String.Compare(dirInfo.FullName, currentDirInfo.FullName, true, CultureManager.UICulture) == 0)
                            {
                                isCurrent = true;
                                break;
                            }
                        }
                        if (!isCurrent)
                        {
                            newFolders.Add(dirInfo.FullName);
                        }
                    }
                    // The whole cleaned list is stored, so removals take effect too. The flag is
                    // then cleared, so a later close does not prompt about folders again.
                    Settings.Default.SetDataFolders(_browseFolders);
                    _isBrowseFoldersCollectionChanged = false;

                    _mediator.SendMessage(new ReloadSessionFinderCommand(newFolders));
                }
                else
                {
                    allSucceeded = false;
                }
            }

            // The stored value is read before it is overwritten so the message can carry both the
            // old and the new folder.
            if (DownloadFolder != Settings.Default.MostRecentDownloadFolder)
            {
                var oldFolder = Settings.Default.MostRecentDownloadFolder;
                Settings.Default.MostRecentDownloadFolder = DownloadFolder;
                _mediator.SendMessage(new OnDownloadFolderChangedCommand(oldFolder, DownloadFolder));
            }

            // The text box, not the SavedReportsFolder property, is the value that is validated
            // and stored. A path that Directory.Exists rejects is reported and left unsaved.
            if (txtSavedReportsFolder.Text != Settings.Default.SavedReportsFolderUser)
            {
                if (!Directory.Exists(txtSavedReportsFolder.Text))
                {
                    allSucceeded = false;
                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Saved Reports folder '{0}' does not exist."), txtSavedReportsFolder.Text),
                                        MIREVEXLocalizer.TranslateString("Saved Reports Folder Error"),
                                        QMessageBoxButton.OK,
                                        QMessageBoxImage.Warning, this);
                }
                else
                {
                    Settings.Default.SetSavedReportsFolder(txtSavedReportsFolder.Text);
                }
            }

            // Same check and store as the saved-reports folder, for the custom report templates
            // text box.
            if (txtCustomReportTemplatesFolder.Text != Settings.Default.ReportTemplatesFolderUser)
            {
                if (!Directory.Exists(txtCustomReportTemplatesFolder.Text))
                {
                    allSucceeded = false;
                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Custom Report Templates folder '{0}' does not exist."), txtCustomReportTemplatesFolder.Text),
                                        MIREVEXLocalizer.TranslateString("Custom Report Templates Folder Error"),
                                        QMessageBoxButton.OK,
                                        QMessageBoxImage.Warning, this);
                }
                else
                {
                    Settings.Default.SetCustomReportTemplatesFolder(txtCustomReportTemplatesFolder.Text);
                }
            }

            Settings.Default.TemplateAppliesToAllStudies = TemplateAppliesToAllStudies;

            Settings.Default.SkipSessionDownloadDispatcher = SkipSessionDownloadDispatcher;

            // When any advanced format is invalid, no chart format change is written. This
            // includes the checked date and time buttons and the basic/advanced flag.
            if (!ValidateTheDifferenceInValues())
            {
                allSucceeded = false;
            }
            else
            {
                // Fire the event if the value changed.
                ProcessAnyLogDateFormatChanges();
            }

            // Do this one last because it remaps the displayed data of opened sessions.
            ProcessAnyUnitChanges();

            // Persists everything written above, including sections that succeeded while others
            // failed.
            Settings.Default.Save();

            return allSucceeded;
        }

        /// <summary>
        /// Checks the fourteen formats only in advanced mode and returns true otherwise. Because
        /// &amp;= always evaluates its right side, unlike &amp;&amp;, every field is checked and
        /// each invalid one shows its own message instead of stopping at the first.
        /// </summary>
        private bool ValidateTheDifferenceInValues()
        {
            // Check the user inputs to verify the logged data timestamp values are in the expected 
            // format.
            var allSucceeded = true;

            //Only need to validate the values if advanced management is enabled.
            var advanceManagement = rbAdvanced.IsChecked == true;
            if (advanceManagement)
            {
                allSucceeded &= ValidateDateTimeFormat("Major Difference In Year Format", LogChartMajorDifferenceInYearFormat);
                allSucceeded &= ValidateDateTimeFormat("Major Difference In Month Format", LogChartMajorDifferenceInMonthFormat);
                allSucceeded &= ValidateDateTimeFormat("Major Difference In Day Format", LogChartMajorDifferenceInDayFormat);
                allSucceeded &= ValidateDateTimeFormat("Major Difference In Hour Format", LogChartMajorDifferenceInHourFormat);
                allSucceeded &= ValidateDateTimeFormat("Major Difference In Minute Format", LogChartMajorDifferenceInMinuteFormat);
                allSucceeded &= ValidateDateTimeFormat("Major Difference In Second Format", LogChartMajorDifferenceInSecondFormat);
                allSucceeded &= ValidateDateTimeFormat("Major Difference In Millisecond Format", LogChartMajorDifferenceInMillisecondFormat);
                allSucceeded &= ValidateDateTimeFormat("Minor Difference In Year Format", LogChartMinorDifferenceInYearFormat);
                allSucceeded &= ValidateDateTimeFormat("Minor Difference In Month Format", LogChartMinorDifferenceInMonthFormat);
                allSucceeded &= ValidateDateTimeFormat("Minor Difference In Day Format", LogChartMinorDifferenceInDayFormat);
                allSucceeded &= ValidateDateTimeFormat("Minor Difference In Hour Format", LogChartMinorDifferenceInHourFormat);
                allSucceeded &= ValidateDateTimeFormat("Minor Difference In Minute Format", LogChartMinorDifferenceInMinuteFormat);
                allSucceeded &= ValidateDateTimeFormat("Minor Difference In Second Format", LogChartMinorDifferenceInSecondFormat);
                allSucceeded &= ValidateDateTimeFormat("Minor Difference In Millisecond Format", LogChartMinorDifferenceInMillisecondFormat);
            }
            return allSucceeded;
        }

        /// <summary>
        /// Tests a format by applying it to the current time. An invalid custom format makes
        /// ToString throw a FormatException, whose message is shown with the field name in the
        /// caption. The formatted text is discarded; only whether formatting succeeds matters.
        /// </summary>
        private bool ValidateDateTimeFormat(string field, string format)
        {
            var isValid = false;
            try
            {
                DateTime.Now.ToString(format);
                isValid = true;
            }
            catch (Exception ex)
            {
                QMessageBox.Show(ex.Message, MIREVEXLocalizer.TranslateString("Field") + ": '" + field + "'", this);
            }
            return isValid;
        }
    }
}
