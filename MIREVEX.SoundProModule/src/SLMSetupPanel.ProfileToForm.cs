/*
 * Copies one stored setup profile, identified by its file name, into the controls of the
 * level-meter setup panel. PopulateFormFromDatabase is the only entry point shown, and it calls
 * one loader per tab in a fixed order. Each loader reads stored values through the shared _setup
 * object, converts them with Convert, and assigns them to combo boxes, numeric spinners, check
 * boxes, radio buttons and the _tlpStart and _tlpStop editors. The triggering loader uses
 * GetSourceProfileTrigger to choose which stored start and stop trigger to show. RADIOBUTTON_Level
 * is written by both the triggering and the alarms loader, so the call order decides its final
 * state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.SoundProModule.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.SoundProModule.Setup;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Sound and Vibration Level Meter specific setup controls
    /// </summary>
    public partial class SLMSetupPanel : UserControl, ISetupInfo
    {
        /// <summary>
        /// Fills every tab from the profile named by fileName, one loader at a time.
        /// SetDefaultCheckboxStates runs last, so it works on the values the loaders have just set.
        /// Reordering the calls changes which loader's value survives in controls that more than
        /// one loader writes.
        /// </summary>
        private void PopulateFormFromDatabase(string fileName)
        {
            // Reads the Meter tab first, including the Filter, Response and Threshold settings
            // that are stored per meter channel.
            PopulateMeterTabFromDatabase(fileName);
            PopulateMeasurementsTabFromDatabase(fileName);
            PopulateLoggingTabFromDatabase(fileName);
            PopulateTriggeringTabFromDatabase(fileName);
            PopulateAlarmsTabFromDatabase(fileName);
            PopulateSecurityTabFromDatabase(fileName);
            PopulateCurvesTabFromDatabase(fileName);
            PopulateOptionsTabFromDatabase(fileName);
            SetDefaultCheckboxStates();
        }

        /// <summary>
        /// Each setting is read twice, once for SoundProMeter.Meter1 and once for Meter2, and goes
        /// into the control pair whose name ends in 1 or 2. The mode setting is the only one read
        /// for Meter1 alone.
        /// </summary>
        private void PopulateMeterTabFromDatabase(string fileName)
        {
            // Meter1 Weighting (Filter) And Response (Frequency)
            // --------------------------------------------------
            SelectComboBoxItemFromID(ref COMBOBOX_Weighting1, Convert.ToInt32(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.WeightingID)));
            // The stored weighting is converted to an int ID, and SelectComboBoxItemFromID picks
            // the combo item carrying that ID instead of using it as an index.
            SelectComboBoxItemFromID(ref COMBOBOX_Weighting2, Convert.ToInt32(_setup.GetProfileMeterParameter
              (fileName, SoundProMeter.Meter2, ParameterIDs.WeightingID)));
            // Response uses the same ID lookup as weighting, once for each meter channel.
            SelectComboBoxItemFromID(ref COMBOBOX_Response1, Convert.ToInt32(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.ResponseID)));
            SelectComboBoxItemFromID(ref COMBOBOX_Response2, Convert.ToInt32(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter2, ParameterIDs.ResponseID)));

            // Exchange Rate, Criterion Level, Upper Limit, Projection Time and Threshold
            NUMUPDOWN_ExchangeRate1.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.Exchange_Rate));
            // Numeric spinners take decimals, so every stored value passes through
            // Convert.ToDecimal before it is assigned.
            NUMUPDOWN_ExchangeRate2.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter2, ParameterIDs.Exchange_Rate));
            NUMUPDOWN_CriterionLevel1.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.CriterionLevel));
            NUMUPDOWN_CriterionLevel2.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter2, ParameterIDs.CriterionLevel));
            NUMUPDOWN_UpperLimit1.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.ULL));
            NUMUPDOWN_UpperLimit2.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter2, ParameterIDs.ULL));
            NUMUPDOWN_ProjectionTime1.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.ProjectionTime));
            NUMUPDOWN_ProjectionTime2.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter2, ParameterIDs.ProjectionTime));
            NUMUPDOWN_Threshold1.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.Threshold));
            NUMUPDOWN_Threshold2.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter2, ParameterIDs.Threshold));

            // Meter Thresholding Enable
            CHECKBOX_Meter1ThresholdEnable.IsChecked = Convert.ToBoolean(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.IntegratingThresholdEnable));
            CHECKBOX_Meter2ThresholdEnable.IsChecked = Convert.ToBoolean(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter2, ParameterIDs.IntegratingThresholdEnable));

            // Meter mode select
            SelectComboBoxItemFromID(ref COMBOBOX_MeterMode, Convert.ToInt32(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.ModeID)));
        }

        /// <summary>
        /// Resets the optional measurement boxes, then sets them from the profile and maps the
        /// stored TAKT time to a combo index. It finishes with the four exceedance percentages.
        /// </summary>
        private void PopulateMeasurementsTabFromDatabase(string fileName)
        {
            // Clear everything
            // Just incase something isn't covered from the enabled measurements
            CHECKBOX_CustomExceedanceLevel1Enable.IsChecked = false;
            CHECKBOX_CustomExceedanceLevel2Enable.IsChecked = false;
            CHECKBOX_CustomExceedanceLevel3Enable.IsChecked = false;
            CHECKBOX_CustomExceedanceLevel4Enable.IsChecked = false;
            CHECKBOX_LDNEnable.IsChecked = false;
            CHECKBOX_CNELEnable.IsChecked = false;
            CHECKBOX_CMinusAEnable.IsChecked = false;

            // This index holds only until the stored TAKT time is mapped below, where every path
            // assigns an index again.
            COMBOBOX_TaktTime.SelectedIndex = 1; // default TAKT time


            _setup.GetEnabledMeasurements();

            // Each enable is a profile-wide value, not a per-meter one, read with
            // GetProfileParameter and converted with Convert.ToBoolean.
            CHECKBOX_CustomExceedanceLevel1Enable.IsChecked = Convert.ToBoolean(_setup.GetProfileParameter(fileName, ParameterIDs.CEL1Enable));
            CHECKBOX_CustomExceedanceLevel2Enable.IsChecked = Convert.ToBoolean(_setup.GetProfileParameter(fileName, ParameterIDs.CEL2Enable));
            CHECKBOX_CustomExceedanceLevel3Enable.IsChecked = Convert.ToBoolean(_setup.GetProfileParameter(fileName, ParameterIDs.CEL3Enable));
            CHECKBOX_CustomExceedanceLevel4Enable.IsChecked = Convert.ToBoolean(_setup.GetProfileParameter(fileName, ParameterIDs.CEL4Enable));
            CHECKBOX_LDNEnable.IsChecked = Convert.ToBoolean(_setup.GetProfileParameter(fileName, ParameterIDs.LDNEnable));
            CHECKBOX_CNELEnable.IsChecked = Convert.ToBoolean(_setup.GetProfileParameter(fileName, ParameterIDs.CNELEnable));
            // C minus A is checked only when the profile-wide Filter ID equals WeightingIDs.C. No
            // separate enable flag is read for it.
            CHECKBOX_CMinusAEnable.IsChecked = (int)WeightingIDs.C == Convert.ToInt32(_setup.GetProfileParameter(fileName, ParameterIDs.WeightingID));

            // Enable the CNEL and LDN objects based on filter
            ManageLCAEnabled();

            //set the TAKT time value
            int taktTime = Convert.ToInt32(_setup.GetProfileParameter(fileName, ParameterIDs.TaktmInterval));

            // Only 3 and 5 have their own entries. A stored 3 selects index 1 and 5 selects index
            // 2. Any other value, for example 10, falls to index 0.
            if (taktTime == 3)
                COMBOBOX_TaktTime.SelectedIndex = 1;
            else if (taktTime == 5)
                COMBOBOX_TaktTime.SelectedIndex = 2;
            else
                COMBOBOX_TaktTime.SelectedIndex = 0;

            // Each exceedance percentage is converted to decimal for its spinner, in the same
            // order as the four enables above.
            NUMUPDOWN_CustomExceedanceLevel1Percentage.Value = Convert.ToDecimal(_setup.GetProfileParameter(fileName, ParameterIDs.Ln1));
            NUMUPDOWN_CustomExceedanceLevel2Percentage.Value = Convert.ToDecimal(_setup.GetProfileParameter(fileName, ParameterIDs.Ln2));
            NUMUPDOWN_CustomExceedanceLevel3Percentage.Value = Convert.ToDecimal(_setup.GetProfileParameter(fileName, ParameterIDs.Ln3));
            NUMUPDOWN_CustomExceedanceLevel4Percentage.Value = Convert.ToDecimal(_setup.GetProfileParameter(fileName, ParameterIDs.Ln4));
        }



        /// <summary>
        /// Selects the logging-rate item whose value matches the stored sample count. It then sets
        /// the logged-measurement boxes for each meter from the records
        /// GetChannelLoggedMeasurements returns.
        /// </summary>
        private void PopulateLoggingTabFromDatabase(string fileName)
        {
            // Get Logging Rate
            int databaseLogRate = Convert.ToInt32(_setup.GetProfileParameter(fileName, ParameterIDs.LogRate));
            // The first item whose value equals the stored rate is selected and the search stops.
            // If no item matches, the previous selection stays.
            foreach (SoundProSetupValue s in (COMBOBOX_LoggingRate.Items))
            {
                // Convert.ToInt32 is applied to every item value, so each value must convert to an
                // int.
                if (Convert.ToInt32(s.Value) == databaseLogRate)
                {
                    COMBOBOX_LoggingRate.SelectedItem = s;
                    break;
                }
            }
            // Get Logged Measurements for Meter 1
            var logMeasurements = _setup.GetChannelLoggedMeasurements(fileName, SoundProMeter.Meter1);
            // Iterate through the returned records and check the appropriate boxes
            foreach (SoundProSetupValue sm in logMeasurements)
            {
                // Each record's DatabaseID names the measurement, and its Value holds the flag.
                // The flag goes through Int16 and then Boolean, so 0 clears the box and any
                // nonzero value checks it.
                switch (sm.DatabaseID)
                {
                    case (int)MeasurementIDs.Leq:
                        CHECKBOX_LAverageMeter1Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    case (int)MeasurementIDs.Lpk:
                        CHECKBOX_LPeakMeter1Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    case (int)MeasurementIDs.Lmax:
                        CHECKBOX_LMaxMeter1Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    case (int)MeasurementIDs.Lmin:
                        CHECKBOX_LMinMeter1Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    // The two exceedance levels have logging boxes only for Meter1. Meter2's
                    // switch below has no cases for them.
                    case (int)MeasurementIDs.Ln10:
                        CHECKBOX_L1Meter1Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    case (int)MeasurementIDs.Ln90:
                        CHECKBOX_L2Meter1Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    // Spare4 and every unlisted ID land here. Any unrecognised record therefore
                    // sets the filters box, and if several do, the last one decides its state.
                    case (int)MeasurementIDs.NotApplicable:
                    default:
                        CHECKBOX_FiltersMeter1Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                }
            }

            // The L1 and L2 levels are stored per meter but are read for Meter1 only, after the
            // Meter1 records are processed.
            NUMUPDOWN_L1MeterLevel.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.L1MeterLevel));
            NUMUPDOWN_L2MeterLevel.Value = Convert.ToDecimal(_setup.GetProfileMeterParameter(fileName, SoundProMeter.Meter1, ParameterIDs.L2MeterLevel));

            // The variable is reused for Meter2's records, which are mapped to the Meter2 boxes
            // below.
            logMeasurements = _setup.GetChannelLoggedMeasurements(fileName, SoundProMeter.Meter2);
            // Iterate through the returned records and check the appropriate boxes
            foreach (SoundProSetupValue sm in logMeasurements)
            {
                // Only average, peak, maximum and minimum are handled here. Records with any other
                // ID are skipped without touching any control.
                switch (sm.DatabaseID)
                {
                    case (int)MeasurementIDs.Leq:
                        CHECKBOX_LAverageMeter2Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    case (int)MeasurementIDs.Lpk:
                        CHECKBOX_LPeakMeter2Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    case (int)MeasurementIDs.Lmax:
                        CHECKBOX_LMaxMeter2Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                    case (int)MeasurementIDs.Lmin:
                        CHECKBOX_LMinMeter2Enable.IsChecked =
                                Convert.ToBoolean(Convert.ToInt16(sm.Value));
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the chosen start and stop triggers, then the pause trigger and the two
        /// digital-input triggers, each read with GetTrigger for its own type.
        /// </summary>
        private void PopulateTriggeringTabFromDatabase(string fileName)
        {
            //Source or start trigger
            ProfileTrigger pt = GetSourceProfileTrigger(fileName, true);
            //Stop trigger
            ProfileTrigger pt_stop = GetSourceProfileTrigger(fileName, false);

            // If no stop trigger is stored, the start trigger is copied and marked as a stop
            // trigger. The stop switch below then takes the same type branch as the start.
            if (pt_stop == null)
            {
                //No stop trigger in DB yet. load start info as default info
                pt_stop = new ProfileTrigger(pt);
                //Flag to indicate this is a stop trigger
                pt_stop.TypeStart = false;
            }

            // The two action radio buttons always receive opposite values, so exactly one of them
            // reflects IsRunPause.
            RADIOBUTTON_ActionRunStop.IsChecked = !pt.IsRunPause;
            RADIOBUTTON_ActionRunPause.IsChecked = pt.IsRunPause;

            // Windowed and level radio buttons are likewise set as an exclusive pair from
            // pt.Windowed.
            RADIOBUTTON_Windowed.IsChecked = pt.Windowed;
            RADIOBUTTON_Level.IsChecked = !pt.Windowed;

            // The trigger type picks the source item and the editor field used. Digital sets a
            // logic-level index, Curve sets a curve index, and Timed sets a count of seconds.
            // Every other type, Level included, uses the level fields.
            switch ((ProfileTriggerTypeIDs)pt.TriggerTypeID)
            {
                case ProfileTriggerTypeIDs.ExternalInput:
                    CHECKBOX_RunLevelEnable.IsChecked = pt.Enabled;
                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, FileFlags.TriggerDigital);
                    // Logic high selects index 1 and logic low index 0.
                    _tlpStart.SelectedIndex = pt.IsLogicHigh ? 1 : 0;
                    break;

                case ProfileTriggerTypeIDs.Curve:
                    CHECKBOX_RunLevelEnable.IsChecked = pt.Enabled;
                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, FileFlags.TriggerCurves);
                    // CurveOn is used directly as the editor's index, so the stored value must be
                    // a valid position in that list.
                    _tlpStart.SelectedIndex = pt.CurveOn;
                    break;

                case ProfileTriggerTypeIDs.Delay:
                    CHECKBOX_RunLevelEnable.IsChecked = pt.Enabled;
                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, FileFlags.TriggerTimedRun);
                    // The start editor takes DelayOnSeconds, while the stop editor below takes
                    // TimedRunSeconds.
                    _tlpStart.Seconds = pt.DelayOnSeconds;
                    break;

                default:
                    // For level triggers, the enable comes from LevelOnEnabled instead of Enabled.
                    // The source comes from FilterID, which may be -1 after
                    // GetSourceProfileTrigger has normalised it.
                    CHECKBOX_RunLevelEnable.IsChecked = pt.LevelOnEnabled;
                    SetTriggerSourceIndexFromID(COMBOBOX_RunTriggerSource, pt.FilterID);
                    // The level is stored in tenths of a decibel. A stored 855 becomes 85.5 after
                    // the decimal division.
                    _tlpStart.DB = (decimal)pt.LevelOn / 10;
                    break;
            }
            //Load the stop trigger
            switch ((ProfileTriggerTypeIDs)pt_stop.TriggerTypeID)
            {
                case ProfileTriggerTypeIDs.ExternalInput:
                    CHECKBOX_StopLevelEnable.IsChecked = pt_stop.Enabled;
                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, FileFlags.TriggerDigital);
                    _tlpStop.SelectedIndex = pt_stop.IsLogicHigh ? 1 : 0;
                    break;

                case ProfileTriggerTypeIDs.Curve:
                    CHECKBOX_StopLevelEnable.IsChecked = pt_stop.Enabled;
                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, FileFlags.TriggerCurves);
                    // The stop editor shows CurveOff, the counterpart of CurveOn used for the
                    // start.
                    _tlpStop.SelectedIndex = pt_stop.CurveOff;
                    break;

                case ProfileTriggerTypeIDs.Delay:
                    CHECKBOX_StopLevelEnable.IsChecked = pt_stop.Enabled;
                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, FileFlags.TriggerTimedRun);
                    _tlpStop.Seconds = pt_stop.TimedRunSeconds;
                    break;

                default:
                    // Stop level triggers use the Off fields and FilterID2. A stored LevelOff of
                    // 700 appears as 70.0.
                    CHECKBOX_StopLevelEnable.IsChecked = pt_stop.LevelOffEnabled;
                    SetTriggerSourceIndexFromID(COMBOBOX_StopTriggerSource, pt_stop.FilterID2);
                    _tlpStop.DB = (decimal)pt_stop.LevelOff / 10;
                    break;
            }

            //Run/Pause trigger, digital one pulse start or digitial one pulse pause
            pt = _setup.GetTrigger(fileName, ProfileTriggerTypeIDs.ExternalOutputRunPause);

            CHECKBOX_RunPauseTriggerEnable.IsChecked = pt.Enabled;
            // As for the start trigger, logic high maps to index 1.
            if (pt.IsLogicHigh)
            {
                COMBOBOX_LogicLevelRunPause.SelectedIndex = 1;
            }
            else
            {
                COMBOBOX_LogicLevelRunPause.SelectedIndex = 0;
            }

            // Any nonzero CurveOn selects mode index 1, and zero selects index 0. The value serves
            // only as a flag here.
            if (pt.CurveOn != 0)
            {
                COMBOBOX_TriggerMode.SelectedIndex = 1;
            }
            else
            {
                COMBOBOX_TriggerMode.SelectedIndex = 0;
            }

            //Digital input trigger #1
            pt = _setup.GetTrigger(fileName, ProfileTriggerTypeIDs.ExternalOutputLevel1);

            CHECKBOX_LevelTrigger1Enable.IsChecked = pt.Enabled;
            // LevelOn is divided as a double, then converted to decimal for the spinner. For
            // example, 925 becomes 92.5.
            NUMUPDOWN_ThresholdTrigger1.Value = Convert.ToDecimal(pt.LevelOn / 10.0);
            if (pt.IsLogicHigh)
            {
                COMBOBOX_LogicLevelTrigger1.SelectedIndex = 1;
            }
            else
            {
                COMBOBOX_LogicLevelTrigger1.SelectedIndex = 0;
            }

            //Digital input trigger #2
            pt = _setup.GetTrigger(fileName, ProfileTriggerTypeIDs.ExternalOutputLevel2);

            // Trigger 2 follows the same mapping as trigger 1, with its own stored record.
            CHECKBOX_LevelTrigger2Enable.IsChecked = pt.Enabled;
            NUMUPDOWN_ThresholdTrigger2.Value = Convert.ToDecimal(pt.LevelOn / 10.0);
            if (pt.IsLogicHigh)
            {
                COMBOBOX_LogicLevelTrigger2.SelectedIndex = 1;
            }
            else
            {
                COMBOBOX_LogicLevelTrigger2.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Get the start/stop source trigger from DB
        /// </summary>
        /// <param name="filename">file name</param>
        /// <param name="start">trigger start if true</param>
        /// <returns>profiletrigger object</returns>
        private ProfileTrigger GetSourceProfileTrigger(string filename, Boolean start)
        {
            //Source or start trigger
            ProfileTrigger pt = null;

            // Trigger types are tried in this order. The first enabled trigger found wins. If none
            // is enabled, the last non-null one found is kept. For example, with Digital disabled,
            // no Curve or Timed record and Level disabled, the Level trigger is returned. If none
            // exists, the result is null.
            ProfileTriggerTypeIDs[] pref =
            {
                ProfileTriggerTypeIDs.ExternalInput,
                ProfileTriggerTypeIDs.Curve,
                ProfileTriggerTypeIDs.Delay,
                ProfileTriggerTypeIDs.Level
            };
            for (int i = 0; i < pref.Length; i++)
            {
                // The -1 argument and the start flag are passed unchanged, so start and stop
                // triggers are searched separately with the same preference order.
                ProfileTrigger pt2 = _setup.GetTrigger(filename, pref[i], -1, start);
                if (pt2 != null)
                {
                    pt = pt2;
                    if (pt.Enabled)
                    {
                        break;
                    }
                }
            }
            // Off and None are both mapped to -1 on each filter field, so callers see a single
            // value for a level trigger without a source.
            if (pt != null)
            {
                //level triggering, but does not use source. 
                //source trigger is set level OFF.
                if (pt.FilterID == (int)FilterIDs.OFF
                    || pt.FilterID == (int)FilterIDs.NotSpecified)
                {
                    pt.FilterID = -1;
                }
                // FilterID2 is the stop-side source, used by the stop default branch, and gets the
                // same mapping.
                if (pt.FilterID2 == (int)FilterIDs.OFF
                    || pt.FilterID2 == (int)FilterIDs.NotSpecified)
                {
                    pt.FilterID2 = -1;
                }
            }

            return pt;
        }

        /// <summary>
        /// Loads the auto-on settings: the selected type, four date entries, two day-of-week
        /// entries and the timed-run duration.
        /// </summary>
        private void PopulateAlarmsTabFromDatabase(string fileName)
        {
            //Auto On
            CHECKBOX_AutoOnEnabled.IsChecked = Convert.ToBoolean
                 (_setup.GetProfileParameter(fileName, ParameterIDs.AutoOnEnabled));
            // The stored type is cast to ProfileAutoOnTypeIDs, and each radio button is checked
            // only when it matches. An unknown type leaves all four unchecked.
            ProfileAutoOnTypeIDs type = (ProfileAutoOnTypeIDs)Convert.ToInt16
                    (_setup.GetProfileParameter(fileName, ParameterIDs.AutoOnModeID));
            RADIOBUTTON_Date.IsChecked = (type == ProfileAutoOnTypeIDs.Date);
            RADIOBUTTON_DayOfWeek.IsChecked = (type == ProfileAutoOnTypeIDs.DayOfWeek);
            // RADIOBUTTON_Level is also written by the triggering loader. Because this loader runs
            // later, this value is the one left on the control.
            RADIOBUTTON_Level.IsChecked = (type == ProfileAutoOnTypeIDs.LevelTriggered);
            RADIOBUTTON_TimedRun.IsChecked = (type == ProfileAutoOnTypeIDs.TimedRun);

            //Date Auto On
            ProfileAutoOn pao = new ProfileAutoOn();
            //1
            pao = _setup.GetAutoOn(fileName, ProfileAutoOnTypeIDs.Date, 0);
            CHECKBOX_DateAutoOnEnable1.IsChecked = pao.Enabled;
            DATETIME_DateStartAuto1.DateTimeSelected = pao.StartDate;
            // The duration is passed as whole seconds in the seconds argument, with hours and
            // minutes set to zero.
            DURATION_DateAuto1.SelectedTime = new ALLELINTimeSpan(0, 0,
                Convert.ToInt32(pao.Duration));
            //2
            pao = _setup.GetAutoOn(fileName, ProfileAutoOnTypeIDs.Date, 1);
            CHECKBOX_DateAutoOnEnable2.IsChecked = pao.Enabled;
            DATETIME_DateStartAuto2.DateTimeSelected = pao.StartDate;
            DURATION_DateAuto2.SelectedTime = new ALLELINTimeSpan(0, 0,
                Convert.ToInt32(pao.Duration));
            //3
            pao = _setup.GetAutoOn(fileName, ProfileAutoOnTypeIDs.Date, 2);
            CHECKBOX_DateAutoOnEnable3.IsChecked = pao.Enabled;
            DATETIME_DateStartAuto3.DateTimeSelected = pao.StartDate;
            DURATION_DateAuto3.SelectedTime = new ALLELINTimeSpan(0, 0,
                Convert.ToInt32(pao.Duration));
            //4
            pao = _setup.GetAutoOn(fileName, ProfileAutoOnTypeIDs.Date, 3);
            CHECKBOX_DateAutoOnEnable4.IsChecked = pao.Enabled;
            DATETIME_DateStartAuto4.DateTimeSelected = pao.StartDate;
            DURATION_DateAuto4.SelectedTime = new ALLELINTimeSpan(0, 0,
                Convert.ToInt32(pao.Duration));

            //Day Of Week Auto On
            //1
            pao = _setup.GetAutoOn(fileName, ProfileAutoOnTypeIDs.DayOfWeek, 0);
            CHECKBOX_DOWEnabled1.IsChecked = pao.Enabled;
            DURATION_DOWStart1.SelectedTime = new ALLELINTimeSpan(pao.StartDate.Hour,
                pao.StartDate.Minute, pao.StartDate.Second);
            DURATION_DOWDuration1.SelectedTime = new ALLELINTimeSpan(0, 0,
                Convert.ToInt32(pao.Duration));
            // WeekDays is a bit mask. A day's box is checked only when all bits of that day's
            // value are set in the mask.
            CHECKBOX_DOWSunday1.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Sunday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Sunday));
            CHECKBOX_DOWMonday1.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Monday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Monday));
            CHECKBOX_DOWTuesday1.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Tuesday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Tuesday));
            CHECKBOX_DOWWednesday1.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Wednesday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Wednesday));
            CHECKBOX_DOWThursday1.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Thursday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Thursday));
            CHECKBOX_DOWFriday1.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Friday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Friday));
            CHECKBOX_DOWSaturday1.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Saturday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Saturday));
            //2
            pao = _setup.GetAutoOn(fileName, ProfileAutoOnTypeIDs.DayOfWeek, 1);
            CHECKBOX_DOWEnabled2.IsChecked = pao.Enabled;
            DURATION_DOWStart2.SelectedTime = new ALLELINTimeSpan(pao.StartDate.Hour,
                pao.StartDate.Minute, pao.StartDate.Second);
            DURATION_DOWDuration2.SelectedTime = new ALLELINTimeSpan(0, 0,
                Convert.ToInt32(pao.Duration));
            CHECKBOX_DOWSunday2.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Sunday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Sunday));
            CHECKBOX_DOWMonday2.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Monday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Monday));
            CHECKBOX_DOWTuesday2.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Tuesday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Tuesday));
            CHECKBOX_DOWWednesday2.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Wednesday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Wednesday));
            CHECKBOX_DOWThursday2.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Thursday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Thursday));
            CHECKBOX_DOWFriday2.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Friday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Friday));
            CHECKBOX_DOWSaturday2.IsChecked = ((pao.WeekDays & Convert.ToInt32(ProfileAutoOn.WeekDayValues.Saturday))
                == Convert.ToInt32(ProfileAutoOn.WeekDayValues.Saturday));

            //Timed Run Auto On
            pao = _setup.GetAutoOn(fileName, ProfileAutoOnTypeIDs.TimedRun, 0);
            DURATION_TimedRun.SelectedTime = new ALLELINTimeSpan(0, 0,
                Convert.ToInt32(pao.Duration));
        }

        /// <summary>
        /// Reads the two security enables and their passwords, converting each password to a string
        /// for its text box.
        /// </summary>
        private void PopulateSecurityTabFromDatabase(string fileName)
        {
            CHECKBOX_SecureSetup.IsChecked = Convert.ToBoolean
                (_setup.GetProfileParameter(fileName, ParameterIDs.SecureSetupEnabled));
            CHECKBOX_SecureRun.IsChecked = Convert.ToBoolean
                (_setup.GetProfileParameter(fileName, ParameterIDs.SecureRunEnabled));

            NUMBOX_PasswordSecureSetup.Text = Convert.ToString
                (_setup.GetProfileParameter(fileName, ParameterIDs.SecureSetupCode));
            NUMBOX_PasswordSecureRun.Text = Convert.ToString
                (_setup.GetProfileParameter(fileName, ParameterIDs.SecureRunCode));
        }

        /// <summary>
        /// Selects the curve mode, type, criterion and method stored in the profile.
        /// </summary>
        private void PopulateCurvesTabFromDatabase(string fileName)
        {
            //Curve mode: continuous / for run
            SelectComboBoxItemFromID(ref COMBOBOX_CurvesMode, Convert.ToInt32
                (_setup.GetProfileParameter(fileName, ParameterIDs.SoundCurveModeID)));
            // Meter type
            int curveType = Convert.ToInt32(_setup.GetProfileParameter
                (fileName, ParameterIDs.SoundCurveTypeID));
            // Curve types are matched by DatabaseID with a linear search. If no item matches, the
            // current selection is kept.
            for (int i = 0; i < COMBOBOX_CurvesType.Items.Count; i++)
            {
                // The cast assumes every item in this combo is a SoundProSoundCurve.
                SoundProSoundCurve curve = (SoundProSoundCurve)COMBOBOX_CurvesType.Items[i];
                if (curve.DatabaseID == curveType)
                {
                    COMBOBOX_CurvesType.SelectedIndex = i;
                    break;
                }
            }
            // Criterion
            COMBOBOX_CurvesCriterion.SelectedIndex = Convert.ToInt32
                (_setup.GetProfileParameter(fileName, ParameterIDs.SoundCurveCriterionIndex));

            // Methods
            SelectComboBoxItemFromID(ref COMBOBOX_CurvesMethod, Convert.ToInt32
                (_setup.GetProfileParameter(fileName, ParameterIDs.SoundCurveMethodID)));
        }
    }
}
