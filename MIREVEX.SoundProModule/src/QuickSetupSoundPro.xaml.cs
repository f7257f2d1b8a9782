/*
 * Provides the quick-setup panel that reads and sets the meter's clock and lists sound curves on
 * the instrument and on the computer. A one-second timer keeps the system-time label current. Each
 * instrument action opens its own SPComm connection, does its work and closes it. Results are
 * reported through UpdateStatus to a status list that the host passes in through InitQuickSetup.
 * When the control loads, it queries the instrument for curve slots and lists the stored curve
 * files. The same file also holds the colour-scheme dialog, which builds one legend bitmap for
 * each scheme and returns the scheme the user picked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;

using BralaNex.Diagnostics;
using MIREVEX.Controls;
using MIREVEX.Config.Properties;
using Microsoft.Win32;


namespace MIREVEX.SoundProModule
{
    public partial class QuickSetupSoundPro : UserControl
    {
        /// <summary>
        /// Number of sound-curve slots read from the instrument, numbered 1 to 4.
        /// </summary>
        private const int TOTAL_SOUND_CURVES = 4;
        private System.Windows.Threading.DispatcherTimer _dateTimeTimer = new DispatcherTimer();
        /// <summary>
        /// Stays null until InitQuickSetup runs. UpdateStatus writes to this list, so the host must
        /// call InitQuickSetup before the control loads and before any button is used.
        /// </summary>
        private ListBox LISTBOX_Status;
        /// <summary>
        /// These collections are created once and are cleared and refilled on each refresh. Because
        /// they are observable, the bound list views update without rebinding.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<CurveEntry> _curveEntries = new ObservableCollection<CurveEntry>();
        private System.Collections.ObjectModel.ObservableCollection<MIREVEX.BaseModule.FileEntry> _fileEntries = new ObservableCollection<MIREVEX.BaseModule.FileEntry>();

        private string fileSuffix = ".xml";

        public QuickSetupSoundPro()
        {
            InitializeComponent();

            // Calling the handler directly fills the label at once, rather than leaving it blank
            // for the first second.
            this.dateTimeTimer_Tick(this, null);
            this._dateTimeTimer.Tick += new EventHandler(this.dateTimeTimer_Tick);
            this._dateTimeTimer.Interval = new TimeSpan(0, 0, 1);
            this._dateTimeTimer.Start();
        }

        public void InitQuickSetup(ref ListBox LISTBOX_Status)
        {
            this.LISTBOX_Status = LISTBOX_Status;


        }

        private void dateTimeTimer_Tick(object sender, EventArgs e)
        {
            this.LABEL_CurrentSystemTime.Content = DateTime.Now.ToLongDateString() + "\r\n" +
                                              DateTime.Now.ToLongTimeString();
        }

        /// <summary>
        /// Uses the system clock unless "Specific time" is checked. The picker value is rebuilt
        /// from its parts so that milliseconds are dropped. The time is written first, and the date
        /// is written only if the time succeeded. The port is closed before the status is posted.
        /// </summary>
        private void BUTTON_SetDateTime_Click(object sender, RoutedEventArgs e)
        {
            MIREVEX.SoundProModule.Communication.SPComm comm = new Communication.SPComm();
            try
            {

                if (comm.Open())
                {
                    DateTime setTime = DateTime.Now;

                    if (this.RADIOBUTTON_SpecificTime.IsChecked == true)
                    {
                        // Example: a picker value of 14:05:07.250 is sent as 14:05:07.
                        setTime = new DateTime(this.DATETIME_SpecificTime.DateTimeSelected.Year,
                                                this.DATETIME_SpecificTime.DateTimeSelected.Month,
                                                this.DATETIME_SpecificTime.DateTimeSelected.Day,
                                                this.DATETIME_SpecificTime.DateTimeSelected.Hour,
                                                this.DATETIME_SpecificTime.DateTimeSelected.Minute,
                                                this.DATETIME_SpecificTime.DateTimeSelected.Second);


                    }

                    bool success = comm.SetTime(setTime);
                    if (success)
                    {
                        success = comm.SetDate(setTime);
                    }

                    comm.Close();

                    if (success)
                    {
                        this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Success - Set Date-Time"));
                    }
                    else
                    {
                        this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("SetDateTimeError"));
                    }

                }
                else
                {
                    this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed - Check Instrument Connection"));
                }
            }
            catch (Exception ex)
            {
                comm.Close();
                this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("SetDateTimeError"));
                 ExTrace.ShowException(ex);
            }
        }

        /// <summary>
        /// The meter reports date and time separately. The result takes the calendar date from
        /// GetDate and the hour, minute and second from GetTime. Checking "Specific time" fires the
        /// shared Checked handler, which enables the picker that shows the value read.
        /// </summary>
        private void BUTTON_GetDateTime_Click(object sender, RoutedEventArgs e)
        {

            MIREVEX.SoundProModule.Communication.SPComm comm = new Communication.SPComm();

            try
            {
                if (comm.Open())
                {
                    DateTime instrumentTime = comm.GetTime();
                    DateTime instrumentDate = comm.GetDate() as DateTime? ?? DateTime.Today;

                    this.RADIOBUTTON_CurrentSystemTime.IsChecked = false;
                    this.RADIOBUTTON_SpecificTime.IsChecked = true;

                    this.DATETIME_SpecificTime.DateTimeSelected = new DateTime(instrumentDate.Year,
                                                                                instrumentDate.Month,
                                                                                instrumentDate.Day,
                                                                                instrumentTime.Hour,
                                                                                instrumentTime.Minute,
                                                                                instrumentTime.Second);
                    this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Success - Retreived Date-Time"));
                }
                else
                {
                    this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed - Check Instrument Connection"));
                }
            }
            catch (Exception ex)
            {
                this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed - Check Instrument Connection"));
                ExTrace.ShowException(ex);
            }
            comm.Close();
        }

        /// <summary>
        /// Curves are listed only when bit 0 or bit 1 of the feature code is set. Example: code 2
        /// passes, and code 0 posts the message instead. Each slot's label is the serial number
        /// followed by its one-based slot number, and its date is the time of the refresh.
        /// GetSoundCurve is called with the same one-based slot.
        /// </summary>
        private void RefreshSoundCurves()
        {
            MIREVEX.SoundProModule.Communication.SPComm comm = new Communication.SPComm();

            try
            {
                if (comm.Open())
                {
                    int featureCode = comm.GetFeatureCode();

                    bool is3rdOrDefault = (featureCode & 1) == 1;
                    bool isDefaultOrMax = (featureCode & 2) == 2;

                    if (is3rdOrDefault || isDefaultOrMax)
                    {

                        string serialNumber = comm.GetSerialNumber();

                        this._curveEntries.Clear();
                        for (int x = 0; x < TOTAL_SOUND_CURVES; x++)
                        {
                            CurveEntry entry = new CurveEntry();
                            entry.CurveIdentifier = serialNumber + " " + (x + 1);
                            entry.Date = DateTime.Now;
                            this._curveEntries.Add(entry);
                            comm.GetSoundCurve(x + 1);
                        }
                        this.LISTVIEW_SoundCurves.ItemsSource = this._curveEntries;
                    }
                    else
                    {
                        UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("The SoundPro conneted does not have the single or third octave filter option enabled and will not be able to show sound curves."));
                    }


                    comm.Close();
                }
                else
                {
                    this.UpdateStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed - Check Instrument Connection"));
                }
            }
            catch (Exception ex)
            {
                comm.Close();
                ExTrace.ShowException(ex);
            }
        }


        /// <summary>
        /// Runs only when the saved-setups folder setting is non-empty, and that folder is created
        /// if it is missing. The files ending in fileSuffix are then taken from the sound-curves
        /// folder. Each one is listed by its name without extension and its last write time.
        /// </summary>
        private void PopulateComputerSoundCurves()
        {
            List<string> files = new List<string>();
            if (!string.IsNullOrEmpty(MIREVEX.Config.Properties.Settings.Default.GetSavedSetupsFolder()))
            {
                //Check to see if the directory exists and if not, create it
                if (!Directory.Exists(MIREVEX.Config.Properties.Settings.Default.GetSavedSetupsFolder()))
                {
                    Directory.CreateDirectory(MIREVEX.Config.Properties.Settings.Default.GetSavedSetupsFolder());
                }

                files.AddRange(Directory.GetFiles(MIREVEX.Config.Properties.Settings.Default.GetSoundCurvesFolder(), "*" + this.fileSuffix));

                this._fileEntries.Clear();

                foreach (string f in files)
                {
                    MIREVEX.BaseModule.FileEntry fe = new MIREVEX.BaseModule.FileEntry();
                    fe.File = Path.GetFileNameWithoutExtension(f);
                    fe.Date = Directory.GetLastWriteTime(f);

                    this._fileEntries.Add(fe);
                }

                this.LISTVIEW_ComputerArchivedSoundCurves.ItemsSource = this._fileEntries;
            }
            else
            {
                Console.WriteLine("Failed to refresh saved setups: Error getting saved setups folder");
            }
        }




        private void BUTTON_Edit_Click(object sender, RoutedEventArgs e)
        {
            SoundCurveSetup sw = new SoundCurveSetup();
            sw.ShowDialog();
        }


        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-enters itself synchronously
        /// through the Dispatcher. Each message is inserted at index 0, so the newest entry appears
        /// first.
        /// </summary>
        private void UpdateStatus(string message)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)(() => this.UpdateStatus(message + " - " + DateTime.Now.ToLongTimeString()))
                );
                return;
            }

            this.LISTBOX_Status.Items.Insert(0, message + " - " + DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// The instrument query comes first, and the disk listing runs even if that query fails.
        /// Because the collections are cleared first, running again on a later Loaded event does
        /// not duplicate rows.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.RefreshSoundCurves();
            this.PopulateComputerSoundCurves();
        }

        /// <summary>
        /// Both radio buttons share this handler. Checked can fire while InitializeComponent
        /// applies IsChecked="True", before the picker field is assigned, so the null check is
        /// needed. The picker is enabled only while "Current system time" is unchecked.
        /// </summary>
        private void RB_CurrentSystemTime_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DATETIME_SpecificTime != null)
            {
                this.DATETIME_SpecificTime.IsEnabled = this.RADIOBUTTON_CurrentSystemTime.IsChecked == false;
            }
        }
    }


    /// <summary>
    /// Pairs a colour scheme with its legend image for the dialog's list template. SchemeName
    /// returns a localized label, or an empty string for a scheme with no case.
    /// </summary>
    public class SpectralChartPalette
    {
        public COLOR_SCHEME Scheme { get; set; }
        public System.Windows.Media.Imaging.BitmapSource BitmapSource { get; set; }

        public string SchemeName
        {
            get
            {
                string retVal = string.Empty;
                switch (this.Scheme)
                {
                    case COLOR_SCHEME.RAINBOW:
                        retVal = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Rainbow");
                        break;
                    case COLOR_SCHEME.COLOR_PEAKS:
                        retVal = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Color peaks");
                        break;
                    case COLOR_SCHEME.GRAYSCALE:
                        retVal = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Grayscale");
                        break;
                    case COLOR_SCHEME.BLACK_BODY:
                        retVal = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Black body");
                        break;
                    case COLOR_SCHEME.UV:
                        retVal = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("UV");
                        break;
                }

                return retVal;
            }
        }
    }

    public partial class SetSpectralChartColorScheme : Window
    {
        /// <summary>
        /// Setting Owner to the main window is what lets CenterOwner place the dialog. The first
        /// scheme starts selected, so SelectedScheme has a value even if the user changes nothing.
        /// </summary>
        public SetSpectralChartColorScheme()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            LoadPalettes();

            lbSeries.SelectedIndex = 0;
        }

        /// <summary>
        /// Gets or sets the selected color scheme
        /// </summary>
        public COLOR_SCHEME SelectedScheme
        {
            // Falls back to RAINBOW when nothing is selected.
            get
            {
                COLOR_SCHEME retVal = COLOR_SCHEME.RAINBOW;

                SpectralChartPalette palette = lbSeries.SelectedItem as SpectralChartPalette;
                if (palette != null)
                    retVal = palette.Scheme;

                return retVal;
            }
            // Selects the first list item with a matching scheme. If no item matches, the current
            // selection is left unchanged.
            set
            {
                foreach (SpectralChartPalette p in lbSeries.Items)
                {
                    if (p.Scheme == value)
                    {
                        lbSeries.SelectedItem = p;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads color schemes
        /// </summary>
        private void LoadPalettes()
        {
            // Builds one entry for each COLOR_SCHEME value, in the order Enum.GetValues returns
            // them. Each entry's legend bitmap is made from the colour map that SetColorMap
            // produces for that scheme.
            List<SpectralChartPalette> palettes = new List<SpectralChartPalette>();

            Dictionary<int, SpectralChartEntry.ColorStore> colors;
            foreach (COLOR_SCHEME scheme in Enum.GetValues(typeof(COLOR_SCHEME)))
            {
                colors = SpectralChartEntry.SetColorMap(scheme);
                palettes.Add(new SpectralChartPalette { Scheme = scheme, BitmapSource = SpectralChartEntry.MakeLegendBitmapSource(colors) });
            }

            lbSeries.ItemsSource = palettes;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true, so the caller knows to read
            // SelectedScheme.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
