/*
 * A dialog that gathers a report title, notes and whether to show log data tables. Callers preset
 * the properties, open it with ShowDialog, and read them back when it returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Interaction logic for RetrieveReportTitle.xaml
    /// </summary>
    public partial class RetrieveReportTitle : Window
    {
        public RetrieveReportTitle()
        {
            InitializeComponent();
        }

        public String ReportTitle 
        {
            get
            {
                return txtReportTitle.Text;
            }
            set
            {
                txtReportTitle.Text = value;
            }
        }
        public bool ShowLogDataTable
        {
            get
            {
                // IsChecked is a nullable bool, so an unchecked or indeterminate box reads as
                // false.
                return ckbShowLogTables.IsChecked == true;
            }
            set
            {
                ckbShowLogTables.IsChecked = value;
            }
        }
        public String Notes
        {
            get
            {
                return txtNotes.Text;
            }
            set
            {
                txtNotes.Text = value;
            }
        }

        void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // WPF only allows setting DialogResult on a window opened with ShowDialog; otherwise
            // this throws.
            this.DialogResult = true;
            this.Close();
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
