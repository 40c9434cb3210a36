using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FENTEVIA.View.Core.UIController;
using FENROREX.Toolkit.Wpf.Core;
using FENROREX.Toolkit.Wpf.Core.Controller;
using FENROREX.Toolkit.Wpf.Core.Controller.Attribute;
using FENROREX.Toolkit.Wpf.Event;

namespace FENROREX.FENTEVIA.Pages.FixItViewer
{
    /// <summary>
    /// Interaction logic for FixItView.xaml
    /// </summary>
    public partial class FixItView : FENTEVIAPageBase
    {
        public FixItView()
        {
            // Builds the element tree from FixItView.xaml and assigns named-element fields, so
            // code touching those fields belongs after this call.
            InitializeComponent();
        }
    }
}
