/*
 * Code-behind for the KnowledgeContainerTerminalogy page, derived from FENTEVIAPageBase, whose
 * constructor only loads the page's XAML markup.
 */
using System.Windows;
using FENROREX.Toolkit.Wpf;
namespace FENROREX.FENTEVIA.Pages.Knowledge
{
    /// <summary>
    /// Interaction logic for KnowledgeContainerTerminalogy.xaml
    /// </summary>
    public partial class KnowledgeContainerTerminalogy : FENTEVIAPageBase
    {
        public KnowledgeContainerTerminalogy()
        {
            InitializeComponent();
        }
    }
}
