using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;
using MIREVEX.ModuleManager;
using MIREVEX.Controls;

namespace MIREVEX.Metadata
{
    /// <summary>
    /// Manager class for working on the roster
    /// </summary>
    public class RosterManager
    {
        //first roster version number 
        ///<summary>Current roster version number for new roster</summary>
        public const int StartingRosterVersion = 1;

        #region Class Constructor

        static RosterManager()
        {
            if (IsInDesignMode())
                return;

            _filePath = Path.Combine(ApplicationAttributes.UserDataRootPath, Settings.Default.RosterFileName);

            Load();
        }

        /// <summary>
        /// True in a designer. Where WPF is missing (a headless run, such as the tests under Mono) there is no designer.
        /// </summary>
        private static bool IsInDesignMode()
        {
            try
            {
                return IsInWpfDesignMode();
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        private static bool IsInWpfDesignMode()
        {
            return (bool)(DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue);
        }
        #endregion Class Constructor

        #region Public methods
        /// <summary>
        /// Gets the summary roster entries for a given device from the RosterByDeviceType map.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>A list of roster entries.</returns>
        public static List<RosterEntryBase> GetSummaryRosterEntries(string deviceName)
        {
            List<RosterEntryBase> rosterEntries = null;
            _rostersByDeviceType.TryGetValue(deviceName, out rosterEntries);

            if (rosterEntries == null)
            {
                rosterEntries = new List<RosterEntryBase>();
            }

            return rosterEntries;
        }
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Loads the user roster and updates it if needed and then loads the Roster objects
        /// from the modules.
        /// </summary>
        private static void Load()
        {
            bool rosterDirty = true;

            // If the user has saved a roster file, then read it
            if (File.Exists(_filePath))
            {
                try
                {
                    int rosterVersion = LoadRosterFromFile(_filePath);

                    // Don't check if roster is up to date because
                    // we will always check it when loading from
                    // from the module's roster
                    if (rosterVersion == RosterVersion)
                    {
                        rosterDirty = false;
                    }
                    else
                    {
                        rosterDirty = !UpdateRoster(rosterVersion, _filePath);
                    }
                }
                catch (Exception)
                {
                    //just keep the defaults
                }
            }

            //Get the user's added, checked off records (the ones we don't want to keep)
            List<RosterGroup> checkedOff =
                new List<RosterGroup>(QModuleManager.BuildRosterGroupMapping().Values);

            // Load roster from the assemblies
            List<RosterGroup> newRoster = QModuleManager.GetMetadataRoster();

            // Apply the user's settings to the new roster before they
            // are lost or added incorrectly
            ApplyRosterToRoster(checkedOff, Roster, newRoster);

            Roster = newRoster;

            // If the roster has changed because of new modules and fields
            // then we need to save it for next time
            if (checkedOff.Count > 0)
            {
                rosterDirty = true;
            }

            if (rosterDirty)
            {
                SaveRosterToFile(_filePath);
            }

            // Build in-memory lookup map from the roster
            BuildRosterMap(Roster);

            //clear the roster by device type before creating the summary
            if (_rostersByDeviceType != null)
            {
                _rostersByDeviceType.Clear();
            }

            BuildSummaryEntries();
        }

        /// <summary>
        /// Taking a copy of the previous roster, finds the group by name in the provided roster
        /// and applies the settings from the copy to the new roster.
        /// </summary>
        /// <param name="checkOff">A roster tree of previous roster fields denoting user settings.</param>
        /// <param name="src">The roster tree to apply settings to.</param>
        /// <param name="dest">The new roster created from the loaded models.</param>
        private static void ApplyRosterToRoster(List<RosterGroup> checkOff, List<RosterGroup> src, List<RosterGroup> dest)
        {
            foreach (RosterGroup rosterGroup in src)
            {
                ApplyRosterToRoster(checkOff, rosterGroup.Groups, dest);

                ApplyGroupToRoster(checkOff, rosterGroup, dest);
            }
        }

        /// <summary>
        /// Currently only copies over the group entries.
        /// </summary>
        /// <param name="checkOff">A roster tree of previous roster fields denoting user settings.</param>
        /// <param name="rg">The group being searched on in the destination roster.</param>
        /// <param name="dest">The roster that contains roster records that we wish to apply settings to.</param>
        private static void ApplyGroupToRoster(List<RosterGroup> checkOff, RosterGroup rg, List<RosterGroup> dest)
        {
            foreach (RosterGroup rosterGroup in dest)
            {
                // Check subgroups
                ApplyGroupToRoster(checkOff, rg, rosterGroup.Groups);

                // Apply settings to roster if match found
                if (rg.Name == rosterGroup.Name)
                {
                    // Any field that the user settings apply to would
                    // already be in rg.Entries
                    rosterGroup.Entries = rg.Entries;
                    checkOff.Remove(rosterGroup);
                    break;
                }
            }
        }

        /// <summary>
        /// Updates the provided roster to the current version as needed.
        /// </summary>
        /// <param name="oldVersion">The version of the roster being upgraded.</param>
        /// <param name="filePath">Optionally save the roster to a file.</param>
        /// <returns>Returns true if the roster is successfully updated or if it is already up to date; otherwise false.</returns>
        private static bool UpdateRoster(int oldVersion, string filePath)
        {
            bool updated = false;
            try
            {
                for (; oldVersion < RosterVersion; oldVersion++)
                {
                    switch (oldVersion)
                    {
                        case 1:
                            UpdateVersion1ToVersion2();
                            break;
                        case RosterVersion:
                            break;
                        default:
                            break;
                    }
                }

                // Write the new roster to file before when the
                // new modules are loaded
                SaveRosterToFile(_filePath);

                updated = true;
            }
            catch
            {
                updated = false;
            }
            return updated;
        }

        /// <summary>
        /// Updates the version 1 roster to version 2.
        /// </summary>
        private static void UpdateVersion1ToVersion2()
        {
            // Need to add new fields
            RosterEntryInfo[] entries = new RosterEntryInfo[2];
            entries[0] = new RosterEntryInfo() { Name = "File Type", FieldType = ALLELIN_DataType.INT32, PrettyName = "File Type", IsSession = true, InResults = false };
            entries[1] = new RosterEntryInfo() { Name = "Roster Version Number", FieldType = ALLELIN_DataType.INT32, PrettyName = "Roster File Version", IsSession = true, InResults = false };

            AddRecordsToRoster(RosterManager.Roster, QBaseModule.RosterGroupName, entries);
        }

        /// <summary>
        /// Adds the records to roster. This method is only meant to be used on
        /// RosterEntryInfo types.
        /// </summary>
        /// <param name="rosterList">The roster list.</param>
        /// <param name="rosterGroupName">Name of the roster group.</param>
        /// <param name="entries">The entries.</param>
        /// <returns>True if the roster was found; otherwise false.</returns>
        private static bool AddRecordsToRoster(List<RosterGroup> rosterList, string rosterGroupName, RosterEntryInfo[] entries)
        {
            bool rosterEntriesAdded = false;
            foreach (RosterGroup group in rosterList)
            {
                if (string.Compare(group.Name, rosterGroupName, true) == 0)
                {
                    group.Entries.AddRange(entries);
                    rosterEntriesAdded = true;
                    break;
                }
            }

            if (!rosterEntriesAdded)
            {
                foreach (RosterGroup group in rosterList)
                {
                    rosterEntriesAdded = AddRecordsToRoster(group.Groups, rosterGroupName, entries);

                    if (rosterEntriesAdded)
                    {
                        break;
                    }
                }
            }

            return rosterEntriesAdded;
        }

        /// <summary>
        /// Builds a map from the group name to the group for quick
        /// reference later.
        /// </summary>
        /// <param name="rosterGroup">The roster group.</param>
        private static void BuildRosterMap(List<RosterGroup> rosterGroup)
        {
            foreach (RosterGroup group in rosterGroup)
            {
                RosterMap.Add(group.Name, group);

                BuildRosterMap(group.Groups);
            }
        }

        /// <summary>
        /// Builds the summary entries for fields in device table (Input RosterEntryMeas), MeterInfo/MeterItems table
        /// (RosterEntryMeas with valid MeterID) and SessionInfo (RosterEntryInfo where InResults == true)
        /// </summary>
        private static void BuildSummaryEntries()
        {
            foreach (KeyValuePair<string, RosterGroup> item in RosterMap)
            {
                string deviceName = item.Key;
                List<RosterEntryBase> rosterEntries = new List<RosterEntryBase>();

                _rostersByDeviceType.Add(deviceName, rosterEntries);

                RosterGroup rosterGroup = item.Value;

                AddRosterEntries(deviceName, rosterGroup);
            }
        }

        /// <summary>
        /// Adds the roster entries.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="rg">The roster group to iterate over the roster entries.</param>
        private static void AddRosterEntries(string deviceName, RosterGroup rg)
        {
            if (rg == null)
            {
                return;
            }

            //add parent group's roster entries
            AddRosterEntries(deviceName, rg.ParentGroup);
            //grab the roster entry list for a given device type
            List<RosterEntryBase> list = _rostersByDeviceType[deviceName];
            foreach (RosterEntryBase entry in rg.Entries)
            {
                bool isValid = false;
                if (entry is RosterEntryInfo)
                {
                    RosterEntryInfo info = (RosterEntryInfo)entry;
                    isValid = info.InResults;
                }
                else if (entry is RosterEntryMeas)
                {
                    RosterEntryMeas meas = (RosterEntryMeas)entry;
                    isValid = (meas.MeterID != QBaseModule.INVALID_METER_ID);
                }
                else if (entry is RosterEntryParam)
                {
                    //We want RosterEntryParam entries so that the setup enum field in device table can be handled.
                    isValid = true;
                }

                if (isValid)
                {
                    //save roster entry in the list
                    list.Add(entry);
                }
            }
        }
        #endregion Private methods

        #region Private Roster Methods

        /// <summary>
        /// Load the roster from the xml roster file
        /// </summary>
        /// <returns>File version if the roster file has one; otherwise 0.</returns>
        private static int LoadRosterFromFile(string path)
        {
            int fileRosterVersion = 0;
            try
            {
                string rosterVersionValue = string.Empty;

                //load roster from file
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;

                XPathDocument doc;
                using (XmlReader reader = XmlReader.Create(path, readerSettings))
                {
                    doc = new XPathDocument(reader);
                }

                XPathNavigator root = doc.CreateNavigator();

                // Get the roster version
                if (root.MoveToChild(RosterElementName, RosterNsUrl))
                {
                    rosterVersionValue = root.GetAttribute(RosterVersionAttributeName, RosterNsUrl);
                }

                try
                {
                    fileRosterVersion = Convert.ToInt32(rosterVersionValue);
                }
                catch (Exception)
                {
                }

                XPathNodeIterator it = root.Select("/Roster/RosterGroup");
                while (it.MoveNext())
                {
                    //submit group under list of module fields root
                    Roster.Add(RosterGroup.Deserialize(it.Current));
                }
            }
            catch (Exception ex)
            {
                ShowRosterError("Failed to load metadata roster file: " + ex.Message);
            }
            return fileRosterVersion;
        }

        /// <summary>
        /// Save the roster to the roster file in the Users directory
        /// </summary>
        private static void SaveRosterToFile(string rosterFileName)
        {
            try
            {
                string folder = new FileInfo(rosterFileName).DirectoryName;

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // We save this file to a shared location to minimize check-outs
                using (FileStream stm = new FileStream(rosterFileName, FileMode.Create))
                {
                    XmlTextWriter xmlWriter = null;
                    try
                    {
                        xmlWriter = new XmlTextWriter(stm, System.Text.Encoding.UTF8);
                        xmlWriter.Formatting = Formatting.Indented;
                        xmlWriter.WriteStartDocument();
                        xmlWriter.WriteStartElement(RosterElementName);
                        xmlWriter.WriteAttributeString(RosterVersionAttributeName, RosterVersion.ToString());

                        const string lengthString = " IMPORTANT:  The study fields in the results (InResults) MUST match EXACTLY ";
                        const string lengthString2 = "             the session fields in the results list ";

                        string commentLine = new string('*', Math.Max(lengthString.Length, lengthString2.Length));
                        xmlWriter.WriteComment(commentLine);
                        xmlWriter.WriteComment(lengthString);
                        xmlWriter.WriteComment(lengthString2);
                        xmlWriter.WriteComment(commentLine);

                        // Loop through each group and write to file in XML format
                        foreach (RosterGroup rosterGroup in Roster)
                        {
                            rosterGroup.Serialize(xmlWriter);
                        }
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                    }
                    catch (Exception ex)
                    {
                        ShowRosterError("Failed to write metadata roster to file: " + ex.Message);
                    }
                    finally
                    {
                        if (xmlWriter != null)
                        {
                            xmlWriter.Close();
                        }

                        // We save this file to a shared location so we need to
                        // allow all users access to the file
                        try
                        {
                            DMSFileSecurity.AddFileSecurityAllUsers(rosterFileName);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                ShowRosterError("Failed to create metadata roster file or folder: " + ex.Message);
            }
        }

        /// <summary>
        /// Tells the user why the roster file could not be read or written (kept apart so that the roster needs no WPF).
        /// </summary>
        private static void ShowRosterError(string message)
        {
            QMessageBox.Show(message, ApplicationAttributes.ProductName);
        }

        #endregion Private Roster Methods

        #region Roster Properties

        /// <summary>
        /// list of summary roster entries keyed by the device name
        /// </summary>
        private static Dictionary<string, List<RosterEntryBase>> _rostersByDeviceType =
            new Dictionary<string, List<RosterEntryBase>>();

        //Make the roster path a property so it is easier to find and compare
        private const string RosterElementName = @"Roster";
        private const string RosterVersionAttributeName = @"Version";
        private static readonly string RosterNsUrl = string.Empty;

        //The current roster file version
        public const int RosterVersion = 3;

        //The full path to the roster file
        private static string _filePath;

        /// <summary>
        /// This dictionary represents the current roster mapped to from a name to the RosterGroup.
        /// It is mostly used for lookup later such as for setting the display value for fields
        /// in a ResultsControl.
        /// </summary>
        public static Dictionary<string, RosterGroup> RosterMap = new Dictionary<string, RosterGroup>();

        /// <summary>
        /// Roster is all fields exclusive of raw data returned from wsp files
        /// </summary>
        public static List<RosterGroup> Roster = new List<RosterGroup>();

        #endregion Roster Properties
    }
}
