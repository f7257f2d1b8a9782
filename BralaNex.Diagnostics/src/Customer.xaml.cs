/*
 * Asks the user for contact details and comments to go with an error report. The caller fills
 * the details in before ShowDialog and reads them back when it returns true (Send); Cancel or the
 * close button return false.
 */
using System.Windows;

namespace BralaNex.Diagnostics
{
	public partial class Customer : Window
	{
		public Customer()
		{
			this.InitializeComponent();
		}

		public string FirstName
		{
			get { return txtFirstName.Text; }
			set { txtFirstName.Text = value; }
		}
		public string LastName
		{
			get { return txtLastName.Text; }
			set { txtLastName.Text = value; }
		}
		public string CustomerTitle
		{
			get { return txtTitle.Text; }
			set { txtTitle.Text = value; }
		}
		public string Company
		{
			get { return txtCompany.Text; }
			set { txtCompany.Text = value; }
		}
		public string Phone
		{
			get { return txtPhone.Text; }
			set { txtPhone.Text = value; }
		}
		public string Email
		{
			get { return txtEmail.Text; }
			set { txtEmail.Text = value; }
		}
		public string Comments
		{
			get { return txtComments.Text; }
		}

		private void btnSend_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
