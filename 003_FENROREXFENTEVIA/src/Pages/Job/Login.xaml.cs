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
		  if (PasswordField.Text.Length > 0)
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
		#endregion // Events
		#endregion // Private Methods
	}
}
