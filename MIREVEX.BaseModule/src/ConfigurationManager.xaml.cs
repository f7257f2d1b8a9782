/*
 * Lists, loads, saves, renames, deletes, imports, exports, emails and sets the default of XML
 * instrument profiles kept in one folder per device type under the saved setups folder. Each
 * profile carries a three-element header (GUID, version, device type) that WriteHeaderInfo writes
 * and GetProfileGuid reads back. Most handlers map the list view's selected index into
 * _profileEntries, rebuild the file path from the entry name plus the xml extension, read that
 * header and check the GUID against the fixed system profile GUIDs and the six user default GUIDs.
 * Loading and saving go through the ISetupInfo in Config, which must be set before the control
 * loads for the list to be filled. After most file changes RefreshSavedConfigProfiles rebuilds the
 * list from disk, and SetButtonEnabledState disables the action buttons while a rename or save-as
 * entry is open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Microsoft.Win32;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.MAPIManager;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Interaction logic for ConfigurationManager.xaml 
    /// </summary>
    public partial class ConfigurationManager : UserControl
    {
        /// <summary>
        /// Static field initializers run before this body, so _questSystemProfiles already exists
        /// when the GUIDs are added, and the null initializers of the two transform groups cannot
        /// overwrite what is built here.
        /// </summary>
        static ConfigurationManager()
        {
            // These GUIDs mark the system profiles, which rename, delete, save-over and import all
            // refuse to touch.
            _questSystemProfiles.Add(Guid.Parse("c1de45f3-529f-421d-a60a-7870711e3518"));
            _questSystemProfiles.Add(Guid.Parse("05051960-0c2b-4521-b115-8bdec76e8973"));
            _questSystemProfiles.Add(Guid.Parse("b013a6c8-659e-4775-906b-9b15ccb7d346"));

            var scaleTransform = new ScaleTransform(1.0, 1.0);
            var skewTransform = new SkewTransform(0.0, 0.0);
            var rotateTransform = new RotateTransform(0.0);
            var rotateTransformVert = new RotateTransform(90.0);
            var translateTransform = new TranslateTransform(0.0, 0.0);

            // Both groups hold the very same scale, skew and translate objects. Only the rotation
            // differs: 90 degrees here and 0 in _panelRenderTransform, so changing a shared
            // transform affects both groups.
            _panelRotateTransform = new TransformGroup();
            _panelRotateTransform.Children.Add(scaleTransform);
            _panelRotateTransform.Children.Add(skewTransform);
            _panelRotateTransform.Children.Add(rotateTransformVert);
            _panelRotateTransform.Children.Add(translateTransform);

            _panelRenderTransform = new TransformGroup();
            _panelRenderTransform.Children.Add(scaleTransform);
            _panelRenderTransform.Children.Add(skewTransform);
            _panelRenderTransform.Children.Add(rotateTransform);
            _panelRenderTransform.Children.Add(translateTransform);
        }

        public ConfigurationManager()
        {
            InitializeComponent();

            // Guid.Parse throws on any of the six settings that is not a valid GUID, and that
            // exception leaves this constructor.
            RefreshUserDefaultProfileList();

            // Shown when the right-click comes from something other than the ListView itself. Each
            // handler reads the selected entry from the list view.
            _selectedContextMenuItems = new MenuItemDefinition[]{
                                                                   new MenuItemDefinition(MIREVEXLocalizer.TranslateString("Set as Default"),
                                                                                         Brushes.Black, Brushes.Transparent,
                                                                                         OnSetDefaultProfileClick),
                                                                   new MenuItemDefinition(
                                                                       MIREVEXLocalizer.TranslateString("Email Profile"),
                                                                       Brushes.Black, Brushes.Transparent, OnSendEmailClick),
                                                                   new MenuItemDefinition(
                                                                       MIREVEXLocalizer.TranslateString("Export Profile"),
                                                                       Brushes.Black, Brushes.Transparent, OnExportProfileClick)
                                                               };
            // Shown when the ListView itself raises the right-click; import is the only action
            // that needs no selected profile.
            _notSelectedContextMenuItems = new MenuItemDefinition[]{
                                                                      new MenuItemDefinition(MIREVEXLocalizer.TranslateString("Import Profile"),
                                                                                            Brushes.Black, Brushes.Transparent,
                                                                                            OnImportProfileClick)
                                                                  };
        }

        #region Properties

        /// <summary>
        /// The longest profile name TEXTBOX_PreviewTextInput accepts. The default 0 turns the
        /// length check off.
        /// </summary>
        public int MaxFileLength
        {
            get { return (int)GetValue(MaxFileLengthProperty); }
            set { SetValue(MaxFileLengthProperty, value); }
        }

        public static readonly DependencyProperty MaxFileLengthProperty =
            DependencyProperty.Register("MaxFileLength", typeof(int), typeof(ConfigurationManager), new UIPropertyMetadata(0));

        #endregion

        #region Protected

        /// <summary>
        /// WriteHeaderInfo writes these element names and GetProfileGuid reads them, so changing
        /// one breaks reading of profiles already saved with the old name.
        /// </summary>
        public const string ProfileVersionElementName = "_FileVersion";
        public const string DeviceTypeElementName = "_DeviceType";
        public const string ProfileGuidElementName = "_ProfileGuid";

        /// <summary>
        /// ChangeExtension is given this value without a dot and adds the dot itself, so a name
        /// "Test" becomes "Test.xml".
        /// </summary>
        private const string ProfileExtension = "xml";
        private const string ProfileSearchExtension = "*.xml";
        private const string ProfileFileFilter = "Instrument Profiles|*.xml";

        #endregion

        #region Public

        /// <summary>
        /// RefreshSavedConfigProfiles does nothing while this is null, but most other handlers use
        /// it without a check, so it must be assigned before the user can act on the control.
        /// </summary>
        public ISetupInfo Config;
        #endregion

        #region Private

        /// <summary>
        /// Shared by all instances; TEXTBOX_PreviewTextInput tests each proposed name against it.
        /// </summary>
        private static Regex _fileRegEx = new Regex(SystemLimits.FILENAME_REGEX);

        private static List<Guid> _questSystemProfiles = new List<Guid>();

        /// <summary>
        /// The list view's ItemsSource, so handlers can index it with SelectedIndex. Each refresh
        /// clears and refills this same collection instead of replacing it.
        /// </summary>
        private ObservableCollection<FileEntry> _profileEntries = new ObservableCollection<FileEntry>();
        /// <summary>
        /// Filled from settings by RefreshUserDefaultProfileList. A profile whose GUID is here
        /// cannot be deleted and keeps its rename and delete buttons off.
        /// </summary>
        private List<Guid> _userDefaultProfiles = new List<Guid>();
        private MenuItemDefinition[] _selectedContextMenuItems;
        private MenuItemDefinition[] _notSelectedContextMenuItems;
        private static TransformGroup _panelRotateTransform = null;
        private static TransformGroup _panelRenderTransform = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the device's profile folder as saved setups folder plus the given name and
        /// creates it if it is missing. It then tries to give all users access to it, ignoring any
        /// failure there, and returns the path whether or not that step worked.
        /// </summary>
        public static string GetAndSetupConfigurationDirectory(string configRootDirectoryName)
        {
            string manageUltraConfigDirectory = Path.Combine(Settings.Default.GetSavedSetupsFolder(),
                                                             configRootDirectoryName);

            if (!Directory.Exists(manageUltraConfigDirectory))
            {
                Directory.CreateDirectory(manageUltraConfigDirectory);
            }

            try
            {
                DMSFileSecurity.AddDirectorySecurityAllUsers(manageUltraConfigDirectory);
            }
            catch
            {
            }

            return manageUltraConfigDirectory;
        }

        /// <summary>
        /// Returns true at the first listed file that is missing or whose header version is below
        /// config.ProfileVersion. For example, with ProfileVersion 3 a file without a version
        /// element reads as version 1, so the result is true. An empty list returns false at once.
        /// </summary>
        public static bool SystemFilesNeedUpdating(ISetupInfo config, string[] fileList)
        {
            bool ret = false;

            if (fileList.Length == 0)
            {
                return false;
            }

            // Verify I/O
            string testFile = Path.GetDirectoryName(fileList[0]);
            // Only the folder of the first file is created. The loop assumes every file in the
            // list lives in that same folder.
            if (!Directory.Exists(testFile))
            {
                Directory.CreateDirectory(testFile);
                try
                {
                    DMSFileSecurity.AddDirectorySecurityAllUsers(testFile);
                }
                catch
                {
                }
            }

            // Check if file(s) needs to be updated!
            foreach (string file in fileList)
            {
                if (!File.Exists(file))
                {
                    ret = true;
                    break;
                }

                // Get current profile version
                ProfileInfo info = GetProfileGuid(file);
                if (info.Version < config.ProfileVersion)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds the list from every xml file in the device folder. It keeps only files whose
        /// header device matches Config's root directory name and whose GUID is not empty.
        /// </summary>
        public void RefreshSavedConfigProfiles()
        {
            if (this.Config == null)
            {
                return;
            }

            _profileEntries.Clear();

            string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();

            var filelist = Directory.GetFiles(manageUltraConfigDirectory, ProfileSearchExtension);
            foreach (string fileEnum in filelist)
            {
                string configFile = Path.Combine(manageUltraConfigDirectory, fileEnum);
                ProfileInfo info = GetProfileGuid(configFile);
            	// Device falls back to the parent folder name when the header has no device
            	// element, so an old file with no type still matches when it sits in the right
            	// folder.
            	if (info.Device != this.Config.ConfigurationRootDirectoryName)
                {
                	continue;
                }

            	// Guid.Empty is what GetProfileGuid returns for unreadable files or files without
            	// a GUID element, so those files never appear in the list.
            	if (info.ProfileID == Guid.Empty)
                {
                    continue;
                }

            	// Properties codes: 1 is the current default, 2 is a system profile that is not
            	// the default, and 3 is any other profile. The default check runs last and
            	// overrides 2, so a system profile that is also the default gets 1.
            	int code = int.MinValue;
                if (_questSystemProfiles.Contains(info.ProfileID))
                {
                    code = 2;
                }

                if (info.ProfileID == GetCurrentDefaultGuid())
                {
                    code = 1;
                }
                else if (code != 2)
                {
                    code = 3;
                }

                var entry = new FileEntry
                {
                    File = Path.GetFileNameWithoutExtension(fileEnum),
                    Date = Directory.GetLastWriteTime(fileEnum),
                    Properties = code
                };
                _profileEntries.Add(entry);
            }

            // Reassigning the same collection object keeps SelectedIndex lookups into
            // _profileEntries lined up with what the list shows.
            LISTVIEW_ConfigurationProfiles.ItemsSource = _profileEntries;


        }

        /// <summary>
        /// Writes the three header elements in a fixed order at the writer's current position, so
        /// the caller must already have opened an enclosing element. GetProfileGuid finds them by
        /// tag name, so their position in the document does not matter when they are read back.
        /// </summary>
        public static void WriteHeaderInfo(XmlWriter writer, ProfileInfo pi)
        {
            writer.WriteStartElement(ProfileGuidElementName);
            writer.WriteString(pi.ProfileID.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement(ProfileVersionElementName);
            writer.WriteString(pi.Version.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement(DeviceTypeElementName);
            writer.WriteString(pi.Device);
            writer.WriteEndElement();
        }

        public ObservableCollection<FileEntry> GetConfigProfiles()
        {
            return _profileEntries;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Re-reads the six per-device default GUIDs from settings. OnSetDefaultProfileClick calls
        /// it again so the delete guard sees whatever the settings now hold.
        /// </summary>
        private void RefreshUserDefaultProfileList()
        {
            _userDefaultProfiles.Clear();
            _userDefaultProfiles.Add(Guid.Parse(Settings.Default.EVMDefaultProfile));
            _userDefaultProfiles.Add(Guid.Parse(Settings.Default.EdgeDefaultProfile));
            _userDefaultProfiles.Add(Guid.Parse(Settings.Default.NoiseProDefaultProfile));
            _userDefaultProfiles.Add(Guid.Parse(Settings.Default.SoundProDefaultProfile));
            _userDefaultProfiles.Add(Guid.Parse(Settings.Default.SoundExaminerDefaultProfile));
            _userDefaultProfiles.Add(Guid.Parse(Settings.Default.TaltaTiaDefaultProfile));
        }

        /// <summary>
        /// The per-instance form uses Config's root directory name, so Config must not be null
        /// here.
        /// </summary>
        private string GetAndSetupConfigurationDirectory()
        {
            return GetAndSetupConfigurationDirectory(Config.ConfigurationRootDirectoryName);
        }

        /// <summary>
        /// Renames the selected profile file to the text in TEXTBOX_RenameProfile and forces the
        /// xml extension. System profiles are skipped without a message. Any File.Move failure,
        /// such as an existing target file, is shown to the user.
        /// </summary>
        private void RenameProfile()
        {
            if (LISTVIEW_ConfigurationProfiles.SelectedIndex != -1)
            {
                string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();
                string fileEnum = _profileEntries.ElementAt(LISTVIEW_ConfigurationProfiles.SelectedIndex).File;

                manageUltraConfigDirectory =
                    Path.ChangeExtension(Path.Combine(manageUltraConfigDirectory, fileEnum), ProfileExtension);

                ProfileInfo info = GetProfileGuid(manageUltraConfigDirectory);
                if (_questSystemProfiles.Contains(info.ProfileID))
                {
                    return;
                }

                string path = Path.GetDirectoryName(manageUltraConfigDirectory);
                string name = TEXTBOX_RenameProfile.Text;

                string newLoc = Path.ChangeExtension(Path.Combine(path, name), ProfileExtension);
                try
                {
                    File.Move(manageUltraConfigDirectory, newLoc);
                }
                catch (Exception ex)
                {
                    QMessageBox.Show(
                        MIREVEXLocalizer.TranslateString("Can not rename profile because: ") +
                        ex.Message, MIREVEXLocalizer.TranslateString("Notification"),
                        QMessageBoxButton.OK, QMessageBoxImage.Error);
                }
            }

            // Runs even when nothing was selected or the move failed, so the list always shows
            // what is on disk.
            RefreshSavedConfigProfiles();
        }

        /// <summary>
        /// Turns all six action buttons on or off together. The rename and save-as buttons turn
        /// them off, and the two Done handlers turn them back on.
        /// </summary>
        private void SetButtonEnabledState(bool isEnabled)
        {
            BUTTON_DeleteProfile.IsEnabled = isEnabled;
            BUTTON_Refresh.IsEnabled = isEnabled;
            BUTTON_RenameProfile.IsEnabled = isEnabled;
            BUTTON_SaveAsProfile.IsEnabled = isEnabled;
            BUTTON_SaveProfile.IsEnabled = isEnabled;
            BUTTON_LoadProfile.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Returns Guid.Empty when Config's default is null or is not a valid GUID. Because entries
        /// with an empty GUID are skipped in the listing, an unparseable default matches no listed
        /// profile.
        /// </summary>
        private Guid GetCurrentDefaultGuid()
        {
            string currProfile = Config.CurrentDefaultProfile;
            Guid id = Guid.Empty;
            try
            {
                id = Guid.Parse(currProfile);
            }
            catch
            {
            }
            return id;
        }

        /// <summary>
        /// Reads the header of one profile file. Any load or parse error is swallowed, and the
        /// fields keep whatever was set before the error, starting from the ProfileInfo defaults.
        /// </summary>
        private static ProfileInfo GetProfileGuid(string path)
        {
            var info = new ProfileInfo();
            var doc = new XmlDocument();
            // With no resolver, external DTDs and entities in the file are not fetched while
            // loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(path);
                XmlNodeList nodes = doc.GetElementsByTagName(ProfileGuidElementName);

                // GetElementsByTagName does not return null, so a file without a GUID element
                // reaches Item(0).InnerText on null. The exception is caught, leaving ProfileID
                // empty, Version 1 and Device empty.
                if (nodes != null)
                {
                    info.ProfileID = Guid.Parse(nodes.Item(0).InnerText);
                }

                nodes = doc.GetElementsByTagName(ProfileVersionElementName);
                int version = 1;
                if ((nodes != null) && (nodes.Item(0) != null))
                {
                    // TryParse sets version to 0 when the text is not a number, so "abc" gives
                    // Version 0. A missing element leaves the value at 1.
                    int.TryParse(nodes.Item(0).InnerText, out version);
                }
                info.Version = version;

                // GetFileNameWithoutExtension on the folder path gives its last segment, so for
                // ".../Edge/a.xml" the fallback device is "Edge".
                string type = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(path));
                nodes = doc.GetElementsByTagName(DeviceTypeElementName);
                if ((nodes != null) && (nodes.Item(0) != null))
                {
                    type = nodes.Item(0).InnerText;
                }
                info.Device = type;
            } 
            catch
            {
            }

            return info;
        }

        /// <summary>
        /// On load the control fills the list and then loads the profile whose GUID equals Config's
        /// current default. Any listed default that ProcessLoadProfile rejects is taken out of the
        /// list.
        /// </summary>
        private void USERCONTROL_ConfigurationManager_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Config != null)
            {
                RefreshSavedConfigProfiles();
            }

            var badProfiles = new List<FileEntry>();
            //this resides in here to prevent setup/configurationmanger load endless loop
            foreach (FileEntry fileEntry in LISTVIEW_ConfigurationProfiles.Items)
            {
                // The folder and the current default are read again on every pass. Their values do
                // not change inside the loop.
                string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();
                manageUltraConfigDirectory = Path.ChangeExtension(
                    Path.Combine(manageUltraConfigDirectory, fileEntry.File), ProfileExtension);

                Guid currDefault = GetCurrentDefaultGuid();
                ProfileInfo info = GetProfileGuid(manageUltraConfigDirectory);
                if (currDefault == info.ProfileID)
                {
                    if (!Config.ProcessLoadProfile(fileEntry.File))
                    {
                        badProfiles.Add(fileEntry); // can't remove it within enumerator
                    }
                }
            }
            foreach (FileEntry entry in badProfiles)
            {
                _profileEntries.Remove(entry);
            }
        }

        /// <summary>
        /// SelectedIndex indexes _profileEntries directly, which relies on the list view showing
        /// the collection in its own order without sorting or filtering.
        /// </summary>
        private void BUTTON_LoadProfile_Click(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_ConfigurationProfiles.SelectedIndex != -1)
            {
                FileEntry fileEntry = _profileEntries.ElementAt(LISTVIEW_ConfigurationProfiles.SelectedIndex);
                string fileName = fileEntry.File;

                if ((Config != null) && (fileName.Length > 0))
                {
                    Config.ProcessLoadProfile(fileName);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation first. It then refuses system profiles and any profile that is one
        /// of the user defaults, each with its own message, before deleting the file.
        /// </summary>
        private void Button_DeleteProfile_Click(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_ConfigurationProfiles.SelectedIndex != -1)
            {
                QMessageBoxResult result = QMessageBox.Show(
                    MIREVEXLocalizer.TranslateString("Delete Profile?"),
                    MIREVEXLocalizer.TranslateString("Notification"),
                    QMessageBoxButton.YesNo, QMessageBoxImage.Question);

                if (result == QMessageBoxResult.Yes)
                {
                    FileEntry fileEntry = _profileEntries.ElementAt(LISTVIEW_ConfigurationProfiles.SelectedIndex);
                    string fileName = fileEntry.File;
                    string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();
                    manageUltraConfigDirectory = Path.ChangeExtension(
                        Path.Combine(manageUltraConfigDirectory, fileName), ProfileExtension);

                    ProfileInfo info = GetProfileGuid(manageUltraConfigDirectory);
                    if (_questSystemProfiles.Contains(info.ProfileID))
                    {
                        QMessageBox.Show(
                            MIREVEXLocalizer.TranslateString("Can not delete system profile."),
                            MIREVEXLocalizer.TranslateString("Notification"),
                            QMessageBoxButton.OK, QMessageBoxImage.Error);
                        return;
                    }

                    if (_userDefaultProfiles.Contains(info.ProfileID))
                    {
                        QMessageBox.Show(
                            MIREVEXLocalizer.TranslateString(
                                "Can not delete default profile.\nSet new profile as default, then delete."),
                            MIREVEXLocalizer.TranslateString("Notification"),
                            QMessageBoxButton.OK, QMessageBoxImage.Error);

                        return;
                    }
                    try
                    {
                        File.Delete(manageUltraConfigDirectory);
                    }
                    catch (Exception ex)
                    {
                        QMessageBox.Show(
                            MIREVEXLocalizer.TranslateString("Can not delete profile because: ") +
                            ex.Message, MIREVEXLocalizer.TranslateString("Notification"),
                            QMessageBoxButton.OK, QMessageBoxImage.Error);
                    }

                    // Reached after a failed delete as well, so the list is re-read from disk
                    // either way.
                    RefreshSavedConfigProfiles();
                }
            }
        }

        private void BUTTON_RenameProfileSave_Click(object sender, RoutedEventArgs e)
        {
            RenameProfile();
        }

        /// <summary>
        /// Selecting a profile loads it at once and sets which buttons apply. A system profile
        /// allows only load. A user default allows load and save. Any other profile also allows
        /// rename and delete. With nothing selected, all four buttons go off.
        /// </summary>
        private void LISTVIEW_Profile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool renButton = false;
            bool delButton = false;
            bool loadbutton = false;
            bool saveButton = false;

            if (LISTVIEW_ConfigurationProfiles.SelectedIndex != -1)
            {
                FileEntry fileEntry = _profileEntries.ElementAt(LISTVIEW_ConfigurationProfiles.SelectedIndex);
                string fileName = fileEntry.File;

                if ((Config != null) && (fileName.Length > 0))
                {
                    string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();
                    manageUltraConfigDirectory = Path.ChangeExtension(
                        Path.Combine(manageUltraConfigDirectory, fileName), ProfileExtension);

                    ProfileInfo info = GetProfileGuid(manageUltraConfigDirectory);

                    bool isSystemProfile = _questSystemProfiles.Contains(info.ProfileID);
                    if (!isSystemProfile)
                    {
                        if (!_userDefaultProfiles.Contains(info.ProfileID))
                        {
                            renButton = true;
                            delButton = true;
                        }

                        saveButton = true;
                    }

                    loadbutton = true;

                    Config.SetComputerProfileSelected(fileName);
                    // A profile that fails to load is dropped from the list in memory only; its
                    // file stays on disk and comes back on the next refresh.
                    if (!Config.ProcessLoadProfile(fileName))
                    {
                        string err = string.Format(MIREVEXLocalizer.TranslateString("Failed to load profile '{0}'.  Removing from list."), fileEntry.File);
                        QMessageBox.Show(err);
                        _profileEntries.Remove(fileEntry);
                    }
                }
            }

            BUTTON_RenameProfile.IsEnabled = renButton;
            BUTTON_DeleteProfile.IsEnabled = delButton;
            BUTTON_LoadProfile.IsEnabled = loadbutton;
            BUTTON_SaveProfile.IsEnabled = saveButton;
        }

        private void BUTTON_SaveAsProfile_Click(object sender, RoutedEventArgs e)
        {
            // Clear bad filename
            TEXTBOX_ProfileSaveAsName.Text = string.Empty;
            if ((Config != null) && (TEXTBOX_ProfileSaveAsName.Text.Length > 0))
            {
                Config.ProcessSaveProfile(TEXTBOX_ProfileSaveAsName.Text, Guid.NewGuid());
            }

            // The list is re-read and the six buttons stay off until DoneButtonSaveAsProfile_Click
            // turns them back on.
            RefreshSavedConfigProfiles();
            SetButtonEnabledState(false);
        }

        /// <summary>
        /// Overwrites the selected profile and passes its existing GUID on, so anything that refers
        /// to that GUID, such as a default setting, still matches. System profiles are not saved
        /// over.
        /// </summary>
        private void BUTTON_SaveProfile_Click_1(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_ConfigurationProfiles.SelectedIndex != -1)
            {
                string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();
                string fileEnum = _profileEntries.ElementAt(LISTVIEW_ConfigurationProfiles.SelectedIndex).File;
                string path = Path.ChangeExtension(Path.Combine(manageUltraConfigDirectory, fileEnum), ProfileExtension);
                ProfileInfo info = GetProfileGuid(path);

                if ((LISTVIEW_ConfigurationProfiles.SelectedItem != null) && (!_questSystemProfiles.Contains(info.ProfileID)))
                {
                    Config.ProcessSaveProfile(((FileEntry)LISTVIEW_ConfigurationProfiles.SelectedValue).File,
                                              info.ProfileID);
                }
                RefreshSavedConfigProfiles();
            }
        }

        /// <summary>
        /// Saves under the typed name with a new GUID, so the result is a separate profile even if
        /// that name matches an existing one. The directory call here only makes sure the folder
        /// exists.
        /// </summary>
        private void BUTTON_SaveProfile_Click(object sender, RoutedEventArgs e)
        {
            GetAndSetupConfigurationDirectory();
            if (TEXTBOX_ProfileSaveAsName.Text.Length > 0)
            {
                Config.ProcessSaveProfile(TEXTBOX_ProfileSaveAsName.Text, Guid.NewGuid());
            }

            RefreshSavedConfigProfiles();
        }

        private void BUTTON_Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshSavedConfigProfiles();
        }

        /// <summary>
        /// A new ContextMenu replaces the previous one on each right-click. The item set depends
        /// only on whether the sender is a ListView. Each definition becomes a new MenuItem wired
        /// to its handler.
        /// </summary>
        private void LISTVIEW_ConfigurationProfiles_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Create new menu
            var cm = new ContextMenu();
            LISTVIEW_ConfigurationProfiles.ContextMenu = cm;

            if (sender is ListView)
            {
                foreach (MenuItemDefinition item in _notSelectedContextMenuItems)
                {
                    var mi = new MenuItem { Header = item.Name, Foreground = item.Foreground, Background = item.Background };
                    mi.Click += item.Handler;
                    cm.Items.Add(mi);
                }
            }
            else
            {
                foreach (MenuItemDefinition item in _selectedContextMenuItems)
                {
                    var mi = new MenuItem {Header = item.Name, Foreground = item.Foreground, Background = item.Background};
                    mi.Click += item.Handler;
                    cm.Items.Add(mi);
                }
            }
        }

        /// <summary>
        /// Copies a chosen profile into the device folder after checking that it has a GUID,
        /// belongs to this device type and is not a system profile. The result or reason is shown
        /// in one message box.
        /// </summary>
        private void OnImportProfileClick(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            var dlg = new OpenFileDialog();
            dlg.Filter = MIREVEXLocalizer.TranslateString("Instrument Profiles|*.xml");
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            string fileName = dlg.FileName;

            // The copy keeps the source file name. File.Copy without overwrite throws when that
            // name already exists, and the catch below reports it.
            string file = Path.Combine(GetAndSetupConfigurationDirectory(), Path.GetFileName(fileName));
            try
            {
                string errors = string.Empty;
                ProfileInfo info = GetProfileGuid(fileName);
                if (info.ProfileID == Guid.Empty)
                {
                    errors = MIREVEXLocalizer.TranslateString(string.Format("Failed to import profile '{0}'.  It can not be loaded..", fileName));
                }
                else if (info.Device != Config.ConfigurationRootDirectoryName)
                {
                    errors = MIREVEXLocalizer.TranslateString(string.Format("Cannot import profile '{0}'. It must be an instrument of type {1}.", fileName, Config.ConfigurationRootDirectoryName));
                }
                else if (_questSystemProfiles.Contains(info.ProfileID))
                {
                    errors = MIREVEXLocalizer.TranslateString(string.Format("Profile '{0}' is a system profile.", fileName));
                }

                // An empty errors string means every check passed; on success the same variable is
                // reused for the success text.
                bool bSuccess = errors == string.Empty;
                if (bSuccess)
                {
                    File.Copy(fileName, file);
                    errors = MIREVEXLocalizer.TranslateString(string.Format("Successfully imported '{0}'.", file));
                }

                QMessageBox.Show(errors, MIREVEXLocalizer.TranslateString("Import profile"),
                                 QMessageBoxButton.OK,
                                 bSuccess ? QMessageBoxImage.Information : QMessageBoxImage.Error);
            }
            catch (Exception exception)
            {
                string errorMessage = MIREVEXLocalizer.TranslateString("Unable to import profile") + @": " + file +
                                      MIREVEXLocalizer.TranslateString(" because ") + @": " + exception.Message;
                QMessageBox.Show(errorMessage);
            }

            RefreshSavedConfigProfiles();
            SetButtonEnabledState(false);
        }

        /// <summary>
        /// Copies the selected profile's file from the device folder to the path chosen in the save
        /// dialog. Any copy error is shown together with the profile name.
        /// </summary>
        private void OnExportProfileClick(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_ConfigurationProfiles.SelectedIndex != -1)
            {
                FileEntry selected = (FileEntry)LISTVIEW_ConfigurationProfiles.SelectedItem;
                string fileName = selected.File;

                // Configure save file dialog box
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = MIREVEXLocalizer.TranslateString(ProfileFileFilter);
                dlg.FileName = Path.GetFileName(fileName);
                if (dlg.ShowDialog() != true)
                {
                    return;
                }

                try
                {
                    string file = Path.ChangeExtension(Path.Combine(GetAndSetupConfigurationDirectory(), fileName), ProfileExtension);
                    File.Copy(file, dlg.FileName);
                }
                catch (Exception exception)
                {
                    string errorMessage = MIREVEXLocalizer.TranslateString("Unable to export profile") + @": "
                                          + selected.File
                                          + MIREVEXLocalizer.TranslateString(" because ") + @": " + exception.Message;
                    QMessageBox.Show(errorMessage);
                }
            }
        }

        /// <summary>
        /// Opens a mail window through MAPI with the selected profile attached. A return code of 0
        /// counts as success. Only failures are reported, with the MAPI error text or the exception
        /// message added to the prefix.
        /// </summary>
        private void OnSendEmailClick(object sender, RoutedEventArgs e)
        {
            // Get seleccted profile
            string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();
            string fileEnum = ((FileEntry)LISTVIEW_ConfigurationProfiles.SelectedValue).File;
            manageUltraConfigDirectory = Path.ChangeExtension(
                Path.Combine(manageUltraConfigDirectory, fileEnum), ProfileExtension);


            string subject = MIREVEXLocalizer.TranslateString("Sending Configuration Profile");
            string body = MIREVEXLocalizer.TranslateString("Sending Configuration Profile");

            var mapi = new MAPI();
            mapi.AddAttachment(manageUltraConfigDirectory);
            QMessageBoxImage resultImage = QMessageBoxImage.Error;
            string resultMsg = MIREVEXLocalizer.TranslateString("Failed to send: ");
            try
            {
                var ret = mapi.SendMailPopup(subject, body);

                if (ret == 0)
                {
                    resultMsg = MIREVEXLocalizer.TranslateString("Success");
                    resultImage = QMessageBoxImage.Information;
                }
                else
                {
                    resultMsg += mapi.GetLastError();
                }
            }
            catch (Exception ex)
            {
                resultMsg += ex.Message;
            }


            if (resultImage == QMessageBoxImage.Error)
            {
                QMessageBox.Show(resultMsg, MIREVEXLocalizer.TranslateString("Send email"), QMessageBoxButton.OK,
                                 resultImage);
            }
        }

        /// <summary>
        /// Makes the selected profile the default by reading the GUID straight from its file and
        /// storing it in Config. The list is then refreshed so the code-1 marker moves to that
        /// profile. A file without a GUID element throws here, as there is no catch.
        /// </summary>
        private void OnSetDefaultProfileClick(object sender, RoutedEventArgs e)
        {
            // Get seleccted profile
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string manageUltraConfigDirectory = GetAndSetupConfigurationDirectory();
            string fileEnum = ((FileEntry)LISTVIEW_ConfigurationProfiles.SelectedValue).File;

            manageUltraConfigDirectory = Path.ChangeExtension(
                Path.Combine(manageUltraConfigDirectory, fileEnum), ProfileExtension);

            doc.Load(manageUltraConfigDirectory);
            XmlNodeList nodes = doc.GetElementsByTagName(ProfileGuidElementName);
            string id = nodes.Item(0).InnerText;

            Config.CurrentDefaultProfile = id;
            RefreshSavedConfigProfiles();
            RefreshUserDefaultProfileList();
        }

        /// <summary>
        /// Fills the rename box with the current name. The six action buttons stay off until
        /// DoneButtonRenameProfile_Click runs.
        /// </summary>
        private void BUTTON_RenameProfile_Click(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_ConfigurationProfiles.SelectedIndex != -1)
            {
                FileEntry fileEntry =
                    (FileEntry)LISTVIEW_ConfigurationProfiles.SelectedItem;
                TEXTBOX_RenameProfile.Text = fileEntry.File;
            }

            SetButtonEnabledState(false);
        }

        private void DoneButtonRenameProfile_Click(object sender, RoutedEventArgs e)
        {
            SetButtonEnabledState(true);
        }

        private void DoneButtonSaveAsProfile_Click(object sender, RoutedEventArgs e)
        {
            SetButtonEnabledState(true);
        }

        /// <summary>
        /// Setting Handled to true drops the typed text. Input is rejected when the proposed name
        /// fails the file name pattern, contains a dot, or is longer than MaxFileLength while that
        /// is above 0. For example, with a limit of 8, typing "x" after "profile1" gives 9
        /// characters and is refused.
        /// </summary>
        private void TEXTBOX_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = (TextBox)sender;
            bool disableTextEntry = false;
            string proposedText = tb.ProposedText(e.Text);

            if (!_fileRegEx.Match(proposedText).Success)
            {
                disableTextEntry = true;
            }
            else if (proposedText.IndexOf('.') >= 0)
            {
                //Extension is not valid
                disableTextEntry = true;
            }
            else if ((MaxFileLength > 0) && (proposedText.Length > MaxFileLength))
            {
                disableTextEntry = true;
            }

            e.Handled = disableTextEntry;
        }
        #endregion

        #region Public Definitions

        /// <summary>
        /// The defaults are what an unreadable file yields: an empty GUID that excludes it from
        /// listing and import, version 1, and no device.
        /// </summary>
        public class ProfileInfo
        {
            public Guid ProfileID = Guid.Empty;
            public int Version = 1;
            public string Device = string.Empty;
        }
        #endregion

        /// <summary>
        /// Holds the text, colors and click handler of one context menu entry. Each right-click
        /// builds new MenuItem objects from these definitions.
        /// </summary>
        private class MenuItemDefinition
        {
            public MenuItemDefinition(string name, Brush foreground, Brush background, RoutedEventHandler handler)
            {
                Name = name;
                Foreground = foreground;
                Background = background;
                Handler = handler;
            }

            public string Name;
            public Brush Foreground;
            public Brush Background;
            public RoutedEventHandler Handler;
        }
    }
}
