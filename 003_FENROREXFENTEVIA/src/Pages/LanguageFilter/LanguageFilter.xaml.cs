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
            // Loads this page's XAML markup; its root grid holds no child elements.
            InitializeComponent();
        }
    }
}
