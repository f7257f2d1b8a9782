/*
 * The SoundExaminer module: a sound level meter of the Sound family. Its session files (.SES) are read
 * by the module manager's SESFileParser (a file without a meter features record is a SoundExaminer's),
 * converted into session files by SoundExaminerConvertRecording and read through SoundExaminerDAL; its
 * panels come from SoundExaminerPanelCreator and its downloads from SoundExaminerDownloadControl. The
 * program sends the meter no setup, so the module has no setup panel. The system template (shipped in
 * Templates) opens the information panels; the user's default template is kept in the settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DMS.DataTables;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Config.Properties;

namespace MIREVEX.SoundExaminerModule
{
    public class SoundExaminerModule : AcousticModule
    {
        private const string _deviceName = "SoundExaminer";
        private const string _iconName = "SoundExaminer.png";
        private const string _systemTemplateName = "SoundExaminer System Template";

        private static readonly string _moduleName = Assembly.GetExecutingAssembly().GetName().Name;
        private static readonly string _systemTemplate =
            LoadResourceFromAssembly(Assembly.GetExecutingAssembly(), typeof(SoundExaminerModule).Namespace + ".Templates." + _systemTemplateName + ".xml");
        private static List<DeviceImageAndInfo> _modelList;
        private static RosterGroup Roster = new RosterGroup(_deviceName)
        {
            ParentType = typeof(SoundExaminerModule).BaseType,
            Entries = new List<RosterEntryBase>()
        };

        private IDownloadManager _downloadManager;

        public SoundExaminerModule()
            : base(_deviceName, new SoundExaminerConvertRecording(), new SoundExaminerPanelCreator(), FamilyTypes.Sound, _moduleName, _iconName, new SoundExaminerDAL())
        { }

        public override string RosterName
        {
            get { return _deviceName; }
        }

        public override IDownloadManager DownloadManager
        {
            get
            {
                if (_downloadManager == null)
                {
                    _downloadManager = new SoundExaminerDownloadControl();
                }
                return _downloadManager;
            }
        }

        public override ISetupInfo SetupPanel
        {
            get { return null; }
        }

        public override int SchemaVersion
        {
            get { return SoundExaminerDAL.SoundExaminerSchemaVersion; }
        }

        public override List<DeviceImageAndInfo> ModelList
        {
            get
            {
                if (_modelList == null)
                {
                    _modelList = new List<DeviceImageAndInfo>
                    {
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), _deviceName, DeviceModelTypes.SoundExaminer)
                    };
                }
                return _modelList;
            }
        }

        public override bool SupportsDeviceType(DeviceModelTypes modelType)
        {
            return modelType == DeviceModelTypes.SoundExaminer;
        }

        /// <summary>
        /// The meter's Lavg (its Leq when it has none) against the protection threshold of the settings, in
        /// tenths of a decibel as the summaries hold them.
        /// </summary>
        public override HPDHelper HPDEvaulation(BaseModuleDAL dal, bool isSession, Guid ID)
        {
            AcousticModuleDAL seDal = (AcousticModuleDAL)dal;
            HPDHelper helper = new HPDHelper();

            helper.measText0 = "Lavg";
            helper.measValue0 = ValidateHPDAverage(seDal.GetSummaryValueByMeter(isSession, ID, MeasurementIDs.Lavg, 0));
            if (helper.measValue0 == null)
            {
                helper.measValue0 = ValidateHPDAverage(seDal.GetSummaryValueByMeter(isSession, ID, MeasurementIDs.Leq, 0));
                helper.measText0 = "Leq";
            }
            if (helper.measValue0 != null)
            {
                helper.HPDStatus0 = Convert.ToDouble(helper.measValue0) > Settings.Default.ProtectionThresholdValue * 10;
            }
            return helper;
        }

        public override DMSDataSet MakeDataSet()
        {
            return new SoundExaminerDAL().MakeDataSet();
        }

        public override BaseModuleDAL MakeEmptyDAL()
        {
            return new SoundExaminerDAL();
        }

        #region ITemplates

        public override string GetDefaultTemplateName(DeviceModelTypes deviceTypeID)
        {
            return SelectTemplateName(Settings.Default.SoundExaminerDefaultTemplate, _systemTemplateName);
        }

        public override string GetSystemTemplateName(DeviceModelTypes deviceTypeID)
        {
            return _systemTemplateName;
        }

        public override string GetSystemTemplate(DeviceModelTypes deviceTypeID)
        {
            return _systemTemplate;
        }

        public override void SetDefaultTemplateName(DeviceModelTypes deviceTypeID, string templateName)
        {
            Settings.Default.SoundExaminerDefaultTemplate = templateName;
            Settings.Default.Save();
        }

        public override string GetDefaultTemplate(DeviceModelTypes deviceTypeID)
        {
            return LoadALLELINTemplate(Settings.Default.SoundExaminerDefaultTemplate, _systemTemplate);
        }

        #endregion

        public static new RosterGroup GetRosterTable()
        {
            return Roster;
        }
    }
}
