/*
 * Handles the meter setup panel's events, moving setup files between the sound level meter and the
 * computer's stored profiles through the shared _comm link and the shared _file buffer. Every
 * meter operation opens _comm, does its work and closes it again, and a failed open is reported
 * through ShowNotDetectedError. A setup read from the meter is parsed into _file and shown in the
 * form before it is saved locally. A setup sent to the meter is built from the form, written into
 * _file's memory stream and then sent. Curve, speech and reverberation handlers only change which
 * controls are visible, enabled or filled, and the three expanders behave as an accordion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.SoundProModule.Communication;
using Setup = MIREVEX.SoundProModule.Setup;
using MIREVEX.Controls;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Interaction logic for SLMSetupPanel.xaml
    /// </summary>
    public partial class SLMSetupPanel : UserControl, MIREVEX.BaseModule.Interfaces.ISetupInfo
    {
        /// <summary>
        /// Copies each setup selected in the meter list into the computer's profile store. A name
        /// clash with an existing local profile asks the user first; a Yes answer deletes the local
        /// profile before it is recreated. Each file is read from the meter into the form and then
        /// saved as a new profile from the form's values.
        /// </summary>
        private void BUTTON_CopyToComputer_Click(object sender, EventArgs e)
        {
            int savedSetupId = 0;
            bool prompt = true;
            bool cancelled = false;
            bool isDefaultSetup;

            try
            {
                if (_comm.Open())
                {
                    // The connection stays open for the whole loop and is closed once, after all
                    // selected files are handled.
                    foreach (MIREVEX.BaseModule.ProfileStorage setup in USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems)
                    {
                        // The Tag holds the meter's file entry, which carries both the file name
                        // and the byte size needed for the read.
                        SoundProFileEntry setupFile = (SoundProFileEntry)setup.Tag;
                        isDefaultSetup = false;
                        cancelled = false;
                        // Local profiles are matched by the name without extension, so the meter
                        // file "ABC.cfg" is checked against a profile named "ABC".
                        String fileName = Path.GetFileNameWithoutExtension(setupFile.File);
                        if (this.DoesProfileExist(fileName))
                        {
                            if (prompt)
                            {
                                QMessageBoxResult result = QMessageBox.Show(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("This setup file already exists on the computer. Do you want to overwrite the existing file?"), MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Question"), QMessageBoxButton.YesNoCancel, QMessageBoxImage.Question);
                                if (result == QMessageBoxResult.Yes)
                                    cancelled = false;
                                if (result == QMessageBoxResult.Cancel)
                                    cancelled = true;
                                else if (result == QMessageBoxResult.No)
                                    cancelled = true;
                            }
                            if (!cancelled)
                            {
                                // The old profile is removed first so that CreateProfile below can
                                // add one with the same name.
                                _setup.DeleteProfile(fileName);
                            }
                        }

                        if (isDefaultSetup)
                        {
                            SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Can not replace default setups"), StatusState.Error);
                        }
                        else if (!cancelled && this.CopyFileFromSoundPro(ref _comm, setupFile.File, setupFile.Size))
                        {
                            // The new profile's id is set as current before ProcessSaveProfile,
                            // which then stores the form's values, already filled from the meter
                            // file by CopyFileFromSoundPro, under that profile.
                            savedSetupId = this._setup.CreateProfile(Path.GetFileNameWithoutExtension(setupFile.File), true);
                            _setup.ProfileID = savedSetupId;
                            ProcessSaveProfile(Path.GetFileNameWithoutExtension(setupFile.File), Guid.NewGuid ());
                            SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Success") + " - " + MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Copied") + " " + setupFile.File + " " + MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("to Computer"), StatusState.Info);
                        }
                        else
                        {
                            this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to copy setup"), StatusState.Error);
                        }
                    }
                    // An exception skips this Close, so the catch below closes the port instead.
                    _comm.Close();
                }
                else
                {
                    this.ShowNotDetectedError();
                }
            }
            catch (Exception ex)
            {
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to copy setup"), StatusState.Error);
                BralaNex.Diagnostics.ExTrace.ShowException (ex);
                _comm.Close();
            }

            // Added the call below so that setup may be instantly accessed from the navigator. 
            USERCONTROL_ProfileMgmt.RefreshSavedConfigProfiles();
        }

        /// <summary>
        /// Scans the computer's config profiles for an entry whose File equals the given name. The
        /// string comparison is exact and case-sensitive, so "abc" does not match "ABC". Returns
        /// false for an empty collection.
        /// </summary>
        private bool DoesProfileExist(string profileName)
        {
            bool doesProfileExist = false;
            ObservableCollection<MIREVEX.BaseModule.FileEntry> folders = USERCONTROL_ProfileMgmt.GetConfigProfiles();

            foreach (MIREVEX.BaseModule.FileEntry folder in folders)
            {
                if (folder.File == profileName)
                {
                    doesProfileExist = true;
                    break;
                }
            }

            return doesProfileExist;
        }

        /// <summary>
        /// Sends the profile selected on the computer (_computerSelectedProfile) to the meter as
        /// "&lt;name&gt;.cfg", replacing a meter file of the same name after asking the user. The
        /// meter list is refreshed at the end in every case, including after errors.
        /// </summary>
        private void BUTTON_CopyToSoundPro_Click(object sender, EventArgs e)
        {
            string setupFileName = string.Empty;
            bool prompt = true;

            try
            {
                if (_comm.Open())
                {
                    if (this.FindSetupInSoundProList(_computerSelectedProfile))
                    {
                        if (prompt)
                        {
                            // The dialog's default answer is No, so pressing Enter keeps the
                            // meter's existing file.
                            QMessageBoxResult result = QMessageBox.Show(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("This setup file already exists on the SoundPro. Do you want to overwrite the existing file?"), MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Question"), QMessageBoxButton.YesNoCancel, QMessageBoxImage.Question, QMessageBoxResult.No);

                            // A No or Cancel answer ends here; the port is closed before returning
                            // because the Close further down is skipped.
                            if (result == QMessageBoxResult.No || result == QMessageBoxResult.Cancel)
                            {
                                _comm.Close();
                                return;
                            }
                        }
                        _comm.DeleteFile(_computerSelectedProfile + ".cfg");
                    }

                    // The form is filled from the stored profile first, because CopyFileToSoundPro
                    // builds the file from the form, not from the database.
                    this.PopulateFormFromDatabase(_computerSelectedProfile);
                    if (this.CopyFileToSoundPro(ref _comm, _computerSelectedProfile + ".cfg"))
                        SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Success") + " - " + MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Copied") + " " + _computerSelectedProfile + " " + MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("to SoundPro"), StatusState.Info);

                    _comm.Close();
                }
                else
                    this.ShowNotDetectedError();
            }
            catch (Exception ex)
            {
                BralaNex.Diagnostics.ExTrace.ShowException (ex);
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to copy setup"), StatusState.Error);
                _comm.Close();
            }
            this.PopulateSoundProFiles(setupFileName);
        }

        private void ShowError(String Error)
        {
            QMessageBox.Show(Error, MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.OK, QMessageBoxImage.Error);
        }

        private void ShowNotDetectedError()
        {
            _soundProConnected = false;
            if (IsVisible)
            {
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("SoundPro Not Detected"), StatusState.Error);
                this.HandleProfileFieldsSoundPro(false, false);
            }
        }

        //added SPFileName as an argument, to remove the dependency of the file name being based on the device tag
        private bool CopyFileToSoundPro(ref SPComm comm, String SPFileName)
        {
            // Reads the meter's firmware revision to pick the file format, then builds the file
            // from the form and writes it to the meter. An empty revision is treated as a failed
            // link and nothing is written.
            String firmware = comm.GetFirmwareRevision();

            if (firmware == String.Empty)
            {
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to copy setup"), StatusState.Error);
                return false;
            }

            bool dBMAMSupported = true;
            int firmwareMajor = 0;
            String firmwareMinor = String.Empty;

            // If the revision cannot be parsed, dBMAMSupported stays true and the oldest format
            // (version 3) is used.
            if (comm.ParseFirmwareRevision(firmware, ref firmwareMajor, ref firmwareMinor))
                if (firmwareMajor >= 12)
                    dBMAMSupported = false;

            // Format choice, traced: major 11 gives version 3; major 12 with minor "C" gives 4;
            // major 12 with minor "D" gives 5; major 12 with minor "E", or any major of 13 or more
            // with minor not C or D, uses the latest version.
            if (dBMAMSupported)
            { //v1.1x firmware
                this._file.FileVersion = 3;
                    
            }    
            else if (firmwareMinor == "C")
            {//V12C
                this._file.FileVersion = 4;
            }
            else if (firmwareMinor == "D")
            {//V12D
                this._file.FileVersion = 5;
            }
            else
            {
                _file.UseLatestFileVersion();
            }

            // The form values must be copied into _file before Write, or the file would carry
            // whatever _file last held.
            this.PopulateFileFromForm();

            // The shared stream is cleared so that bytes left from an earlier, longer file do not
            // trail the new contents.
            _file.memoryStream.SetLength(0);
            _file.CurrentFileName = SPFileName;
            this._file.Write();
            if (!comm.WriteFile(SPFileName, _file.memoryStream))
            {
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to copy setup"), StatusState.Error);
                return false;
            }

            return true;
        }

		/// <summary>
		/// Reads a file of FileSize bytes from the meter into the cleared shared stream, parses it
		/// into _file and shows it in the form. Callers rely on the form holding the meter's values
		/// afterwards. Returns false only when the read itself fails; exceptions from parsing reach
		/// the caller.
		/// </summary>
		private bool CopyFileFromSoundPro(ref SPComm comm, String SPFileName, int FileSize)
        {
            _file.memoryStream.SetLength(0);
            if (_comm.ReadFile(SPFileName, _file.memoryStream, FileSize))
            {
                this._file.Read();

                PopulateFormFromFile();
            }
            else
            {
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to load setup"), StatusState.Error);
                return false;
            }

            return true;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
        }


        private void COMBOBOX_CurvesType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Criterion is filled before method, in that order, whenever the curve type changes.
			this.PopulateSoundCurveCriterion();
			this.PopulateSoundCurveMethod();
		}

		private void CHECKBOX_SpeechIntelPostProcessEnable_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is a nullable bool; Convert.ToBoolean turns an unset value into false, so
			// the noise curve list is enabled only when the box is actually checked.
			this.COMBOBOX_SpeechIntelBackgroundNoiseCurve.IsEnabled = Convert.ToBoolean(this.CHECKBOX_SpeechIntelPostProcessEnable.IsChecked);
		}

		private void CHECKBOX_ReverbThresholdAutoEnable_Click(object sender, RoutedEventArgs e)
		{
			// The manual threshold box is enabled only when automatic threshold is not checked; an
			// unset checkbox counts as unchecked and leaves the box enabled.
			this.NUMUPDOWN_ReverbThreshold.IsEnabled = !Convert.ToBoolean(this.CHECKBOX_ReverbThresholdAutoEnable.IsChecked);
		}

		private void CHECKBOX_ReverbMeasureAutoEnable_Click(object sender, RoutedEventArgs e)
		{
			// Same rule as the threshold: the manual measurement value is editable only when
			// automatic measurement is off.
			this.NUMUPDOWN_ReverbMeasure.IsEnabled = !Convert.ToBoolean(this.CHECKBOX_ReverbMeasureAutoEnable.IsChecked);
		}

		private void BUTTON_DeleteProfile_Click_1(object sender, EventArgs e)
		{
			DeleteSoundProProfiles();
        }

        /// <summary>
        /// Rebuilds the meter setup list from the files the meter reports. The profile fields are
        /// first disabled with the same call ShowNotDetectedError uses, and they stay that way if
        /// the meter is not found.
        /// </summary>
        private void BUTTON_RefreshSoundProProfiles_Click(object sender, EventArgs e)
        {
            List<MIREVEX.BaseModule.ProfileStorage> setupFiles = new List<MIREVEX.BaseModule.ProfileStorage>();

            this.HandleProfileFieldsSoundPro(false, false);

            try
            {
                if (_comm.Open())
                {
                    //ask the meter to dump the config it has
                    _comm.SaveMeterConfig();

                    // The file list is read before Close, since reading needs the open link; the
                    // list items are built afterwards, offline.
                    SoundProFileEntry[] fileList = GetSetupFiles();
                    _comm.Close();

                    foreach (SoundProFileEntry file in fileList)
                    {
                        // Each list item shows the name without extension and keeps the full file
                        // entry, whose name and size later copy operations use.
                        setupFiles.Add (new MIREVEX.BaseModule.ProfileStorage(Path.GetFileNameWithoutExtension(file.File), file));
                    }

                    USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.ItemsSource = setupFiles;
                    this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Enumerated SoundPro Profiles"), StatusState.None);

                    if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.Items.Count > 0)
                    {
                        // Selecting the first entry raises SelectionChanged, which loads that
                        // setup into the form through LoadSoundProProfile.
                        USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedIndex = 0;
                    }
                }
                else
                    this.ShowNotDetectedError();
            }
            catch (Exception ex)
            {
                BralaNex.Diagnostics.ExTrace.ShowException (ex);
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("SoundPro Communication Error"), StatusState.Error);
                _comm.Close();
            }
        }

        /// <summary>
        /// Tells the meter to load the first selected setup as its active configuration. Nothing
        /// happens when nothing is selected. On failure the list is read again so it matches what
        /// is on the meter.
        /// </summary>
        private void BUTTON_ApplySoundProProfiles_Click(object sender, EventArgs e)
        {
            if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems.Count > 0)
            {
                try
                {
                    if (_comm.Open())
                    {
                        MIREVEX.BaseModule.ProfileStorage setup = (MIREVEX.BaseModule.ProfileStorage)USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems[0];
                        bool ret = _comm.LoadMeterConfig(setup.FileName);
                        _comm.Close();

                        if (ret == false)
                        {
                            this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to apply settings"), StatusState.Error);
                            this.BUTTON_RefreshSoundProProfiles_Click(null, null);
                        }
                        else
                        {
                            QMessageBox.Show(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Successfully applied settings"), string.Empty, QMessageBoxButton.OK, QMessageBoxImage.Information);
                        }
                    }
                    else
                        this.ShowNotDetectedError();
                }
                catch (Exception ex)
                {
                    BralaNex.Diagnostics.ExTrace.ShowException (ex);
                    this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("SoundPro Communication Error"), StatusState.Error);
                    _comm.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites the selected meter setup with the form's current values, keeping its file
        /// name. The form is checked first, and the old file is deleted before the new one is
        /// written.
        /// </summary>
        private void BUTTON_SaveSoundProProfile_Click(object sender, EventArgs e)
        {
            if (!CheckFieldsForError())
            {
                return;
            }

            try
            {
                if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems.Count > 0)
                {
                    if (_comm.Open())
                    {
                        bool ret;
                        MIREVEX.BaseModule.ProfileStorage setupFile = (MIREVEX.BaseModule.ProfileStorage)USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems[0];
                        // If the delete fails, no write is tried and the failure path below runs.
                        ret = _comm.DeleteFile(setupFile.FileName);

                        if (ret)
                            ret = this.CopyFileToSoundPro(ref _comm, setupFile.FileName);

                        _comm.Close();

                        // This path also covers a failed write after a successful delete, when the
                        // meter file is already gone, so the list is read again from the meter.
                        if (ret == false)
                        {
                            this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to save setup"), StatusState.Error);
                            this.BUTTON_RefreshSoundProProfiles_Click(null, null);
                        }
                    }
                    else
                        this.ShowNotDetectedError();
                }
            }
            catch (Exception ex)
            {
                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to save setup"), StatusState.Error);
                BralaNex.Diagnostics.ExTrace.ShowException (ex);
                _comm.Close();
            }
        }

        /// <summary>
        /// Saves the form's values on the meter under a new name typed by the user. The name is
        /// cleaned to letters and digits and gets the ".cfg" extension.
        /// </summary>
        private void BUTTON_SaveAsSoundProProfile_Click(object sender, EventArgs e)
        {
            if (!CheckFieldsForError())
            {
                return;
            }

            ProfileDialog profileDialog = new ProfileDialog();
            profileDialog.ProfileTitle = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Name the new setup (8 characters maximum)");

            if (profileDialog.ShowDialog() == true)
            {
                //strip the folder name of spaces and non alpha numeric characters:
                String profileName = String.Empty;

                // Only letters and digits are kept: "Hall 2-B" becomes "Hall2B". Input made only
                // of other characters becomes empty and cancels the save.
                foreach (char c in profileDialog.Value.ToCharArray())
                {
                    if (Char.IsLetterOrDigit(c))
                        profileName += c;
                }

                if (profileName == String.Empty)
                    return;

                if (FindSetupInSoundProList(profileName))
                {
                    // The default answer is No; any other answer goes on and writes over the
                    // existing file.
                    if (QMessageBoxResult.No == QMessageBox.Show(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Setup already exists! Replace?"), MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Setup"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, QMessageBoxResult.No))
                        return;
                }
                try
                {
                    // Nothing is written unless an entry is selected in the meter list, even
                    // though the new file does not depend on that entry.
                    if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems.Count > 0)
                    {
                        if (_comm.Open())
                        {
                            bool ret = this.CopyFileToSoundPro(ref _comm, profileName + ".cfg");
                            _comm.Close();
                            if (ret)
                                this.PopulateSoundProFiles(profileName);
                            else
                            {
                                this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to save setup"), StatusState.Error);
                                this.BUTTON_RefreshSoundProProfiles_Click(null, null);
                            }
                        }
                        else
                            this.ShowNotDetectedError();
                    }
                }
                catch (Exception ex)
                {
                    this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to save setup"), StatusState.Error);
                    BralaNex.Diagnostics.ExTrace.ShowException (ex);
                    _comm.Close();
                }
            }
        }

        /// <summary>
        /// Renames the selected meter setup by deleting its file and writing the form's values
        /// under the new name. The dialog starts with the current name, and an empty cleaned name
        /// or a name already on the meter stops the rename without touching the meter.
        /// </summary>
        private void BUTTON_RenameSoundProProfile_Click(object sender, EventArgs e)
        {
            if (!CheckFieldsForError())
            {
                return;
            }

            if (USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems.Count == 0)
            {
                return;
            }

            ProfileDialog profileDialog = new ProfileDialog();
            profileDialog.ProfileTitle = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Rename the setup (8 characters maximum)");
            profileDialog.Value = ((MIREVEX.BaseModule.ProfileStorage)(USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems[0])).Profile;

            if (profileDialog.ShowDialog() == true)
            {
                //strip the folder name of spaces and non alpha numeric characters:
                String profileName = String.Empty;

                foreach (char c in profileDialog.Value.ToCharArray())
                {
                    if (Char.IsLetterOrDigit(c))
                        profileName += c;
                }

                if (profileName == String.Empty)
                    return;

                // Unlike Save As, a clash is never overwritten; the user only gets a status
                // message. Keeping the same name also counts as a clash, so it does nothing.
                if (FindSetupInSoundProList(profileName))
                {
                    SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Setup already exists!"), StatusState.Info);
                    return;
                }

                try
                {
                    if (_comm.Open())
                    {
                        MIREVEX.BaseModule.ProfileStorage setupFile = (MIREVEX.BaseModule.ProfileStorage)USERCONTROL_InstrumentMgmt.LISTVIEW_SoundProSavedProfiles.SelectedItems[0];
                        // The old file goes first; if that fails nothing new is written.
                        bool ret = _comm.DeleteFile(setupFile.FileName);

                        if (ret)
                            ret = this.CopyFileToSoundPro(ref _comm, profileName + ".cfg");

                        _comm.Close();

                        // A failed write after the delete leaves the meter without the old file,
                        // so the list is read again to show what remains.
                        if (ret == false)
                        {
                            this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to save setup"), StatusState.Error);
                            this.BUTTON_RefreshSoundProProfiles_Click(null, null);
                        }
                        else
                            this.PopulateSoundProFiles(profileName);
                    }
                    else
                        this.ShowNotDetectedError();
                }
                catch (Exception ex)
                {
                    this.SetSoundProStatus(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Failed to save setup"), StatusState.Error);
                    BralaNex.Diagnostics.ExTrace.ShowException (ex);
                    _comm.Close();
                }
            }
        }

        private void BUTTON_Get_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the meter list without asking for any entry to be picked.
            this.PopulateSoundProFiles(string.Empty);
        }

        private void LISTVIEW_SoundProSavedProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Each change of selection in the meter list loads that setup into the form.
			LoadSoundProProfile();
		}

        private void BUTTON_CopyToComputer_Click_1(object sender, RoutedEventArgs e)
        {

        }

		/// <summary>
		/// In curve mode 3 the type, criterion and method controls are hidden by
		/// COMBOBOX_CurvesMode_SelectionChanged, so they are not refilled then.
		/// </summary>
		private void COMBOBOX_CurvesType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (((MIREVEX.SoundProModule.Setup.SoundProSetupValue)COMBOBOX_CurvesMode.SelectedItem).DatabaseID != 3)
			{
				PopulateSoundCurveCriterion();
				PopulateSoundCurveMethod();
			}
		}

		private void COMBOBOX_CurvesCriterion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
		}

		private void COMBOBOX_CurvesMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
		}

		/// <summary>
		/// Shows the curve controls that apply to the chosen mode: mode 3 hides type, criterion and
		/// method; mode 1 shows type and hides criterion; every other mode shows both type and
		/// criterion. The method list is refilled for every mode except 3. A null selection changes
		/// nothing.
		/// </summary>
		private void COMBOBOX_CurvesMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selectionMode = (Setup.SoundProSetupValue)COMBOBOX_CurvesMode.SelectedItem;
			if (selectionMode != null)
			{
				if (selectionMode.DatabaseID == 3)
				{
					LABEL_CurvesType.Visibility = System.Windows.Visibility.Hidden;
					COMBOBOX_CurvesType.Visibility = System.Windows.Visibility.Hidden;
                    LABEL_CurvesCriterion.Visibility = System.Windows.Visibility.Hidden;
                    COMBOBOX_CurvesCriterion.Visibility = System.Windows.Visibility.Hidden;
                    LABEL_CurvesMethod.Visibility = System.Windows.Visibility.Hidden;
                    COMBOBOX_CurvesMethod.Visibility = System.Windows.Visibility.Hidden;
                }
                else if (selectionMode.DatabaseID == 1)
				{
					LABEL_CurvesType.Visibility = System.Windows.Visibility.Visible;
					COMBOBOX_CurvesType.Visibility = System.Windows.Visibility.Visible;
					LABEL_CurvesCriterion.Visibility = System.Windows.Visibility.Hidden;
					COMBOBOX_CurvesCriterion.Visibility = System.Windows.Visibility.Hidden;
					LABEL_CurvesMethod.Visibility = System.Windows.Visibility.Visible;
					COMBOBOX_CurvesMethod.Visibility = System.Windows.Visibility.Visible;
					PopulateSoundCurveMethod();
				}
				else
				{
					LABEL_CurvesType.Visibility = System.Windows.Visibility.Visible;
					COMBOBOX_CurvesType.Visibility = System.Windows.Visibility.Visible;
					LABEL_CurvesCriterion.Visibility = System.Windows.Visibility.Visible;
					COMBOBOX_CurvesCriterion.Visibility = System.Windows.Visibility.Visible;
					LABEL_CurvesMethod.Visibility = System.Windows.Visibility.Visible;
					COMBOBOX_CurvesMethod.Visibility = System.Windows.Visibility.Visible;
					PopulateSoundCurveMethod();
				}
			}
        }

        private void SLMSetupPanel_Loaded (object sender, System.Windows.RoutedEventArgs e)
        {
            // The download pane gets the handler HandleDownloadedFile and the status list box here, after the
            // control has loaded.
            this.USERCONTROL_DownloadPane.InitCallback (this.HandleDownloadedFile, ref this.LISTBOX_Status);
        }

        #region Private methods

        /// <summary>
        /// Opening the download section first refreshes its file list, then closes the other two
        /// sections so only one is open at a time.
        /// </summary>
        private void EXPANDER_DownloadRegion_Expanded (object sender, RoutedEventArgs e)
        {
            USERCONTROL_DownloadPane.RefreshFiles ();
            EXPANDER_QuickSetupRegion.IsExpanded = false;
            EXPANDER_SetupRegion.IsExpanded = false;
        }

        private void EXPANDER_SetupRegion_Expanded (object sender, RoutedEventArgs e)
        {
            // Keeps only the setup section open.
            EXPANDER_QuickSetupRegion.IsExpanded = false;
            EXPANDER_DownloadRegion.IsExpanded = false;
        }

        private void EXPANDER_QuickSetupRegion_Expanded (object sender, RoutedEventArgs e)
        {
            // Keeps only the quick-setup section open.
            EXPANDER_SetupRegion.IsExpanded = false;
            EXPANDER_DownloadRegion.IsExpanded = false;
        }

        #endregion // Private methods
    }
}
