/*
 * Page for the AQL calculator whose code-behind only loads the XAML-defined content, with no logic
 * of its own.
 */
namespace FENROREX.FENTEVIA.Pages.Tools.AQL
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AQLCalculator.xaml
    /// </summary>
    public partial class AQLCalculator : FENTEVIAPageBase
    {
        #region CTOR

        public AQLCalculator()
        {
            InitializeComponent();

        }

        #endregion CTOR
    }
}
