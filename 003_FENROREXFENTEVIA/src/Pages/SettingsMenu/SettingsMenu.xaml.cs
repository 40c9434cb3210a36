namespace FENROREX.FENTEVIA.Pages.SettingsMenu
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SettingsMenu : FENTEVIAPageBase
    {
        #region CTOR

        /// <summary>
        /// Only loads the XAML-defined content; OnButtonClick closes the settings entry.
        /// </summary>
        public SettingsMenu()
        {
            this.InitializeComponent();

        }

        #endregion CTOR

        /// <summary>
        /// Runs before the button's command opens its page: the settings entry closes, and its
        /// modal page with it, so the page opened is not covered.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as MainWindow)?.TopMenu.DeactivateView("settings");
        }
    }
}
