/*
 * Data holder for drawing one process container: six part views with their own images and ids, the
 * container's active and inactive images, its name and subname labels, and its height and bottom
 * offset.
 */
using System.Windows.Media.Imaging;

namespace FENROREX.FENTEVIA.Pages.SelectProcess
{
    public class ContainerView
    {
        public int ProcessId { get; set; }
        public PartView Finish { get; set; }
        public PartView Neck { get; set; }
        public PartView Shoulder { get; set; }
        public PartView Body { get; set; }
        public PartView Heel { get; set; }
        public PartView Base { get; set; }
        public BitmapImage ActiveImage { get; set; }
        public BitmapImage InactiveImage { get; set; }

        public string ProcessName { get; set; }
        public string ProcessSubname { get; set; }
        public int Height { get; set; }
        public int BottomOffset { get; set; }
    }
}
