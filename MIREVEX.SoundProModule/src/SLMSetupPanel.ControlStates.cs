/*
 * Keeps a sound level meter setup panel consistent. Change handlers enable or disable dependent
 * controls whenever a checkbox, radio button or combo box changes, and SetDefaultCheckboxStates
 * replays those handlers once so enabled states match values already in the controls.
 * ManageLCAEnabled is the shared rule behind the weighting, response, exchange rate and threshold
 * handlers; it locks and clears CHECKBOX_CMinusAEnable unless both meters agree.
 * PopulateFileFromOptionsTab copies the speech intelligibility and reverberation controls into
 * _file, mapping combo box indices onto flags and enum values. PopulateProfiles picks a profile by
 * database ID, falling back to the default, records it in _setup and passes its modify flag to
 * HandleProfileFields, while LoadProfile fills the form from a named profile.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BralaNex.Diagnostics;
using static MIREVEX.SESObjectLibrary.SetupFileData;
using MIREVEX.SoundProModule.DataFiles;
using MIREVEX.SoundProModule.Setup;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.SoundProModule {
    /// <summary>
    /// Interaction logic for SLMSetupPanel.xaml
    /// </summary>
    public partial class SLMSetupPanel : UserControl, MIREVEX.BaseModule.Interfaces.ISetupInfo {

    #region Setup info routnes

        /// <summary>
        /// Puts checked options on Options panel in the object
        /// </summary>
        private void PopulateFileFromOptionsTab() {

            // SpeechIntell Stuff
            _file.SIIsScaleCIS = System.Convert.ToBoolean(COMBOBOX_SpeechIntelScale.SelectedIndex);
            // Convert.ToBoolean on a SelectedIndex gives false only for index 0. Index 1 gives
            // true, and so does -1 when nothing is selected, so the scale flag above relies on the
            // first combo item meaning false; the gender list shows male first, as it is read.
            _file.SIIsMale = COMBOBOX_SpeechIntelGender.SelectedIndex == 0;
            // IsChecked is a nullable bool, and Convert.ToBoolean turns a null (indeterminate)
            // state into false, so only a ticked box stores true.
            _file.SIPostProcessing = System.Convert.ToBoolean(CHECKBOX_SpeechIntelPostProcessEnable.IsChecked);
            // The raw index is stored unchanged, so reordering this combo box's items changes the
            // value written to the file; -1 is stored when nothing is selected.
            _file.SIBackgroundNoiseCurve = COMBOBOX_SpeechIntelBackgroundNoiseCurve.SelectedIndex;

            // Reverb Stuff
            _file.ReverbMode = (COMBOBOX_ReverbFilters.SelectedIndex == 0) ? SPSetupFile.SPReverbMode.SingleOctave : SPSetupFile.SPReverbMode.ThirdOctave;
            // Index 0 maps to InterruptedNoise and every other index, including -1, maps to
            // Impulse; the mode line above works the same way, with only index 0 giving
            // SingleOctave, as the file is read.
            _file.ReverbMethod = (COMBOBOX_ReverbTimeMethod.SelectedIndex == 0) ? SPSetupFile.SPReverbMethod.InterruptedNoise : SPSetupFile.SPReverbMethod.Impulse;
            // This test is on index 1, so the default falls the other way: only index 1 gives
            // Ensemble, while index 0, any later index or -1 gives Measurement.
            _file.ReverbAveraging = (COMBOBOX_ReverbAveragingMethod.SelectedIndex == 1) ? SPSetupFile.SPReverbAveraging.Ensemble : SPSetupFile.SPReverbAveraging.Measurement;
            _file.ReverbMeasurementIsAuto = System.Convert.ToBoolean(CHECKBOX_ReverbMeasureAutoEnable.IsChecked);
            // Convert.ToByte rounds a fractional value to the nearest integer, with halves going
            // to the even neighbour (2.5 gives 2, 3.5 gives 4), and throws OverflowException below
            // 0 or above 255, so the control's range has to stay inside a byte.
            _file.ReverbMeasurement = System.Convert.ToByte(NUMUPDOWN_ReverbMeasure.Value);
            _file.ReverbThresholdIsAuto = System.Convert.ToBoolean(CHECKBOX_ReverbThresholdAutoEnable.IsChecked);
            // Same byte conversion and range rule as the measurement value. The auto flag is
            // stored separately, so this value is written even when auto is ticked.
            _file.ReverbThreshold = System.Convert.ToByte(NUMUPDOWN_ReverbThreshold.Value);
            // MaxTime comes from the _reverbMaxTime field rather than from a control on this tab,
            // so whatever last set that field is what gets written.
            _file.MaxTime = _reverbMaxTime;

        }

        /// <summary>
        /// Forces the checkboxes to initialize based on contents of boxes.
        /// </summary>
        private void SetDefaultCheckboxStates() {

            // With all profiles
            CHECKBOX_Meter1ThresholdEnable_Clicked(null, null);
            // Each handler is called directly with a null sender and null args. The handlers shown
            // read only their own controls and ignore both parameters, so each call just
            // recomputes enabled states from the current checked values. The two threshold
            // handlers also run ManageLCAEnabled.
            CHECKBOX_Meter2ThresholdEnable_Clicked(null, null);
            CHECKBOX_CustomExceedanceLevel1Enable_Click(null, null);
            CHECKBOX_CustomExceedanceLevel2Enable_Click(null, null);
            CHECKBOX_CustomExceedanceLevel3Enable_Click(null, null);
            CHECKBOX_CustomExceedanceLevel4Enable_Click(null, null);
            CHECKBOX_RunPauseTriggerEnable_Click(null, null);
            CHECKBOX_LevelTrigger1Enable_Click(null, null);
            CHECKBOX_LevelTrigger2Enable_Click(null, null);
            // The per-date handlers set each slot's pickers from that slot's own checkbox.
            // RADIOBUTTON_Date_Click runs after them and sets the same pickers from the Date radio
            // button, so its result is the one left in place.
            CHECKBOX_DateAutoOnEnable1_Click(null, null);
            CHECKBOX_DateAutoOnEnable2_Click(null, null);
            CHECKBOX_DateAutoOnEnable3_Click(null, null);
            CHECKBOX_DateAutoOnEnable4_Click(null, null);
            // These group handlers run before RADIOBUTTON_DayOfWeek_Click, which then sets the
            // group 1 controls from the radio button and overrides what these calls set.
            CHECKBOX_DOWEnabled1_Click(null, null);
            CHECKBOX_DOWEnabled2_Click(null, null);
            RADIOBUTTON_Date_Click(null, null);
            RADIOBUTTON_DayOfWeek_Click(null, null);
            // Each radio handler moves TABCONTROL_AutoOn only when its own button is checked, so
            // the last checked button in this order decides which tab shows.
            RADIOBUTTON_TimedRun_Click(null, null);
            RADIOBUTTON_Level_Click(null, null);
            // This runs after the four radio handlers, so the enabled state it gives the Date,
            // DayOfWeek, TimedRun and Level radio buttons is the final one.
            CHECKBOX_AutoOnEnabled_Click(null, null);
            CHECKBOX_SecureSetup_Click(null, null);
            CHECKBOX_SecureRun_Click(null, null);
            
            // With acoustics profile
            CHECKBOX_ReverbThresholdAutoEnable_Click(null, null);
            CHECKBOX_ReverbMeasureAutoEnable_Click(null, null);
        }

        /// <summary>
        /// When the checkboxes in Alarms tab are clicked, do something
        /// </summary>
        private void CHECKBOX_Meter1ThresholdEnable_Clicked(object sender, RoutedEventArgs e) {
            // Whether a threshold is enabled is one term of the LCA rule. Toggling the checkbox
            // therefore re-runs ManageLCAEnabled as well as enabling or disabling the value box.
            NUMUPDOWN_Threshold1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_Meter1ThresholdEnable.IsChecked);
            ManageLCAEnabled();
        }
        private void CHECKBOX_Meter2ThresholdEnable_Clicked(object sender, RoutedEventArgs e) {
            NUMUPDOWN_Threshold2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_Meter2ThresholdEnable.IsChecked);
            ManageLCAEnabled();
        }
        /// <summary>
        /// Each exceedance level's percentage box follows its own checkbox; an unticked or
        /// indeterminate box disables it.
        /// </summary>
        private void CHECKBOX_CustomExceedanceLevel1Enable_Click(object sender, RoutedEventArgs e) {
            NUMUPDOWN_CustomExceedanceLevel1Percentage.IsEnabled = System.Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel1Enable.IsChecked);
        }
        private void CHECKBOX_CustomExceedanceLevel2Enable_Click(object sender, RoutedEventArgs e) {
            NUMUPDOWN_CustomExceedanceLevel2Percentage.IsEnabled = System.Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel2Enable.IsChecked);
        }
        private void CHECKBOX_CustomExceedanceLevel3Enable_Click(object sender, RoutedEventArgs e) {
            NUMUPDOWN_CustomExceedanceLevel3Percentage.IsEnabled = System.Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel3Enable.IsChecked);
        }
        private void CHECKBOX_CustomExceedanceLevel4Enable_Click(object sender, RoutedEventArgs e) {
            NUMUPDOWN_CustomExceedanceLevel4Percentage.IsEnabled = System.Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel4Enable.IsChecked);
        }

        /// <summary>
        /// When one of the LCA settings changes, we have to re-evaluate whether or not the checkbox
        /// should be checked.
        /// </summary>
        private void COMBOBOX_Weighting1_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Weighting, response, exchange rate and threshold changes on either meter all lead
            // into ManageLCAEnabled, because each one is a term of its condition.
            ManageLCAEnabled();
        }
        private void COMBOBOX_Weighting2_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ManageLCAEnabled();
        }
        private void COMBOBOX_Response1_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ManageLCAEnabled();
        }
        private void COMBOBOX_Response2_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ManageLCAEnabled();
        }
        private void NUMUPDOWN_ExchangeRate1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e) {
            ManageLCAEnabled();
        }
        private void NUMUPDOWN_ExchangeRate2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e) {
            ManageLCAEnabled();
        }
        private void NUMUPDOWN_Threshold1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e) {
            ManageLCAEnabled();
        }
        private void NUMUPDOWN_Threshold2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e) {
            ManageLCAEnabled();
        }

        /// <summary>
        /// Manages whether or not the LCA enable checkbox is checked or not.
        /// </summary>
        private void ManageLCAEnabled() {
            // Allowed only when meter 1's weighting flag is 3, meter 2's is 2, both responses
            // share an index, both exchange rates match, and the thresholds are either both off or
            // both on with equal values. For example, both thresholds on at 85 and 85 keeps it
            // allowed, while 85 and 90, or one on and one off, does not.
            bool bConditionExists = SelectFileFlagFromComboBoxItem(ref COMBOBOX_Weighting1) == 3 &&
                SelectFileFlagFromComboBoxItem(ref COMBOBOX_Weighting2) == 2 &&
                this.COMBOBOX_Response1.SelectedIndex == this.COMBOBOX_Response2.SelectedIndex &&
                NUMUPDOWN_ExchangeRate1.Value == NUMUPDOWN_ExchangeRate2.Value &&
                ((CHECKBOX_Meter1ThresholdEnable.IsChecked != true && CHECKBOX_Meter2ThresholdEnable.IsChecked != true) ||
                (CHECKBOX_Meter1ThresholdEnable.IsChecked == true && CHECKBOX_Meter2ThresholdEnable.IsChecked == true && NUMUPDOWN_Threshold1.Value == NUMUPDOWN_Threshold2.Value ));

            // The field is checked for null, so a handler that fires before it has been assigned
            // skips the update instead of throwing.
            if (CHECKBOX_CMinusAEnable != null) {
                CHECKBOX_CMinusAEnable.IsEnabled = bConditionExists;
                // Disabling also clears the tick, so a checked state is never left on a box the
                // user can no longer change. Setting IsChecked from code raises Checked and
                // Unchecked but not Click.
                if (!CHECKBOX_CMinusAEnable.IsEnabled) {
                    CHECKBOX_CMinusAEnable.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// When the data logger list selected item changes, I need to hide the 
        /// combobox.  Took this out.
        /// </summary>
        private void lstDataLogMeter1_SelectedIndexChanged(object sender, EventArgs e) {
            HideDataLogComboBox();
        }

        /// <summary>
        /// When the data logger list selected item changes, I need to hide the 
        /// combobox.  Took this out.
        /// </summary>
        private void lstDataLogMeter2_SelectedIndexChanged(object sender, EventArgs e) {
            HideDataLogComboBox();
        }

        /// <summary>
        /// When the SelectedValue of the combobox changes, modify the data log list
        /// too.
        /// </summary>
        private void cmbDataLog_SelectedValueChanged(object sender, EventArgs e) {
           HideDataLogComboBox();
        }

        /// <summary>
        /// Get rid of this combobox, no longer used
        /// </summary>
        private void cmbDataLog_Leave(object sender, EventArgs e) {
            HideDataLogComboBox();
        }

        /// <summary>
        /// This function consolidates the two events, both trying to hide the combobox
        /// at the same time.
        /// </summary>
        private void HideDataLogComboBox() {
        }

        /// <summary>
        /// Event triggered when the rates of the data logger change
        /// </summary>
        private void COMBOBOX_LoggingRate_SelectedIndexChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Open up, or closed, the measurement group boxes, depending on
        /// the mode of the meter.
        /// </summary>
        private void COMBOBOX_MeterMode_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The selected item's file flag is cast straight to SPMeterMode, so the flags stored
            // on the meter mode combo items are read as values of that enum.
            SPSetupFile.SPMeterMode eMode = (SPSetupFile.SPMeterMode)SelectFileFlagFromComboBoxItem(ref COMBOBOX_MeterMode);

            // Auto-on is allowed only for the mode whose value is 0 and for Filter11 and Filter13.
            // Any other mode disables the checkbox and clears it.
            CHECKBOX_AutoOnEnabled.IsEnabled = (eMode == 0 || eMode == SPSetupFile.SPMeterMode.Filter11 || eMode == SPSetupFile.SPMeterMode.Filter13);
            if (!CHECKBOX_AutoOnEnabled.IsEnabled) {
                // Clearing IsChecked here does not raise Click, so the radio buttons managed by
                // CHECKBOX_AutoOnEnabled_Click keep their current enabled state.
                CHECKBOX_AutoOnEnabled.IsChecked = false;
            }

            // Both trigger source lists are rebuilt on every mode change. Filter11 passes 1 as the
            // first number, Filter13 passes 2 and every other mode passes 0; the run list always
            // gets false where the stop list gets true.
            switch (eMode) {
                case SPSetupFile.SPMeterMode.Filter11:
                    PopulateTriggerSourceComboBox(COMBOBOX_RunTriggerSource, 1, 0, false);
                    PopulateTriggerSourceComboBox(COMBOBOX_StopTriggerSource, 1, 0, true);
                    break;
                case SPSetupFile.SPMeterMode.Filter13:
                    PopulateTriggerSourceComboBox(COMBOBOX_RunTriggerSource, 2, 0, false);
                    PopulateTriggerSourceComboBox(COMBOBOX_StopTriggerSource, 2, 0, true);
                    break;
                default:
                    PopulateTriggerSourceComboBox(COMBOBOX_RunTriggerSource, 0, 0, false);
                    PopulateTriggerSourceComboBox(COMBOBOX_StopTriggerSource, 0, 0, true);
                    break;
            }

        }

        /// <summary>
        /// Handles the optional run/pause trigger
        /// </summary>
        private void CHECKBOX_RunPauseTriggerEnable_Click(object sender, RoutedEventArgs e) {

            // The logic level box and the trigger mode box both follow the single run/pause
            // checkbox.
            COMBOBOX_LogicLevelRunPause.IsEnabled = System.Convert.ToBoolean(CHECKBOX_RunPauseTriggerEnable.IsChecked);
            COMBOBOX_TriggerMode.IsEnabled = System.Convert.ToBoolean(CHECKBOX_RunPauseTriggerEnable.IsChecked);
        }

        /// <summary>
        /// Changed the automated level trigger
        /// </summary>
        private void CHECKBOX_LevelTrigger1Enable_Click(object sender, RoutedEventArgs e) {
            // The threshold and logic level of level trigger 1 are enabled and disabled together;
            // trigger 2 below follows the same pattern.
            NUMUPDOWN_ThresholdTrigger1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_LevelTrigger1Enable.IsChecked);
            COMBOBOX_LogicLevelTrigger1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_LevelTrigger1Enable.IsChecked);
        }

        /// <summary>
        /// Changed the automated level trigger 2
        /// </summary>
        private void CHECKBOX_LevelTrigger2Enable_Click(object sender, RoutedEventArgs e) {
            NUMUPDOWN_ThresholdTrigger2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_LevelTrigger2Enable.IsChecked);
            COMBOBOX_LogicLevelTrigger2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_LevelTrigger2Enable.IsChecked);
        }

        /// <summary>
        /// When either trigger source changes, we should change the background color to show
        /// that we can edit (or not edit) the value.
        /// </summary>
        private void COMBOBOX_RunTriggerSource_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The picker's type is set from the newly selected source's ID first. Its enabled
            // state is then taken from CHECKBOX_RunLevelEnable, so choosing a source never enables
            // a picker whose level checkbox is off.
            SetTriggerLevelTypeFromID(_tlpStart, SelectIDFromComboBoxItem(ref COMBOBOX_RunTriggerSource));
            _tlpStart.Enabled = System.Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);
        }
        private void COMBOBOX_StopTriggerSource_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The stop side mirrors the run side, using _tlpStop and CHECKBOX_StopLevelEnable.
            SetTriggerLevelTypeFromID(_tlpStop, SelectIDFromComboBoxItem(ref COMBOBOX_StopTriggerSource));
            _tlpStop.Enabled = System.Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);
        }
        
        /// <summary>
        /// Selects the correct trigger source in the combobox
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="id"></param>
        private void SetTriggerSourceIndexFromID(ComboBox cb, int id) {
            
            // A linear search selects the first item whose DatabaseID equals id and then stops. If
            // no item matches, SelectedIndex is left as it was. Every item must be a
            // SoundProSetupValue, or the cast throws InvalidCastException.
            for (int i = 0; i < cb.Items.Count; i++) {
                MIREVEX.SoundProModule.Setup.SoundProSetupValue value = (MIREVEX.SoundProModule.Setup.SoundProSetupValue)cb.Items[i];
                if (value.DatabaseID == id) {
                    cb.SelectedIndex = i;
                    break;
                }
            }

        }

        /// <summary>
        /// Sets the state of the triggering level combo box based on the database id.
        /// </summary>
        private void SetTriggerLevelTypeFromID(TriggerLevelPicker tlp, int id) {
            // Trigger sources with IDs -3, -4 and -5 choose the Curve, EXT and Time picker types.
            // Any other ID, such as a positive database ID, falls to DB. For example, id 12 gives
            // DB and id -4 gives EXT.
            const int curveFilterID = -3;
            const int extFilterID = -4;
            const int timeFilterID = -5;

            switch (id) {
                case curveFilterID:
                    tlp.SetType(TriggerLevelPicker.Type.Curve);
                    break;
                case extFilterID:
                    tlp.SetType(TriggerLevelPicker.Type.EXT);
                    break;
                case timeFilterID:
                    tlp.SetType(TriggerLevelPicker.Type.Time);
                    break;
                default:
                    tlp.SetType(TriggerLevelPicker.Type.DB);
                    break;
            }
        }

        /// <summary>
        /// The run level is enabled or disabled
        /// </summary>
        private void CHECKBOX_RunLevelEnable_Click(object sender, RoutedEventArgs e) {
            // One checkbox drives both the source combo box and the level picker, matching the
            // enabled state that the source selection handler reapplies.
            bool bEnable = System.Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);
            COMBOBOX_RunTriggerSource.IsEnabled = bEnable;
            _tlpStart.Enabled = bEnable;
        }

        /// <summary>
        /// The stop level is enabled or disabled
        /// </summary>
        private void CHECKBOX_StopLevelEnable_Click(object sender, RoutedEventArgs e) {
            bool bEnable = System.Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);
            COMBOBOX_StopTriggerSource.IsEnabled = bEnable;
            _tlpStop.Enabled = bEnable;
        }

        /// <summary>
        /// The radio buttons for the run/stop and run/pause are changed, so update the header of the group box
        /// </summary>
        private void RADIOBUTTON_ActionRunStop_Click(object sender, RoutedEventArgs e) {
            // The header depends only on RADIOBUTTON_ActionRunStop. Clicking either action button
            // gives the translated "Stop" when run/stop is checked and the translated "Pause"
            // otherwise.
            GROUPBOX_AutoLevelStop.Header = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString(System.Convert.ToBoolean(RADIOBUTTON_ActionRunStop.IsChecked) ? MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Stop") : MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Pause"));
        }

        /// <summary>
        /// The radio buttons for the run/stop and run/pause are changed, so update the header of the group box
        /// </summary>
        private void RADIOBUTTON_ActionRunPause_Click(object sender, RoutedEventArgs e) {
            // This gives the same header as the run/stop handler, so the header updates whichever
            // action button the user clicks.
            GROUPBOX_AutoLevelStop.Header = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString(System.Convert.ToBoolean(RADIOBUTTON_ActionRunStop.IsChecked) ? "Stop" : "Pause");
        }

        /// <summary>
        /// Enable the Date A
        /// </summary>
        private void CHECKBOX_DateAutoOnEnable1_Click(object sender, RoutedEventArgs e) {
            // The start time and duration of date slot 1 follow its checkbox; slots 2 to 4 repeat
            // the pattern with their own controls.
            DATETIME_DateStartAuto1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable1.IsChecked);
            DURATION_DateAuto1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable1.IsChecked);
        }

        /// <summary>
        /// Enable the Date B
        /// </summary>
        private void CHECKBOX_DateAutoOnEnable2_Click(object sender, RoutedEventArgs e) {
            DATETIME_DateStartAuto2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable2.IsChecked);
            DURATION_DateAuto2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable2.IsChecked);
        }

        /// <summary>
        /// Enable the Date C
        /// </summary>
        private void CHECKBOX_DateAutoOnEnable3_Click(object sender, RoutedEventArgs e) {
            DATETIME_DateStartAuto3.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable3.IsChecked);
            DURATION_DateAuto3.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable3.IsChecked);
        }

        /// <summary>
        /// Enable the Date D
        /// </summary>
        private void CHECKBOX_DateAutoOnEnable4_Click(object sender, RoutedEventArgs e) {
            DATETIME_DateStartAuto4.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable4.IsChecked);
            DURATION_DateAuto4.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DateAutoOnEnable4.IsChecked);
        }

        /// <summary>
        /// Enables the group #1 of the day of week controls
        /// </summary>
        private void CHECKBOX_DOWEnabled1_Click(object sender, RoutedEventArgs e) {
            // The start, the duration and all seven day checkboxes of group 1 are driven by this
            // one checkbox.
            DURATION_DOWStart1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            DURATION_DOWDuration1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            CHECKBOX_DOWSunday1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            CHECKBOX_DOWMonday1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            CHECKBOX_DOWTuesday1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            CHECKBOX_DOWWednesday1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            CHECKBOX_DOWThursday1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            CHECKBOX_DOWFriday1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            CHECKBOX_DOWSaturday1.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
        }

        /// <summary>
        /// Enables the group #2 of the day of week controls
        /// </summary>
        private void CHECKBOX_DOWEnabled2_Click(object sender, RoutedEventArgs e) {
            // The start, the duration and all seven day checkboxes of group 2 are driven by this
            // one checkbox.
            DURATION_DOWStart2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            DURATION_DOWDuration2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            CHECKBOX_DOWSunday2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            CHECKBOX_DOWMonday2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            CHECKBOX_DOWTuesday2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            CHECKBOX_DOWWednesday2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            CHECKBOX_DOWThursday2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            CHECKBOX_DOWFriday2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            CHECKBOX_DOWSaturday2.IsEnabled = System.Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
        }

        /// <summary>
        /// The auto on is enabled, so enable the top buttons
        /// </summary>
        private void CHECKBOX_AutoOnEnabled_Click(object sender, RoutedEventArgs e) {
            // The four auto-on radio buttons are enabled together from CHECKBOX_AutoOnEnabled,
            // which COMBOBOX_MeterMode_SelectionChanged disables for modes other than 0, Filter11
            // and Filter13.
            RADIOBUTTON_Date.IsEnabled = System.Convert.ToBoolean(CHECKBOX_AutoOnEnabled.IsChecked);
            RADIOBUTTON_DayOfWeek.IsEnabled = System.Convert.ToBoolean(CHECKBOX_AutoOnEnabled.IsChecked);
            RADIOBUTTON_TimedRun.IsEnabled = System.Convert.ToBoolean(CHECKBOX_AutoOnEnabled.IsChecked);
            RADIOBUTTON_Level.IsEnabled = System.Convert.ToBoolean(CHECKBOX_AutoOnEnabled.IsChecked);
        }

        /// <summary>
        /// If the date is selected as the A criteria, we need to switch tabs and then deal
        /// with the group boxes enables
        /// </summary>
        private void RADIOBUTTON_Date_Click(object sender, RoutedEventArgs e) {
            // The tab moves only when the button is checked; unchecking leaves the current tab
            // alone. TimedRun uses tab 0, Date tab 1, DayOfWeek tab 2 and Level tab 3.
            if (RADIOBUTTON_Date.IsChecked == true && RADIOBUTTON_Date.IsChecked != null) {
                TABCONTROL_AutoOn.SelectedIndex = 1;
            }
            // All four date slots, including their checkboxes, follow the radio button regardless
            // of each slot's own checkbox.
            CHECKBOX_DateAutoOnEnable1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DATETIME_DateStartAuto1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DURATION_DateAuto1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            CHECKBOX_DateAutoOnEnable2.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DATETIME_DateStartAuto2.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DURATION_DateAuto2.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            CHECKBOX_DateAutoOnEnable3.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DATETIME_DateStartAuto3.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DURATION_DateAuto3.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            CHECKBOX_DateAutoOnEnable4.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DATETIME_DateStartAuto4.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
            DURATION_DateAuto4.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Date.IsChecked);
        }

        /// <summary>
        /// If the day of week is selected as the A criteria, we need to switch tabs and then deal
        /// with the group boxes enables
        /// </summary>
        private void RADIOBUTTON_DayOfWeek_Click(object sender, RoutedEventArgs e) {
            if (RADIOBUTTON_DayOfWeek.IsChecked == true && RADIOBUTTON_DayOfWeek.IsChecked != null) {
                TABCONTROL_AutoOn.SelectedIndex = 2;
            }
            // The group 1 controls and the group 2 checkbox follow the radio button; the group 2
            // start and duration are not changed here.
            CHECKBOX_DOWEnabled1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            DURATION_DOWStart1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            DURATION_DOWDuration1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWSunday1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWMonday1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWTuesday1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWWednesday1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWThursday1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWFriday1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWSaturday1.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
            CHECKBOX_DOWEnabled2.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_DayOfWeek.IsChecked);
        }

        /// <summary>
        /// If the DTR is selected as the A criteria, we need to switch tabs and then deal
        /// with the group boxes enables
        /// </summary>
        private void RADIOBUTTON_TimedRun_Click(object sender, RoutedEventArgs e) {
            if (RADIOBUTTON_TimedRun.IsChecked == true && RADIOBUTTON_TimedRun.IsChecked != null) {
                TABCONTROL_AutoOn.SelectedIndex = 0;
            }
            // Only the timed run duration depends on this button.
            DURATION_TimedRun.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_TimedRun.IsChecked);
        }

        /// <summary>
        /// If the level is selected as the A criteria, we need to switch tabs and then deal
        /// with the group boxes enables
        /// </summary>
        private void RADIOBUTTON_Level_Click(object sender, RoutedEventArgs e) {
            if (RADIOBUTTON_Level.IsChecked == true && RADIOBUTTON_Level.IsChecked != null) {
                TABCONTROL_AutoOn.SelectedIndex = 3;
            }
            RADIOBUTTON_Level.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Level.IsChecked);
            // The Windowed and action radio buttons and both level checkboxes follow this button's
            // checked state.
            RADIOBUTTON_Windowed.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Level.IsChecked);
            RADIOBUTTON_ActionRunStop.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Level.IsChecked);
            RADIOBUTTON_ActionRunPause.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Level.IsChecked);
            CHECKBOX_RunLevelEnable.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Level.IsChecked);
            CHECKBOX_StopLevelEnable.IsEnabled = System.Convert.ToBoolean(RADIOBUTTON_Level.IsChecked);
        }


        /// <summary>
        /// Enables or disables the secure setup 
        /// </summary>
        private void CHECKBOX_SecureSetup_Click(object sender, RoutedEventArgs e) {
            // The secure setup password box is editable only while its checkbox is ticked; the
            // secure run password box below follows the same pattern.
            NUMBOX_PasswordSecureSetup.IsEnabled = System.Convert.ToBoolean(CHECKBOX_SecureSetup.IsChecked);
        }

        /// <summary>
        /// Changes the fields for the secure run password available
        /// based on the setting for the run checkbox.
        /// </summary>
        private void CHECKBOX_SecureRun_Click(object sender, RoutedEventArgs e) {
            NUMBOX_PasswordSecureRun.IsEnabled = System.Convert.ToBoolean(CHECKBOX_SecureRun.IsChecked);
        }

        /// <summary>
        /// Do the internal field stuff
        /// </summary>
        /// <returns></returns>
        private bool CheckFieldsForError() {

            return true;

        }
        #endregion Setup info routnes

    #region Local file routines

        /// <summary>
        /// Loads the selected profile, if one is selected.
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        private bool LoadProfile(string profileName) {
            bool bRet = false;

            try {
                // An empty name skips loading but still returns true. A null name throws
                // NullReferenceException on Length, and the catch turns that into a false result.
                if (profileName.Length > 0) {
                    PopulateFormFromDatabase(profileName);
                    // The status line is set only after PopulateFormFromDatabase returns, so a
                    // load that throws never reports success.
                    SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Loaded PC Stored Configuration Profile") + " " + profileName, StatusState.None);
                }
                bRet = true;
            }
            catch (Exception ex) {
                // Any exception is shown through ExTrace and then swallowed, so the caller learns
                // of it only from the false result.
                ExTrace.ShowException(ex);
            }

            return bRet;
        }

        /// <summary>
        /// Picks the profile chosen by the database, falling back to the default profile
        /// </summary>
        private void PopulateProfiles(int iSelectedProfileID) {

            // Get the list of profiles from the rack of choices
            SoundProSetupValue[] values = _setup.GetAvailableProfiles();
            // An empty profile list throws with a translated message, so callers have to handle
            // that exception.
            if (values.Length == 0) {
                throw new Exception(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("No SoundPro profiles exist"));
            }


            // In cases where we have no specified profile, we can still default
            // to the default profile.
            ListViewItem selectedProfileItem = null;
            // The default item is kept separately so it can replace a requested ID that matches no
            // profile.
            ListViewItem defaultProfileItem = null;
            ListViewItem item;

            // Each profile gets a ListViewItem whose Content is its locale name and whose Tag
            // holds the SoundProSetupValue, which is read back after the loop.
            foreach (SoundProSetupValue value in values) {
                item = new ListViewItem();
                item.Content = value.LocaleName;
                item.Tag = value;

                // Only the first profile flagged IsDefaultProfile is remembered, and only when
                // _processDefaultItems is true.
                if (_processDefaultItems && defaultProfileItem == null && value.IsDefaultProfile) {
                    defaultProfileItem = item;
                }
                // The loop has no break, so if several profiles share the requested ID the last
                // one wins. _setup.ProfileID is set here and set again after the loop.
                if (iSelectedProfileID == value.DatabaseID) {
                    selectedProfileItem = item;
                    _setup.ProfileID = value.DatabaseID;
                }
                
            }

            // With no ID match, the default item is used instead. For example, with profiles 4
            // (default) and 7, a request for 7 selects 7 and a request for 9 selects 4; if
            // _processDefaultItems is false, a request for 9 selects nothing.
            if (selectedProfileItem == null) {
                selectedProfileItem = defaultProfileItem;
            }

            // When nothing is chosen, no item is selected, _setup.ProfileID keeps its previous
            // value and HandleProfileFields is not called.
            if (selectedProfileItem != null) {
                selectedProfileItem.IsSelected = true;
                SoundProSetupValue value = (SoundProSetupValue)selectedProfileItem.Tag;
                _setup.ProfileID = value.DatabaseID;
                // The chosen profile's Value is converted to a bool and passed to
                // HandleProfileFields as canUserModify.
                HandleProfileFields(Convert.ToBoolean(value.Value));
            }
        }

        /// <summary>
        /// Perform any special actions needed based on which profile is chosen
        /// </summary>
        /// <param name="canUserModify"></param>
        private void HandleProfileFields(bool canUserModify) {
        }

        #endregion Local file routines

    }


}
