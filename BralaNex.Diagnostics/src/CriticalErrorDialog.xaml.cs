/*
 * Shows an exception in a modal window and, when the user presses Send and confirms, reports it to
 * a web service through ExceptionService. The report call returns an id that links an optional
 * second submission of contact details and comments. Those details are gathered in a Customer
 * dialog prefilled from application settings. ProductVersion and SerialNumber must be set before
 * ShowException, because ShowDialog blocks and the send handler reads them. Both buttons end by
 * closing the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics;
using BralaNex.Diagnostics.Quest;
using MIREVEX.Config.Properties;
using MIREVEX.Localizer;
using MIREVEX.Controls;
using MIREVEX.CommonClasses;

namespace BralaNex.Diagnostics
{
	public partial class CriticalErrorDialog: Window
	{
		private Exception _err = null;
		private string _serialNumber = string.Empty;
		private string _productVersion = string.Empty;

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { _serialNumber = value; }
		}
		public string ProductVersion
		{
			get { return _productVersion; }
			set { _productVersion = value; }
		}
		
		/// <summary>
		/// This constructor is private, so every instance goes through the owner-taking
		/// constructor, which also sets the prompt text.
		/// </summary>
		private CriticalErrorDialog()
		{
			this.InitializeComponent();
		}

		public CriticalErrorDialog(Window owner) : this()
		{
			this.Owner = owner;
			this.MessageText.Text = MIREVEXLocalizer.TranslateString("An error occurred. Send to Quest Technologies?");
		}

		public void ShowException(string title, Exception err)
		{
			_err = err;
			// ErrorText shows only the outer exception, while a sent report also carries the inner
			// exception's message and stack trace.
			Title = string.Format(" {0}", title);
			this.ErrorText.Text = string.Format("{0}\r\n\r\nStack Trace:\r\n{1}", err.Message, err.StackTrace);
			this.ShowDialog();
		}
		
		private void btnSend_Click(object sender, RoutedEventArgs e)
		{
			if (QMessageBoxResult.Yes == QMessageBox.Show(MIREVEXLocalizer.TranslateString("Are you sure you want to send this error information to Quest Technologies? This feature requires an active connection to the internet."),MIREVEXLocalizer.TranslateString("Error"),QMessageBoxButton.YesNo,QMessageBoxImage.Warning,this))
			{
				// With no exception stored nothing is sent, and the window still closes below.
				if (_err != null)
				{
					bool msgRetryLoop = true;
					// Each pass repeats the whole sequence with a new service client. A retry
					// after a failure in SubmitCustomerInformation therefore sends the report
					// again and gets a new report id.
					while (msgRetryLoop)
					{
						string key = Settings.Default.ApplicationLicenseKey;
						ExceptionService xs = new ExceptionService();
						try
						{
							int reportID;
							using (new OverrideCursor(Cursors.Wait))
							{
								// A missing inner exception is sent as empty strings, and the
								// license key from settings goes with every report.
								reportID = xs.ReportExceptionEx(this._serialNumber, this._productVersion, _err.Source, Environment.OSVersion.ToString(), _err.Message, _err.StackTrace,
																_err.InnerException == null ? string.Empty : _err.InnerException.Message,
																_err.InnerException == null ? string.Empty : _err.InnerException.StackTrace, key);
							}
							
							//ask customer if he would like to send any specific details about how the problem occurred
							if (QMessageBoxResult.Yes == QMessageBox.Show(MIREVEXLocalizer.TranslateString("Would you like to send any specific details about the error you have encountered?"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.YesNo, QMessageBoxImage.Warning, this))
							{
								Customer dlg = new Customer()
								{
									Owner = this,
									FirstName = Settings.Default.CustomerFirstName,
									LastName = Settings.Default.CustomerLastName,
									CustomerTitle = Settings.Default.CustomerTitle,
									Company = Settings.Default.CustomerCompany,
									Phone = Settings.Default.CustomerPhone,
									Email = Settings.Default.CustomerEmail,
								};
								bool? showRes = dlg.ShowDialog();
								// Null or false means the user cancelled, so settings and service
								// are left untouched and the loop ends as a success.
								if (showRes.HasValue && showRes.Value)
								{
									// Edited details are written back to settings so the next
									// Customer dialog opens with them.
									Settings.Default.CustomerFirstName = dlg.FirstName;
									Settings.Default.CustomerLastName = dlg.LastName;
									Settings.Default.CustomerTitle = dlg.CustomerTitle;
									Settings.Default.CustomerCompany = dlg.Company;
									Settings.Default.CustomerPhone = dlg.Phone;
									Settings.Default.CustomerEmail = dlg.Email;
									using (new OverrideCursor(Cursors.Wait))
									{
										xs.SubmitCustomerInformation(reportID, dlg.Comments, dlg.FirstName, dlg.LastName, dlg.Company, dlg.CustomerTitle, dlg.Phone, dlg.Email);
									}
								}
							}
							msgRetryLoop = false;
						}
						catch (Exception err2)
						{
							// Retry runs the loop again and Cancel leaves it; either way the send
							// failure is logged.
							msgRetryLoop = (QMessageBoxResult.Retry == QMessageBox.Show(MIREVEXLocalizer.TranslateString("There has been an error sending error information! Retry?"), MIREVEXLocalizer.TranslateString("Error"), QMessageBoxButton.RetryCancel,QMessageBoxImage.Warning,this));
							ExTrace.ShowException(err2);
						}
					}
				}	
			}
			// Every path reaches this line, including a No at the first prompt.
			Close();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
