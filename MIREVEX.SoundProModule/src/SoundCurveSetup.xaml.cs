/*
 * Keeps one working weighting curve of 35 band values in _soundCurveData, which the grid edits,
 * the bar chart mirrors and every load, save and send reads or replaces. Curves move between three
 * places: meter slots 1 to 4, reached through SPComm with an open, feature-check, act, close
 * sequence; XML files in the sound curves folder; and the in-memory collection. Selecting a
 * computer file first offers to save pending edits, then reads the file into the collection and
 * rebuilds the chart. Grid edits set _dataIsEdited and redraw the chart, and the flag is checked
 * again on selection change and on unload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using BralaNex.Diagnostics;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Panels;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.SoundProModule.Communication;
using MIREVEX.SoundProModule.Setup;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Interaction logic for SoundCurveSetup.xaml
    /// </summary>
    public partial class SoundCurveSetup : Window
    {
        /// <summary>
        /// Element names of the curve file: a root element holding one SoundCurveData record per
        /// band, each with a Filter text and a numeric Value.
        /// </summary>
        private const string DocumentElement = "DocumentElement";
        private const string SoundCurveDataElement = "SoundCurveData";
        private const string FilterElement = "Filter";
        private const string ValueElement = "Value";
        /// <summary>
        /// Number of meter slots listed in the instrument list; list index i maps to slot i + 1.
        /// </summary>
        private const int TOTAL_SOUND_CURVES = 4;
        /// <summary>
        /// Row labels for the grid and tick labels for the chart; an entry's position is its index
        /// in a curve's value array and its X coordinate on the chart, so there are 35 bands, 0 to
        /// 34.
        /// </summary>
        private static readonly string[] _thirdFilterBands = new string[]
        {
            "12.5",
            "16",
            "20",
            "25",
            "31.5",
            "40",
            "50",
            "63",
            "80",
            "100",
            "125",
            "160",
            "200",
            "250",
            "315",
            "400",
            "500",
            "630",
            "800",
            "1000",
            "1250",
            "1600",
            "2000",
            "2500",
            "3150",
            "4000",
            "5000",
            "6300",
            "8000",
            "10000",
            "12500",
            "16000",
            "20000",
            "#1",
            "#2"
        };

        private string _fileSuffix = ".xml";

        /// <summary>
        /// Shared connection for getting and sending curves; each operation opens it, checks the
        /// feature code and closes it again.
        /// </summary>
        private SPComm _sproComm;
        /// <summary>
        /// The working curve shared by the grid, the chart, file reading and writing, and sending
        /// to the meter.
        /// </summary>
        private ObservableCollection<FilterValue> _soundCurveData = new ObservableCollection<FilterValue>();
        private ObservableCollection<BarChartSegment> _chartData = new ObservableCollection<BarChartSegment>();
        /// <summary>
        /// Placeholder rows for the meter slots, filled by RefreshInstrumentSoundCurves.
        /// </summary>
        private ObservableCollection<CurveEntry> _currentEntry = new ObservableCollection<CurveEntry>();
        private ObservableCollection<FileEntry> _compSoundCurves = new ObservableCollection<FileEntry>();

        /// <summary>
        /// Kept in a field so the selection handler can detach and reattach the same delegate while
        /// it restores the previous selection after an error.
        /// </summary>
        private SelectionChangedEventHandler _LISTVIEW_ComputerSoundCurves_SelectionChanged;

        /// <summary>
        /// Set by a committed grid edit and cleared by a save; while set, changing selection or
        /// unloading asks whether to save.
        /// </summary>
        private bool _dataIsEdited = false;

        public SoundCurveSetup()
        {
            InitializeComponent();

            // Subscribed here rather than in the markup so the handler instance can be held in the
            // field above.
            _LISTVIEW_ComputerSoundCurves_SelectionChanged = new SelectionChangedEventHandler(LISTVIEW_ComputerSoundCurves_SelectionChanged);
            LISTVIEW_ComputerSoundCurves.SelectionChanged += _LISTVIEW_ComputerSoundCurves_SelectionChanged;

            // Fills the grid with 35 zero rows before any file is selected.
            InitBlankCurve();

            _sproComm = new SPComm();

            Microsoft.Research.DynamicDataDisplay.Charts.HorizontalAxis newHAxis = new Microsoft.Research.DynamicDataDisplay.Charts.HorizontalAxis();
            newHAxis.Placement = Microsoft.Research.DynamicDataDisplay.Charts.AxisPlacement.Bottom;
            var newHTitle = new Microsoft.Research.DynamicDataDisplay.HorizontalAxisTitle() { Content = MIREVEXLocalizer.TranslateString("Hz") };

            // Each band label is paired with its array index, so tick i sits under the bar drawn
            // at X = i in UpdateChartData.
            List<AxisFilterBands> modelAxis = new List<AxisFilterBands>();
            for (int i = 0; i < _thirdFilterBands.Length; i++)
            {
                string band = _thirdFilterBands[i];
                modelAxis.Add(new AxisFilterBands { Name = band, Coordinate = i });
            }

            var labelProvider = new GenericLocationalLabelProvider<AxisFilterBands, double>(modelAxis, (item) => item.Name);
            // Band labels are rotated a quarter turn so the long frequency strings fit side by
            // side.
            labelProvider.SetCustomView((li, uiElement) =>
            {
                FrameworkElement element = (FrameworkElement)uiElement;
                element.LayoutTransform = new RotateTransform(-90);
            });
            var ticksProvider = new GenericLocationalTicksProvider<AxisFilterBands, double>(modelAxis, (item) => item.Coordinate);
            newHAxis.LabelProvider = labelProvider;
            newHAxis.TicksProvider = ticksProvider;
            _plotter.MainHorizontalAxis = newHAxis;
            _plotter.Children.Add(newHTitle);

            var newVAxis = new Microsoft.Research.DynamicDataDisplay.Charts.VerticalAxis();
            newVAxis.Placement = AxisPlacement.Left;
            var newVTitle = new Microsoft.Research.DynamicDataDisplay.VerticalAxisTitle() { Content = MIREVEXLocalizer.TranslateString("dB") };
            _plotter.MainVerticalAxis = newVAxis;
            _plotter.Children.Add(newVTitle); 

        }

        /// <summary>
        /// Replaces the working curve with one zero value per band, in band order.
        /// </summary>
        private void InitBlankCurve()
        {
            _soundCurveData.Clear();
            foreach (string band in _thirdFilterBands)
            {
                FilterValue newFilterValue = new FilterValue { Filter = band, Value = 0 };
                _soundCurveData.Add(newFilterValue);
            }
        }

        /// <summary>
        /// Builds one entry per meter slot named from the serial number plus the slot number 1 to 4
        /// and stamped with the current time; no curve data is read here. The feature check passes
        /// when either of the two low bits of the feature code is set. Uses its own SPComm instead
        /// of _sproComm.
        /// </summary>
        private void RefreshInstrumentSoundCurves()
        {
            SPComm comm = new SPComm();
            try
            {
                if (comm.Open())
                {
                    int featureCode = comm.GetFeatureCode();

                    if ((((featureCode & 1) == 1)) ||
                    ((featureCode & 2) == 2))
                    {
                        string serialNumber = comm.GetSerialNumber();

                        _currentEntry.Clear();
                        for (int i = 0; i < TOTAL_SOUND_CURVES; i++)
                        {
                            CurveEntry instEntry = new CurveEntry();
                            instEntry.CurveIdentifier = serialNumber + " " + (i + 1).ToString();
                            instEntry.Date = System.DateTime.Now;
                            _currentEntry.Add(instEntry);
                        }
                        // Rebinding on each refresh is harmless because the same collection
                        // instance is reused.
                        LISTVIEW_InstrumentSoundCurves.ItemsSource = _currentEntry;
                    }
                    else
                    {
                        QMessageBox.Show(MIREVEXLocalizer.TranslateString("The SoundPro conneted does not have the single or third octave filter option enabled and will not be able to show sound curves."), 
                            MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                    }

                    // Reached only after a successful open; an exception thrown before it is
                    // closed in the catch.
                    comm.Close();
                }
                else
                {
                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to access instrument"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                }
            }
            catch (Exception ex)
            {
                comm.Close();
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to get sound curve"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                ExTrace.ShowException(ex);
            }
        }

        /// <summary>
        /// Writes curve.Values to meter slot location after the same open and feature-code check as
        /// the other meter operations, and reports success or failure in a message box.
        /// </summary>
        private void SendSoundCurve(SPSoundCurve curve, int location)
        {
            try
            {
                if (_sproComm.Open())
                {
                    int featureCode = _sproComm.GetFeatureCode();

                    if ((((featureCode & 1) == 1)) ||
                    ((featureCode & 2) == 2))
                    {
                        if (_sproComm.SetSoundCurve(location, curve.Values))
                        {
                            QMessageBox.Show(MIREVEXLocalizer.TranslateString("Successfully sent sound curve"), MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Information, this);
                        }
                        else
                        {
                            QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to send sound curve"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                        }
                    }
                    else
                    {
                        QMessageBox.Show(MIREVEXLocalizer.TranslateString("The SoundPro conneted does not have the single or third octave filter option enabled and will not be able to show sound curves."), 
                            MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                    }
                    _sproComm.Close();
                }
                else
                {
                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to access instrument"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                }
            }
            catch (Exception ex)
            {
                _sproComm.Close();
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to send sound curve"), MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                ExTrace.ShowException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the computer list from every .xml file in the sound curves folder, showing each
        /// file name without its extension and its last write time. Selection in the list is
        /// cleared by the rebuild, which fires the selection handler.
        /// </summary>
        private void PopulateComputerSoundCurves()
        {
            string folderName = Settings.Default.GetSavedSetupsFolder();
            if (!string.IsNullOrEmpty(folderName))
            {
                // The folder returned by GetSavedSetupsFolder is created when absent; the files
                // are listed from GetSoundCurvesFolder.
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }

                List<string> paths = new List<string>();
                
                paths.AddRange(Directory.GetFiles(Settings.Default.GetSoundCurvesFolder(), "*" + _fileSuffix));

                _compSoundCurves.Clear();
                foreach (string path in paths)
                {
                    FileEntry se = new FileEntry();
                    se.File = Path.GetFileNameWithoutExtension(path);
                    se.Date = Directory.GetLastWriteTime(path);
                    _compSoundCurves.Add(se);
                }
                LISTVIEW_ComputerSoundCurves.ItemsSource = _compSoundCurves;
            }
            else
            {
                Console.WriteLine("Failed to refresh saved setups: Error getting saved setups folder");
            }
        }

        /// <summary>
        /// Turns a curve read from the meter into the working curve and saves it as a new file. The
        /// description, and so the file name, is the translated default unless a serial number is
        /// given, in which case it is serial, short date and slot number joined by spaces.
        /// Precondition: values holds no more entries than _thirdFilterBands, since each index
        /// picks its band label.
        /// </summary>
        private void InsertNewSoundCurve(double[] values, string serialNumber, string location)
        {
            SPSoundCurve curve = new SPSoundCurve();
            curve.Description = MIREVEXLocalizer.TranslateString("New Sound Curve");

            if (serialNumber != "")
            {
                curve.Description = serialNumber + " " + DateTime.Now.ToShortDateString() + " " + location;
            }

            if (values != null)
            {
                // When values is null the curve keeps whatever Values the SPSoundCurve instance
                // starts with.
                curve.Values = values;
            }

            // use the new contents to update the display, after offering to save unsaved edits
            CheckAndSaveIfDirty();
            _soundCurveData.Clear();
            for (int i = 0; i < curve.Values.Length; i++)
            {
                double val = curve.Values[i];
                FilterValue filterValue = new FilterValue { Filter = _thirdFilterBands[i], Value = Convert.ToDouble(val) };
                _soundCurveData.Add(filterValue);
            }
            _dataIsEdited = false;

            // save the contents
            string filename = Path.ChangeExtension(curve.Description, _fileSuffix);
            // Short date strings can contain slashes, which Path.Combine would treat as folder
            // separators; they become dashes.
            filename = filename.Replace("/", "-");
            string folderName = Settings.Default.GetSoundCurvesFolder();
            WriteSoundCurveData(Path.Combine(folderName, filename));
            // Refreshing the list makes the newly written file selectable.
            PopulateComputerSoundCurves();
        }

        /// <summary>
        /// Replaces the working curve with the records in fileName. A SoundCurveData element starts
        /// a record, Filter sets its label and Value completes it and adds it, so records are added
        /// in file order and a Filter must come before its Value.
        /// </summary>
        private void ReadSoundCurveData(string fileName)
        {
            // import XML file into collection
            _soundCurveData.Clear();
            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(fileName);
                // Moves past the XML declaration and consumes the root start tag so the loop only
                // sees records.
                reader.ReadStartElement();

                FilterValue filterValue = null;
                while (reader.Read())
                {
                    // find where we are
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string elementName = reader.Name;

                        if (elementName == SoundCurveDataElement)
                        {
                            filterValue = new FilterValue();
                        }
                        else if (elementName == FilterElement)
                        {
                            // Steps from the element start to its text node, whose Value is the
                            // content.
                            reader.Read();
                            filterValue.Filter = reader.Value;
                        }
                        else if (elementName == ValueElement)
                        {
                            reader.Read();
                            // Parsed with the current culture, matching the ToString used when
                            // writing, so a file reads back only under the same number format. A
                            // Value without a preceding SoundCurveData meets a null record and
                            // throws.
                            filterValue.Value = Convert.ToDouble(reader.Value);
                            _soundCurveData.Add(filterValue);
                            filterValue = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the collection keeps the records read before it, so a partly
                // loaded curve stays on screen.
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to load sound curve") + ": " + ex.Message, MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Serializes the working curve to indented XML in memory, then overwrites fileName with
        /// that text and grants all users access to it. Records are written in collection order, so
        /// band order in the file matches the grid.
        /// </summary>
        private void WriteSoundCurveData(string fileName)
        {
            // build the XML contents
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            StringBuilder sb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(new StringWriterWithEncoding(sb, Encoding.UTF8), settings);
            try
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(DocumentElement);

                foreach (FilterValue filterValue in _soundCurveData)
                {
                    writer.WriteStartElement(SoundCurveDataElement);
                    writer.WriteElementString(FilterElement, filterValue.Filter);
                    writer.WriteElementString(ValueElement, filterValue.Value.ToString());
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to save sound curve data") + ": " + ex.Message, this);
            }
            finally
            {
                // Closing flushes the writer into sb; the text must be complete before sb.ToString
                // below.
                if (writer != null) writer.Close();
            }

            // write the messages
            using (StreamWriter outFile = new StreamWriter(fileName, false))
            {
                outFile.Write(sb.ToString());
            }

            // set the file security
            try
            {
                // Failure to set permissions is ignored; the file stays written.
                DMSFileSecurity.AddFileSecurityAllUsers(fileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds one bar per band from the working curve and fixes the visible area to all bands
        /// and the value range widened by 10 percent. Example: values -10 and 20 give min -10 and
        /// max 20, scaled to -11 and 22, so the area spans X 0 to 35 and Y -11 to 22.
        /// </summary>
        private void UpdateChartData()
        {
            _chartData.Clear();

            double min = double.MaxValue;
            double max = double.MinValue;
            for (int i = 0; i < _soundCurveData.Count; i++)
            {
                FilterValue filtervalue = _soundCurveData[i];
                BarChartSegment newSegment = new BarChartSegment()
                {
                    Origin = 0,
                    X = Convert.ToDouble(i),
                    Y = filtervalue.Value,
                    Name = "Temp",
                    FamilyType = FamilyTypes.Sound.ToString()
                };

                min = Math.Min(min, newSegment.Y);
                max = Math.Max(max, newSegment.Y);

                // A negative value is stored as Origin -10 with Y 10 for an input of -10, so every
                // segment has a non-negative Y and the bar lies between the value and zero.
                if (newSegment.Y < newSegment.Origin)
                {
                    newSegment.Origin = newSegment.Y;
                    newSegment.Y = Math.Abs(newSegment.Y);
                }

                _chartData.Add(newSegment);
            }

            // Update the canvasRect
            min *= 1.1;
            // Scaling by 1.1 widens both ends only when min is negative and max positive; an
            // all-positive curve such as 5 to 20 gives 5.5 to 22, and an all-zero curve gives a
            // range of zero height.
            max *= 1.1;
            GenericChartPlotter<double, double> gplotter = _plotter.GetGenericPlotter();
            gplotter.DataRect = new GenericRect<double, double>(0, min, _thirdFilterBands.Length, max);

            // Force the viewport axis to adjust bounds to our custom data rect
            _plotter.Viewport.Constraints.Clear();
            _plotter.Viewport.Constraints.Add(new BaseModule.FixedXYConstraint() { ConstraintsRect = Microsoft.Research.DynamicDataDisplay.DataRect.Create(0, min, _thirdFilterBands.Length, max) });
        }

        /// <summary>
        /// Saves the working curve under the name shown in the label, which is the file last loaded
        /// by selection, and clears the edited flag. A null label content throws, which the callers
        /// catch.
        /// </summary>
        private void SaveFile()
        {
            string filename = LABEL_SoundCurveIdentifier.Content.ToString();
            string folderName = Settings.Default.GetSoundCurvesFolder();
            string fullFileName = Path.Combine(folderName, Path.ChangeExtension(filename, _fileSuffix));
            WriteSoundCurveData(fullFileName);
            _dataIsEdited = false;
        }

        #region Event Handlers

        #region UI

        private void BUTTON_GetCurve_Click(object sender, RoutedEventArgs e)
        {
            // List index plus one gives the meter slot 1 to 4; with nothing selected SelectedIndex
            // is -1, so the slot becomes 0.
            int location = LISTVIEW_InstrumentSoundCurves.SelectedIndex + 1;
            try
            {
                if (_sproComm.Open())
                {
                    int featureCode = _sproComm.GetFeatureCode();

                    if ((((featureCode & 1) == 1)) ||
                    ((featureCode & 2) == 2))
                    {
                        string serialNumber = _sproComm.GetSerialNumber();
                        double[] values = _sproComm.GetSoundCurve(location);

                        // sound curve extracted, so save it
                        InsertNewSoundCurve(values, serialNumber, location.ToString());
                    }
                    else
                    {
                        QMessageBox.Show(MIREVEXLocalizer.TranslateString("The SoundPro conneted does not have the single or third octave filter option enabled and will not be able to show sound curves."),
                            MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                    }
                    _sproComm.Close();
                }
                else
                {
                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to access instrument"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                }
            }
            catch (Exception ex)
            {
                _sproComm.Close();
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to get sound curve"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                ExTrace.ShowException(ex);
            }
        }

        private void BUTTON_SendCurve_Click(object sender, RoutedEventArgs e)
        {
            // Sending requires a computer curve to be selected; the values sent are the working
            // curve as edited in the grid, not reread from the file.
            if (LISTVIEW_ComputerSoundCurves.SelectedItems.Count == 0)
                return;

            try
            {
                SPSoundCurve curve = new SPSoundCurve();
                double[] values = new double[_soundCurveData.Count];
                int count = 0;

                foreach (FilterValue filterVal in _soundCurveData)
                {
                    values[count] = filterVal.Value;
                    count++;
                }

                curve.Values = values;
                // Slot is taken from the instrument list, so both lists need a selection for the
                // intended target.
                int location = LISTVIEW_InstrumentSoundCurves.SelectedIndex + 1;

                SendSoundCurve(curve, location);
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to send sound curve to instrument") + ": " + ex.Message, MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
            }
        }

        /// <summary>
        /// Writes a zero-filled curve to a fresh file. Names are tried as "New Curve", then "New
        /// Curve_001", "New Curve_002" and so on until one does not exist; the format "_000" pads
        /// the counter to three digits.
        /// </summary>
        private void BUTTON_AddCurve_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsaved grid edits are offered for saving first, as on a selection change,
                // because the blank curve replaces them and then counts as unedited.
                CheckAndSaveIfDirty();
                InitBlankCurve();
                _dataIsEdited = false;

                string folderName = Settings.Default.GetSoundCurvesFolder();
                string filename = MIREVEXLocalizer.TranslateString("New Curve");

                string path = Path.Combine(folderName, Path.ChangeExtension(filename, _fileSuffix));
                int num = 1;
                while (File.Exists(path))
                {
                    path = Path.Combine(folderName, Path.ChangeExtension(filename + num.ToString("_000"), _fileSuffix));
                    num++;
                }

                WriteSoundCurveData(path);
                PopulateComputerSoundCurves();
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to add sound curve") + ": " + ex.Message, MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
            }
        }

        /// <summary>
        /// Deletes the file of the selected computer curve after confirmation. With items but no
        /// selection, SelectedIndex is -1 and the indexer throws, which shows the failure message.
        /// </summary>
        private void BUTTON_RemoveCurve_Click(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_ComputerSoundCurves.Items.Count == 0)
                return;
            
            try
            {
                FileEntry item = _compSoundCurves[LISTVIEW_ComputerSoundCurves.SelectedIndex];
                string file = item.File.ToString();
                string folderName = Settings.Default.GetSoundCurvesFolder();
                string path = Path.Combine(folderName, Path.ChangeExtension(file, _fileSuffix));
                QMessageBoxResult rs = QMessageBox.Show(MIREVEXLocalizer.TranslateString("Delete selected sound curves?"), MIREVEXLocalizer.TranslateString("Sound Curves"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, this);
                if (QMessageBoxResult.Yes == rs)
                {
                    File.Delete(path);
                }
                // The list is rebuilt whether or not the user confirmed.
                PopulateComputerSoundCurves();
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to remove sound curve") + ": " + ex.Message, MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
            }
        }

        private void BUTTON_SaveCurve_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFile();
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to save sound curve") + ": " + ex.Message, MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
            }
        }

        /// <summary>
        /// Writes the working curve under a name from the dialog; the label keeps the earlier name,
        /// so a later Save still targets the previously loaded file.
        /// </summary>
        private void BUTTON_SaveAsCurve_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SoundProSoundCurveSaveAs saveAs = new SoundProSoundCurveSaveAs();
                if (saveAs.ShowDialog() == true)
                {
                    string folderName = Settings.Default.GetSoundCurvesFolder();
                    string path = Path.Combine(folderName, Path.ChangeExtension(saveAs.GetProfileName(), _fileSuffix));
                    WriteSoundCurveData(path);
                    // Cleared before the list rebuild, whose selection change would otherwise offer
                    // to save the edits again under the label's name.
                    _dataIsEdited = false;
                    PopulateComputerSoundCurves();
                }
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to save sound curve") + ": " + ex.Message, MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
            }
        }
        #endregion UI

        /// <summary>
        /// On Yes saves to the label's file name; on No the flag stays set, so the question comes
        /// back at the next selection change or unload, unless a new or fetched curve replaces the
        /// edits first.
        /// </summary>
        private void CheckAndSaveIfDirty()
        {
            if (_dataIsEdited)
            {
                QMessageBoxResult rs = QMessageBox.Show(MIREVEXLocalizer.TranslateString("Save Changes?"), MIREVEXLocalizer.TranslateString("Save"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, this);
                if (rs == QMessageBoxResult.Yes)
                {
                    SaveFile();
                }
            }
        }

        private void LISTVIEW_ComputerSoundCurves_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Must run before ReadSoundCurveData, which clears the working curve, and before
                // the label changes, so edits are saved under the name of the curve they belong
                // to.
                CheckAndSaveIfDirty();

                if (LISTVIEW_ComputerSoundCurves.SelectedItem != null)
                {
                    FileEntry item = (FileEntry)LISTVIEW_ComputerSoundCurves.SelectedItem;

                    string folderName = Settings.Default.GetSoundCurvesFolder();
                    string fullPath = Path.Combine(folderName, Path.ChangeExtension(item.File, _fileSuffix));
                    // Loads by file name rebuilt from the list entry plus the .xml suffix, the
                    // same rule used by saving and removing.
                    ReadSoundCurveData(fullPath);

                    LABEL_SoundCurveIdentifier.Content = ((FileEntry)LISTVIEW_ComputerSoundCurves.SelectedItem).File.ToString();
                    BUTTON_SaveCurve.IsEnabled = true;
                    BUTTON_RemoveCurve.IsEnabled = true;

                    UpdateChartData();
                }
                else
                {
                    // With nothing selected, as after a list rebuild, the grid falls back to zero
                    // rows; the chart is not redrawn here.
                    InitBlankCurve();
                }
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to handle sound curve selection") + ": " + ex.Message, MIREVEXLocalizer.TranslateString("Sound Curve"), QMessageBoxButton.OK, QMessageBoxImage.Error, this);
                // The previous selection (none if there was none) is restored with the handler
                // detached so that restoring it does not run this handler again.
                LISTVIEW_ComputerSoundCurves.SelectionChanged -= _LISTVIEW_ComputerSoundCurves_SelectionChanged;
                LISTVIEW_ComputerSoundCurves.SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                LISTVIEW_ComputerSoundCurves.SelectionChanged += _LISTVIEW_ComputerSoundCurves_SelectionChanged;
                e.Handled = true;
            }
        }

        /// <summary>
        /// One grid row: a band label and its dB value. It raises no change notifications, which is
        /// why edits trigger a manual chart rebuild.
        /// </summary>
        private class FilterValue
        {
            public string Filter { get; set; }
            public double Value { get; set; }

            public override string ToString()
            {
                return string.Format("{0} -> {1}", Filter, Value);
            }
        }

        /// <summary>
        /// Save and Remove act on computer files, so they are disabled while a meter slot is
        /// selected and enabled again when that selection clears.
        /// </summary>
        private void LISTVIEW_InstrumentSoundCurves_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LISTVIEW_InstrumentSoundCurves.SelectedItems.Count > 0)
            {
                BUTTON_SaveCurve.IsEnabled = false;
                BUTTON_RemoveCurve.IsEnabled = false;
            }
            else
            {
                BUTTON_SaveCurve.IsEnabled = true;
                BUTTON_RemoveCurve.IsEnabled = true;
            }
        }

        /// <summary>
        /// The chart is bound once the plotter exists; later changes reach it through the
        /// observable _chartData.
        /// </summary>
        private void _plotter_Loaded(object sender, RoutedEventArgs e)
        {
            chart.ItemsSource = _chartData;
        }

        private bool _isManualEditCommit = false;
        /// <summary>
        /// Guard flag: CommitEdit raises CellEditEnding again, and the flag stops that nested call
        /// from committing and redrawing a second time.
        /// </summary>
        private void selectedCurveDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!_isManualEditCommit
                && e.EditAction == DataGridEditAction.Commit)
            {
                _isManualEditCommit = true;
                _dataIsEdited = true;
                // Committing the whole row writes the typed text into FilterValue.Value before
                // UpdateChartData reads it; during CellEditEnding the value is not yet in the
                // item.
                selectedCurveDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                UpdateChartData();
                _isManualEditCommit = false;
            }
        }

        /// <summary>
        /// Order matters: the file list and meter slots are filled, the grid is bound and its edit
        /// handler attached, and then selecting the first file fires the selection handler that
        /// loads it into the grid and chart.
        /// </summary>
        private void _SoundCurveSetup_Loaded(object sender, RoutedEventArgs e)
        {
            PopulateComputerSoundCurves();

            RefreshInstrumentSoundCurves();
            selectedCurveDataGrid.ItemsSource = _soundCurveData;
            selectedCurveDataGrid.CellEditEnding += selectedCurveDataGrid_CellEditEnding;
            if (LISTVIEW_ComputerSoundCurves.SelectedIndex == -1)
            {
                LISTVIEW_ComputerSoundCurves.SelectedIndex = 0;
            }
        }

        private void _SoundCurveSetup_Unloaded(object sender, RoutedEventArgs e)
        {
            // Last chance to save pending grid edits before the window goes away.
            CheckAndSaveIfDirty();
        }

        /// <summary>
        /// One chart tick: the band label and its X coordinate, which equals the band's index.
        /// </summary>
        private class AxisFilterBands
        {
            public string Name { get; set; }

            public double Coordinate { get; set; }
        }

        #endregion
    }
}
