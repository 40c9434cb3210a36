/*
 * Code-behind for a FENTEVIAPageBase page; its constructor just loads the content declared in the
 * paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FENROREX.FENTEVIA.Pages.FixItViewer
{
    /// <summary>
    /// Interaction logic for FixItView.xaml
    /// </summary>
    public partial class FixItView : FENTEVIAPageBase
    {
        public FixItView()
        {
            // Creates the XAML-declared elements, so any code that touches them must run after
            // this call.
            InitializeComponent();
        }
    }
}
