using System.Windows;
using FENROREX.Toolkit.Wpf;
namespace FENROREX.FENTEVIA.Pages.LanguageFilter
{
    /// <summary>
    /// Interaction logic for LanguageFilter.xaml
    /// </summary>
    public partial class LanguageFilter : FENTEVIAPageBase
    {
        public LanguageFilter()
        {
            // Loads this page's XAML markup: the current language, a button for each language and Close.
            InitializeComponent();
        }

        /// <summary>
        /// A choice closes the page: the caller may replace the filter this page shows, so it
        /// would keep showing the old language. The hide is queued, so the choice runs first.
        /// </summary>
        private void OnLanguageClick(object sender, RoutedEventArgs e)
        {
            CommandContext.HideModalPage.Execute("FENTEVIA.Keys.LanguageFilterPage");
        }
    }
}
