#region Using Directives

using System.Windows;

using System.Windows.Controls;

#endregion // Using Directives

namespace FENROREX.FENTEVIA.Pages.Job
{
	public partial class Login
		: FENTEVIAPageBase
	{
		#region Construction

		public Login()
		{
			InitializeComponent();
		}

		#endregion // Construction

		#region Private Methods
		#region Events

		private void HideUserList()
		{
			DropdownButton.IsSelected = false;
		  // select the password field
		  PasswordField.Focus();
		  // if content exists, select it
		  if (PasswordField.SecurePassword.Length > 0)
		  {
		    // Selected text is replaced by the next keystroke.
		    PasswordField.SelectAll();
		  }
		}

		/// <summary>
		/// Both the option buttons in UserListOptionTemplate and UserListHideButton route here, so
		/// picking and dismissing behave alike.
		/// </summary>
		private void HideUserListOptionSelected(object sender, RoutedEventArgs e)
		{
			HideUserList();
		}

		/// <summary>
		/// The PIN box's password cannot be bound, so the click hands it to the login command.
		/// </summary>
		private void LogIn(object sender, RoutedEventArgs e)
		{
			(DataContext as LoginPageViewModel)?.TryLogin.Execute(PasswordField.Password);
		}
		#endregion // Events
		#endregion // Private Methods
	}
}
