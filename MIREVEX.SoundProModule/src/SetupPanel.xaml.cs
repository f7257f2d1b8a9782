/*
 * Reads the setup panel's Alarms, Security, Curves and Options tabs and writes them as profile
 * parameters to an XmlWriter through _setup. It also manages setup profiles stored on the SoundPro
 * instrument over the _comm link: it lists, loads, deletes and applies them. Firmware updates run
 * on a separate STA thread, taking the image from a local file or from a web server. Each
 * instrument operation opens _comm and closes it again, on success and on exception paths alike.
 * Status messages are sent to the UI thread, shown in a message box when they are errors or
 * information, and logged newest-first in LISTBOX_Status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.SoundProModule.Communication;
using MIREVEX.SoundProModule.Enumerations;
using MIREVEX.SoundProModule.Setup;
using System.Xml;
using System.Net;
using System.Threading;
using System.IO;
using System.Windows.Interop;
using Microsoft.Win32;
using MIREVEX.Localizer;
using BralaNex.Diagnostics;
using System.Xml.Schema;
using MIREVEX.BaseModule.Common;
using MIREVEX.BaseModule;
using MIREVEX.Controls;
using MIREVEX.Config;


namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Interaction logic for SetupPanel.xaml
    /// </summary>
	public partial class SLMSetupPanel : UserControl, ISetupInfo
    {

        /// <summary>
        /// Writes the auto-on settings: the enable flag, the chosen mode, then one ProfileAutoOn
        /// record per slot through _setup.SetAutoOn. There are four date slots, two day-of-week
        /// slots and one timed-run slot, written in that order with their Index values.
        /// </summary>
        private void PopulateDatabaseFromAlarmsTab(XmlWriter xmlWriter)
        {
            //Auto On
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.AutoOnEnabled, CHECKBOX_AutoOnEnabled.IsChecked);

            // Date is the fallback mode when none of the four radio buttons is checked; the checks
            // run in order, so the first checked button wins.
            ProfileAutoOnTypeIDs autoOnType = ProfileAutoOnTypeIDs.Date;

            if(RADIOBUTTON_Date.IsChecked == true)
            {
                autoOnType = ProfileAutoOnTypeIDs.Date;
            }
            else if(RADIOBUTTON_DayOfWeek.IsChecked == true)
            {
                autoOnType = ProfileAutoOnTypeIDs.DayOfWeek;
            }
            else if(RADIOBUTTON_TimedRun.IsChecked == true)
            {
                autoOnType = ProfileAutoOnTypeIDs.TimedRun;
            }
            else if(RADIOBUTTON_Level.IsChecked == true)
            {
                autoOnType = ProfileAutoOnTypeIDs.LevelTriggered;
            }

            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.AutoOnModeID, Convert.ToInt32(autoOnType));

            // One ProfileAutoOn instance is reused for all seven records. Any field not assigned
            // before a SetAutoOn call keeps the previous record's value; the timed-run record, for
            // example, still carries StartDate and WeekDays from the second day-of-week slot.
            Setup.ProfileAutoOn setup = new Setup.ProfileAutoOn();
            //OnDate
            setup.AutoOnTypeID = Convert.ToInt32(ProfileAutoOnTypeIDs.Date);
            setup.Index = 0;
            setup.Enabled = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable1.IsChecked);
            setup.StartDate = DATETIME_DateStartAuto1.DateTimeSelected;
            // Only hours, minutes and seconds of the picker are used, and any days part is
            // dropped; for example 1 h 30 min 15 s gives 3600 + 1800 + 15 = 5415 seconds.
            setup.Duration = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto1.SelectedTime.Hours, DURATION_DateAuto1.SelectedTime.Minutes, DURATION_DateAuto1.SelectedTime.Seconds).TotalSeconds);
            _setup.SetAutoOn(xmlWriter, setup);

            setup.AutoOnTypeID = Convert.ToInt32(ProfileAutoOnTypeIDs.Date);
            setup.Index = 1;
            setup.Enabled = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable2.IsChecked);
            setup.StartDate = DATETIME_DateStartAuto2.DateTimeSelected;
            setup.Duration = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto2.SelectedTime.Hours, DURATION_DateAuto2.SelectedTime.Minutes, DURATION_DateAuto2.SelectedTime.Seconds).TotalSeconds);
            _setup.SetAutoOn(xmlWriter, setup);

            setup.AutoOnTypeID = Convert.ToInt32(ProfileAutoOnTypeIDs.Date);
            setup.Index = 2;
            setup.Enabled = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable3.IsChecked);
            setup.StartDate = DATETIME_DateStartAuto3.DateTimeSelected;
            setup.Duration = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto3.SelectedTime.Hours, DURATION_DateAuto3.SelectedTime.Minutes, DURATION_DateAuto3.SelectedTime.Seconds).TotalSeconds);
            _setup.SetAutoOn(xmlWriter, setup);

            setup.AutoOnTypeID = Convert.ToInt32(ProfileAutoOnTypeIDs.Date);
            setup.Index = 3;
            setup.Enabled = Convert.ToBoolean(CHECKBOX_DateAutoOnEnable4.IsChecked);
            setup.StartDate = DATETIME_DateStartAuto4.DateTimeSelected;
            setup.Duration = Convert.ToInt32(new TimeSpan(0, DURATION_DateAuto4.SelectedTime.Hours, DURATION_DateAuto4.SelectedTime.Minutes, DURATION_DateAuto4.SelectedTime.Seconds).TotalSeconds);
            _setup.SetAutoOn(xmlWriter, setup);

            //On Week
            setup.AutoOnTypeID = Convert.ToInt32(ProfileAutoOnTypeIDs.DayOfWeek);
            setup.Index = 0;
            setup.Enabled = Convert.ToBoolean(CHECKBOX_DOWEnabled1.IsChecked);
            // The day-of-week start time is converted by formatting the picker's time as a string
            // and parsing it as a DateTime, so the date part comes from that parse rather than
            // from a date control.
            setup.StartDate = Convert.ToDateTime(DURATION_DOWStart1.SelectedTime.ToString());
            setup.Duration = Convert.ToInt32(new TimeSpan(0, DURATION_DOWStart1.SelectedTime.Hours, DURATION_DOWStart1.SelectedTime.Minutes, DURATION_DOWStart1.SelectedTime.Seconds).TotalSeconds);
            // Each checked day ORs its ProfileAutoOn.WeekDayValues flag into one mask; with Monday
            // and Friday checked the mask holds exactly those two flags, and with no day checked
            // it stays 0.
            Int32 weekDays = 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWSunday1.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Sunday) : 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWMonday1.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Monday) : 0; ;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWTuesday1.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Tuesday) : 0; ;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWWednesday1.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Wednesday) : 0; ;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWThursday1.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Thursday) : 0; ;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWFriday1.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Friday) : 0; ;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWSaturday1.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Saturday) : 0; ;
            setup.WeekDays = weekDays;
            _setup.SetAutoOn(xmlWriter, setup);

            setup.AutoOnTypeID = Convert.ToInt32(ProfileAutoOnTypeIDs.DayOfWeek);
            setup.Index = 1;
            setup.Enabled = Convert.ToBoolean(CHECKBOX_DOWEnabled2.IsChecked);
            setup.StartDate = Convert.ToDateTime(DURATION_DOWStart2.SelectedTime.ToString());
            setup.Duration = Convert.ToInt32(new TimeSpan(0, DURATION_DOWStart2.SelectedTime.Hours, DURATION_DOWStart2.SelectedTime.Minutes, DURATION_DOWStart2.SelectedTime.Seconds).TotalSeconds);
            // The mask must be reset here because the running value from the first day-of-week
            // slot would otherwise be ORed into the second.
            weekDays = 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWSunday2.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Sunday) : 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWMonday2.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Monday) : 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWTuesday2.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Tuesday) : 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWWednesday2.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Wednesday) : 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWThursday2.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Thursday) : 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWFriday2.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Friday) : 0;
            weekDays |= Convert.ToBoolean(CHECKBOX_DOWSaturday2.IsChecked) ? Convert.ToInt32(ProfileAutoOn.WeekDayValues.Saturday) : 0;
            setup.WeekDays = weekDays;
            _setup.SetAutoOn(xmlWriter, setup);

            //On Timed Run
            setup.AutoOnTypeID = Convert.ToInt32(ProfileAutoOnTypeIDs.TimedRun);
            setup.Index = 0;
            // The timed-run record is enabled exactly when the TimedRun mode button is selected;
            // it has no separate enable checkbox.
            setup.Enabled = Convert.ToBoolean(RADIOBUTTON_TimedRun.IsChecked);
            setup.Duration = Convert.ToInt32(new TimeSpan(0, DURATION_TimedRun.SelectedTime.Hours, DURATION_TimedRun.SelectedTime.Minutes, DURATION_TimedRun.SelectedTime.Seconds).TotalSeconds);
            _setup.SetAutoOn(xmlWriter, setup);
        }

        /// <summary>
        /// Saves the secure-setup and secure-run enable flags and their codes; the codes are
        /// written as the raw text of the number boxes, so an empty box is saved as an empty
        /// string.
        /// </summary>
        private void PopulateDatabaseFromSecurityTab(XmlWriter xmlWriter)
        {
            //save security enable
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SecureSetupEnabled, CHECKBOX_SecureSetup.IsChecked);
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SecureRunEnabled, CHECKBOX_SecureRun.IsChecked);

            //save security password
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SecureSetupCode, NUMBOX_PasswordSecureSetup.Text);
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SecureRunCode, NUMBOX_PasswordSecureRun.Text);
        }

        /// <summary>
        /// Saves the sound-curve mode, type, criterion and method.
        /// </summary>
        private void PopulateDatabaseFromCurvesTab(XmlWriter xmlWriter)
        {
            //save curve mode
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SoundCurveModeID, SelectIDFromComboBoxItem(ref COMBOBOX_CurvesMode));

            //save curve type
            SoundProSoundCurve curve = (SoundProSoundCurve)COMBOBOX_CurvesType.SelectedItem;
            // The curve type parameter is skipped entirely when nothing is selected, so the
            // profile then has no SoundCurveTypeID entry from this call.
            if (curve != null)
            {
                // The criterion is stored as a list position, not an ID, so it is -1 when no item
                // is selected.
                _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SoundCurveTypeID, curve.DatabaseID);
            }

            //save curve criteria
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SoundCurveCriterionIndex, COMBOBOX_CurvesCriterion.SelectedIndex);

            //save curve method
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SoundCurveMethodID, SelectIDFromComboBoxItem(ref COMBOBOX_CurvesMethod));
        }

        /// <summary>
        /// Saves all options from the options tab.
        /// </summary>
        private void PopulateDatabaseFromOptionsTab(XmlWriter xmlWriter)
        {
            //save speech intel scale
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SpeechIntelligibilityScaleID, COMBOBOX_SpeechIntelScale.SelectedIndex == 1 ? 1 : 2);

            //save speech intel gender
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SpeechIntelligibilityGenderID, COMBOBOX_SpeechIntelGender.SelectedIndex==0 ? 1 : 2);

            //save speech intel post processing 
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SpeechIntelligibilityPostProcessingEnabled, CHECKBOX_SpeechIntelPostProcessEnable.IsChecked);

            // save speech intel background noise permissible curve
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.SpeechIntelligibilityBackgroundNoiseCurve, COMBOBOX_SpeechIntelBackgroundNoiseCurve.SelectedIndex);

            //save reverb filter selection
            ReverbModeIDs reverbMode = (COMBOBOX_ReverbFilters.SelectedIndex == 0) ? ReverbModeIDs.SingleOctave : ReverbModeIDs.ThirdOctave;
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.ReverbModeID, (int)reverbMode);

            //save reverb time method
            ReverbMethodIDs reverbMethodId = (COMBOBOX_ReverbTimeMethod.SelectedIndex == 0) ? ReverbMethodIDs.InterruptedNoise : ReverbMethodIDs.Impulse;
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.ReverbMethodID, (int)reverbMethodId);

            //save reverb averaging method
            ReverbAveragingIDs reverbAveragingId = (COMBOBOX_ReverbAveragingMethod.SelectedIndex == 1) ? ReverbAveragingIDs.Ensemble : ReverbAveragingIDs.Measurement;
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.ReverbAveragingID, (int)reverbAveragingId);

            //save reverb measure
            Byte measure = Convert.ToBoolean(CHECKBOX_ReverbMeasureAutoEnable.IsChecked) ? (Byte)128 : Convert.ToByte(NUMUPDOWN_ReverbMeasure.Value);	
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.ReverbMeasurement, measure);

            //save reverb threshold
            measure = Convert.ToBoolean(CHECKBOX_ReverbThresholdAutoEnable.IsChecked) ? (Byte)128 : Convert.ToByte(NUMUPDOWN_ReverbThreshold.Value);	
            // Reuses the same byte variable and the same 128-for-auto rule for the threshold.
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.ReverbThreshold, measure);

            //save maximum measurement time
            _setup.SaveProfileParameter(xmlWriter, ParameterIDs.ReverbMaxTime, _reverbMaxTime);
        }

        /// <summary>
        /// A selection change in the instrument's saved-profile list immediately loads the chosen
        /// profile.
        /// </summary>
        private void LISTVIEW_SoundProSavedProfiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadSoundProProfile();
        }

        /// <summary>
        /// Copies the first selected profile file from the instrument and, when the copy succeeds,
        /// refreshes the profile fields; with no selection it does nothing.
        /// </summary>
        private void LoadSoundProProfile()
        {
            try
            {
                ProfileStorage fileEntry;

                // With a multi-selection only SelectedItems[0] is loaded.
                if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems.Count > 0)
                {
                    if (_comm.Open())
                    {
                        fileEntry = (ProfileStorage)USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems[0];

                        bool copied = CopyFileFromSoundPro(ref _comm, fileEntry.FileName, fileEntry.Size);
                        if (copied)
                        {
                            HandleProfileFieldsSoundPro(true, true);
                        }

                        // The link is closed before the success message, because SetSoundProStatus
                        // may show a modal box.
                        _comm.Close();

                        // A failed copy has already reported "Failed to load setup".
                        if (copied)
                        {
                            SetSoundProStatus(MIREVEXLocalizer.TranslateString("Loaded SoundPro Stored Configuration Profile ") + fileEntry.FileName, StatusState.None);
                        }
                    }
                    else
                    {
                        ShowNotDetectedError();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExTrace.ShowException(ex);

                SetSoundProStatus(MIREVEXLocalizer.TranslateString("Failed to load setup"), StatusState.Error);
                // Closing here also covers exceptions thrown after Open succeeded, so the link is
                // not left open.
                _comm.Close();
            }
        }

        /// <summary>
        /// Every status message passes through here, including calls from the firmware worker
        /// thread.
        /// </summary>
        private void SetSoundProStatus(string message, StatusState messageState)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Calls from other threads are re-entered on the UI thread with a synchronous
                // Invoke, so the caller waits until any message box is dismissed.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => SetSoundProStatus(message, messageState)));
                return;
            }

            // Error and Info each show a modal box before logging; StatusState.None, and any other
            // state, is only logged.
            switch (messageState)
            {
                case StatusState.Error:
                    QMessageBox.Show(message, MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Warning);
                    break;
                case StatusState.Info:
                    QMessageBox.Show(message, MIREVEXLocalizer.TranslateString("Information"), QMessageBoxButton.OK, QMessageBoxImage.Information);
                    break;
            }

            // Inserting at index 0 keeps the newest message first; the local long time is
            // appended, e.g. "Firmware file downloaded. - 14:05:09".
            LISTBOX_Status.Items.Insert(0, message + " - " + DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// Rebuilds the instrument's saved-profile list and then tries to reselect the entry whose
        /// name equals Selection, ignoring case.
        /// </summary>
        private void PopulateSoundProFiles(string Selection)
        {
            List<ProfileStorage> files = new List<ProfileStorage>();

            try
            {
                if (_comm.Open())
                {
                    // _soundProConnected records the last outcome of this refresh and drives the
                    // final HandleProfileFieldsSoundPro call.
                    _soundProConnected = true;

                    SoundProFileEntry[] setups = GetSetupFiles();

                    foreach (SoundProFileEntry File in setups)
                    {
                        // Each list entry is named by the file name without its extension, and the
                        // raw SoundProFileEntry is passed along as well.
                        files.Add(new ProfileStorage(System.IO.Path.GetFileNameWithoutExtension(File.File), File));
                    }

                    // The ItemsSource is replaced only after a successful open; when the
                    // instrument is not found the previous list stays on screen.
                    USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.ItemsSource = files;

                    _comm.Close();
                }
                else
                {
                    _soundProConnected = false;
                }
            }
            catch (System.Exception ex)
            {
                ExTrace.ShowException(ex);

                _soundProConnected = false;
                HandleProfileFieldsSoundPro(false, false);
                _comm.Close();
            }

            // This call runs on every path, including after the catch block has already called it
            // with false, false.
            HandleProfileFieldsSoundPro(_soundProConnected, (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.Items.Count > 0));

            if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.Items.Count > 0)
            {
                bool found = false;
                foreach (ProfileStorage entry in USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.Items)
                {
                    // Every entry whose name matches is marked, because the loop does not stop at
                    // the first match.
                    if ((entry).Profile.ToLower() == Selection.ToLower())
                    {
                        found = true;
                        entry.IsSelected = true;
                    }
                }

                // An empty or unmatched Selection falls back to the first entry, so a non-empty
                // list always ends up with a selection.
                if (!found)
                {
                    USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedIndex = 0;
                }
            }
        }

        private void HandleProfileFieldsSoundPro(bool Connected, bool HasFiles)
        {
        }
        /// <summary>
        /// Case-insensitive name lookup in the current list; returns false for an empty list.
        /// </summary>
        private bool FindSetupInSoundProList(string Name)
        {
            bool rv = false;

            foreach (ProfileStorage entry in USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.Items)
            {
                if ((entry).Profile.ToString().ToLower() == Name.ToLower())
                {
                    rv = true;
                    break;
                }
            }

            return rv;
        }

        private void btnSetupDeleteSoundPro_Click(object sender, EventArgs e)
        {
            DeleteSoundProProfiles();
        }

        /// <summary>
        /// The Delete key removes the selected profiles and F5 refreshes the list by calling the
        /// refresh button handler directly with null arguments.
        /// </summary>
        private void LISTVIEW_SoundProSavedProfiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteSoundProProfiles();
            }
            else if (e.Key == Key.F5)
            {
                BUTTON_RefreshSoundProProfiles_Click(null, null);
            }
        }

        /// <summary>
        /// After confirmation, deletes every selected profile from the instrument, stopping at the
        /// first failed delete.
        /// </summary>
        private void DeleteSoundProProfiles()
        {
            SoundProFileEntry fileEntry;
            bool ErrorOccured = false;

            try
            {
              
                    // The confirmation defaults to No, and any answer other than Yes leaves the
                    // instrument untouched.
                    if (QMessageBoxResult.Yes == QMessageBox.Show(MIREVEXLocalizer.TranslateString("Delete selected setups?"), MIREVEXLocalizer.TranslateString("Delete"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, QMessageBoxResult.No))
                    {
                        if (_comm.Open())
                        {
                            // Each successful delete shows its own Information box, so deleting
                            // three files needs three confirmations.
                            foreach (ProfileStorage o in USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems)
                            {
                                fileEntry = (SoundProFileEntry)o.Tag;

                                if (!_comm.DeleteFile(fileEntry.File))
                                {
                                    SetSoundProStatus(MIREVEXLocalizer.TranslateString("Failed") + fileEntry.File + " " + MIREVEXLocalizer.TranslateString("Not Deleted"), StatusState.Error);
                                    ErrorOccured = true;
                                    // Breaking here leaves any later selected files undeleted.
                                    break;
                                }
                                else
                                {
                                    SetSoundProStatus(MIREVEXLocalizer.TranslateString("Success") + " - " + fileEntry.File + " " + MIREVEXLocalizer.TranslateString("Deleted"), StatusState.Info);
                                }
                            }

                            _comm.Close();

                            // After a failure the list is reloaded through the refresh button.
                            // After a full success it is repopulated with an empty selection name,
                            // which selects the first remaining entry.
                            if(ErrorOccured)
                            {
                                BUTTON_RefreshSoundProProfiles_Click(null, null);
                            }
                            else
                            {
                                PopulateSoundProFiles(string.Empty);
                            }
                        }
                        else
                        {
                            ShowNotDetectedError();
                        }
                    }

                    
            }
            catch (System.Exception ex)
            {
                SetSoundProStatus(MIREVEXLocalizer.TranslateString("Failed to delete setups"), StatusState.Error);

                ExTrace.ShowException(ex);
                _comm.Close();
            }

            return;
        }

        /// <summary>
        /// Wraps _comm.GetSetupFiles so that a null reply becomes an error message and an empty
        /// array, letting callers iterate without a null check.
        /// </summary>
        private SoundProFileEntry[] GetSetupFiles()
        {
            SoundProFileEntry[] entries = _comm.GetSetupFiles();
            if(entries == null)
            {
                SetSoundProStatus(MIREVEXLocalizer.TranslateString("SoundProConnectedWithError"), StatusState.Error);

                entries = new SoundProFileEntry[0];
            }

            return entries;
        }

        /// <summary>
        /// Asks the instrument to load the first selected stored profile as its active
        /// configuration.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            SoundProFileEntry fileEntry;
            bool Result;

            if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems.Count <= 0)
            {
                return;
            }

            try
            {
                if (_comm.Open())
                {
                    fileEntry = (SoundProFileEntry)((ProfileStorage)USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems[0]).Tag;

                    Result = _comm.LoadMeterConfig(fileEntry.File);

                    // The link is closed before the result is reported, so a message box never
                    // keeps it open.
                    _comm.Close();

                    if (!Result)
                    {
                        SetSoundProStatus(MIREVEXLocalizer.TranslateString("Failed to apply settings"), StatusState.Error);

                        // On failure the list is refreshed so that it shows what is actually on
                        // the instrument.
                        BUTTON_RefreshSoundProProfiles_Click(null, null);
                    }
                    else
                    {
                        SetSoundProStatus(MIREVEXLocalizer.TranslateString("Successfully applied settings"), StatusState.Info);
                    }
                }
                else
                {
                    ShowNotDetectedError();
                }
            }
            catch (System.Exception ex)
            {
                ExTrace.ShowException(ex);
                SetSoundProStatus(MIREVEXLocalizer.TranslateString("SoundPro Communication Error"), StatusState.Error);
                _comm.Close();
            }
        }

        /// <summary>
        /// Disables the button for the whole update and starts the worker; the worker re-enables
        /// the button when it finishes.
        /// </summary>
        private void BUTTON_FirmwareUpdate_Click(object sender, RoutedEventArgs e)
        {
            BUTTON_FirmwareUpdate.IsEnabled = false;

            //Thread needed so UI process doesn't block during GUI update.
            try
            {
                System.Threading.Thread FirmwareUpdateThread = new System.Threading.Thread(new System.Threading.ThreadStart(UpdateInstrumentFirmwareThread));
                // STA is required because the worker opens an OpenFileDialog, which needs a
                // single-threaded apartment.
                FirmwareUpdateThread.SetApartmentState(System.Threading.ApartmentState.STA);
                FirmwareUpdateThread.Start();
            }
            catch (System.Exception ex)
            {
                ExTrace.ShowException(ex);
            }
        }

        /// <summary>
        /// Runs on the worker thread: chooses the firmware source, gets a local file path, sends it
        /// to the instrument and then re-enables the update button.
        /// </summary>
        private void UpdateInstrumentFirmwareThread()
        {
            string FilePath = string.Empty;
            string FileVersion;
            OpenFileDialog fileDialog;

            try
            {
                // It stays null for file-based updates, so SendFirmwareToSoundPro skips the
                // version comparison; only the web path fills it in.
                FileVersion = null; //if non-null, test for exact file version match after connecting

                //Get file path
                bool isFileBased = false;
                fileDialog = new OpenFileDialog();
                if (!RADIOBUTTON_FileBased.Dispatcher.CheckAccess())
                {
                    // The radio button belongs to the UI thread, so its state is read through a
                    // synchronous Invoke before the branch below.
                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { isFileBased = Convert.ToBoolean(RADIOBUTTON_FileBased.IsChecked); }));
                }

                if (isFileBased)
                {
                    string filterText = MIREVEXLocalizer.TranslateString("Firmware file (*.bin;*.srec)|*.bin;*.srec");
                    fileDialog.Filter = filterText;               
                    fileDialog.Multiselect = false;
                    fileDialog.InitialDirectory = Directory.GetCurrentDirectory();
                    fileDialog.RestoreDirectory = true;
                    if (fileDialog.ShowDialog() == true)
                    {
                        FilePath = fileDialog.FileName;
                    }
                    else
                    {
                        // A cancelled dialog yields null, which the length check below treats as
                        // nothing to send.
                        FilePath = null;
                    }
                }
                else //web based
                {
                   // Returns the local name of the downloaded image, or null on failure, and fills
                   // FileVersion with the version from the server.
                   FilePath = GetFirmwareFileFromWebServer(ref FileVersion);
                }

                if ((FilePath != null) && FilePath.Length > 0)
                {
                    SendFirmwareToSoundPro(FilePath, FileVersion);
                }
            }
            catch (System.Exception ex)
            {
                SetSoundProStatus(MIREVEXLocalizer.TranslateString("Error") + " -- " + ex.Message, StatusState.Error);
                ExTrace.ShowException(ex);
            }

            // On this worker thread CheckAccess is false, so the button is re-enabled on the UI
            // thread after every outcome, including exceptions.
            if (!BUTTON_FirmwareUpdate.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => BUTTON_FirmwareUpdate.IsEnabled = true));
            }
        }

        /// <summary>
        /// Checks the instrument's model and current firmware version, then reads the whole image
        /// file and hands it to _comm.UpdateFirmware with the progress bar.
        /// </summary>
        private void SendFirmwareToSoundPro(string firmwareFilePath, string firmwareFileVersion)
        {
            try
            {
                if (_comm.Open())
                {
                    string serialNum = _comm.GetSerialNumber();

                    //1. Compare version info with existing device
                    string existingVersion = _comm.GetFirmwareRevision(); //"9310  24bit 5.42D 5.42D 11:24:41 Mar 14 2013"
                    // A null revision is turned into an empty string so the parse and the IndexOf
                    // calls below do not throw.
                    if (existingVersion == null)
                    {
                        existingVersion = string.Empty;
                    }

                    if(existingVersion.Length <= 0)
                    {
                        ExTrace.WriteLineIf(true, "Error fetching existing firmware version.");
                    }

                    //devices below model 12, or model 12 with revision A, B or C, cannot be updated
                    int modelNumber = 0;
                    string revSuffix = string.Empty;
                    _comm.ParseFirmwareRevision(existingVersion, ref modelNumber, ref revSuffix);
                    // For example, model 11 is refused, model 12 with a suffix containing A, B or
                    // C is refused, and model 12 with suffix D or any model 13 goes on.
                    if (modelNumber < 12 || (modelNumber == 12 && revSuffix.IndexOfAny("ABC".ToCharArray()) >= 0))
                    {
                        SetSoundProStatus(MIREVEXLocalizer.TranslateString("Firmware update not supported by current version of device.") + "  " + existingVersion, StatusState.Info);
                    }
                    else if (firmwareFileVersion == null || (firmwareFileVersion != null && existingVersion.IndexOf(firmwareFileVersion) < 0))
                    {
                        SetSoundProStatus(string.Format(MIREVEXLocalizer.TranslateString("EdgeFirmwareUpdateWait"), serialNum), StatusState.None);                  

                        //2. Read file as binary
                        FileInfo firmwareFile = new FileInfo(firmwareFilePath);
                        // The buffer is sized to the full file length and filled by a single Read
                        // call.
                        byte[] firmware = new byte[firmwareFile.Length];

                        FileStream firmwareFileDescriptor = File.Open(firmwareFilePath, FileMode.Open, FileAccess.Read);
                        int bytesRead = firmwareFileDescriptor.Read(firmware, 0, firmware.Length);
                        firmwareFileDescriptor.Close();

                        //3. Perform the update
                        bool updateOk = _comm.UpdateFirmware(firmware, this.PROGRESSBAR_FirmwareUpdate);
                        if (updateOk)
                        {
                            SetSoundProStatus(MIREVEXLocalizer.TranslateString("Update Now Complete.") + "  " + firmwareFileVersion + "\n" +
                                MIREVEXLocalizer.TranslateString("Remove power from the device and restart."), StatusState.Info);
                        }
                        else
                        {
                            SetSoundProStatus(MIREVEXLocalizer.TranslateString("Firmware update failed."), StatusState.Error);
                        }
                    }
                    else
                    {
                        SetSoundProStatus(MIREVEXLocalizer.TranslateString("Instrument firmware is current.  Update not required.") + "\n" + existingVersion, StatusState.Info);
                    }
                }
                else
                {
                    ShowNotDetectedError();
                }
            }
            catch (System.Exception ex)
            {
                SetSoundProStatus(MIREVEXLocalizer.TranslateString("Firmware update failed.") + "  " + ex.Message, StatusState.Error);
                ExTrace.ShowException(ex);
            }

            // Closing outside the try means the link is closed after success, after a refused
            // update and after an exception.
            _comm.Close();
        }

        /// <summary>
        /// Downloads a small text file named by the configured update URL. It reads the image's
        /// relative path and version from that file, then downloads the image into the current
        /// directory under a fixed name.
        /// </summary>
        private string GetFirmwareFileFromWebServer(ref string NewFirmwareVersion)
        {
            string webBasePath = string.Empty;
            string contentFileName = string.Empty; //content file name as found at the end of the configured URL
            string srecUpdateFilePath = string.Empty; //full path in URL notation in content file
            string UpdateServerURL = string.Empty;  //Full URL path for firmware update as found in configuration files
            string firmwareContentFilePath = "SoundProFirmwareVersion.txt";
            string firmwareFile = "SoundProFirmware.bin";
            WebClient webClient = null;

            //Content file should have form:
            //[Path to Update File] [New Firmware Major Revision]
            //for example:
            //SoundProFirmware.srec 6.03, or
            //SoundProFirmware.bin 6.03

            try
            {
                UpdateServerURL = MIREVEX.Config.Properties.Settings.Default.SoundProProductUpdateURL;

                //split path and file name from overall URL
                int splitIndex = UpdateServerURL.LastIndexOf("/");
                // The URL is split after its last slash; e.g. ".../updates/ver.txt" gives a base
                // ending in "updates/" and the content file name "ver.txt". A slash at position 0,
                // no slash, or a trailing slash leaves one part empty and throws below.
                if (splitIndex > 0)
                {
                    splitIndex++;
                    webBasePath = UpdateServerURL.Substring(0, splitIndex).Trim();
                    contentFileName = UpdateServerURL.Substring(splitIndex).Trim();
                }

                if (webBasePath.Length == 0 || contentFileName.Length == 0)
                {
                    throw new ApplicationException("Invalid app.config productUpdateURL.");
                }

                SetSoundProStatus(MIREVEXLocalizer.TranslateString("Downloading firmware file from server.  Please wait..."), StatusState.None);

                //delete files left from a previous download
                System.IO.File.Delete(firmwareContentFilePath);
                System.IO.File.Delete(firmwareFile);

                webClient = new WebClient();
                webClient.DownloadFile(webBasePath + contentFileName, firmwareContentFilePath);

                //Open content file read its content to and then close it
                byte[] b = new byte[1024];

                // At most the first 1024 bytes of the content file are read, which is enough for
                // the one-line "path version" format.
                FileStream firmwareContentFileDescriptor = File.Open(firmwareContentFilePath, FileMode.Open, FileAccess.Read);
                int bytesRead = firmwareContentFileDescriptor.Read(b, 0, b.Length);
                firmwareContentFileDescriptor.Close();

                //decode content file as ASCII text
                System.Text.Encoding enc = new System.Text.ASCIIEncoding();
                String content = enc.GetString(b, 0, bytesRead);
                content = content.Trim();

                //blank space delimiter should occur between update file name and revision
                //File name and new firmware revision number
                int blankIndex = content.IndexOf(" ");
                // A space is tried first and a tab only if no space is found at position 1 or
                // later; a separator at position 0 counts as missing.
                if (blankIndex < 1)
                {
                    blankIndex = content.IndexOf("\t");
                    if (blankIndex < 1)
                    {
                        throw new ApplicationException(MIREVEXLocalizer.TranslateString("No version separator in content file."));
                    }
                }

                // For "SoundProFirmware.bin 6.03" the space is at index 20, giving the path
                // "SoundProFirmware.bin" and the version "6.03".
                srecUpdateFilePath = content.Substring(0, blankIndex).Trim();
                NewFirmwareVersion = content.Substring(blankIndex + 1).Trim();
                // Sanity limits: the path needs at least 5 characters and the version at least 3,
                // so "a.bin 6" is rejected.
                if (srecUpdateFilePath.Length < 5 || NewFirmwareVersion.Length < 3)
                {
                    throw new ApplicationException(MIREVEXLocalizer.TranslateString("Content file corrupt."));
                }

                // The image path is resolved against the same base as the content file, and the
                // image is always saved locally as SoundProFirmware.bin, whatever its name on the
                // server.
                webClient.DownloadFile(webBasePath + srecUpdateFilePath, firmwareFile);
                SetSoundProStatus(MIREVEXLocalizer.TranslateString("Firmware file downloaded."), StatusState.None);
            }
            catch (System.Exception ex)
            {
                ExTrace.ShowException(ex);
                SetSoundProStatus(MIREVEXLocalizer.TranslateString("Download Failed") + "  " + ex.Message + "  " + UpdateServerURL, StatusState.Error);

                // Returning null tells the caller to skip sending; NewFirmwareVersion may already
                // be filled in at this point, but it is not used without a path.
                firmwareFile = null;
            }
            finally
            {
                if (webClient != null)
                {
                    webClient.Dispose();
                    webClient = null;
                }
            }

            return firmwareFile;
        }
    }
}
