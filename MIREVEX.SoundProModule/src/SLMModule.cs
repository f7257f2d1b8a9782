/*
 * Registers a sound level meter family with the host by building, once per process, three built-in
 * settings templates loaded as embedded XML and a shared roster of report fields. The instance
 * constructor then gives the base class this family's converter, panel creator and data access
 * object. The download panel, setup panel and model list are created on first read and reused
 * after that. The template methods map a device model to a saved default name, a built-in template
 * name or built-in XML, and any unmatched model falls to the DL case. HPDEvaulation reads each
 * meter's summary average through the data access object, falls back from Lavg to Leq, and
 * compares the result with a threshold taken from settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DMS.DataTables;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// ALLELIN III SoundPro interface to the ALLELIN III system
    /// </summary>
    public class SLMModule : AcousticModule
    {
        /// <summary>
        /// Used as the display device name, the roster group name and the single model list entry,
        /// so all three always match.
        /// </summary>
        private const string _deviceName = "SoundPro";
        private const string _iconName = "SoundPro.png";

        /// <summary>
        /// Display names of the built-in templates; GetSystemTemplateName returns them and
        /// GetDefaultTemplateName passes them to SelectTemplateName alongside the saved setting.
        /// </summary>
        private const string SoundPro_DLSystemTemplateName =
            "SoundPro DL System Template";
        private const string SoundPro_DLXSystemTemplateName =
            "SoundPro DLX System Template";
        private const string SoundPro_SESystemTemplateName =
            "SoundPro SE System Template";

        /// <summary>
        /// XML text of the built-in templates, read once in the static constructor and handed out
        /// by GetSystemTemplate and GetDefaultTemplate.
        /// </summary>
        private static readonly string _spDLSystemTemplate;
        private static readonly string _spDLXSystemTemplate;
        private static readonly string _spSESystemTemplate;

        /// <summary>
        /// Static, so the list built on first read is shared by every instance of the module.
        /// </summary>
        private static List<DeviceImageAndInfo> _modelList;

        /// <summary>
        /// Created on the first read of DownloadManager and kept for the life of this instance.
        /// </summary>
        private IDownloadManager _downloadManager;

	    private ISetupInfo _SetupPanel;

        #region Roster Data

        /// <summary>
        /// One roster shared by all instances, returned by GetRosterTable.
        /// </summary>
        private static RosterGroup Roster;

        #endregion

        // filled in using reflection
        private static string _moduleName;

        /// <summary>
        /// Runs once, before the first instance is built or any static member is used, so the
        /// templates, roster and _moduleName are ready when the instance constructor passes
        /// _moduleName to the base.
        /// </summary>
        static SLMModule()
        {
            // The resource names are built from the namespace plus ".Templates." and the file
            // name, so renaming the namespace or a template file changes the name this lookup
            // needs.
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string myNamepace = typeof(SLMModule).Namespace;

            _spDLSystemTemplate = LoadResourceFromAssembly(myAssembly,
                myNamepace + ".Templates.SoundPro DL System Template.xml");
            _spDLXSystemTemplate = LoadResourceFromAssembly(myAssembly,
                myNamepace + ".Templates.SoundPro DLX System Template.xml");
            _spSESystemTemplate = LoadResourceFromAssembly(myAssembly,
                myNamepace + ".Templates.SoundPro SE System Template.xml");

            #region Roster Data

            Roster = new RosterGroup(_deviceName);
            // Points the roster at the parent AcousticModule type rather than at SLMModule itself.
            Roster.ParentType = typeof(SLMModule).BaseType;
            // Twenty entries: the first ten have IsSession true and the last ten false, and each
            // group repeats the same fields for meter 0 and meter 1. Entries that share a Name are
            // told apart only by MeterID and IsSession.
            Roster.Entries =
                new List<RosterEntryBase>(new RosterEntryBase[]
                    {
                        new RosterEntryInfo
                            {
                                Name = "Location",
                                FieldType = ALLELIN_DataType.STRING,
                                PrettyName = "Location",
                                IsSession = true,
                                InResults = false
                            },
                        new RosterEntryInfo
                            {
                                Name = "UserName",
                                FieldType = ALLELIN_DataType.STRING,
                                PrettyName = "User Name",
                                IsSession = true,
                                InResults = false
                            },
                        new RosterEntryMeas
                            {
                                Name = "Lavg",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LAVG",
                                MeasID = MeasurementIDs.Lavg,
                                IsSession = true,
                                MeterID = 0,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryMeas
                            {
                                Name = "LEQ",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LEQ",
                                MeasID = MeasurementIDs.Leq,
                                IsSession = true,
                                MeterID = 0,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryParam
                            {
                                Name = "ExchangeRate",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "Exchange Rate",
                                ParamID = ParameterIDs.Exchange_Rate,
                                IsSession = true,
                                MeterID = 0
                            },
                        new RosterEntryParam
                            {
                                Name = "Response",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "Response",
                                ParamID = ParameterIDs.ResponseID,
                                IsSession = true,
                                MeterID = 0
                            },
                        new RosterEntryMeas
                            {
                                Name = "Lavg",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LAVG",
                                MeasID = MeasurementIDs.Lavg,
                                IsSession = true,
                                MeterID = 1,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryMeas
                            {
                                Name = "LEQ",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LEQ",
                                MeasID = MeasurementIDs.Leq,
                                IsSession = true,
                                MeterID = 1,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryParam
                            {
                                Name = "ExchangeRate",
                                FieldType = ALLELIN_DataType.INT32,
                                PrettyName = "Exchange Rate",
                                ParamID = ParameterIDs.Exchange_Rate,
                                IsSession = true,
                                MeterID = 1
                            },
                        new RosterEntryParam
                            {
                                Name = "Response",
                                FieldType = ALLELIN_DataType.INT32,
                                PrettyName = "Response",
                                ParamID = ParameterIDs.ResponseID,
                                IsSession = true,
                                MeterID = 1
                            },
                        new RosterEntryInfo
                            {
                                Name = "Location",
                                FieldType = ALLELIN_DataType.STRING,
                                PrettyName = "Location",
                                IsSession = false,
                                InResults = false
                            },
                        new RosterEntryInfo
                            {
                                Name = "UserName",
                                FieldType = ALLELIN_DataType.STRING,
                                PrettyName = "User Name",
                                IsSession = false,
                                InResults = false
                            },
                        new RosterEntryMeas
                            {
                                Name = "Lavg",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LAVG",
                                MeasID = MeasurementIDs.Lavg,
                                IsSession = false,
                                MeterID = 0,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryMeas
                            {
                                Name = "LEQ",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LEQ",
                                MeasID = MeasurementIDs.Leq,
                                IsSession = false,
                                MeterID = 0,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryParam
                            {
                                Name = "ExchangeRate",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "Exchange Rate",
                                ParamID = ParameterIDs.Exchange_Rate,
                                IsSession = false,
                                MeterID = 0
                            },
                        new RosterEntryParam
                            {
                                Name = "Response",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "Response",
                                ParamID = ParameterIDs.ResponseID,
                                IsSession = false,
                                MeterID = 0
                            },
                        new RosterEntryMeas
                            {
                                Name = "Lavg",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LAVG",
                                MeasID = MeasurementIDs.Lavg,
                                IsSession = false,
                                MeterID = 1,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryMeas
                            {
                                Name = "LEQ",
                                FieldType = ALLELIN_DataType.DOUBLE,
                                PrettyName = "LEQ",
                                MeasID = MeasurementIDs.Leq,
                                IsSession = false,
                                MeterID = 1,
                                FilterID = FilterIDs.OFF
                            },
                        new RosterEntryParam
                            {
                                Name = "ExchangeRate",
                                FieldType = ALLELIN_DataType.INT32,
                                PrettyName = "Exchange Rate",
                                ParamID = ParameterIDs.Exchange_Rate,
                                IsSession = false,
                                MeterID = 1
                            },
                        new RosterEntryParam
                            {
                                Name = "Response",
                                FieldType = ALLELIN_DataType.INT32,
                                PrettyName = "Response",
                                ParamID = ParameterIDs.ResponseID,
                                IsSession = false,
                                MeterID = 1
                            }

                    });
            #endregion

            // Taken from the assembly name at run time; the instance constructor reads this value,
            // which is why it is set here in the static constructor.
            _moduleName = myAssembly.GetName().Name;
        }

        /// <summary>
        /// Each instance gets its own converter, panel creator and data access object, while the
        /// roster and templates stay static.
        /// </summary>
        public SLMModule()
            : base(_deviceName,
            new SLMConvertRecording(),
            new SLMPanelCreator(),
            FamilyTypes.Sound,
            _moduleName,
            _iconName,
            new SLM_DAL())
        { }

        public override string RosterName
        {
            // Same constant as the roster group name, so roster lookups by this name find the
            // group built above.
            get { return _deviceName; }
        }

        public override IDownloadManager DownloadManager
        {
            get
            {

                // Built on first read only, so every caller of this instance gets the same
                // download control.
                if (_downloadManager == null)
                {
                    _downloadManager = new SLMDownloadControl();
                }

                return _downloadManager;
            }
        }

        public override ISetupInfo SetupPanel
        {
            get
            {

                // Same lazy pattern as DownloadManager: one setup panel per module instance.
                if (_SetupPanel == null)
                {
                    _SetupPanel = new SLMSetupPanel();
                }

                return _SetupPanel;
            }
        }

        public override int SchemaVersion
        {
            get
            {
                // Delegates to the static method so code without an instance reads the same
                // version number.
                return GetSchemaVersion();
            }
        }

        public override List<DeviceImageAndInfo> ModelList
        {
            get
            {
                if (_modelList == null)
                {
                    // Holds a single entry, even though SupportsDeviceType accepts three model
                    // types.
                    _modelList = new List<DeviceImageAndInfo>
						{
							new DeviceImageAndInfo(LoadImage("Images/SoundPro.png"), 
                            _deviceName,
							DeviceModelTypes.SoundPro_DL),
						};
                }
                return _modelList;
            }
        }

        // Checks supported types for this module.
        public override bool SupportsDeviceType(DeviceModelTypes modelToCheck)
        {
            // The array is rebuilt on every call; adding a model here does not add it to ModelList
            // or to the template switches.
            DeviceModelTypes[] devModels = new DeviceModelTypes[]
            {
                DeviceModelTypes.SoundPro_SE,
                DeviceModelTypes.SoundPro_DL,
                DeviceModelTypes.SoundPro_DLX
            };

            // IndexOf returns -1 when the value is absent, so for example SoundProDLX gives index
            // 2 and true, while any other model gives false.
            return Array.IndexOf(devModels, modelToCheck) >= 0;
        }

        public override HPDHelper HPDEvaulation(BaseModuleDAL dal, bool IsSession, Guid ID)
        {
            HPDHelper helper = new HPDHelper();
            // Throws InvalidCastException if the caller passes a data access object of another
            // family.
            SLM_DAL slmDal = (SLM_DAL)dal;

            // The setting is multiplied by ten before comparison, so for example a setting of 85
            // becomes 850, and a summary value of 851 sets the status true while exactly 850 does
            // not, because the test is strictly greater.
            double hpdThreshold = Settings.Default.ProtectionThresholdValue * 10;

            // Two readings Lavg
            helper.measValue0 = ValidateHPDAverage(slmDal.GetSummaryValueByMeter(IsSession, ID, MeasurementIDs.Lavg, 0));
            // The label travels with the value so the report can show which measurement was
            // compared.
            helper.measText0 = "Lavg";
            helper.measValue1 = ValidateHPDAverage(slmDal.GetSummaryValueByMeter(IsSession, ID, MeasurementIDs.Lavg, 1));
            helper.measText1 = "Lavg";

            // Only when the validated Lavg for meter 0 comes back null is Leq read instead, and
            // the label is switched to match; the two meters fall back independently.
            if (helper.measValue0 == null)
            {
                helper.measValue0 =
                    ValidateHPDAverage(slmDal.GetSummaryValueByMeter(IsSession, ID, MeasurementIDs.Leq,
                                                                     0));
                helper.measText0 = "Leq";
            }

            if (helper.measValue1 == null)
            {
                helper.measValue1 =
                    ValidateHPDAverage(slmDal.GetSummaryValueByMeter(IsSession, ID, MeasurementIDs.Leq,
                                                                     1));
                helper.measText1 = "Leq";
            }

            // When both Lavg and Leq are null for a meter, its status is never assigned here and
            // keeps whatever HPDHelper starts with.
            if (helper.measValue0 != null)
            {
                helper.HPDStatus0 = Convert.ToDouble(helper.measValue0) > hpdThreshold;
            }

            if (helper.measValue1 != null)
            {
                helper.HPDStatus1 = Convert.ToDouble(helper.measValue1) > hpdThreshold;
            }

            return helper;
        }

        public override DMSDataSet MakeDataSet()
        {
            // A throwaway data access object is created only to build the empty data set.
            return new SLM_DAL().MakeDataSet();
        }

        public override BaseModuleDAL MakeEmptyDAL()
        {
            return new SLM_DAL();
        }

        #region ITemplates

        /// <summary>
        /// The saved setting for the model and the matching built-in name are both passed to
        /// SelectTemplateName, which chooses between them.
        /// </summary>
        public override string GetDefaultTemplateName(DeviceModelTypes deviceTypeID)
        {
            string rtnVal;
            switch (deviceTypeID)
            {
                case DeviceModelTypes.SoundPro_DLX:
                    rtnVal = SelectTemplateName(Settings.Default.SoundProDLXDefaultTemplate, SoundPro_DLXSystemTemplateName);
                    break;

                case DeviceModelTypes.SoundPro_SE:
                    rtnVal = SelectTemplateName(Settings.Default.SoundProSEDefaultTemplate, SoundPro_SESystemTemplateName);
                    break;

                // SoundPro and every model not listed above use the DL settings and DL template,
                // so a new model added to SupportsDeviceType lands here unless it gets its own
                // case.
                case DeviceModelTypes.SoundPro_DL:
                default:
                rtnVal = SelectTemplateName(Settings.Default.SoundProDLDefaultTemplate, SoundPro_DLSystemTemplateName);
                    break;
            }
            return rtnVal;
        }

        /// <summary>
        /// Uses the same model-to-template mapping as the other template methods; a new case must
        /// be added to all of them to stay consistent.
        /// </summary>
        public override string GetSystemTemplateName(DeviceModelTypes deviceTypeID)
        {
            string rtnVal;
            switch (deviceTypeID)
            {
                case DeviceModelTypes.SoundPro_DLX:
                    rtnVal = SoundPro_DLXSystemTemplateName;
                    break;
                case DeviceModelTypes.SoundPro_SE:
                    rtnVal = SoundPro_SESystemTemplateName;
                    break;
                case DeviceModelTypes.SoundPro_DL:
                default:
                rtnVal = SoundPro_DLSystemTemplateName;
                    break;
            }
            return rtnVal;
        }

        /// <summary>
        /// Returns the XML loaded in the static constructor, so repeated calls do not read the
        /// assembly again.
        /// </summary>
        public override string GetSystemTemplate(DeviceModelTypes deviceTypeID)
        {
            string rtnVal;
            switch (deviceTypeID)
            {
                case DeviceModelTypes.SoundPro_DLX:
                    rtnVal = _spDLXSystemTemplate;
                    break;
                case DeviceModelTypes.SoundPro_SE:
                    rtnVal = _spSESystemTemplate;
                    break;
                case DeviceModelTypes.SoundPro_DL:
                default:
                rtnVal = _spDLSystemTemplate;
                    break;
            }
            return rtnVal;
        }


        /// <summary>
        /// Writes only the setting that matches the model; as in the getters, unmatched models
        /// overwrite the DL setting.
        /// </summary>
        public override void SetDefaultTemplateName(DeviceModelTypes deviceTypeID, string templateName)
        {

            switch (deviceTypeID)
            {
                case DeviceModelTypes.SoundPro_DLX:
                    Settings.Default.SoundProDLXDefaultTemplate = templateName;
                    break;

                case DeviceModelTypes.SoundPro_SE:
                    Settings.Default.SoundProSEDefaultTemplate = templateName;
                    break;

                case DeviceModelTypes.SoundPro_DL:
                default:
                Settings.Default.SoundProDLDefaultTemplate = templateName;
                    break;
            }
            // Saves all user settings right away, so the new default survives a restart without
            // any further call.
            Settings.Default.Save();
        }

        /// <summary>
        /// The saved template name and the built-in XML for the model are both handed to
        /// LoadALLELINTemplate, which produces the returned template text.
        /// </summary>
        public override string GetDefaultTemplate(DeviceModelTypes deviceTypeID)
        {
            string rtnVal;
            switch (deviceTypeID)
            {
                case DeviceModelTypes.SoundPro_DLX:
                    rtnVal = LoadALLELINTemplate(Settings.Default.SoundProDLXDefaultTemplate, _spDLXSystemTemplate);
                    break;

                case DeviceModelTypes.SoundPro_SE:
                    rtnVal = LoadALLELINTemplate(Settings.Default.SoundProSEDefaultTemplate, _spSESystemTemplate);
                    break;

                case DeviceModelTypes.SoundPro_DL:
                default:
                rtnVal = LoadALLELINTemplate(Settings.Default.SoundProDLDefaultTemplate, _spDLSystemTemplate);
                    break;
            }
            return rtnVal;
        }
        #endregion

        /// <summary>
        /// Returns the shared static roster itself, so a caller that edits its entries changes them
        /// for every user of this module.
        /// </summary>
        static public RosterGroup GetRosterTable()
        {
            return Roster;
        }

        /// <summary>
        /// Fixed at 1; SchemaVersion returns this same value.
        /// </summary>
        static public int GetSchemaVersion()
        {
            return 1;
        }

    }
}
