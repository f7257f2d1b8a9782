/*
 * Moves setup values between the form and the shared _file setup object.
 * PopulateOptionsTabFromFile fills the speech intelligibility and reverb controls from _file.
 * PopulateFileFromForm writes every tab back by calling one routine per tab in a fixed order. The
 * triggering routine branches on _file.FileVersion: below 5 it maps the start and stop trigger
 * sources onto the older level, digital input and timed-run fields, may change form controls
 * itself, and shows one warning for choices the file cannot hold. From version 5 on it stores each
 * source with its own value directly.
 */
using System.Windows.Controls;
using System.Windows;

using System;

using MIREVEX.CommonClasses;
using MIREVEX.BaseDAL;
using MIREVEX.Localizer;
using MIREVEX.SoundProModule.Setup;
using MIREVEX.SoundProModule.DataFiles;
using MIREVEX.Controls;

using ISetupInfo = MIREVEX.BaseModule.Interfaces.ISetupInfo;
using FilterIDs = MIREVEX.BaseDAL.Enumerations.FilterIDs;
namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// This user control allow changes to the various setup files from all custom user controls in the main user control window tab control
    /// </summary>
    public partial class SLMSetupPanel : UserControl, ISetupInfo
    {
        #region Private Functions

        /// <summary>
        /// Loads the Options tab from _file, turning file flags into combo box indexes and
        /// range-checking the numeric values so every control starts in a valid state.
        /// </summary>
        private void PopulateOptionsTabFromFile()
        {
            #region Speech Intelligibility

            // The scale combo box uses index 0 for the non-CIS scale and index 1 for CIS; the
            // gender box below uses 0 for male and 1 otherwise.
            if (!_file.SIIsScaleCIS)
                COMBOBOX_SpeechIntelScale.SelectedIndex = 0;
            else
                COMBOBOX_SpeechIntelScale.SelectedIndex = 1;

            if (_file.SIIsMale)
                COMBOBOX_SpeechIntelGender.SelectedIndex = 0;
            else
                COMBOBOX_SpeechIntelGender.SelectedIndex = 1;

            CHECKBOX_SpeechIntelPostProcessEnable.IsChecked = _file.SIPostProcessing;
            // The stored curve number is used directly as the combo box index, so the file value
            // and the item order in the list must match.
            COMBOBOX_SpeechIntelBackgroundNoiseCurve.SelectedIndex = _file.SIBackgroundNoiseCurve;

            #endregion
            #region Reverb

            // Reverb Filters
            if (_file.ReverbMode == SPSetupFile.SPReverbMode.SingleOctave)
                COMBOBOX_ReverbFilters.SelectedIndex = 0;
            else
                COMBOBOX_ReverbFilters.SelectedIndex = 1;

            // Reverb Time Method
            if (_file.ReverbMethod == SPSetupFile.SPReverbMethod.InterruptedNoise)
                COMBOBOX_ReverbTimeMethod.SelectedIndex = 0;
            else
                COMBOBOX_ReverbTimeMethod.SelectedIndex = 1;

            // Reverb Method
            if (_file.ReverbAveraging == SPSetupFile.SPReverbAveraging.Ensemble)
                COMBOBOX_ReverbAveragingMethod.SelectedIndex = 1;
            else
                COMBOBOX_ReverbAveragingMethod.SelectedIndex = 0;

            // Measurement Level
            byte temp = _file.ReverbMeasurement;
            // range error so setting to a valid init value
            if (temp < NUMUPDOWN_ReverbMeasure.Minimum || temp > NUMUPDOWN_ReverbMeasure.Maximum)
                NUMUPDOWN_ReverbMeasure.Value = NUMUPDOWN_ReverbMeasure.Minimum;
            else
                NUMUPDOWN_ReverbMeasure.Value = temp;

            // The auto flag is loaded separately from the level, so the level shown above is kept
            // even when auto is on.
            CHECKBOX_ReverbMeasureAutoEnable.IsChecked = _file.ReverbMeasurementIsAuto;

            // Threshold Level
            temp = _file.ReverbThreshold;
            // range error so setting to a valid init value
            if (temp < NUMUPDOWN_ReverbThreshold.Minimum || temp > NUMUPDOWN_ReverbThreshold.Maximum)
                NUMUPDOWN_ReverbThreshold.Value = NUMUPDOWN_ReverbThreshold.Minimum;
            else
                NUMUPDOWN_ReverbThreshold.Value = temp;

            // As with the measurement level, the threshold value and its auto flag are loaded
            // independently.
            CHECKBOX_ReverbThresholdAutoEnable.IsChecked = _file.ReverbThresholdIsAuto;

            // _reverbMaxTime is a field kept outside the file, and the check below replaces any
            // value other than 5 with 5, so after this step it always holds 5.
            _reverbMaxTime = _file.MaxTime;
            if (_reverbMaxTime < 5 || _reverbMaxTime > 5)
            {
                _reverbMaxTime = 5;
            }

            #endregion
        }

        /// <summary>
        /// Writes the whole form into _file. The order matters: the triggering step may check
        /// RADIOBUTTON_TimedRun, clear CHECKBOX_AutoOnEnabled and set TimedRunRunTimeSeconds, and
        /// the alarms step that runs after it reads those controls and can overwrite that field.
        /// Moving the alarms step earlier would save values from before the trigger conversion.
        /// </summary>
        private void PopulateFileFromForm()
        {
            PopulateFileFromMeterTab();
            PopulateFileFromMeasurementsTab();
            PopulateFileFromLoggingTab();
            PopulateFileFromTriggeringTab();
            PopulateFileFromAlarmsTab();
            PopulateFileFromSecurityTab();
            PopulateFileFromCurvesTab();
            PopulateFileFromOptionsTab();
        }

        /// <summary>
        /// Copies the two meters' weighting, response, dose parameters, threshold enables and meter
        /// mode into _file.
        /// </summary>
        private void PopulateFileFromMeterTab()
        {
            // SelectFileFlagFromComboBoxItem returns the file flag of the selected item, which is
            // cast straight to the file's enum, so the combo box items must carry flags that are
            // valid members of that enum.
            _file.WeightingMeter1 = (SPSetupFile.SPWeighting)SelectFileFlagFromComboBoxItem(ref COMBOBOX_Weighting1);
            _file.WeightingMeter2 = (SPSetupFile.SPWeighting)SelectFileFlagFromComboBoxItem(ref COMBOBOX_Weighting2);
            _file.ResponseMeter1 = (SPSetupFile.SPResponse)SelectFileFlagFromComboBoxItem(ref COMBOBOX_Response1);
            _file.ResponseMeter2 = (SPSetupFile.SPResponse)SelectFileFlagFromComboBoxItem(ref COMBOBOX_Response2);

            // Param 1 Exchange Rate
            _file.ParamMeter1ExchangeRate = Convert.ToUInt16(NUMUPDOWN_ExchangeRate1.Value);

            // Param 2 Exchange Rate
            _file.ParamMeter2ExchangeRate = Convert.ToUInt16(NUMUPDOWN_ExchangeRate2.Value);

            // Param 1 Criterion Level
            _file.ParamMeter1CriterionLevel = Convert.ToUInt16(NUMUPDOWN_CriterionLevel1.Value);

            // Param 2 Criterion Level
            _file.ParamMeter2CriterionLevel = Convert.ToUInt16(NUMUPDOWN_CriterionLevel2.Value);

            // Param 1 Upper Limit
            _file.ParamMeter1UpperLimit = Convert.ToUInt16(NUMUPDOWN_UpperLimit1.Value);

            // Param 2 Upper Limit
            _file.ParamMeter2UpperLimit = Convert.ToUInt16(NUMUPDOWN_UpperLimit2.Value);

            // Param 1 Projected Time
            _file.ParamMeter1ProjectedTime = Convert.ToUInt16(NUMUPDOWN_ProjectionTime1.Value);

            // Param 2 Projected Time
            _file.ParamMeter2ProjectedTime = Convert.ToUInt16(NUMUPDOWN_ProjectionTime2.Value);

            // Param 1 Threshold
            _file.ParamMeter1Threshold = Convert.ToUInt16(NUMUPDOWN_Threshold1.Value);

            // Param 2 Threshold
            _file.ParamMeter2Threshold = Convert.ToUInt16(NUMUPDOWN_Threshold2.Value);

            // IsChecked is a nullable bool; Convert.ToBoolean turns the boxed null of an
            // indeterminate check box into false. The same holds for every check box copied this
            // way.
            _file.ParamMeter1ThresholdEnable = Convert.ToBoolean(CHECKBOX_Meter1ThresholdEnable.IsChecked);
            _file.ParamMeter2ThresholdEnable = Convert.ToBoolean(CHECKBOX_Meter2ThresholdEnable.IsChecked);

            _file.MeterMode = (SPSetupFile.SPMeterMode)SelectFileFlagFromComboBoxItem(ref COMBOBOX_MeterMode);
        }

        /// <summary>
        /// Copies the community noise enables, the Takt maximum choice and the four custom
        /// exceedance percentages into _file.
        /// </summary>
        private void PopulateFileFromMeasurementsTab()
        {
            // Community Noise
            _file.CommunityNoiseLN1 = Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel1Enable.IsChecked);
            _file.CommunityNoiseLN2 = Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel2Enable.IsChecked);
            _file.CommunityNoiseLN3 = Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel3Enable.IsChecked);
            _file.CommunityNoiseLN4 = Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel4Enable.IsChecked);
            _file.CommunityNoiseLDN = Convert.ToBoolean(CHECKBOX_LDNEnable.IsChecked);
            _file.CommunityNoiseCNEL = Convert.ToBoolean(CHECKBOX_CNELEnable.IsChecked);
            _file.CommunityNoiseCMinusA = Convert.ToBoolean(CHECKBOX_CMinusAEnable.IsChecked);

            // Clear out bits so they don't conflict.
            if (COMBOBOX_TaktTime.SelectedIndex == 1)
            {
                _file.CommunityNoiseTakMax3 = true;
                _file.CommunityNoiseTakMax5 = false;
            }
            else if (COMBOBOX_TaktTime.SelectedIndex == 2)
            {
                _file.CommunityNoiseTakMax5 = true;
                _file.CommunityNoiseTakMax3 = false;
            }
            else
            {
                _file.CommunityNoiseTakMax5 = false;
                _file.CommunityNoiseTakMax3 = false;
            }

            // Each custom exceedance percentage is written whether or not its enable box above is
            // checked.
            _file.ExceedanceLevelL1 = Convert.ToUInt16(NUMUPDOWN_CustomExceedanceLevel1Percentage.Value);
            _file.ExceedanceLevelL2 = Convert.ToUInt16(NUMUPDOWN_CustomExceedanceLevel2Percentage.Value);
            _file.ExceedanceLevelL3 = Convert.ToUInt16(NUMUPDOWN_CustomExceedanceLevel3Percentage.Value);
            _file.ExceedanceLevelL4 = Convert.ToUInt16(NUMUPDOWN_CustomExceedanceLevel4Percentage.Value);
        }

        /// <summary>
        /// Copies the logging interval and the per-meter logging choices into _file. Meter 1 also
        /// gets two exceedance levels; meter 2 gets only average, peak, max and min.
        /// </summary>
        private void PopulateFileFromLoggingTab()
        {
            // Logging Rate
            SoundProSetupValue temp = (SoundProSetupValue)COMBOBOX_LoggingRate.SelectedItem;
            // The interval is the numeric Value carried by the selected SoundProSetupValue item,
            // not the combo box index.
            _file.DataLogInterval = Convert.ToUInt16(temp.Value);
            SoundProDataLogMeasurement tempItem = new SoundProDataLogMeasurement();
            var tempResult = tempItem.FileFlag;

            // Meter 1
            _file.DataLogMeter1Average = Convert.ToBoolean(CHECKBOX_LAverageMeter1Enable.IsChecked);
            _file.DataLogMeter1Peak = Convert.ToBoolean(CHECKBOX_LPeakMeter1Enable.IsChecked);
            _file.DataLogMeter1Max = Convert.ToBoolean(CHECKBOX_LMaxMeter1Enable.IsChecked);
            _file.DataLogMeter1Min = Convert.ToBoolean(CHECKBOX_LMinMeter1Enable.IsChecked);
            _file.DataLogMeter1L1 = Convert.ToBoolean(CHECKBOX_L1Meter1Enable.IsChecked);
            _file.DataLogMeter1ExceedanceLevel1 = Convert.ToUInt16(NUMUPDOWN_L1MeterLevel.Value);
            _file.DataLogMeter1L2 = Convert.ToBoolean(CHECKBOX_L2Meter1Enable.IsChecked);
            _file.DataLogMeter1ExceedanceLevel2 = Convert.ToUInt16(NUMUPDOWN_L2MeterLevel.Value);
            _file.DataLogMeter1Filters = Convert.ToBoolean(CHECKBOX_FiltersMeter1Enable.IsChecked);

            // Meter 2
            _file.DataLogMeter2Average = Convert.ToBoolean(CHECKBOX_LAverageMeter2Enable.IsChecked);
            _file.DataLogMeter2Peak = Convert.ToBoolean(CHECKBOX_LPeakMeter2Enable.IsChecked);
            _file.DataLogMeter2Max = Convert.ToBoolean(CHECKBOX_LMaxMeter2Enable.IsChecked);
            _file.DataLogMeter2Min = Convert.ToBoolean(CHECKBOX_LMinMeter2Enable.IsChecked);
        }

        /// <summary>
        /// Writes the run and stop trigger settings and the digital output settings. Files older
        /// than version 5 go through a conversion that fits the start and stop sources into the
        /// older level-trigger, digital-input and timed-run fields. Newer files store each source
        /// with its own value.
        /// </summary>
        private void PopulateFileFromTriggeringTab()
        {
            // Triggering Tab
            FilterIDs startID = (FilterIDs)SelectIDFromComboBoxItem(ref COMBOBOX_RunTriggerSource);
            // Both IDs come from the selected items' IDs, not their indexes, and decide every
            // branch below.
            FilterIDs stopID = (FilterIDs)SelectIDFromComboBoxItem(ref COMBOBOX_StopTriggerSource);
            // If this is an older file then we need to set some variables a little differently
            if (_file.FileVersion < 5)
            {
                // Collects every case the older format cannot hold, so at most one warning is
                // shown, however many of them apply.
                bool displayWarning = false;

                // Start and Stop filters differ so we should set a flag and show the warning message
                if (startID != stopID && RADIOBUTTON_Level.IsChecked == true)
                {
                    displayWarning = true;
                }

                // Not Supported Yet so we fake it out with a message.
                _file.DigIOExternalInputEnabled = false;

                // Starts false and is set to true only in the timed start and stop case below.
                _file.TimedRunEnable = false;

                // Speech curve or MAX on either side cannot be stored in the older format. In
                // level mode, auto on is switched off and the warning is queued; outside level
                // mode nothing is written here.
                if (startID == FilterIDs.Curve || startID == FilterIDs.NotSpecified || stopID == FilterIDs.Curve || stopID == FilterIDs.NotSpecified)
                {
                    if (RADIOBUTTON_Level.IsChecked == true)
                    {
                        // Since this is an unsupported option just turn auto on off and set a warning flag.
                        CHECKBOX_AutoOnEnabled.IsChecked = false;
                        displayWarning = true;
                    }
                }
                else
                {
                    // Time runs if stop is time also
                    if ((startID == FilterIDs.Timed || stopID == FilterIDs.Timed) && RADIOBUTTON_Level.IsChecked == true)
                    {
                        // If stop is also timed and auto off is enabled set to TimedRun File
                        if (stopID == FilterIDs.Timed && CHECKBOX_StopLevelEnable.IsChecked == true)
                        {
                            int period = _tlpStop.Seconds;
                            // Sets auto off to the timer value and forces the data source to timed.
                            DURATION_TimedRun.SelectedTime = new ALLELINTimeSpan(0, 0, period);
                            _file.TimedRunEnable = true;
                            RADIOBUTTON_TimedRun.IsChecked = true;
                        }
                        else
                        {
                            CHECKBOX_AutoOnEnabled.IsChecked = false;
                            displayWarning = true;
                        }
                    }
                    else if (startID == FilterIDs.ExternalIO && RADIOBUTTON_Level.IsChecked == true)
                    {
                        // With an external input as run source, the auto-on box decides whether
                        // the digital input is used, and index 1 of the start picker means run on
                        // a logic-high input.
                        _file.DigIOExternalInputEnabled = Convert.ToBoolean(CHECKBOX_AutoOnEnabled.IsChecked);
                        // Format from index.
                        _file.DigIORunOnLogicHighInput = (_tlpStart.SelectedIndex == 1);
                        // Hack the logic
                        _file.DigIOModeRunStop = Convert.ToBoolean(RADIOBUTTON_ActionRunPause.IsChecked);
                    }
                    else
                    {
                        // Level Trigger Format
                        _file.LvlTrigModeRunStop = Convert.ToBoolean(RADIOBUTTON_ActionRunStop.IsChecked);

                        // ON Enabled
                        _file.LvlTrigMeter1OnEnabled = Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);

                        // Stop and Start Level
                        _file.LvlTrigMeter1OnLevel = (int)(_tlpStart.DB * 10);
                        // Only fill in the stop level if it has been selected otherwise set to -1
                        if (_tlpStop.DB != -1)
                        {
                            // You cannont have on level less than off level
                            if (_tlpStop.DB > _tlpStart.DB && _tlpStart.DB != -1)
                            {
                                _tlpStop.DB = _tlpStart.DB;
                            }

                            _file.LvlTrigMeter1OffLevel = (int)(_tlpStop.DB * 10);
                            _file.LvlTrigMeter1OffEnabled = Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);
                        }
                        else
                        {
                            _file.LvlTrigMeter1OffEnabled = false;
                        }

                        // Handle all or none
                        if (startID == FilterIDs.OFF)
                        {
                            _file.LvlTrigOctave11Applied = false;
                            _file.LvlTrigOctave13Applied = false;
                        }
                        else
                        {
                            // SingleOctave Filters
                            if (IsSingleOctave(startID))
                            {
                                _file.LvlTrigOctave11Applied = true;
                                _file.LvlTrigOctave13Applied = false;
                                _file.LvlTrigOctave11 = (int)startID;
                            }
                            else
                            {
                                _file.LvlTrigOctave11Applied = false;
                                _file.LvlTrigOctave13Applied = true;
                                _file.LvlTrigOctave13 = (int)startID;
                            }
                        }                        
                    }
                }

                // Shown only after every case has been checked; the text comes from the localizer
                // keys.
                if (displayWarning)
                {
                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("SoundProOldSetupFile"), MIREVEXLocalizer.TranslateString("WARNING"),
                                QMessageBoxButton.OK, QMessageBoxImage.Warning, null);
                }
            }
            else
            {
                // From version 5 on, the octave-applied flags are always cleared, and the two
                // octave fields hold the selected trigger sources' file flags instead of octave
                // numbers.
                _file.LvlTrigOctave11Applied = false;
                _file.LvlTrigOctave13Applied = false;
                _file.LvlTrigMeter1OnEnabled = Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);
                _file.LvlTrigMeter1OffEnabled = Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);
                _file.LvlTrigModeRunStop = Convert.ToBoolean(RADIOBUTTON_ActionRunStop.IsChecked);
                _file.LvlTrigWindowed = Convert.ToBoolean(RADIOBUTTON_Windowed.IsChecked);
                // Set when the start source is the external input, so its logic level takes
                // priority over one chosen on the stop side.
                bool bThruFlow = false;

                _file.LvlTrigOctave11 = ((SoundProSetupValue)COMBOBOX_RunTriggerSource.SelectedItem).FileFlag;
                // Only the value belonging to the chosen start source is written: curve index for
                // speech curve, delay seconds for timed, logic level for external input, otherwise
                // the on level in tenths of a dB. Fields for the other sources keep their earlier
                // contents.
                if (startID == FilterIDs.Curve)
                {
                    _file.Meter1_ON_SelectedCurve = _tlpStart.SelectedIndex;
                }
                else if (startID == FilterIDs.Timed)
                {
                    _file.DelayTimeSeconds = _tlpStart.Seconds;
                }
                else if (startID == FilterIDs.ExternalIO)
                {
                    _file.DigIORunOnLogicHighInput = (_tlpStart.SelectedIndex == 1);
                    bThruFlow = true;
                }
                else
                {
                    _file.LvlTrigMeter1OnLevel = (int)(_tlpStart.DB * 10);
                }

                _file.LvlTrigOctave13 = ((SoundProSetupValue)COMBOBOX_StopTriggerSource.SelectedItem).FileFlag;
                if (stopID == FilterIDs.Curve)
                {
                    _file.Meter1_OFF_SelectedCurve = _tlpStop.SelectedIndex;
                }
                else if (stopID == FilterIDs.Timed)
                {
                    _file.TimedRunRunTimeSeconds = _tlpStop.Seconds;
                }
                else if (stopID == FilterIDs.ExternalIO)
                {
                    // The stop side reads logic high from index 0, while the start side uses index
                    // 1. It is applied only when the start source is not also the external input.
                    if (!bThruFlow)
                    {
                        _file.DigIORunOnLogicHighInput = (_tlpStop.SelectedIndex == 0);
                    }
                }
                else
                {
                    // You cannont have on level less than off level
                    if (_tlpStop.DB > _tlpStart.DB && _tlpStart.DB != -1)
                    {
                        _tlpStop.DB = _tlpStart.DB;
                    }
                    _file.LvlTrigMeter1OffLevel = (int)(_tlpStop.DB * 10);
                }
            }

            // Only use this if it is an SLM or we know DIO Curve 1 is avaliable
            if (_file.FileVersion >= 5)
            {
                _file.DigIOCurve1Enabled = COMBOBOX_TriggerMode.SelectedIndex == 1 ? true : false;
            }

            // The digital outputs are written for every file version, after either trigger branch.
            _file.DigIOOutput1Enabled = Convert.ToBoolean(CHECKBOX_RunPauseTriggerEnable.IsChecked);
            if (COMBOBOX_LogicLevelRunPause.SelectedIndex == 1)
                _file.DigIOLogicHighOutput1Run = true;
            else
                _file.DigIOLogicHighOutput1Run = false;

            // Trigger 1
            _file.DigIOOutput2Enabled = Convert.ToBoolean(CHECKBOX_LevelTrigger1Enable.IsChecked);
            // The trigger level is stored in tenths of a dB. For example, 85.5 becomes 855, and
            // Convert.ToUInt16 rounds any remaining fraction to the nearest whole number. A
            // negative result throws OverflowException.
            _file.DigIOTriggerLevel1 = Convert.ToUInt16((Convert.ToDouble(NUMUPDOWN_ThresholdTrigger1.Value)) * 10);

            // Index 1 of each logic-level combo box means the output is active on logic high; any
            // other index stores false.
            if (COMBOBOX_LogicLevelTrigger1.SelectedIndex == 1)
            {
                _file.DigIOLogicHighOutput2Trigger = true;
            }
            else
            {
                _file.DigIOLogicHighOutput2Trigger = false;
            }

            // Trigger 2
            _file.DigIOOutput3Enabled = Convert.ToBoolean(CHECKBOX_LevelTrigger2Enable.IsChecked);
            _file.DigIOTriggerLevel2 = Convert.ToUInt16(Convert.ToDouble(NUMUPDOWN_ThresholdTrigger2.Value) * 10);

            if (COMBOBOX_LogicLevelTrigger2.SelectedIndex == 1)
            {
                _file.DigIOLogicHighOutput3Trigger = true;
            }
            else
            {
                _file.DigIOLogicHighOutput3Trigger = false;
            }
        }

        /// <summary>
        /// Returns true only for the listed left-channel IDs. Every other ID, including ALL, TIMED
        /// and EXT_IO, returns false.
        /// </summary>
        bool IsSingleOctave(FilterIDs filter)
        {
            bool result = false;
            switch (filter)
            {
                case FilterIDs.Hz16:
                case FilterIDs.Hz31_5:
                case FilterIDs.Hz63:
                case FilterIDs.Hz125:
                case FilterIDs.Hz250:
                case FilterIDs.Hz500:
                case FilterIDs.Hz1000:
                case FilterIDs.Hz2000:
                case FilterIDs.Hz4000:
                case FilterIDs.Hz8000:
                case FilterIDs.Hz16000:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Copies the four date alarms, the day-of-week alarm, the timed-run length, auto on and
        /// the alarm mode into _file. It reads controls that the triggering step may already have
        /// changed.
        /// </summary>
        private void PopulateFileFromAlarmsTab()
        {
            // Date Alarm 1
            _file.DateAlarm1Enable = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable1.IsChecked);
            _file.DateAlarm1 = DATETIME_DateStartAuto1.DateTimeSelected;
            // The run time is rebuilt from hours, minutes and seconds with zero days, so any day
            // part of the selected time is dropped. For example, 1:30:15 gives 5415 seconds.
            _file.DateAlarm1RunTimeSeconds = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto1.SelectedTime.Hours, DURATION_DateAuto1.SelectedTime.Minutes, DURATION_DateAuto1.SelectedTime.Seconds).TotalSeconds);

            // Date Alarm 2
            _file.DateAlarm2Enable = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable2.IsChecked);
            _file.DateAlarm2 = DATETIME_DateStartAuto2.DateTimeSelected;
            _file.DateAlarm2RunTimeSeconds = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto2.SelectedTime.Hours, DURATION_DateAuto2.SelectedTime.Minutes, DURATION_DateAuto2.SelectedTime.Seconds).TotalSeconds);

            // Date Alarm 3
            _file.DateAlarm3Enable = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable3.IsChecked);
            _file.DateAlarm3 = DATETIME_DateStartAuto3.DateTimeSelected;
            _file.DateAlarm3RunTimeSeconds = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto3.SelectedTime.Hours, DURATION_DateAuto3.SelectedTime.Minutes, DURATION_DateAuto3.SelectedTime.Seconds).TotalSeconds);

            // Date Alarm 4
            _file.DateAlarm4Enable = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable4.IsChecked);
            _file.DateAlarm4 = DATETIME_DateStartAuto4.DateTimeSelected;
            _file.DateAlarm4RunTimeSeconds = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto4.SelectedTime.Hours, DURATION_DateAuto4.SelectedTime.Minutes, DURATION_DateAuto4.SelectedTime.Seconds).TotalSeconds);

            // Days of the week
            _file.DOWAlarm1Enable = Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            // The start time is turned into a DateTime by converting the selected time's text, so
            // that text must parse as a time in the current culture.
            _file.DOWAlarm1 = Convert.ToDateTime(DURATION_DOWStart1.SelectedTime.ToString());
            _file.DOWAlarm1RunTimeSeconds = Convert.ToInt32(new TimeSpan(0, DURATION_DOWStart1.SelectedTime.Hours, DURATION_DOWStart1.SelectedTime.Minutes, DURATION_DOWStart1.SelectedTime.Seconds).TotalSeconds);
            _file.DOWAlarm1Sunday = Convert.ToBoolean(CHECKBOX_DOWSunday1.IsChecked);
            _file.DOWAlarm1Monday = Convert.ToBoolean(CHECKBOX_DOWMonday1.IsChecked);
            _file.DOWAlarm1Tuesday = Convert.ToBoolean(CHECKBOX_DOWTuesday1.IsChecked);
            _file.DOWAlarm1Wednesday = Convert.ToBoolean(CHECKBOX_DOWWednesday1.IsChecked);
            _file.DOWAlarm1Thursday = Convert.ToBoolean(CHECKBOX_DOWThursday1.IsChecked);
            _file.DOWAlarm1Friday = Convert.ToBoolean(CHECKBOX_DOWFriday1.IsChecked);
            _file.DOWAlarm1Saturday = Convert.ToBoolean(CHECKBOX_DOWSaturday1.IsChecked);

            // Timed Run
            if (RADIOBUTTON_TimedRun.IsChecked == true)
            {
                // The selected time is stored as total seconds from its hours, minutes and seconds,
                // and only when the timed-run radio button is checked. This overwrites any value the
                // triggering step wrote to the same field.
                _file.TimedRunRunTimeSeconds = Convert.ToInt32(new TimeSpan(0, DURATION_TimedRun.SelectedTime.Hours, DURATION_TimedRun.SelectedTime.Minutes, DURATION_TimedRun.SelectedTime.Seconds).TotalSeconds);
            }

            _file.AutoOnEnabled = Convert.ToBoolean(CHECKBOX_AutoOnEnabled.IsChecked);

            // Alarm Mode
            if (RADIOBUTTON_Date.IsChecked == true)
                _file.AlarmMode = SPSetupFile.SPAlarmMode.Date;
            else if (RADIOBUTTON_DayOfWeek.IsChecked == true)
                _file.AlarmMode = SPSetupFile.SPAlarmMode.DaysOfWeek;
            else if (RADIOBUTTON_TimedRun.IsChecked == true)
                _file.AlarmMode = SPSetupFile.SPAlarmMode.TimedRun;
            else if (RADIOBUTTON_Level.IsChecked == true)
                _file.AlarmMode = SPSetupFile.SPAlarmMode.LevelTriggered;
        }

        /// <summary>
        /// Copies the secure-setup and secure-run flags and their codes, which are stored as the
        /// raw text of the two number boxes.
        /// </summary>
        private void PopulateFileFromSecurityTab()
        {
            _file.SecureSetup = Convert.ToBoolean(CHECKBOX_SecureSetup.IsChecked);
            _file.SecureRun = Convert.ToBoolean(CHECKBOX_SecureRun.IsChecked);
            _file.SecureSetupCode = ((System.Windows.Controls.TextBox)NUMBOX_PasswordSecureSetup).Text;
            _file.SecureRunCode = ((System.Windows.Controls.TextBox)NUMBOX_PasswordSecureRun).Text;
        }

        /// <summary>
        /// Copies the sound curve mode, type, criterion and method into _file. Criterion and method
        /// are written only while their combo boxes are visible, so hidden ones keep the values
        /// already in the file.
        /// </summary>
        private void PopulateFileFromCurvesTab()
        {
            // Sound Curve Mode
            _file.SoundCurveMode = (SPSetupFile.SPSoundCurveMode)SelectFileFlagFromComboBoxItem(ref COMBOBOX_CurvesMode);

            // Curve Type
            SoundProSoundCurve temp = (SoundProSoundCurve)COMBOBOX_CurvesType.SelectedItem;
            // With no curve type selected, SoundCurveType is left unchanged.
            if (temp != null)
            {
                // NC is the fallback, so a database ID not matched by any case below is saved as
                // NC.
                SPSetupFile.SPSoundCurveType item = SPSetupFile.SPSoundCurveType.NC;
                switch ((Enumerations.SoundCurveTypeIDs)temp.DatabaseID)
                {
                    case Enumerations.SoundCurveTypeIDs.Capture:
                        item = SPSetupFile.SPSoundCurveType.Capture;
                        break;
                    case Enumerations.SoundCurveTypeIDs.NC:
                        item = SPSetupFile.SPSoundCurveType.NC;
                        break;
                    case Enumerations.SoundCurveTypeIDs.NCB:
                        item = SPSetupFile.SPSoundCurveType.NCB;
                        break;
                    case Enumerations.SoundCurveTypeIDs.NR:
                        item = SPSetupFile.SPSoundCurveType.NR;
                        break;
                    case Enumerations.SoundCurveTypeIDs.PNC:
                        item = SPSetupFile.SPSoundCurveType.PNC;
                        break;
                    case Enumerations.SoundCurveTypeIDs.RC:
                        item = SPSetupFile.SPSoundCurveType.RC;
                        break;
                    case Enumerations.SoundCurveTypeIDs.AudiometricANSI:
                        item = SPSetupFile.SPSoundCurveType.AudiometricANSI;
                        break;
                    case Enumerations.SoundCurveTypeIDs.AudiometricOSHA:
                        item = SPSetupFile.SPSoundCurveType.AudiometricOSHA;
                        break;
                }
                _file.SoundCurveType = item;
            }

            // Criterion
            if (COMBOBOX_CurvesCriterion.IsVisible)
                _file.SoundCurveCriterionIndex = COMBOBOX_CurvesCriterion.SelectedIndex;

            // Curve Method
            if (COMBOBOX_CurvesMethod.IsVisible)
                _file.SoundCurveMethod = (SPSetupFile.SPSoundCurveMethod)SelectFileFlagFromComboBoxItem(ref COMBOBOX_CurvesMethod);
        }

        #endregion
    }
}
