/*
 * Code-behind for the KnowledgeDefectCategories page, derived from FENTEVIAPageBase; its
 * constructor does nothing beyond loading the XAML markup.
 */
using System.Windows;
using FENROREX.Toolkit.Wpf;
namespace FENROREX.FENTEVIA.Pages.Knowledge
{
    /// <summary>
    /// Interaction logic for KnowledgeDefectCategories.xaml
    /// </summary>
    public partial class KnowledgeDefectCategories : FENTEVIAPageBase
    {
        public KnowledgeDefectCategories()
        {
            InitializeComponent();
        }
    }
}
