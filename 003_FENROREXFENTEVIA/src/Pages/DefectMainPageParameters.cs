/*
 * Plain settable property bag carrying a process id, an array of part ids, a defect id and an
 * Lcid.
 */
using System.Windows;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;

namespace FENROREX.FENTEVIA.Pages
{
    public class DefectMainPageParameters
    {
        public int ProcessId { get; set; }
        public int[] PartIds { get; set; }
        public int DefectId { get; set; }
        public int Lcid { get; set; }
    }
}
