/*
 * Shows up to four meters' average levels next to a notification threshold the user can set,
 * highlights each meter that reaches it, and lets the user store that threshold and a preferred
 * country in the application settings. The full constructor keeps each reading as text, fills the
 * country list and then calls ThresholdCheck. ThresholdCheck parses the text, fills the level
 * labels and builds the summary message. Saving the level writes the setting and runs
 * ThresholdCheck again so the highlighting follows the new value. After the window closes, the
 * caller reads the outcome through getSelectedIndex and getSaveSelection.
 */
using MIREVEX.BagOTricks;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace MIREVEX.Dialogs
{
    /// <summary>
    /// Interaction logic for HearingProtectionConfig.xaml
    /// </summary>
  
    public partial class HearingProtectionConfig : Window
    {
        #region Members
        /// <summary>
        /// Parsed levels in dB. Each stays at -1 until ThresholdCheck parses the matching string,
        /// and stays there for a meter with no reading.
        /// </summary>
        private double Lavg1 = -1,
                       Lavg2 = -1,
                       Lavg3 = -1,
                       Lavg4 = -1;

        /// <summary>
        /// Raw readings as passed in. An empty string means that meter has no reading, and its
        /// value label shows N/A.
        /// </summary>
        private string strLavg1 = "",
                       strLavg2 = "",
                       strLavg3 = "",
                       strLavg4 = "";

        #endregion

        /// <summary>
        /// Index of the chosen country when Show Available Products is clicked. It stays -1 if the
        /// window is closed any other way, and it is also -1 if nothing was selected at that
        /// moment.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// Set when the locale is saved and never cleared, so it reports whether any save happened
        /// while this window was open.
        /// </summary>
        private Boolean saveSelection = false;

        private ObservableCollection<string> _countries = new ObservableCollection<string>();

        public HearingProtectionConfig()
        {
            // Only builds the XAML. The country list stays empty and ThresholdCheck never runs, so
            // the labels keep their designer content.
            this.InitializeComponent();
        }

        public HearingProtectionConfig(object Lavg1, object measId_1, object Lavg2, object measId_2, object Lavg3, object measId_3, object Lavg4, object measId_4)
        {
            this.InitializeComponent();

            _countries.Add("United States");
            _countries.Add("China");
            _countries.Add("Indonesia");
            _countries.Add("Korea");
            // The combo box offers exactly these four entries in this order, so getSelectedIndex
            // returns a position in this list, e.g. 2 for Indonesia.
            this.COMBOBOX_LocaleSelection.ItemsSource = this._countries;

            this.NUMUPDOWN_NotificationLevel.Value = (decimal) Settings.Default.ProtectionThresholdValue;
            // If the stored country is not one of the four entries, no item is selected, and
            // saving the locale does nothing until the user picks one.
            this.COMBOBOX_LocaleSelection.SelectedItem = Settings.Default.Country;

            // A null reading leaves the string empty, which ThresholdCheck shows as N/A. Any other
            // reading is kept as its ToString text and parsed later.
            if (Lavg1 != null)
            {
                this.strLavg1 = Lavg1.ToString();
            }

            if (Lavg2 != null)
            {
                this.strLavg2 = Lavg2.ToString();
            }

            if (Lavg3 != null)
            {
                this.strLavg3 = Lavg3.ToString();
            }

            if (Lavg4 != null)
            {
                this.strLavg4 = Lavg4.ToString();
            }

            // A null measurement id adds nothing after the space, because string concatenation
            // treats null as empty.
            this.LABEL_Meter1Meas.Content = MIREVEXLocalizer.TranslateString("Meter 1") + " " + measId_1;
            this.LABEL_Meter2Meas.Content = MIREVEXLocalizer.TranslateString("Meter 2") + " " + measId_2;
            this.LABEL_Meter3Meas.Content = MIREVEXLocalizer.TranslateString("Meter 3") + " " + measId_3;
            this.LABEL_Meter4Meas.Content = MIREVEXLocalizer.TranslateString("Meter 4") + " " + measId_4;

            ThresholdCheck();
        }

        private void BUTTON_ShowProducts_Click(object sender, RoutedEventArgs e)
        {
            // Captured so the caller can read it after closing. Setting DialogResult needs the
            // window to have been opened with ShowDialog, otherwise WPF throws
            // InvalidOperationException.
            this.selectedIndex = this.COMBOBOX_LocaleSelection.SelectedIndex;            
            this.DialogResult = true;
            this.Close();
        }
        
        private void BUTTON_SaveLevel_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(
                MIREVEXLocalizer.TranslateString("Saved Notification Level"), 
                MIREVEXLocalizer.TranslateString("Save"),
                MessageBoxButton.OK, 
                MessageBoxImage.Information);
            
            // Convert.ToInt32 on a decimal rounds to the nearest integer and sends halves to the
            // even neighbour, so 85.5 is stored as 86 and 84.5 as 84. ThresholdCheck then redraws
            // the highlighting against the stored value.
            Settings.Default.ProtectionThresholdValue = Convert.ToInt32(this.NUMUPDOWN_NotificationLevel.Value);
            ThresholdCheck();
            // The value is already in the settings, so closing no longer discards it, and the
            // button caption is changed to match.
            this.BUTTON_Cancel.Content = MIREVEXLocalizer.TranslateString("Close");
        }

        private void BUTTON_SaveLocale_Click(object sender, RoutedEventArgs e)
        {
            // With no selection there is nothing to store, so no message is shown and the flag is
            // not set.
            if (this.COMBOBOX_LocaleSelection.SelectedItem == null)
            {
                return;
            }
            MessageBox.Show(
                MIREVEXLocalizer.TranslateString("Saved Locale Preference"), 
                MIREVEXLocalizer.TranslateString("Save"),
                MessageBoxButton.OK, 
                MessageBoxImage.Information);
            
            Settings.Default.Country = this.COMBOBOX_LocaleSelection.SelectedItem.ToString();
            this.saveSelection = true;
            this.BUTTON_Cancel.Content = MIREVEXLocalizer.TranslateString("Close");
        }
        
        private void BUTTON_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Marks a meter that met the threshold with opaque pure red, bold text.
        /// </summary>
        public void SetLabelBold(Label label)
        {
            label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255,0, 0));
            label.FontWeight = FontWeights.Bold;
        }

        /// <summary>
        /// Restores opaque black text at normal weight for a meter below the threshold.
        /// </summary>
        public void SetLabelNormal(Label label)
        {
            label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            label.FontWeight = FontWeights.Normal;
        }
        
        public void ThresholdCheck() { 
            object thresholdValue = Settings.Default.ProtectionThresholdValue;
            string preamble = MIREVEXLocalizer.TranslateString("You have selected a notification level of ")
                + thresholdValue.ToString() 
                + MIREVEXLocalizer.TranslateString("dB.  The following meter(s) have met this criteria: ");
            string closer = MIREVEXLocalizer.TranslateString("  To see hearing protection devices offered by PELDERIO, please select a Preferred Locale below, then click 'Show Available Products'");
            string tmpString1 = "";
            string tmpString2 = "";
           
            if (this.strLavg1.Length > 0) 
            {
                Lavg1 = Convert.ToDouble(this.strLavg1) / 10.0;
                this.LABEL_Meter1LAvgValue.Content = Lavg1.ToString() + " dB";
                if (Lavg1 >= Convert.ToDouble(thresholdValue))
                {
                    tmpString1 = tmpString1 + "M1 ";
                    SetLabelBold(this.LABEL_Meter1Meas);
                    SetLabelBold(this.LABEL_Meter1LAvgValue);
                }
                else
                {
                    SetLabelNormal(this.LABEL_Meter1Meas);
                    SetLabelNormal(this.LABEL_Meter1LAvgValue);
                }
               
            }
            else
            {
                // A missing reading only changes the value text, and the styling from any earlier
                // call stays as it was.
                this.LABEL_Meter1LAvgValue.Content = "N/A";
            }

            if (this.strLavg2.Length > 0)
            {
                Lavg2 = Convert.ToDouble(this.strLavg2) / 10.0;
                this.LABEL_Meter2LAvgValue.Content = Lavg2.ToString() + " dB";
                if (Lavg2 >= Convert.ToDouble(thresholdValue))
                { 
                    tmpString1 = tmpString1 + "M2 ";
                    SetLabelBold(this.LABEL_Meter2Meas);
                    SetLabelBold(this.LABEL_Meter2LAvgValue);
                }
                else
                {
                    SetLabelNormal(this.LABEL_Meter2Meas);
                    SetLabelNormal(this.LABEL_Meter2LAvgValue);
                }
            }
            else
            {
                this.LABEL_Meter2LAvgValue.Content = "N/A";
            }

            if (this.strLavg3.Length > 0)
            {
                Lavg3 = Convert.ToDouble(this.strLavg3) / 10.0;
                this.LABEL_Meter3LAvgValue.Content = Lavg3.ToString() + " dB";
                if (Lavg3 >= Convert.ToDouble(thresholdValue))
                {
                    tmpString1 = tmpString1 + "M3 ";
                    SetLabelBold(this.LABEL_Meter3Meas);
                    SetLabelBold(this.LABEL_Meter3LAvgValue);
                }
                else
                {
                    SetLabelNormal(this.LABEL_Meter3Meas);
                    SetLabelNormal(this.LABEL_Meter3LAvgValue);
                }
            }
            else
            {
                this.LABEL_Meter3LAvgValue.Content = "N/A";
            }

            if (this.strLavg4.Length > 0)
            {
                Lavg4 = Convert.ToDouble(this.strLavg4) / 10.0;
                this.LABEL_Meter4LAvgValue.Content = Lavg4.ToString() + " dB";
                if (Lavg4 >= Convert.ToDouble(thresholdValue))
                {
                    tmpString1 = tmpString1 + "M4 ";
                    SetLabelBold(this.LABEL_Meter4Meas);
                    SetLabelBold(this.LABEL_Meter4LAvgValue);
                }
                else
                {
                    SetLabelNormal(this.LABEL_Meter4Meas);
                    SetLabelNormal(this.LABEL_Meter4LAvgValue);
                }

            }
            else
            {
                this.LABEL_Meter4LAvgValue.Content = "N/A";
            }
     
            if (tmpString1.Length > 0)
            {
                // With M1 and M3 at or over the threshold, the list reads "M1 M3 ." and is placed
                // between the preamble and the closing instructions.
                tmpString1 += ".";
                tmpString2 = preamble + tmpString1 + closer;
            }
            else
            {
                // No meter reached the threshold, which includes the case where every reading is
                // missing.
                tmpString2 = MIREVEXLocalizer.TranslateString("Levels recorded are below the protection notification setting.  To view hearing protection devices offered by PELDERIO, please select a Preferred Locale below, then select 'Show Available Products'");
            }

            this.TEXTBLOCK_ProtectionResults.Text = tmpString2;
        }

        /// <summary>
        /// Tells the caller whether the locale setting was saved before the window closed.
        /// </summary>
        public Boolean getSaveSelection()
        {
            return (this.saveSelection);
        }

        public int getSelectedIndex()
        {
            return (this.selectedIndex);
        }
    }
}
