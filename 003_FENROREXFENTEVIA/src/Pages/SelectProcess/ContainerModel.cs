/*
 * Holds a process container's lock state and process id, and builds the parameters passed on when
 * a part or the whole process is selected.
 */
using System.Windows;

namespace FENROREX.FENTEVIA.Pages.SelectProcess
{
    public class ContainerModel : DependencyObject
    {
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// New instances start locked because the registered default is true.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty =
            DependencyProperty.Register("IsLocked", typeof(bool), typeof(ContainerModel), new PropertyMetadata(true));

        public int ProcessId { get; set; }


        public object GetSelectPartParameter(int partId)
        {
            // Targets the defect icon slider page with a one-element part array and this model's
            // current ProcessId.
            return new OpenPageParameters<DefectIconSliderParameters>
            {
                ViewUriKey = "FENTEVIA.Keys.DefectIconSliderPage",
                Parameter = new DefectIconSliderParameters
                {
                    ProcessId = ProcessId,
                    PartIds = new int[] { partId }
                }
            };
        }

        public object GetSelectProcessParameter()
        {
            // The model itself serves as the process selection parameter.
            return this;
        }
    }
}
