/*
 * Display data for one container part: its id, height, and active and inactive images.
 */
using System.Windows.Media.Imaging;

namespace FENROREX.FENTEVIA.Pages.SelectProcess
{
    public class PartView
    {
        public int Height { get; set; }
        public BitmapImage InactiveImage { get; set; }
        public BitmapImage ActiveImage { get; set; }
        public int PartId { get; set; }
    }
}
