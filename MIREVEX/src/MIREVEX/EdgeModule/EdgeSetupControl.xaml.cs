/*
 * The Edge module's setup view: the dock tree, the download panel (which it initializes with the tree, its status
 * list and its own create-module event) and the setup of the instruments' three meters (integration threshold,
 * exchange rate, criterion level, upper limit level). Read Setup fetches the setup of the first checked
 * instrument, Send Setup sends the one shown to every checked instrument, Update Firmware opens the dock
 * updater. Profiles are XML files in the saved setups' Edge folder: the profile header and one element per meter.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using BralaNex.Diagnostics;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.EdgeModule.Communication;
using MIREVEX.EdgeParserObjects;
using MIREVEX.Localizer;

namespace MIREVEX.EdgeModule
{
    public partial class EdgeSetupControl : UserControl, ISetupInfo
    {
        /// <summary>
        /// Written as the version in each saved profile's header and returned by ProfileVersion.
        /// </summary>
        public const int EdgeConfigProfileVersion = 1;
        private const string ProfileElementName = "EdgeProfile";
        private const string MeterElementName = "Meter";
        /// <summary>
        /// These names are both the translated column titles and the XML attribute names of a Meter
        /// element. Index 0 is the integration threshold, 1 the exchange rate, 2 the criterion
        /// level and 3 the upper limit level, matching the columns of _meterFields.
        /// </summary>
        private static readonly string[] MeterFieldNames = { "IntegrationThreshold", "ExchangeRate", "CriterionLevel", "UpperLimitLevel" };

        public event CreateModuleCallback OnCreateModule;

        /// <summary>
        /// The single setup object: Meters reads its three meters, ShowSetup and StoreSetup copy
        /// values between them and the text boxes, and Read Setup and Send Setup move it through
        /// temporary files.
        /// </summary>
        private readonly EGSetupFile _setup = new EGSetupFile();
        /// <summary>
        /// Indexed [meter, field], three meters by four fields, with the field index following
        /// MeterFieldNames.
        /// </summary>
        private readonly TextBox[,] _meterFields = new TextBox[3, 4];

        public EdgeSetupControl(EdgeDownloadPanel downloadPanel)
        {
            InitializeComponent();

            // An empty corner cell comes before the four titles; after that, each meter row adds
            // its label and four boxes, so every row has five cells.
            GRID_Meters.Children.Add(new TextBlock());
            foreach (string name in MeterFieldNames)
            {
                GRID_Meters.Children.Add(new TextBlock { Text = MIREVEXLocalizer.TranslateString(name), TextWrapping = TextWrapping.Wrap });
            }
            for (int meter = 0; meter < 3; meter++)
            {
                GRID_Meters.Children.Add(new TextBlock { Text = MIREVEXLocalizer.TranslateString("Meter") + " " + (meter + 1) });
                for (int field = 0; field < MeterFieldNames.Length; field++)
                {
                    _meterFields[meter, field] = new TextBox { Margin = new Thickness(2) };
                    GRID_Meters.Children.Add(_meterFields[meter, field]);
                }
            }
            // The boxes show the setup's starting values before anything is read from an
            // instrument.
            ShowSetup();

            // Locals are used because the download panel's initializer takes the tree and the
            // status list by ref.
            EdgeTreeViewCtrl tree = EdgeTree;
            ListBox status = LISTBOX_Status;
            downloadPanel.EdgeDownloadInitialize(CreateModule, ref tree, ref status);
            CONTENT_Download.Content = downloadPanel;
            // Enumeration runs on a worker thread. The docks found arrive later through
            // USBComm.EnumDevicesComplete, not here.
            new EDGComm().DetectUSBDevices();
        }

        #region ISetupInfo

        public UserControl SetupPanel
        {
            get { return this; }
        }

        public UserControl QuickSetupPanel
        {
            get { return null; }
        }

        /// <summary>
        /// Names the folder that holds the profiles and is also written as the Device in each
        /// profile header.
        /// </summary>
        public string ConfigurationRootDirectoryName
        {
            get { return "Edge"; }
        }

        public string CurrentDefaultProfile
        {
            get { return Settings.Default.EdgeDefaultProfile; }
            set { Settings.Default.EdgeDefaultProfile = value; }
        }

        public int ProfileVersion
        {
            get { return EdgeConfigProfileVersion; }
        }

        public void ProcessSaveProfile(string pathName, Guid profileID)
        {
            // The shown values are stored first, so a box that does not hold a number from 0 to
            // 255 throws before the file is created. Each meter then becomes one element with four
            // attributes, in the order meter 1, 2, 3.
            StoreSetup();
            using (XmlWriter writer = XmlWriter.Create(ProfilePath(pathName), new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement(ProfileElementName);
                ConfigurationManager.WriteHeaderInfo(writer, new ConfigurationManager.ProfileInfo { ProfileID = profileID, Version = EdgeConfigProfileVersion, Device = ConfigurationRootDirectoryName });
                foreach (EdgeMeter meter in Meters)
                {
                    writer.WriteStartElement(MeterElementName);
                    writer.WriteAttributeString(MeterFieldNames[0], meter.IntegrationThreshold.ToString());
                    writer.WriteAttributeString(MeterFieldNames[1], meter.ExchangeRate.ToString());
                    writer.WriteAttributeString(MeterFieldNames[2], meter.CriterionLevel.ToString());
                    writer.WriteAttributeString(MeterFieldNames[3], meter.UpperLimitLevel.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        public bool ProcessLoadProfile(string pathName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched.
                doc.XmlResolver = null;
                doc.Load(ProfilePath(pathName));
                // Meter elements are matched to meters 1 to 3 by position wherever they sit in the
                // document. Extra elements are ignored, and with fewer elements the remaining
                // meters keep their values: a file with two Meter elements changes only meters 1
                // and 2.
                XmlNodeList nodes = doc.GetElementsByTagName(MeterElementName);
                EdgeMeter[] meters = Meters;
                for (int index = 0; index < meters.Length && index < nodes.Count; index++)
                {
                    XmlElement node = (XmlElement)nodes[index];
                    // A value that is not a number from 0 to 255 makes byte.Parse throw. The catch
                    // then returns false, without refreshing the boxes, after any values already
                    // parsed have been set.
                    meters[index].IntegrationThreshold = byte.Parse(node.GetAttribute(MeterFieldNames[0]));
                    meters[index].ExchangeRate = byte.Parse(node.GetAttribute(MeterFieldNames[1]));
                    meters[index].CriterionLevel = byte.Parse(node.GetAttribute(MeterFieldNames[2]));
                    meters[index].UpperLimitLevel = byte.Parse(node.GetAttribute(MeterFieldNames[3]));
                }
                ShowSetup();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is traced and reported to the caller as false instead of being
                // thrown.
                ExTrace.WriteLineIf(true, "Failed to load Edge profile '" + pathName + "': " + ex.Message);
                return false;
            }
        }

        public void SetComputerProfileSelected(string pathName)
        {
        }

        #endregion

        private EdgeMeter[] Meters
        {
            // Meters are listed in the order 1, 2, 3, matching the rows of _meterFields.
            get { return new EdgeMeter[] { _setup.SU.Meter1, _setup.SU.Meter2, _setup.SU.Meter3 }; }
        }

        /// <summary>
        /// A profile's file: a bare name lies in the saved setups' Edge folder, with the profile extension.
        /// </summary>
        private string ProfilePath(string pathName)
        {
            // A bare name is placed in the Edge configuration folder, and .xml is added only when
            // the name has no extension: "Office" becomes Office.xml in that folder, while a
            // rooted path with an extension is used as it is.
            if (!Path.IsPathRooted(pathName))
            {
                pathName = Path.Combine(ConfigurationManager.GetAndSetupConfigurationDirectory(ConfigurationRootDirectoryName), pathName);
            }
            return Path.HasExtension(pathName) ? pathName : Path.ChangeExtension(pathName, ".xml");
        }

        private void CreateModule(string fileName, StudyMapping studyMapping)
        {
            // The panel receives this method rather than the event, so handlers attached to
            // OnCreateModule after construction are still reached. With no handler attached, the
            // file is not passed on.
            CreateModuleCallback handler = OnCreateModule;
            if (handler != null)
            {
                handler(fileName, studyMapping);
            }
        }

        private void ShowSetup()
        {
            EdgeMeter[] meters = Meters;
            for (int meter = 0; meter < meters.Length; meter++)
            {
                _meterFields[meter, 0].Text = meters[meter].IntegrationThreshold.ToString();
                _meterFields[meter, 1].Text = meters[meter].ExchangeRate.ToString();
                _meterFields[meter, 2].Text = meters[meter].CriterionLevel.ToString();
                _meterFields[meter, 3].Text = meters[meter].UpperLimitLevel.ToString();
            }
        }

        /// <summary>
        /// Takes the values shown into the setup; throws FormatException or OverflowException for one that is not a
        /// number from 0 to 255.
        /// </summary>
        private void StoreSetup()
        {
            EdgeMeter[] meters = Meters;
            for (int meter = 0; meter < meters.Length; meter++)
            {
                // The twelve values are parsed in order. When one throws, the meters before it
                // already hold their new values.
                meters[meter].IntegrationThreshold = byte.Parse(_meterFields[meter, 0].Text);
                meters[meter].ExchangeRate = byte.Parse(_meterFields[meter, 1].Text);
                meters[meter].CriterionLevel = byte.Parse(_meterFields[meter, 2].Text);
                meters[meter].UpperLimitLevel = byte.Parse(_meterFields[meter, 3].Text);
            }
        }

        private void AppendToStatus(string status)
        {
            // The newest message goes to the top, with the time it was added.
            LISTBOX_Status.Items.Insert(0, status + " - " + DateTime.Now.ToLongTimeString());
        }

        private void ReadSetup_Click(object sender, RoutedEventArgs e)
        {
            EdgeDevices devices = EdgeTree.CheckedEdgeDevices;
            if (devices.Count == 0)
            {
                AppendToStatus(MIREVEXLocalizer.TranslateString("No devices selected."));
                return;
            }
            // Only the first checked instrument is read, even when several are checked.
            EdgeDevice device = devices[0];
            string fileName = Path.GetTempFileName();
            XModem xmodem = new XModem();
            XModem.RetrieveFileResult result = XModem.RetrieveFileResult.Error;
            // When the bay cannot be opened, result stays Error, and the check below turns that
            // into the communication error message.
            if (xmodem.Open(device.BayId, device.ChargerSerialNumber))
            {
                xmodem._device.Wake();
                result = xmodem.GetConfig(fileName);
                xmodem.Close(device.ChargerSerialNumber);
            }
            try
            {
                if (result != XModem.RetrieveFileResult.Success)
                {
                    throw new ApplicationException(MIREVEXLocalizer.TranslateString("COMMUNICATION_ERROR"));
                }
                // The setup is loaded and shown only after a successful transfer; on any failure,
                // the status list gets the error message instead.
                _setup.FileName = fileName;
                _setup.Read();
                ShowSetup();
                AppendToStatus(string.Format(MIREVEXLocalizer.TranslateString("Setup read from {0}"), device.AlternateIdentifier));
            }
            catch (Exception ex)
            {
                AppendToStatus(string.Format(MIREVEXLocalizer.TranslateString("Failed to read the setup of {0}: {1}"), device.AlternateIdentifier, ex.Message));
            }
            // The temporary file is deleted once the result has been reported.
            File.Delete(fileName);
        }

        private void SendSetup_Click(object sender, RoutedEventArgs e)
        {
            EdgeDevices devices = EdgeTree.CheckedEdgeDevices;
            if (devices.Count == 0)
            {
                AppendToStatus(MIREVEXLocalizer.TranslateString("No devices selected."));
                return;
            }
            // The setup is written once and its bytes are read back, so every checked instrument
            // receives the same image. If a box is invalid or the write fails, a warning is shown
            // and nothing is sent.
            string fileName = Path.GetTempFileName();
            try
            {
                StoreSetup();
                _setup.FileName = fileName;
                _setup.Write();
            }
            catch (Exception ex)
            {
                QMessageBox.Show(ex.Message, MIREVEXLocalizer.TranslateString("Send Setup"), QMessageBoxButton.OK, QMessageBoxImage.Warning);
                File.Delete(fileName);
                return;
            }
            byte[] image = File.ReadAllBytes(fileName);
            File.Delete(fileName);

            // Instruments are opened, woken and sent the image one after another. A failure for
            // one is reported in the status list, and the loop goes on to the next.
            foreach (EdgeDevice device in devices)
            {
                XModem xmodem = new XModem();
                bool sent = false;
                if (xmodem.Open(device.BayId, device.ChargerSerialNumber))
                {
                    xmodem._device.Wake();
                    sent = xmodem.SendSetup(image);
                    xmodem.Close(device.ChargerSerialNumber);
                }
                AppendToStatus(string.Format(MIREVEXLocalizer.TranslateString(sent ? "Setup sent to {0}" : "Failed to send the setup to {0}"), device.AlternateIdentifier));
            }
        }

        private void UpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the updater closes; its owner is the window holding this
            // control.
            new ALLELIN.EdgeUpdater.EdgeUpdaterWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
