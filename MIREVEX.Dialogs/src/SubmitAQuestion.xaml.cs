/*
 * Sends a user's question, with contact details prefilled from the application settings, to a
 * remote diagnostics service. The user first confirms that an internet connection is needed. One
 * call then registers a question and returns an id, and a second call attaches the question text
 * and contact fields to that id. On failure the user is offered a retry, which repeats both calls.
 */
using MIREVEX.BagOTricks;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using System;
using System.Windows;
using System.Windows.Input;

namespace MIREVEX.Dialogs
{
    public partial class SubmitAQuestion : Window
    {
        public SubmitAQuestion(string applicationTitle)
        {
            InitializeComponent();

            // Appends the application title to the title set in XAML.
            this.Title += applicationTitle;

            txtFirstName.Text = Settings.Default.CustomerFirstName;
            txtLastName.Text = Settings.Default.CustomerLastName;
            txtOrganization.Text = Settings.Default.CustomerCompany;
            txtEmail.Text = Settings.Default.CustomerEmail;
            txtPhone.Text = Settings.Default.CustomerPhone;
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            DoSubmitQuestion();

            // The window closes whatever the outcome. DialogResult is true only when both service
            // calls succeeded, and is otherwise left unset.
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
        }

        private void DoSubmitQuestion()
        {
            if (QMessageBoxResult.Yes == QMessageBox.Show(

                MIREVEXLocalizer.TranslateString("This feature requires an active connection to the internet. Proceed?"),
                MIREVEXLocalizer.TranslateString("Submit a Question"),
                QMessageBoxButton.YesNo,
                QMessageBoxImage.Question))
            {
                // keep trying if we fail because wise customers may be getting feedback
                // to the vendor which they want.
                bool retry = true;
                while (retry)
                {
                    // The license key is read and the service object is created fresh on every
                    // pass, so each retry starts over.
                    string authentication = Settings.Default.ApplicationLicenseKey;

                    BralaNex.Diagnostics.Quest.ExceptionService es = new BralaNex.Diagnostics.Quest.ExceptionService();

                    try
                    {
                        int nid;

                        // The wait cursor is restored when the using block ends, including when
                        // the call throws.
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            // Each pass requests a new id, including a retry after only the second
                            // call failed.
                            nid = es.ReportQuestion(
                                "0",
                                ApplicationAttributes.Version,
                                "Submit a Question",
                                System.Environment.OSVersion.ToString(),
                                authentication,
                                BralaNex.Diagnostics.Quest.IncidenceType.Question);
                        }

                        using (new OverrideCursor(Cursors.Wait))
                        {
                            es.SubmitCustomerInformation(
                                nid,
                                txtQuestion.Text,
                                txtFirstName.Text,
                                txtLastName.Text,
                                txtOrganization.Text,
                                string.Empty,
                                txtPhone.Text,
                                txtEmail.Text);
                        }

                        this.DialogResult = true;
                        retry = false;
                    }
                    catch (Exception ex)
                    {
                        // The retry prompt appears before the exception details are shown.
                        // Choosing Cancel ends the loop and leaves DialogResult unset.
                        retry = (QMessageBoxResult.Retry == QMessageBox.Show(

                            MIREVEXLocalizer.TranslateString("There has been an error submitting your question! Retry?"),
                            MIREVEXLocalizer.TranslateString("Error"),
                            QMessageBoxButton.RetryCancel,
                            QMessageBoxImage.Question));

                        BralaNex.Diagnostics.ExTrace.ShowException(ex);
                    }
                }
            }
        }
    }
}
