/*
 * Modal dialog for entering the start and end of an axis range, either as numbers in two text
 * boxes or as dates in two date pickers. The mode is not stored anywhere: IsDateTime swaps which
 * pair of controls is visible and reads the mode back from that visibility. StartingValue and
 * EndingValue choose their control by the current mode, so IsDateTime must be set before they are
 * assigned. Dates cross into and out of doubles through TimeChartPanel's conversions. Apply closes
 * with a true result only when, in numeric mode, both text boxes parse.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace MIREVEX.BaseModule
{
    public partial class SetAxisRangeDialog : Window
    {
        public SetAxisRangeDialog()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the dialog always opens in numeric mode
            // whatever the XAML visibilities are.
            IsDateTime = false;
            // The owner is assigned only at run time, not in the designer, so the dialog belongs
            // to the application's main window.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Owner = Application.Current.MainWindow;
            }
        }

        /// <summary>
        /// "R" is the round-trip format, so a double written into a text box parses back to the
        /// same value.
        /// </summary>
        private const string DoubleFormat = "{0:R}";

        public double StartingValue
        {
            get
            {
                if (!IsDateTime)
                {
                    return Convert.ToDouble(txtStartingValue.Text);
                }
                else
                {
                    return TimeChartPanel.ConvertDateTimeToDouble(dtStartingDate.DateTimeSelected);
                }
            }
            set
            {
                if (!IsDateTime)
                {
                    txtStartingValue.Text = string.Format(DoubleFormat, value);
                }
                else
                {
                    dtStartingDate.DateTimeSelected = TimeChartPanel.ConvertDoubleToDateTime(value);
                }
            }
        }

        public double EndingValue
        {
            get
            {
                if (!IsDateTime)
                {
                    return Convert.ToDouble(txtEndingValue.Text);
                }
                else
                {
                    return TimeChartPanel.ConvertDateTimeToDouble(dtEndingDate.DateTimeSelected);
                }
            }
            set
            {
                if (!IsDateTime)
                {
                    txtEndingValue.Text = string.Format(DoubleFormat, value);
                }
                else
                {
                    dtEndingDate.DateTimeSelected = TimeChartPanel.ConvertDoubleToDateTime(value);
                }
            }

        }

        public bool IsDateTime
        {
            get
            {
                // The mode is derived from the start date picker's visibility, so it always
                // matches the controls the user sees.
                return (dtStartingDate.Visibility == Visibility.Visible);
            }

            set
            {
                if (value)
                {
                    txtStartingValue.Visibility = Visibility.Collapsed;
                    txtEndingValue.Visibility = Visibility.Collapsed;
                    dtStartingDate.Visibility = Visibility.Visible;
                    dtEndingDate.Visibility = Visibility.Visible;
                }
                else
                {
                    txtStartingValue.Visibility = Visibility.Visible;
                    txtEndingValue.Visibility = Visibility.Visible;
                    dtStartingDate.Visibility = Visibility.Collapsed;
                    dtEndingDate.Visibility = Visibility.Collapsed;
                }
            }
        }


        private void btnApply_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            double parsed;
            // In numeric mode both boxes must parse, or the click is ignored and the dialog stays
            // open. Date mode skips this check. The parsed number itself is discarded.
            if (!IsDateTime && (!double.TryParse(txtStartingValue.Text, out parsed) || !double.TryParse(txtEndingValue.Text, out parsed)))
            {
                return;
            }
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }


    }
