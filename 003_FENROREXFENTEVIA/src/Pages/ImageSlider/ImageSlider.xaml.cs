/*
 * Code-behind for a slider page derived from FENTEVIAPageBase; construction only builds the
 * elements defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FENROREX.FENTEVIA.Pages.ImageSlider
{
    /// <summary>
    /// Interaction logic for ImageSlider.xaml
    /// </summary>
    public partial class ImageSlider : FENTEVIAPageBase
    {
        public ImageSlider()
        {
            // Builds the markup-defined elements, so named controls are null until this call
            // returns.
            InitializeComponent();
        }
    }
}
