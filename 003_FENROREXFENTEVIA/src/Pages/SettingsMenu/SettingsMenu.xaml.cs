namespace FENROREX.FENTEVIA.Pages.SettingsMenu
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SettingsMenu : FENTEVIAPageBase
    {
        #region CTOR

        /// <summary>
        /// Only loads the XAML-defined content; the page adds no logic here.
        /// </summary>
        public SettingsMenu()
        {
            this.InitializeComponent();

        }

        #endregion CTOR
    }
}
