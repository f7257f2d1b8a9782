/*
 * Defines the noise family's module base: a static roster describing the result columns, and a
 * check of measured sound levels against a hearing-protection threshold. The roster is built once
 * by the static constructor and handed out through GetRosterTable. HPDEvaulation reads per-meter
 * summaries from the acoustic data layer, falls back from Lavg to Leq for each meter on its own,
 * and compares what it finds with the configured threshold. Both constructors fix the family to
 * Noise and pass everything else to AcousticModule, so concrete devices supply only their names,
 * recording converter, panel creator and, optionally, a data layer.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Config.Properties;

namespace MIREVEX.NoiseFamilyModule
{
    /// <summary>
    /// Abstract: concrete noise devices derive from it and inherit the shared roster and the
    /// protection check.
    /// </summary>
    public abstract class NoiseModule : AcousticModule
    {
        /// <summary>
        /// One roster for every noise module, named by the enum member name of FamilyTypes.Noise;
        /// it is filled by the static constructor before any member of the class is used.
        /// </summary>
        static RosterGroup Roster =
            new RosterGroup(FamilyTypes.Noise.ToString());

        static NoiseModule()
        {
            // Records AcousticModule, the direct base type of this class, as the parent of this
            // group.
            Roster.ParentType = typeof(NoiseModule).BaseType;
            // Twenty-eight entries in two halves, first with IsSession true and then false; each
            // half holds the two info fields and, for meter 0 and then meter 1, setting name,
            // Lavg, LEQ, Dose, TWA and criterion level. Names repeat across halves and meters, so
            // an entry is told apart only by Name together with IsSession and MeterID.
            // Measurements and the criterion level are DOUBLE; names, location and setting are
            // STRING.
            Roster.Entries = new List<RosterEntryBase>(
                new RosterEntryBase[]
            {
                new RosterEntryInfo() { Name = "UserName", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Employee Name",
                    IsSession = true, InResults = true},
                new RosterEntryInfo() { Name = "Location", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Work Area",
                    IsSession = true, InResults = true},
                new RosterEntryParam() { Name = "SettingName", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Setting Name",
                    ParamID = ParameterIDs.DosimeterSettingName, IsSession = true, MeterID = 0 },
                new RosterEntryMeas() { Name = "Lavg", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Lavg",
                    MeasID = MeasurementIDs.Lavg, IsSession = true, MeterID = 0 },
                new RosterEntryMeas() { Name = "LEQ", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "LEQ",
                    MeasID = MeasurementIDs.Leq, IsSession = true, MeterID = 0 },
                new RosterEntryMeas() { Name = "Dose", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Dose",
                    MeasID = MeasurementIDs.Dose, IsSession = true, MeterID = 0 },
                new RosterEntryMeas() { Name = "TWA", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "TWA",
                    MeasID = MeasurementIDs.TWA,IsSession = true, MeterID = 0},
                new RosterEntryParam() { Name = "CriterionLevel", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Criterion Level", ParamID = 
                    ParameterIDs.CriterionLevel , IsSession = true, MeterID = 0 },
                new RosterEntryParam() { Name = "SettingName", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Setting Name",
                    ParamID = ParameterIDs.DosimeterSettingName, IsSession = true, MeterID = 1 },
                new RosterEntryMeas() { Name = "Lavg", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Lavg",
                    MeasID = MeasurementIDs.Lavg, IsSession = true, MeterID = 1 },
                new RosterEntryMeas() { Name = "LEQ", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "LEQ",
                    MeasID = MeasurementIDs.Leq, IsSession = true, MeterID = 1 },
                new RosterEntryMeas() { Name = "Dose", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Dose",
                    MeasID = MeasurementIDs.Dose, IsSession = true, MeterID = 1 },
                new RosterEntryMeas() { Name = "TWA", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "TWA",
                    MeasID = MeasurementIDs.TWA,IsSession = true, MeterID = 1},
                new RosterEntryParam() { Name = "CriterionLevel", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Criterion Level", ParamID = 
                    ParameterIDs.CriterionLevel, IsSession = true, MeterID = 1 },
                new RosterEntryInfo() { Name = "UserName", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Employee Name",
                    IsSession = false, InResults = true},
                new RosterEntryInfo() { Name = "Location", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Work Area",
                    IsSession = false, InResults = true},
                new RosterEntryParam() { Name = "SettingName", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Setting Name",
                    ParamID = ParameterIDs.DosimeterSettingName, IsSession = false, MeterID = 0 },
                new RosterEntryMeas() { Name = "Lavg", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Lavg",
                    MeasID = MeasurementIDs.Lavg, IsSession = false, MeterID = 0 },
                new RosterEntryMeas() { Name = "LEQ", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "LEQ",
                    MeasID = MeasurementIDs.Leq, IsSession = false, MeterID = 0 },
                new RosterEntryMeas() { Name = "Dose", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Dose",
                    MeasID = MeasurementIDs.Dose, IsSession = false, MeterID = 0 },
                new RosterEntryMeas() { Name = "TWA", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "TWA",
                    MeasID = MeasurementIDs.TWA, IsSession = false, MeterID = 0 },
                new RosterEntryParam() { Name = "CriterionLevel", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Criterion Level", ParamID = 
                    ParameterIDs.CriterionLevel, IsSession = false, MeterID = 0 },
                new RosterEntryParam() { Name = "SettingName", FieldType = 
                    ALLELIN_DataType.STRING, PrettyName = "Setting Name",
                    ParamID = ParameterIDs.DosimeterSettingName , IsSession = false, MeterID = 1 },
                new RosterEntryMeas() { Name = "Lavg", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Lavg",
                    MeasID = MeasurementIDs.Lavg, IsSession = false , MeterID = 1 },
                new RosterEntryMeas() { Name = "LEQ", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "LEQ",
                    MeasID = MeasurementIDs.Leq, IsSession = false , MeterID = 1 },
                new RosterEntryMeas() { Name = "Dose", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Dose",
                    MeasID = MeasurementIDs.Dose, IsSession = false , MeterID = 1 },
                new RosterEntryMeas() { Name = "TWA", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "TWA",
                    MeasID = MeasurementIDs.TWA, IsSession = false , MeterID = 1 },
                new RosterEntryParam() { Name = "CriterionLevel", FieldType = 
                    ALLELIN_DataType.DOUBLE, PrettyName = "Criterion Level", ParamID = 
                    ParameterIDs.CriterionLevel, IsSession = false , MeterID = 1 },
            });
        }

        /// <summary>
        /// Passes FamilyTypes.Noise to the base in place of a caller-chosen family; no data layer
        /// is given here.
        /// </summary>
        public NoiseModule(
            string deviceName,
            IConvertRecording recording,
            IPanelCreator panelCreator,
            string moduleName,
            string iconName) : base(deviceName, recording, panelCreator,
            FamilyTypes.Noise, moduleName, iconName)
        {
        }

        /// <summary>
        /// Same as the other constructor but hands a ready BaseModuleDAL to the base.
        /// </summary>
        public NoiseModule(string name, IConvertRecording recording, IPanelCreator panelCreator,
            string moduleName, string iconName, BaseModuleDAL dal) : base(name, recording,
            panelCreator, FamilyTypes.Noise, moduleName, iconName, dal)
        {

        }

        /// <summary>
        /// Each meter's Lavg (its Leq when it has none) against the protection threshold of the settings, in tenths
        /// of a decibel as the summaries hold them.
        /// </summary>
        public override HPDHelper HPDEvaulation(BaseModuleDAL dal, bool isSession, Guid ID)
        {
            // The cast throws InvalidCastException when the caller passes a data layer that is not
            // an AcousticModuleDAL, which is where the per-meter summary lookup lives.
            AcousticModuleDAL noiseDal = (AcousticModuleDAL)dal;
            // Scaled to the summaries' tenths of a decibel: a setting of 85 gives 850, so a stored
            // 851 (85.1 dB) is flagged.
            double hpdThreshold = Settings.Default.ProtectionThresholdValue * 10;
            HPDHelper helper = new HPDHelper();

            // Both labels start as Lavg and are changed only for a meter that falls back to Leq.
            helper.measText0 = helper.measText1 = "Lavg";
            // A null from ValidateHPDAverage is taken as no usable Lavg for that meter and
            // triggers the Leq lookup below.
            helper.measValue0 = ValidateHPDAverage(noiseDal.GetSummaryValueByMeter(isSession, ID, MeasurementIDs.Lavg, 0));
            helper.measValue1 = ValidateHPDAverage(noiseDal.GetSummaryValueByMeter(isSession, ID, MeasurementIDs.Lavg, 1));
            // Each meter falls back on its own; the label becomes Leq even if the Leq value is
            // null too, so the text names the last measurement tried, not necessarily one that was
            // found.
            if (helper.measValue0 == null)
            {
                helper.measValue0 = ValidateHPDAverage(noiseDal.GetSummaryValueByMeter(isSession, ID, MeasurementIDs.Leq, 0));
                helper.measText0 = "Leq";
            }
            if (helper.measValue1 == null)
            {
                helper.measValue1 = ValidateHPDAverage(noiseDal.GetSummaryValueByMeter(isSession, ID, MeasurementIDs.Leq, 1));
                helper.measText1 = "Leq";
            }
            // A meter with neither Lavg nor Leq gets no status assigned, leaving HPDStatus0 at
            // whatever HPDHelper starts it with.
            if (helper.measValue0 != null)
            {
                // Strictly greater: with threshold 850, a value of exactly 850 is not flagged,
                // while 850.1 is.
                helper.HPDStatus0 = Convert.ToDouble(helper.measValue0) > hpdThreshold;
            }
            if (helper.measValue1 != null)
            {
                helper.HPDStatus1 = Convert.ToDouble(helper.measValue1) > hpdThreshold;
            }
            return helper;
        }

        /// <summary>
        /// Returns the roster built in the static constructor; it is not rebuilt per call or per
        /// instance.
        /// </summary>
        public static RosterGroup GetRosterTable()
        {
            return Roster;
        }
    }
}
