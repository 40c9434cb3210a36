namespace FENROREX.FENTEVIA.Pages.Job
{
    public partial class JobChange : FENTEVIAPageBase
    {
        /// <summary>
        /// CONSTRUCTER - Initializes the page.
        /// </summary>
        public JobChange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MAIN METHOD - Hides the user list and selects the login field when clicked.
        /// </summary>
        private void HideUserList()
        {
            // Clearing this hides the user list, whose Grid's Visibility is bound to
            // DropdownButton.IsSelected.
            DropdownButton.IsSelected = false;
            PasswordField.Focus();

            // Existing input is selected so typing replaces it; an empty box has nothing to
            // select.
            if (PasswordField.SecurePassword.Length > 0)
            {
                PasswordField.SelectAll();
            }
        }

        /// <summary>
        /// MAIN METHOD - Hides the container list when selected.
        /// </summary>
        private void HideContainerList()
        {
            // The container list Grid's Visibility is bound to this flag, so clearing it hides the
            // list.
            JobChangeDropDown.IsSelected = false;
        }

        /// <summary>
        /// EVENT LISTENER - Runs HideUserList.
        /// </summary>
        private void HideUserListOptionSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            HideUserList();
        }

        /// <summary>
        /// EVENT LISTENER - Runs HideContainerList.
        /// </summary>
        private void HideContainerListOptionSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            HideContainerList();
        }
    }
}
