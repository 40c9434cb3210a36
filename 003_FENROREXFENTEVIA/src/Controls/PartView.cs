/*
 * Data object for one part picture: the normal and hovered images, a preferred height, and the
 * numeric part id.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FENROREX.FENTEVIA.Controls
{
    public class PartView : DependencyObject
    {
        public ImageSource NormalImageSource { get; set; }
        public ImageSource HoveredImageSource { get; set; }
        public double PrefferedHeight { get; set; }
        public int PartId { get; set; }
    }
}
