/*
 * The Options tab is loaded by reading each parameter of a profile through
 * _setup.GetProfileParameter and mapping it onto combo box indexes, check boxes and numeric
 * up-downs, with a fixed default wherever a reverb parameter comes back null. Saving runs the
 * other way. PopulateDatabaseFromForm calls one helper per tab in a fixed order, and every helper
 * writes through _setup into the same XmlWriter. The triggering helper first deletes the existing
 * triggers and then writes a start trigger, a stop trigger, a run/pause trigger and two level
 * triggers. The shared state is _setup, the _tlpStart and _tlpStop panels and _reverbMaxTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.SoundProModule.Setup;
using MIREVEX.SoundProModule.Enumerations;

namespace MIREVEX.SoundProModule
{
/// <summary>
	/// Implements the SLM setup panel.
	/// </summary>
	public partial class SLMSetupPanel : UserControl, ISetupInfo
	{
		/// <summary>
		/// Displays the Options tab settings of the given profile on the form.
		/// </summary>
		/// <param name="fileName">The file path and name of the profile to select, including
		/// directory information.</param>
		private void PopulateOptionsTabFromDatabase(string fileName)
		{			
			// SpeechIntelScale
			if (Convert.ToInt32(_setup.GetProfileParameter(fileName, ParameterIDs.SpeechIntelligibilityScaleID)) == (int)SpeechIntelligibilityScaleIDs.CIS)
			{
				// Only a stored CIS value selects index 1. Every other stored value selects index
				// 0.
				COMBOBOX_SpeechIntelScale.SelectedIndex = 1;
			}
			else
			{
				COMBOBOX_SpeechIntelScale.SelectedIndex = 0;
			}

			// SpeechIntelGender
			if (Convert.ToInt32(_setup.GetProfileParameter(fileName, ParameterIDs.SpeechIntelligibilityGenderID)) == (int)SpeechIntelligibilityGenderIDs.Female)
			{
				// Only a stored Female value selects index 1. Every other stored value selects
				// index 0.
				COMBOBOX_SpeechIntelGender.SelectedIndex = 1;
			}
			else
			{
				COMBOBOX_SpeechIntelGender.SelectedIndex = 0;
			}

			// SpeechIntelPostProcessEnable
			CHECKBOX_SpeechIntelPostProcessEnable.IsChecked = Convert.ToBoolean(_setup.GetProfileParameter(fileName, ParameterIDs.SpeechIntelligibilityPostProcessingEnabled));

			// SpeechIntelBackgroundNoiseCurve
			COMBOBOX_SpeechIntelBackgroundNoiseCurve.SelectedIndex = Convert.ToInt32(_setup.GetProfileParameter(fileName, ParameterIDs.SpeechIntelligibilityBackgroundNoiseCurve));

			// ReverbMode
			object o = _setup.GetProfileParameter(fileName, ParameterIDs.ReverbModeID);
			// ThirdOctave is the default when the profile has no ReverbMode. Only SingleOctave
			// maps to index 0, so ThirdOctave and any other value show as index 1.
			ReverbModeIDs reverbMode = ReverbModeIDs.ThirdOctave;
			if (o != null)
				reverbMode = (ReverbModeIDs)Convert.ToInt16(o);

			if (reverbMode == ReverbModeIDs.SingleOctave)
				COMBOBOX_ReverbFilters.SelectedIndex = 0;
			else
				COMBOBOX_ReverbFilters.SelectedIndex = 1;

			// ReverbMethod
			o = _setup.GetProfileParameter(fileName, ParameterIDs.ReverbMethodID);
			// Impulse is the default when ReverbMethod is absent. Only InterruptedNoise selects
			// index 0, and everything else shows as index 1.
			ReverbMethodIDs reverbMethod = ReverbMethodIDs.Impulse;
			if (o != null)
				reverbMethod = (ReverbMethodIDs)Convert.ToInt16(o);

			if (reverbMethod == ReverbMethodIDs.InterruptedNoise)
				COMBOBOX_ReverbTimeMethod.SelectedIndex = 0;
			else
				COMBOBOX_ReverbTimeMethod.SelectedIndex = 1;

			// ReverbAveraging
			o = _setup.GetProfileParameter(fileName, ParameterIDs.ReverbAveragingID);

			// Measurement is the default when ReverbAveraging is absent. Only Ensemble selects
			// index 1.
			ReverbAveragingIDs reverbAveraging = ReverbAveragingIDs.Measurement;
			if (o != null)
				reverbAveraging = (ReverbAveragingIDs)Convert.ToInt16(o);

			if (reverbAveraging == ReverbAveragingIDs.Ensemble)
				COMBOBOX_ReverbAveragingMethod.SelectedIndex = 1;
			else
				COMBOBOX_ReverbAveragingMethod.SelectedIndex = 0;

			// The same flag is reused for both the measure and threshold automatic check boxes.
			// Each block below assigns it before reading it.
			bool enable = false;
			
			// ReverbMeasure (bit 7 of parameter is automatic enable)
			o = _setup.GetProfileParameter(fileName, ParameterIDs.ReverbMeasurement);
			// The default of 128 has bit 7 set, so a profile without this parameter shows
			// automatic mode checked.
			byte reverbMeasure = 128;
			if (o != null)
				reverbMeasure = (byte)Convert.ToInt16(o);
			
			// Bit 7 is the automatic flag and the low seven bits hold a manual value from 0 to
			// 127. For example, 0x85 (133) is automatic, and the up-down shows its minimum instead
			// of 5. A stored 20 is manual and shows 20.
			enable = (reverbMeasure & 0x80) == 0x80;
			CHECKBOX_ReverbMeasureAutoEnable.IsChecked = enable;
			// In automatic mode the stored low bits are ignored, so switching back to manual
			// starts from the control's minimum and not from the saved number.
			NUMUPDOWN_ReverbMeasure.Value = enable ? NUMUPDOWN_ReverbMeasure.Minimum : (reverbMeasure & 0x7F);

			// ReverbThreshold (bit 7 of parameter is automatic enable)
			o = _setup.GetProfileParameter(fileName, ParameterIDs.ReverbThreshold);
			// The default of 128 means a missing threshold parameter loads as automatic.
			byte reverbThreshold = 128;
			if (o != null)
				reverbThreshold = (byte)Convert.ToInt16(o);
			
			// The decoding matches ReverbMeasure. With 0x8A the box is checked and the value is
			// the minimum. With 0x0A the box is unchecked and the value is 10.
			enable = (reverbThreshold & 0x80) == 0x80;
			CHECKBOX_ReverbThresholdAutoEnable.IsChecked = enable;
			// The up-down only ever receives a value from 0 to 127, or its own minimum.
			NUMUPDOWN_ReverbThreshold.Value = enable ? NUMUPDOWN_ReverbThreshold.Minimum : (reverbThreshold & 0x7F);

			// ReverbMaxTime (Only used in display graph)
			o = _setup.GetProfileParameter(fileName, ParameterIDs.ReverbMaxTime);
			// The default is 5 when the profile holds no ReverbMaxTime. Unlike the other options,
			// this one is kept in a field and not in a control.
			_reverbMaxTime = 5;

			if(o != null)
				_reverbMaxTime = (byte)Convert.ToInt16(o);
		}

		/// <summary>
		/// Saves the form's data to the database.
		/// </summary>
		private void PopulateDatabaseFromForm(XmlWriter xmlWriter)
		{
			// All tab helpers write into the same writer in this sequence. The Meter tab writes
			// per-meter Weighting, and later the Measurements tab writes a profile-level
			// Weighting.
			PopulateDatabaseFromMeterTab(xmlWriter);
			PopulateDatabaseFromMeasurementsTab(xmlWriter);
			PopulateDatabaseFromLoggingTab(xmlWriter);
			PopulateDatabaseFromTriggeringTab(xmlWriter);
			PopulateDatabaseFromAlarmsTab(xmlWriter);
			PopulateDatabaseFromSecurityTab(xmlWriter);
			PopulateDatabaseFromCurvesTab(xmlWriter);
			PopulateDatabaseFromOptionsTab(xmlWriter);
			// This runs only after every tab has been written, so any change it makes to the form
			// is not part of this save.
			SetDefaultCheckboxStates();
		}

		/// <summary>
		/// Private helper function that copies controls on the Meter tab to the database.
		/// </summary>
		private void PopulateDatabaseFromMeterTab(XmlWriter xmlWriter)
		{
			// Weighting and response are saved as the ID of the selected combo box item, not as
			// its index.
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.WeightingID, SelectIDFromComboBoxItem(ref COMBOBOX_Weighting1));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.WeightingID, SelectIDFromComboBoxItem(ref COMBOBOX_Weighting2));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.ResponseID, SelectIDFromComboBoxItem(ref COMBOBOX_Response1));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.ResponseID, SelectIDFromComboBoxItem(ref COMBOBOX_Response2));
			// If the up-down values are fractional, Convert.ToInt32 rounds them to the nearest
			// integer with midpoints going to even: 2.5 becomes 2 and 3.5 becomes 4. It does not
			// truncate.
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.Exchange_Rate, Convert.ToInt32(NUMUPDOWN_ExchangeRate1.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.Exchange_Rate, Convert.ToInt32(NUMUPDOWN_ExchangeRate2.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.CriterionLevel, Convert.ToInt32(NUMUPDOWN_CriterionLevel1.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.CriterionLevel, Convert.ToInt32(NUMUPDOWN_CriterionLevel2.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.ULL, Convert.ToInt32(NUMUPDOWN_UpperLimit1.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.ULL, Convert.ToInt32(NUMUPDOWN_UpperLimit2.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.ProjectionTime, Convert.ToInt32(NUMUPDOWN_ProjectionTime1.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.ProjectionTime, Convert.ToInt32(NUMUPDOWN_ProjectionTime2.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.Threshold, Convert.ToInt32(NUMUPDOWN_Threshold1.Value));
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.Threshold, Convert.ToInt32(NUMUPDOWN_Threshold2.Value));
			// The threshold-enable flags are passed as the raw IsChecked value, without the
			// Convert.ToBoolean step used on other tabs.
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.IntegratingThresholdEnable, CHECKBOX_Meter1ThresholdEnable.IsChecked);
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter2, ParameterIDs.IntegratingThresholdEnable, CHECKBOX_Meter2ThresholdEnable.IsChecked);
			// Meter mode is written only under Meter1, and it is taken from a single combo box.
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.ModeID, SelectIDFromComboBoxItem(ref COMBOBOX_MeterMode));
		}

		/// <summary>
		/// Private helper function that adds the given measurement to the list when it is
		/// checked.
		/// </summary>
		private void AddEnabledMeasurement(List<SoundProSetupValue> list, bool isChecked, MeasurementIDs id)
		{
			// Unchecked measurements add nothing, so the list holds only enabled IDs and their
			// Value fields stay at the default.
			if (!isChecked)
				return;

			SoundProSetupValue value = new SoundProSetupValue();
			// The enum is stored as its integer database ID.
			value.DatabaseID = Convert.ToInt32(id);
			list.Add(value);
		}
		
		/// <summary>
		/// Private helper function that copies controls on the Measurements tab to the
		/// database.
		/// </summary>
		private void PopulateDatabaseFromMeasurementsTab(XmlWriter xmlWriter)
		{
			// Convert.ToBoolean turns a null (indeterminate) IsChecked into false, so an
			// indeterminate box saves as disabled.
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.CEL1Enable, Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel1Enable.IsChecked));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.CEL2Enable, Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel2Enable.IsChecked));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.CEL3Enable, Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel3Enable.IsChecked));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.CEL4Enable, Convert.ToBoolean(CHECKBOX_CustomExceedanceLevel4Enable.IsChecked));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.LDNEnable, Convert.ToBoolean(CHECKBOX_LDNEnable.IsChecked));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.CNELEnable, Convert.ToBoolean(CHECKBOX_CNELEnable.IsChecked));
			
			// Clear all enabled measurements
			SoundProSetupValue[] enabledMeasurements = new SoundProSetupValue[0];

			// A zero-length array is passed, not null, so the call receives an empty set of
			// enabled measurements.
			_setup.SetEnabledMeasurements(xmlWriter, enabledMeasurements);

			// Do this after SetEnabledMeasurements(), because SetEnabledMeasurements() may overwrite the value specified here.
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.WeightingID, Convert.ToBoolean(CHECKBOX_CMinusAEnable.IsChecked) ? Convert.ToInt32(WeightingIDs.C) : 0);

			// Only the two Disable entries store their second count: DisableThreeSeconds stores 3
			// and DisableFiveSeconds stores 5. Every other Takt selection stores 0.
			if (COMBOBOX_TaktTime.SelectedIndex != (int)TaktTimeIDs.DisableThreeSeconds && COMBOBOX_TaktTime.SelectedIndex != (int)TaktTimeIDs.DisableFiveSeconds)
				_setup.SaveProfileParameter(xmlWriter, ParameterIDs.TaktmInterval, 0);	// 0 = 3 seconds. Done for backwards compatibility with any firmware that does not understand other numbers.
			else
				_setup.SaveProfileParameter(xmlWriter, ParameterIDs.TaktmInterval, COMBOBOX_TaktTime.SelectedIndex == (int)TaktTimeIDs.DisableThreeSeconds ? 3 : 5);

			// The percentages go through the same Convert.ToInt32 rounding as the meter values.
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.Ln1, Convert.ToInt32(NUMUPDOWN_CustomExceedanceLevel1Percentage.Value));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.Ln2, Convert.ToInt32(NUMUPDOWN_CustomExceedanceLevel2Percentage.Value));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.Ln3, Convert.ToInt32(NUMUPDOWN_CustomExceedanceLevel3Percentage.Value));
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.Ln4, Convert.ToInt32(NUMUPDOWN_CustomExceedanceLevel4Percentage.Value));
		}

		/// <summary>
		/// Private helper function that adds a logged measurement, with its enabled state
		/// as value, to the list.
		/// </summary>
		private void AddLoggedMeasurement( List<SoundProSetupValue> list, SoundProDataLogMeasurement dpdlm, object objValue )
		{
			// The ID comes from the descriptor supplied by _setup, so it stays in step with that
			// list.
			SoundProSetupValue value = new SoundProSetupValue();
			value.DatabaseID = Convert.ToInt32( dpdlm.DatabaseID );

			// Callers pass a bool. Convert.ToInt32 maps true to 1 and false to 0, and a null
			// leaves Value at its default.
			if (objValue != null)
				value.Value = Convert.ToInt32( objValue );

			list.Add( value );
		}

		/// <summary>
		/// Private helper function that copies controls on the Logging tab to the database.
		/// </summary>
		private void PopulateDatabaseFromLoggingTab(XmlWriter xmlWriter)
		{
			// The saved value is the Value of the selected SoundProSetupValue, not the combo box
			// index. With nothing selected, the cast yields null and the dereference throws.
			_setup.SaveProfileParameter(xmlWriter, ParameterIDs.LogRate, Convert.ToInt32(((SoundProSetupValue)COMBOBOX_LoggingRate.SelectedItem).Value));
		
			// Get the array of available measurements for the Meter1
			List<SoundProSetupValue> lstLoggedMeter1Measurements = new List<SoundProSetupValue>();
			// This array is indexed by position from 0 to 6 below. It must hold at least seven
			// entries in the order average, peak, max, min, L1, L2, filters.
			SoundProDataLogMeasurement[] arrLoggedMeasurements = _setup.GetAvailableLoggedMeasurements( true );

			// IsChecked.Value throws InvalidOperationException when a box is indeterminate, so
			// these check boxes must hold true or false.
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[0], CHECKBOX_LAverageMeter1Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[1], CHECKBOX_LPeakMeter1Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[2], CHECKBOX_LMaxMeter1Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[3], CHECKBOX_LMinMeter1Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[4], CHECKBOX_L1Meter1Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[5], CHECKBOX_L2Meter1Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[6], CHECKBOX_FiltersMeter1Enable.IsChecked.Value );

			// Set Meter 1's logged measurements to the database
			SoundProSetupValue[] arrMeter1Values = lstLoggedMeter1Measurements.ToArray();
			// Meter 1's logged measurements are written before its L1 and L2 thresholds.
			_setup.SetMeterLoggedMeasurements(xmlWriter, SoundProMeter.Meter1, arrMeter1Values);

			// Write L1 and L2 thresholds to database
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.L1MeterLevel, NUMUPDOWN_L1MeterLevel.Value);
			// Only Meter1 gets L1 and L2 thresholds. The up-down values are passed unconverted.
			_setup.SaveProfileMeterParameter(xmlWriter, SoundProMeter.Meter1, ParameterIDs.L2MeterLevel, NUMUPDOWN_L2MeterLevel.Value);

			// Get the array of available measurements for the Meter2
			lstLoggedMeter1Measurements.Clear();

			// The Meter 1 list is cleared and reused. Meter 2 logs only the first four
			// descriptors, with no L1, L2 or filter entries.
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[0], CHECKBOX_LAverageMeter2Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[1], CHECKBOX_LPeakMeter2Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[2], CHECKBOX_LMaxMeter2Enable.IsChecked.Value );
			AddLoggedMeasurement( lstLoggedMeter1Measurements, arrLoggedMeasurements[3], CHECKBOX_LMinMeter2Enable.IsChecked.Value );

			// Set Meter 2's logged measurements to the database
			arrMeter1Values = lstLoggedMeter1Measurements.ToArray();
			// The array variable is reassigned, so the Meter 1 values passed earlier are not
			// affected.
			_setup.SetMeterLoggedMeasurements(xmlWriter, SoundProMeter.Meter2, arrMeter1Values);
		}

		/// <summary>
		/// Private helper function that copies controls on the Triggering tab to the
		/// database.
		/// </summary>
		private void PopulateDatabaseFromTriggeringTab(XmlWriter xmlWriter)
		{
			// Existing triggers are deleted before any SetTrigger call. This call does not take
			// the writer.
			_setup.DeleteTriggers();

			ProfileTrigger trigger = new ProfileTrigger();
			// Curve, ExternalStart and ApplyDelay select special trigger types. Any other source
			// ID becomes a level trigger whose filter is that same ID.
			FilterIDs filterID = (FilterIDs)SelectIDFromComboBoxItem(ref COMBOBOX_RunTriggerSource);

			// The trigger is a start trigger
			trigger.TypeStart = true;

			if (filterID == FilterIDs.Curve)
			{
				// In a curve trigger, the start panel's selected index selects the curve.
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.Curve;

				// 0 - NR Challenge, 1 - SIL, 2 - Custom
				trigger.CurveOn = _tlpStart.SelectedIndex;

				// Pressing the Run button takes on the 'Curve' selection.
				trigger.Enabled = Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);
			}
			else if (filterID == FilterIDs.ExternalIO)
			{
				// Selected index 1 of the start panel means logic high, and any other index means
				// low.
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.ExternalInput;
				trigger.IsLogicHigh = _tlpStart.SelectedIndex == 1;
				// Pressing the Run button takes on the 'External Start' selection.
				trigger.Enabled = Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);
			}
			else if (filterID == FilterIDs.Timed)
			{
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.Delay;
				// For a start trigger, the delay is stored as DelayOnSeconds.
				trigger.DelayOnSeconds = _tlpStart.Seconds;
				// Pressing the Run button takes on the 'Delay Run' selection.
				trigger.Enabled = Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);
			}
			else // a normal level trigger
			{
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.Level;
				// The level is stored in tenths of a dB, and the int cast truncates toward zero:
				// 62.57 dB becomes 625.
				trigger.LevelOn = (int)(_tlpStart.DB * 10);
				trigger.LevelOnEnabled = Convert.ToBoolean(CHECKBOX_RunLevelEnable.IsChecked);	// Pressing the Run button takes on the 'Level Trigger'.
				// The filter ID is read again from the same combo box that chose this branch.
				trigger.FilterID = SelectIDFromComboBoxItem(ref COMBOBOX_RunTriggerSource);
			}

			// The run/pause and windowed flags are set on the start trigger whatever its type.
			trigger.IsRunPause = Convert.ToBoolean(RADIOBUTTON_ActionRunPause.IsChecked);
			trigger.Windowed = Convert.ToBoolean(RADIOBUTTON_Windowed.IsChecked);

			// The start trigger is written before the stop trigger.
			_setup.SetTrigger( xmlWriter, trigger );
			
			// A fresh object keeps the start trigger's fields, such as CurveOn or LevelOn, out of
			// the stop trigger.
			trigger = new ProfileTrigger();
			// The stop source uses the same three special IDs as the start source.
			filterID = (FilterIDs)SelectIDFromComboBoxItem(ref COMBOBOX_StopTriggerSource);
			trigger.TypeStart = false;
	
			if (filterID == FilterIDs.Curve)
			{
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.Curve;
				// A stop curve uses CurveOff, not CurveOn.
				trigger.CurveOff = _tlpStop.SelectedIndex;
				trigger.Enabled = Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);	// Pressing the Stop button takes on the 'Curve' selection.
			}
			else if (filterID == FilterIDs.ExternalIO)
			{
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.ExternalInput;
				// Selected index 1 of the stop panel means logic high.
				trigger.IsLogicHigh = _tlpStop.SelectedIndex == 1;
				trigger.Enabled = Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);	// Pressing the Stop button takes on the 'External Start' selection.
			}
			else if (filterID == FilterIDs.Timed)
			{
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.Delay;
				// On the stop side, ApplyDelay fills TimedRunSeconds instead of DelayOnSeconds.
				trigger.TimedRunSeconds = _tlpStop.Seconds;
				trigger.Enabled = Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);	// Pressing the Stop button takes on the 'Delay Run' selection.
			}
			else	// a normal level trigger
			{
				trigger.TriggerTypeID = (int)ProfileTriggerTypeIDs.Level;
				// The stop level is stored in truncated tenths of a dB. Its filter goes into
				// FilterID2 rather than FilterID.
				trigger.LevelOff = (int)(_tlpStop.DB * 10);
				trigger.LevelOffEnabled = Convert.ToBoolean(CHECKBOX_StopLevelEnable.IsChecked);	// Pressing the Stop button takes on the 'Level Trigger'.
				trigger.FilterID2 = SelectIDFromComboBoxItem(ref COMBOBOX_StopTriggerSource);
			}

			// The stop trigger gets the same run/pause and windowed flags as the start trigger.
			trigger.IsRunPause = Convert.ToBoolean(RADIOBUTTON_ActionRunPause.IsChecked);
			trigger.Windowed = Convert.ToBoolean(RADIOBUTTON_Windowed.IsChecked);

			_setup.SetTrigger( xmlWriter, trigger );

			// A new object is created for the run/pause trigger and then reused for the two level
			// triggers that follow.
			trigger = new ProfileTrigger();
			trigger.TypeStart = true;
			// This uses Convert.ToInt32 on the enum, which gives the same number as the casts used
			// above.
			trigger.TriggerTypeID = Convert.ToInt32(ProfileTriggerTypeIDs.ExternalOutputRunPause);
			trigger.Enabled = Convert.ToBoolean(CHECKBOX_RunPauseTriggerEnable.IsChecked);
			// Index 1 means logic high.
			trigger.IsLogicHigh = COMBOBOX_LogicLevelRunPause.SelectedIndex == 1 ? true : false;
			// CurveOn carries the trigger mode here: 1 for index 1, otherwise 0.
			trigger.CurveOn = COMBOBOX_TriggerMode.SelectedIndex == 1 ? 1 : 0;

			_setup.SetTrigger( xmlWriter, trigger );

			// The object is reused. TypeStart and CurveOn are not reassigned, so they keep the
			// run/pause values in both level triggers.
			trigger.TriggerTypeID = Convert.ToInt32(ProfileTriggerTypeIDs.ExternalOutputLevel1);
			trigger.Enabled = Convert.ToBoolean(CHECKBOX_LevelTrigger1Enable.IsChecked);
			// Thresholds are saved in tenths of a dB and rounded, not truncated: 72.35 gives
			// 723.5, which rounds to the even 724.
			trigger.LevelOn = Convert.ToInt32( NUMUPDOWN_ThresholdTrigger1.Value * 10 );
			trigger.IsLogicHigh = COMBOBOX_LogicLevelTrigger1.SelectedIndex == 1 ? true : false;

			// The first level trigger is written with its own type, enable flag, threshold and
			// logic level.
			_setup.SetTrigger( xmlWriter, trigger );

			trigger.TriggerTypeID = Convert.ToInt32(ProfileTriggerTypeIDs.ExternalOutputLevel2);
			// The second level trigger overwrites only these four fields on the shared object.
			trigger.Enabled = Convert.ToBoolean(CHECKBOX_LevelTrigger2Enable.IsChecked);
			trigger.LevelOn = Convert.ToInt32( NUMUPDOWN_ThresholdTrigger2.Value * 10 );
			trigger.IsLogicHigh = COMBOBOX_LogicLevelTrigger2.SelectedIndex == 1 ? true : false;

			// Five SetTrigger calls are made in total, in a fixed order: start, stop, run/pause,
			// level 1 and level 2.
			_setup.SetTrigger( xmlWriter, trigger );
		}
	}
}
