/*
 * Fills every control on this settings panel from the stored setup in _file, and converts between
 * stored numbers and combo box items. PopulateFormFromFile is the entry point: it runs one
 * populate method per tab and then sets the default checkbox states, which depend on the loaded
 * values. Most combo boxes hold SoundProSetupValue items, and small helpers either select an item
 * by its FileFlag, Value or DatabaseID, or read that key back from the selected item. The
 * criterion and method lists on the curves tab are built from whichever SoundProSoundCurve
 * COMBOBOX_CurvesType currently has selected; the methods come from _setup. The trigger and alarm
 * tabs check _file.FileVersion and read files below version 5 through a separate, older branch.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.CommonClasses;
using MIREVEX.SoundProModule.DataFiles;
using MIREVEX.SoundProModule.Enumerations;
using MIREVEX.SoundProModule.Setup;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Interaction logic for SLMSetupPanel.xaml
    /// </summary>
    public partial class SLMSetupPanel : UserControl, MIREVEX.BaseModule.Interfaces.ISetupInfo
    {
        /// <summary>
        /// Add all the items in the comboboxes that show criterion value and choose the default index value.
        /// </summary>
        private void PopulateSoundCurveCriterion()
        {
            // The list is cleared first so it only ever holds entries for the curve now selected.
            // When no curve is selected it stays empty and nothing is selected.
            COMBOBOX_CurvesCriterion.Items.Clear();
            // SelectedItem is null when nothing is selected, so the null check below covers that
            // case. The cast throws if the selected item is not a SoundProSoundCurve.
            SoundProSoundCurve sndCurve = (SoundProSoundCurve)COMBOBOX_CurvesType.SelectedItem;
            if (sndCurve != null)
            {
                //Add all the criterion values for the selected curve. Based upon the new release for QsPreConfigure
                //release 12. This process changed from using the interface to having the values hard coded prior
                //to the process being moved to the DLL. The interface does not allow the data to exceed the bounds of
                //the panel.
                switch ((SoundCurveTypeIDs)sndCurve.DatabaseID)
                {
                    // The ANSI audiometric curve gets a fixed list of nine entries: three
                    // criterion families, each with three lower band limits. The first entry is
                    // selected by default.
                    case SoundCurveTypeIDs.AudiometricANSI:
                        COMBOBOX_CurvesCriterion.Items.Add("NC 125Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("NC 250Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("NC 500Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("SA 125Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("SA 250Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("SA 500Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("INS 125Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("INS 250Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.Items.Add("INS 500Hz - 8kHz");
                        COMBOBOX_CurvesCriterion.SelectedIndex = 0;
                        break;
                    // The OSHA audiometric curve has only one criterion entry.
                    case SoundCurveTypeIDs.AudiometricOSHA:
                        COMBOBOX_CurvesCriterion.Items.Add("OSHA AM");
                        COMBOBOX_CurvesCriterion.SelectedIndex = 0;
                        break;
                    default:
                        // Every other curve builds its entries arithmetically, starting at Base
                        // and adding Increment once per entry, Count times.
                        int valueBase = sndCurve.Base;

                        //Put the criterion in the list
                        for (int cnt = 0; cnt < sndCurve.Count; cnt++)
                        {
                            // Each entry is the curve name, a dash and the current value. For
                            // example, Name "NC", Base 15, Increment 5 and Count 3 give "NC-15",
                            // "NC-20" and "NC-25".
                            COMBOBOX_CurvesCriterion.Items.Add(sndCurve.Name + "-" + valueBase.ToString());
                            valueBase += sndCurve.Increment;
                        }
                        // If Count is zero or negative the loop adds nothing, so the list stays
                        // empty and no selection is made.
                        if (COMBOBOX_CurvesCriterion.Items.Count > 0)
                        {
                            COMBOBOX_CurvesCriterion.SelectedIndex = 0;
                        }

                        break;
                }
            }


        }

        /// <summary>
        /// Populate the combo boxes with methods for the selected curve.
        /// </summary>
        private void PopulateSoundCurveMethod()
        {
            //Get the selected curve from the database
            SoundProSoundCurve sndCurve = (SoundProSoundCurve)COMBOBOX_CurvesType.SelectedItem;

            // With no curve selected this method returns before clearing, so any methods already
            // in the list stay, unlike the criterion list, which is always cleared.
            if (sndCurve != null)
            {
                COMBOBOX_CurvesMethod.Items.Clear();

                //Get all the methods for curve selected and populate the method combobox with values.
                SoundProSetupValues vals = _setup.GetAvailableSoundCurveMethods(sndCurve.DatabaseID);

                // The items are SoundProSetupValue objects, so SelectComboBoxItemFromFileFlag can
                // later match them against the stored method.
                foreach (SoundProSetupValue val in vals)
                {
                    COMBOBOX_CurvesMethod.Items.Add(val);
                }

                //If there are more than 1 items selected the second item as default getter
                if (COMBOBOX_CurvesMethod.Items.Count > 1)
                {
                    // Clearing the list resets the selection to -1. So with two or more methods
                    // the second one becomes the default, while with exactly one method nothing is
                    // selected here.
                    COMBOBOX_CurvesMethod.SelectedIndex = 1;
                }

                //If there are method values make sure the sound curve method is visible
                if (vals.Count > 0)
                {
                    // Visibility follows whether the curve has any methods. Hidden keeps the
                    // controls' layout space, so the panel does not shift when a curve has none.
                    LABEL_CurvesMethod.Visibility = Visibility.Visible;
                    COMBOBOX_CurvesMethod.Visibility = Visibility.Visible;
                }
                else
                {
                    LABEL_CurvesMethod.Visibility = Visibility.Hidden;
                    COMBOBOX_CurvesMethod.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Pass in a fileflag value and select the item in the combobox that corresponds so for the item as the value stored for its
        /// fileflag.
        /// </summary>
        /// <param name="cmb">The combobox containing the items with filelfag values</param>
        /// <param name="iValue">The fileflag value we are searching for.</param>
        private void SelectComboBoxItemFromFileFlag(ref ComboBox cmb, int iValue)
        {
            //Go through the items and check the fileflag, if the item contains the searched fileflag the item is selected.
            foreach (SoundProSetupValue val in cmb.Items)
            {
                // The first item whose FileFlag matches wins, so later duplicates are never
                // chosen. If nothing matches, the combo box keeps whatever selection it already
                // had. Every item is cast to SoundProSetupValue, so an item of another type
                // throws.
                if (val.FileFlag == iValue)
                {
                    cmb.SelectedItem = val;
                    break;
                }
            }
        }

        /// <summary>
        /// Does the same as SelectComboBoxItemFromFileFlag() but uses the ObjectInt instead.
        /// </summary>
        /// <param name="cmb">The combobox we are looking in</param>
        /// <param name="iValue">The object int we are trying to find and put as selected item.</param>
        private void SelectComboBoxItemFromObjectInt(ref ComboBox cmb, int iValue)
        {
            //Go through the items and check the object int, if the item contains the searched object int the item is selected.
            foreach (SoundProSetupValue val in cmb.Items)
            {
                // Value goes through Convert.ToInt32, so a null Value counts as 0 and matches an
                // iValue of 0. A non-numeric string throws a FormatException. As with the FileFlag
                // search, the first match wins and a miss leaves the selection unchanged.
                if (Convert.ToInt32(val.Value) == iValue)
                {
                    cmb.SelectedItem = val;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the FileFlag value from the selected combobox item
        /// </summary>
        /// <param name="cmb">The comboitem to get the value from</param>
        /// <returns>The fileflag value stored in the item</returns>
        private int SelectFileFlagFromComboBoxItem(ref ComboBox cmb)
        {
            // An empty list returns 0. A non-empty list must have a selection, because the item is
            // read through SelectedIndex and Items[-1] is out of range.
            if (cmb.Items.Count > 0)
            {
                SoundProSetupValue val = (SoundProSetupValue)cmb.Items[cmb.SelectedIndex];
                if (val != null)
                {
                    return val.FileFlag;
                }
            }
            // A return of 0 looks the same whether the list was empty, the item was null, or the
            // item's FileFlag really is 0.
            return 0;
        }

        /// <summary>
        /// Returns the ObjectInt from the slected item in the combobox
        /// </summary>
        /// <param name="cmb">The combobox we are looking in</param>
        /// <returns>The ObjectInt value from the selected item.</returns>
        private int SelectObjectIntFromComboBoxItem(ref ComboBox cmb)
        {
            // There is no empty-list check here, so callers must make sure the combo box has a
            // selected item before asking for its value.
            SoundProSetupValue val = (SoundProSetupValue)cmb.Items[cmb.SelectedIndex];

            // The result stays 0 for a null item, which is indistinguishable from an item whose
            // Value converts to 0.
            int value = 0;
            if (val != null)
            {
                value = Convert.ToInt32(val.Value);
            }

            return value;
        }

        /// <summary>
        /// Pass in a id value and select the item in the combobox that corresponds so for the item as the value stored for its
        /// id value.
        /// </summary>
        /// <param name="cmb">The combobox containing the items with Id values</param>
        /// <param name="iValue">The ID value we are searching for.</param>
        private void SelectComboBoxItemFromID(ref ComboBox cmb, int iValue)
        {
            //Go through the items and check the Id, if the item contains the searched Id the item is selected.
            bool selected = false;
            // The first item with a matching DatabaseID is selected, and the flag records whether
            // any match was found.
            foreach (SoundProSetupValue val in cmb.Items)
            {
                if (val.DatabaseID == iValue)
                {
                    cmb.SelectedItem = val;
                    selected = true;
                    break;
                }
            }
            // Unlike the FileFlag and Value searches, a miss does not keep the old selection. It
            // falls back to the first item so the box never keeps a stale choice, and it stays
            // unselected only when the list is empty.
            if (!selected)
            {
                if (cmb.Items.Count > 0)
                {
                    cmb.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Returns the ID value from the selected combobox item
        /// </summary>
        /// <param name="cmb">The comboitem to get the value from</param>
        /// <returns>The ID value stored in the item</returns>
        private int SelectIDFromComboBoxItem(ref ComboBox cmb)
        {
            // 0 is the default result for an empty list or a null item. As with the FileFlag
            // getter, a non-empty list needs a valid SelectedIndex.
            int selectedID = 0;
            if (cmb.Items.Count > 0)
            {
                //Get the selected item
                SoundProSetupValue val = (SoundProSetupValue)cmb.Items[cmb.SelectedIndex];
                if (val != null)
                {
                    selectedID = val.DatabaseID;
                }
            }
            // A DatabaseID of 0 and "no item" both come back as 0.
            return selectedID;
        }

        /// <summary>
        /// Populates all components in the panel with data from the current setting file
        /// </summary>
        private void PopulateFormFromFile()
        {
            // Every tab method reads _file directly, so _file must be set before this is called.
            // Within the curves tab, the curve type is chosen before the criterion index and the
            // method are applied.
            PopulateMeterTabFromFile();
            PopulateMeasurementsTabFromFile();
            PopulateLoggingTabFromFile();
            PopulateTriggeringTabFromFile();
            PopulateAlarmsTabFromFile();
            PopulateSecurityTabFromFile();
            PopulateCurvesTabFromFile();
            PopulateOptionsTabFromFile();

            //The default checkbox states depend on the settings, therefore having this step at the very end of the process of loading values from file.
            SetDefaultCheckboxStates();
        }

        /// <summary>
        /// The tags in the tab are readloace with <TabControlname>_.. ID to easier find.
        /// Populates all components on the meter tab in the panel with data from the current setting file
        /// </summary>
        private void PopulateMeterTabFromFile()
        {
            //Get the stored values and set the comboboxes
            SelectComboBoxItemFromFileFlag(ref COMBOBOX_Weighting1, Convert.ToInt32(_file.WeightingMeter1));
            // Each stored enum is converted to int and matched against the items' FileFlag values.
            // If a stored value has no matching item, that combo box keeps its previous selection
            // rather than being cleared.
            SelectComboBoxItemFromFileFlag(ref COMBOBOX_Weighting2, Convert.ToInt32(_file.WeightingMeter2));
            SelectComboBoxItemFromFileFlag(ref COMBOBOX_Response1, Convert.ToInt32(_file.ResponseMeter1));
            SelectComboBoxItemFromFileFlag(ref COMBOBOX_Response2, Convert.ToInt32(_file.ResponseMeter2));

            //Read stored settings numupdowns and set the values
            NUMUPDOWN_ExchangeRate1.Value = Convert.ToDecimal(_file.ParamMeter1ExchangeRate);
            // The stored parameters are converted to decimal because the up-down controls take
            // decimal values. The values are passed through as stored, with no scaling.
            NUMUPDOWN_ExchangeRate2.Value = Convert.ToDecimal(_file.ParamMeter2ExchangeRate);
            NUMUPDOWN_CriterionLevel1.Value = Convert.ToDecimal(_file.ParamMeter1CriterionLevel);
            NUMUPDOWN_CriterionLevel2.Value = Convert.ToDecimal(_file.ParamMeter2CriterionLevel);
            NUMUPDOWN_UpperLimit1.Value = Convert.ToDecimal(_file.ParamMeter1UpperLimit);
            NUMUPDOWN_UpperLimit2.Value = Convert.ToDecimal(_file.ParamMeter2UpperLimit);
            NUMUPDOWN_ProjectionTime1.Value = Convert.ToDecimal(_file.ParamMeter1ProjectedTime);
            NUMUPDOWN_ProjectionTime2.Value = Convert.ToDecimal(_file.ParamMeter2ProjectedTime);
            NUMUPDOWN_Threshold1.Value = Convert.ToDecimal(_file.ParamMeter1Threshold);
            NUMUPDOWN_Threshold2.Value = Convert.ToDecimal(_file.ParamMeter2Threshold);

            //Read stored settings checkboxes and set them accordingly.
            CHECKBOX_Meter1ThresholdEnable.IsChecked = _file.ParamMeter1ThresholdEnable;
            // The threshold enable flags are read on their own, separately from the threshold
            // levels set above.
            CHECKBOX_Meter2ThresholdEnable.IsChecked = _file.ParamMeter2ThresholdEnable;

            //Read stored meter mode and set the matching item in the combobox
            SelectComboBoxItemFromFileFlag(ref COMBOBOX_MeterMode, Convert.ToInt32(_file.MeterMode));
        }

        /// <summary>
        /// Populates all components on the measurements tab in the panel with data from the current setting file
        /// </summary>
        private void PopulateMeasurementsTabFromFile()
        {
            // The four custom exceedance checkboxes, and the LDN, CNEL and C-minus-A checkboxes,
            // mirror stored booleans one to one.
            CHECKBOX_CustomExceedanceLevel1Enable.IsChecked = _file.CommunityNoiseLN1;
            CHECKBOX_CustomExceedanceLevel2Enable.IsChecked = _file.CommunityNoiseLN2;
            CHECKBOX_CustomExceedanceLevel3Enable.IsChecked = _file.CommunityNoiseLN3;
            CHECKBOX_CustomExceedanceLevel4Enable.IsChecked = _file.CommunityNoiseLN4;
            CHECKBOX_LDNEnable.IsChecked = _file.CommunityNoiseLDN;
            CHECKBOX_CNELEnable.IsChecked = _file.CommunityNoiseCNEL;
            CHECKBOX_CMinusAEnable.IsChecked = _file.CommunityNoiseCMinusA;
            // This runs right after the C-minus-A checkbox receives its stored state.
            ManageLCAEnabled();
            COMBOBOX_TaktTime.SelectedIndex = Convert.ToInt16(_file.CommunityNoiseCMinusA);

            // The takt time index set on the line before is always overwritten here. TakMax3 takes
            // priority: if both flags are true the index is 1; if only TakMax5 is set it is 2; if
            // neither is set it is 0.
            if (_file.CommunityNoiseTakMax3)
                COMBOBOX_TaktTime.SelectedIndex = 1;
            else if (this._file.CommunityNoiseTakMax5)
                COMBOBOX_TaktTime.SelectedIndex = 2;
            else
                COMBOBOX_TaktTime.SelectedIndex = 0;

            // The exceedance percentages for the four custom levels are shown as stored, converted
            // to decimal.
            NUMUPDOWN_CustomExceedanceLevel1Percentage.Value = Convert.ToDecimal(_file.ExceedanceLevelL1);
            NUMUPDOWN_CustomExceedanceLevel2Percentage.Value = Convert.ToDecimal(_file.ExceedanceLevelL2);
            NUMUPDOWN_CustomExceedanceLevel3Percentage.Value = Convert.ToDecimal(_file.ExceedanceLevelL3);
            NUMUPDOWN_CustomExceedanceLevel4Percentage.Value = Convert.ToDecimal(_file.ExceedanceLevelL4);
        }

        /// <summary>
        /// Populates all components on the logging tab in the panel with data from the current setting file
        /// </summary>
        private void PopulateLoggingTabFromFile()
        {
            // The logging rate is matched by converting each item's Value to UInt16 and comparing
            // it with DataLogInterval. A value that is negative or above 65535 throws an
            // OverflowException. If no item matches, the previous selection stays.
            foreach (SoundProSetupValue val in COMBOBOX_LoggingRate.Items)
            {
                //Check if the stored logging rate in the file corresponds to the logging rate being checked in the combo box number for all items.
                if (Convert.ToUInt16(val.Value) == _file.DataLogInterval)
                {
                    COMBOBOX_LoggingRate.SelectedItem = val;
                    break;
                }
            }

            //Create a reference to have the correct file flag, this is used several places in the panel, and depending of what file flag you pass in you get back
            // the appropriate string to match the datalog measurement, and so all options are handled through all the files where this file flag is passed.
            SoundProDataLogMeasurement measurement = new SoundProDataLogMeasurement();


            int file = measurement.FileFlag;

            // The meter 1 data-log flags map one to one onto checkboxes.
            CHECKBOX_LAverageMeter1Enable.IsChecked = _file.DataLogMeter1Average;
            CHECKBOX_LPeakMeter1Enable.IsChecked = _file.DataLogMeter1Peak;
            CHECKBOX_LMaxMeter1Enable.IsChecked = _file.DataLogMeter1Max;
            CHECKBOX_LMinMeter1Enable.IsChecked = _file.DataLogMeter1Min;
            CHECKBOX_L1Meter1Enable.IsChecked = _file.DataLogMeter1L1;

            // The exceedance level is first stored in the measurement object's Value and then read
            // back and converted to decimal for the up-down control.
            measurement.Value = _file.DataLogMeter1ExceedanceLevel1;
            NUMUPDOWN_L1MeterLevel.Value = Convert.ToDecimal(measurement.Value);

            CHECKBOX_L2Meter1Enable.IsChecked = _file.DataLogMeter1L2;

            measurement.Value = _file.DataLogMeter1ExceedanceLevel2;
            NUMUPDOWN_L2MeterLevel.Value = Convert.ToDecimal(measurement.Value);

            // The filters flag and the meter 2 flags follow the same one-to-one mapping as meter
            // 1.
            CHECKBOX_FiltersMeter1Enable.IsChecked = _file.DataLogMeter1Filters;
            CHECKBOX_LAverageMeter2Enable.IsChecked = _file.DataLogMeter2Average;
            CHECKBOX_LPeakMeter2Enable.IsChecked = _file.DataLogMeter2Peak;
            CHECKBOX_LMaxMeter2Enable.IsChecked = _file.DataLogMeter2Max;
            CHECKBOX_LMinMeter2Enable.IsChecked = _file.DataLogMeter2Min;
        }

        #region Trigger

        /// <summary>
        /// Populates all components on the trigger tab in the panel with data from the current setting file.
        /// This version was created with version 5.0.
        /// </summary>
        /// <returns></returns>
        private void PopulateTriggeringTabFromFile()
        {
            // Files below version 5 have no stored run and stop sources. This branch works them
            // out from other fields, choosing one of two layouts depending on whether the external
            // digital input is enabled.
            if (_file.FileVersion < 5)
            {
                //Ut15
                if (!_file.DigIOExternalInputEnabled)
                {
                    // IsChecked is a nullable bool, so Run/Pause is set to the negation of the
                    // Run/Stop state that was just assigned. Older files have no windowed mode, so
                    // that option is always cleared.
                    RADIOBUTTON_ActionRunStop.IsChecked = _file.LvlTrigModeRunStop;
                    RADIOBUTTON_ActionRunPause.IsChecked = !RADIOBUTTON_ActionRunStop.IsChecked;
                    RADIOBUTTON_Windowed.IsChecked = false;
                    CHECKBOX_RunLevelEnable.IsChecked = _file.LvlTrigMeter1OnEnabled;
                    CHECKBOX_StopLevelEnable.IsChecked = _file.LvlTrigMeter1OffEnabled;

                    // With neither octave flag applied, both sources get FileFlag 0. If both are
                    // applied, the 1/1 octave band wins. In every case the run and stop sides use
                    // the same source.
                    if (!_file.LvlTrigOctave11Applied && !_file.LvlTrigOctave13Applied)
                    {
                        SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, 0);
                        SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, 0);
                    }
                    else if (_file.LvlTrigOctave11Applied)
                    {
                        SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, Convert.ToInt32(_file.LvlTrigOctave11));
                        SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, Convert.ToInt32(_file.LvlTrigOctave11));
                    }
                    else
                    {
                        SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, Convert.ToInt32(_file.LvlTrigOctave13));
                        SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, Convert.ToInt32(_file.LvlTrigOctave13));
                    }

                    // The levels are stored in tenths of a dB, so 855 becomes 85.5. The conversion
                    // to decimal comes first, so the division keeps the fraction.
                    _tlpStart.DB = Convert.ToDecimal(_file.LvlTrigMeter1OnLevel) / 10;
                    _tlpStop.DB = Convert.ToDecimal(_file.LvlTrigMeter1OffLevel) / 10;
                }
                //Ut18
                else
                {
                    // In the external-input layout, both run and stop are always enabled and both
                    // sources are matched to FileFlag 36.
                    RADIOBUTTON_ActionRunStop.IsChecked = _file.DigIOModeRunStop;
                    RADIOBUTTON_ActionRunPause.IsChecked = !RADIOBUTTON_ActionRunStop.IsChecked;
                    CHECKBOX_RunLevelEnable.IsChecked = true;
                    CHECKBOX_StopLevelEnable.IsChecked = true;

                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, 36);
                    SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, 36);

                    // The start and stop indexes are always opposite: a logic-high input gives
                    // start 1 and stop 0, and a logic-low input gives start 0 and stop 1.
                    _tlpStart.SelectedIndex = _file.DigIORunOnLogicHighInput ? 1 : 0;
                    _tlpStop.SelectedIndex = _file.DigIORunOnLogicHighInput ? 0 : 1;
                }
            }
            else
            {
                // From version 5 on, the run source's FileFlag is stored in LvlTrigOctave11 and
                // the stop source's in LvlTrigOctave13.
                CHECKBOX_RunLevelEnable.IsChecked = _file.LvlTrigMeter1OnEnabled;
                CHECKBOX_StopLevelEnable.IsChecked = _file.LvlTrigMeter1OffEnabled;

                RADIOBUTTON_ActionRunStop.IsChecked = _file.LvlTrigModeRunStop;
                RADIOBUTTON_ActionRunPause.IsChecked = !RADIOBUTTON_ActionRunStop.IsChecked;

                RADIOBUTTON_Windowed.IsChecked = _file.LvlTrigWindowed;
                bool isExternal = false;
                    
                SelectComboBoxItemFromFileFlag(ref COMBOBOX_RunTriggerSource, Convert.ToInt32(_file.LvlTrigOctave11));
                // The run source is read back from the combo box after matching. If the stored
                // flag matched nothing and the box had no earlier selection, val is null and
                // reading FileFlag throws.
                SoundProSetupValue val = (SoundProSetupValue)COMBOBOX_RunTriggerSource.SelectedItem;
                // Only the _tlpStart property that fits the source kind is loaded: a curve index,
                // a logic-level index, a delay in seconds, or a dB level stored in tenths.
                switch ((SESObjectLibrary.SetupFileData.TriggerSource)val.FileFlag)
                {
                    case SESObjectLibrary.SetupFileData.TriggerSource.Curve:
                        _tlpStart.SelectedIndex = _file.Meter1_ON_SelectedCurve;
                        break;
                    case SESObjectLibrary.SetupFileData.TriggerSource.External:
                        _tlpStart.SelectedIndex = _file.DigIORunOnLogicHighInput ? 1 : 0;
                        // This records that the run side is external so the stop side can take the
                        // opposite logic level.
                        isExternal = true;
                        break;
                    case SESObjectLibrary.SetupFileData.TriggerSource.Timed:
                        _tlpStart.Seconds = _file.DelayTimeSeconds;
                        break;
                    default:
                        _tlpStart.DB = Convert.ToDecimal(_file.LvlTrigMeter1OnLevel) / 10;
                        break;
                }

                SelectComboBoxItemFromFileFlag(ref COMBOBOX_StopTriggerSource, Convert.ToInt32(_file.LvlTrigOctave13));
                val = (SoundProSetupValue)COMBOBOX_StopTriggerSource.SelectedItem;
                switch ((SESObjectLibrary.SetupFileData.TriggerSource)val.FileFlag)
                {
                    case SESObjectLibrary.SetupFileData.TriggerSource.Curve:
                        _tlpStop.SelectedIndex = _file.Meter1_OFF_SelectedCurve;
                        break;
                    case SESObjectLibrary.SetupFileData.TriggerSource.External:
                        // When both sides are external, the stop index is the inverse of the start
                        // index, so start 1 gives stop 0. When only the stop side is external, the
                        // index comes from DigIORunOnLogicHighInput, inverted in the same way as
                        // the older layout.
                        if (isExternal)
                            _tlpStop.SelectedIndex = (_tlpStart.SelectedIndex == 0) ? 1 : 0;
                        else
                            _tlpStop.SelectedIndex = _file.DigIORunOnLogicHighInput ? 0 : 1;
                        break;
                    case SESObjectLibrary.SetupFileData.TriggerSource.Timed:
                        // A timed stop uses TimedRunRunTimeSeconds, the same field the alarms tab
                        // loads into DURATION_TimedRun.
                        _tlpStop.Seconds = _file.TimedRunRunTimeSeconds;
                        break;
                    default:
                        _tlpStop.DB = Convert.ToDecimal(_file.LvlTrigMeter1OffLevel) / 10;
                        break;
                }
            }

            // Older files leave the trigger mode unselected at -1. Newer files map
            // DigIOCurve1Enabled false to index 0 and true to index 1.
            COMBOBOX_TriggerMode.SelectedIndex = (_file.FileVersion < 5) ? -1 : Convert.ToInt16(_file.DigIOCurve1Enabled);

            CHECKBOX_RunPauseTriggerEnable.IsChecked = _file.DigIOOutput1Enabled;
            // Convert.ToInt16 turns a stored bool into 0 or 1, which is used directly as the
            // logic-level index.
            COMBOBOX_LogicLevelRunPause.SelectedIndex = Convert.ToInt16(_file.DigIOLogicHighOutput1Run);
            CHECKBOX_LevelTrigger1Enable.IsChecked = _file.DigIOOutput2Enabled;
            // Trigger levels are stored in tenths of a dB. Dividing by 10d makes it floating-point
            // division, so 905 becomes 90.5 rather than 90.
            NUMUPDOWN_ThresholdTrigger1.Value = Convert.ToDecimal(_file.DigIOTriggerLevel1 / 10d);
            COMBOBOX_LogicLevelTrigger1.SelectedIndex = Convert.ToInt16(_file.DigIOLogicHighOutput2Trigger);
            CHECKBOX_LevelTrigger2Enable.IsChecked = _file.DigIOOutput3Enabled;
            NUMUPDOWN_ThresholdTrigger2.Value = Convert.ToDecimal(_file.DigIOTriggerLevel2 / 10d);
            COMBOBOX_LogicLevelTrigger2.SelectedIndex = Convert.ToInt16(_file.DigIOLogicHighOutput3Trigger);
        }

        #endregion

        #region Alarms

        /// <summary>
        /// Populates all components on the alarms tab in the panel with data from the current setting file
        /// </summary>
        /// <returns></returns>
        private void PopulateAlarmsTabFromFile()
        {
            // Each date alarm's picker is enabled only when its alarm is enabled. The alarm's date
            // and time are loaded into the picker whether or not it is enabled.
            CHECKBOX_DateAutoOnEnable1.IsChecked = _file.DateAlarm1Enable;
            DATETIME_DateStartAuto1.IsEnabled = _file.DateAlarm1Enable;
            DATETIME_DateStartAuto1.DateTimeSelected = _file.DateAlarm1;
            // The run time is passed only as seconds, with hours and minutes set to zero.
            // Convert.ToInt32 throws for stored values above Int32.MaxValue.
            DURATION_DateAuto1.SelectedTime = new ALLELINTimeSpan(0, 0, Convert.ToInt32(_file.DateAlarm1RunTimeSeconds));

            CHECKBOX_DateAutoOnEnable2.IsChecked = _file.DateAlarm2Enable;
            DATETIME_DateStartAuto2.IsEnabled = _file.DateAlarm2Enable;
            DATETIME_DateStartAuto2.DateTimeSelected = _file.DateAlarm2;
            DURATION_DateAuto2.SelectedTime = new ALLELINTimeSpan(0, 0, Convert.ToInt32(_file.DateAlarm2RunTimeSeconds));

            CHECKBOX_DateAutoOnEnable3.IsChecked = _file.DateAlarm3Enable;
            DATETIME_DateStartAuto3.IsEnabled = _file.DateAlarm3Enable;
            DATETIME_DateStartAuto3.DateTimeSelected = _file.DateAlarm3;
            DURATION_DateAuto3.SelectedTime = new ALLELINTimeSpan(0, 0, Convert.ToInt32(_file.DateAlarm3RunTimeSeconds));

            CHECKBOX_DateAutoOnEnable4.IsChecked = _file.DateAlarm4Enable;
            DATETIME_DateStartAuto4.IsEnabled = _file.DateAlarm4Enable;
            DATETIME_DateStartAuto4.DateTimeSelected = _file.DateAlarm4;
            DURATION_DateAuto4.SelectedTime = new ALLELINTimeSpan(0, 0, Convert.ToInt32(_file.DateAlarm4RunTimeSeconds));

            CHECKBOX_DOWEnabled1.IsChecked = _file.DOWAlarm1Enable;
            // Only the hour, minute and second of DOWAlarm1 are used as the start time; its date
            // part is dropped.
            DURATION_DOWStart1.SelectedTime = new ALLELINTimeSpan(_file.DOWAlarm1.Hour, _file.DOWAlarm1.Minute, _file.DOWAlarm1.Second);
            DURATION_DOWDuration1.SelectedTime = new ALLELINTimeSpan(0, 0, Convert.ToInt32(_file.DOWAlarm1RunTimeSeconds));
            // Each weekday checkbox mirrors its own stored flag for day-of-week alarm 1.
            CHECKBOX_DOWSunday1.IsChecked = _file.DOWAlarm1Sunday;
            CHECKBOX_DOWMonday1.IsChecked = _file.DOWAlarm1Monday;
            CHECKBOX_DOWTuesday1.IsChecked = _file.DOWAlarm1Tuesday;
            CHECKBOX_DOWWednesday1.IsChecked = _file.DOWAlarm1Wednesday;
            CHECKBOX_DOWThursday1.IsChecked = _file.DOWAlarm1Thursday;
            CHECKBOX_DOWFriday1.IsChecked = _file.DOWAlarm1Friday;
            CHECKBOX_DOWSaturday1.IsChecked = _file.DOWAlarm1Saturday;

            CHECKBOX_DOWEnabled2.IsChecked = _file.DOWAlarm2Enable;
            // Day-of-week alarm 2 has its start time, duration and days loaded in the same way as
            // alarm 1.
            DURATION_DOWStart2.SelectedTime = new ALLELINTimeSpan(_file.DOWAlarm2.Hour, _file.DOWAlarm2.Minute, _file.DOWAlarm2.Second);
            DURATION_DOWDuration2.SelectedTime = new ALLELINTimeSpan(0, 0, Convert.ToInt32(_file.DOWAlarm2RunTimeSeconds));
            CHECKBOX_DOWSunday2.IsChecked = _file.DOWAlarm2Sunday;
            CHECKBOX_DOWMonday2.IsChecked = _file.DOWAlarm2Monday;
            CHECKBOX_DOWTuesday2.IsChecked = _file.DOWAlarm2Tuesday;
            CHECKBOX_DOWWednesday2.IsChecked = _file.DOWAlarm2Wednesday;
            CHECKBOX_DOWThursday2.IsChecked = _file.DOWAlarm2Thursday;
            CHECKBOX_DOWFriday2.IsChecked = _file.DOWAlarm2Friday;
            CHECKBOX_DOWSaturday2.IsChecked = _file.DOWAlarm2Saturday;

            // The timed run duration is built from the stored seconds in the same way as the alarm
            // durations.
            DURATION_TimedRun.SelectedTime = new ALLELINTimeSpan(0, 0, _file.TimedRunRunTimeSeconds);

            CHECKBOX_AutoOnEnabled.IsChecked = _file.AutoOnEnabled;

            // At most one mode radio button ends up checked. If AlarmMode is none of these four
            // values, all four are cleared.
            RADIOBUTTON_Date.IsChecked = _file.AlarmMode == SPSetupFile.SPAlarmMode.Date;
            RADIOBUTTON_DayOfWeek.IsChecked = _file.AlarmMode == SPSetupFile.SPAlarmMode.DaysOfWeek;
            RADIOBUTTON_TimedRun.IsChecked = _file.AlarmMode == SPSetupFile.SPAlarmMode.TimedRun;
            RADIOBUTTON_Level.IsChecked = _file.AlarmMode == SPSetupFile.SPAlarmMode.LevelTriggered;

            // Legacy signals past 4.4 waveform trigger
            if (_file.FileVersion < 5)
            {
                // This override runs after the mode buttons are set, so for older files with the
                // external input enabled it forces level-triggered mode and auto-on, whatever
                // those fields held.
                if (_file.DigIOExternalInputEnabled)
                {
                    RADIOBUTTON_Level.IsChecked = true;
                    CHECKBOX_AutoOnEnabled.IsChecked = true;
                }
            }


        }

        #endregion

        #region Security

        /// <summary>
        /// Populates all components on the security tab in the panel with data from the current setting file
        /// </summary>
        /// <returns></returns>
        private void PopulateSecurityTabFromFile()
        {
            // The two security checkboxes mirror their stored flags.
            CHECKBOX_SecureSetup.IsChecked = _file.SecureSetup;
            CHECKBOX_SecureRun.IsChecked = _file.SecureRun;

            // The access codes are shown as the stored text, unchanged.
            NUMBOX_PasswordSecureSetup.Text = _file.SecureSetupCode;
            NUMBOX_PasswordSecureRun.Text = _file.SecureRunCode;
        }

        #endregion

        #region Curves

        /// <summary>
        /// Populates all components in the curves tab with data from the provided SetupFile object
        /// </summary>
        /// <returns></returns>
        private void PopulateCurvesTabFromFile()
        {
            // The curve mode is matched by FileFlag, so an unknown stored mode leaves the previous
            // selection.
            SelectComboBoxItemFromFileFlag(ref COMBOBOX_CurvesMode, Convert.ToInt32(_file.SoundCurveMode));

            //Translate the stored curve type into the database id of the curve
            int curveID = 0;
            // This maps the stored curve type to the DatabaseID used by the curve items. Any type
            // not listed leaves curveID at 0, which only a curve with DatabaseID 0 would match.
            switch (_file.SoundCurveType)
            {
                case SPSetupFile.SPSoundCurveType.Capture:
                    curveID = 6;
                    break;
                case SPSetupFile.SPSoundCurveType.NC:
                    curveID = 1;
                    break;
                case SPSetupFile.SPSoundCurveType.NCB:
                    curveID = 3;
                    break;
                case SPSetupFile.SPSoundCurveType.NR:
                    curveID = 4;
                    break;
                case SPSetupFile.SPSoundCurveType.PNC:
                    curveID = 2;
                    break;
                case SPSetupFile.SPSoundCurveType.RC:
                    curveID = 5;
                    break;
                case SPSetupFile.SPSoundCurveType.AudiometricANSI:
                    curveID = 7;
                    break;
                case SPSetupFile.SPSoundCurveType.AudiometricOSHA:
                    curveID = 8;
                    break;
            }

            //Select the curve with the matching database id
            for (int index = 0; index < COMBOBOX_CurvesType.Items.Count; index++)
            {
                SoundProSoundCurve curve = (SoundProSoundCurve)COMBOBOX_CurvesType.Items[index];
                // The first curve with the mapped ID is selected. If none matches, the curve type
                // selection stays as it was.
                if (curve.DatabaseID == curveID)
                {
                    COMBOBOX_CurvesType.SelectedIndex = index;
                    break;
                }
            }

            // The stored criterion index is applied as it is, against whatever entries the
            // criterion list holds at this point. It is not validated against the selected curve.
            COMBOBOX_CurvesCriterion.SelectedIndex = _file.SoundCurveCriterionIndex;
            // The stored method is matched by FileFlag against the method list. If nothing
            // matches, the list keeps its current selection.
            SelectComboBoxItemFromFileFlag(ref COMBOBOX_CurvesMethod, Convert.ToInt32(_file.SoundCurveMethod));
        }

        #endregion
    }
}
