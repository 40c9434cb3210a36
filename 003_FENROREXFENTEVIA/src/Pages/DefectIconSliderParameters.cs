/*
 * Plain data holder: an array of part ids plus one process id.
 */
using System.Windows;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;

namespace FENROREX.FENTEVIA.Pages
{
    public class DefectIconSliderParameters
    {
        public int[] PartIds;
        public int ProcessId;
    }
}
