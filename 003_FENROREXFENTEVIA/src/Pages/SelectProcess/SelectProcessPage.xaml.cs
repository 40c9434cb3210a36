using System.Windows;
using System.Windows.Controls;

namespace FENROREX.FENTEVIA.Pages.SelectProcess
{
    /// <summary>
    /// The root page: a click on a part of a process opens the defect tiles of that part.
    /// </summary>
    public partial class SelectProcessPage : FENTEVIAPageBase
    {
        public SelectProcessPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each part button carries its part id in Tag and its process (ContainerModel) as DataContext.
        /// </summary>
        private void OnPartClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button button && button.DataContext is ContainerModel container)
            {
                var partId = int.Parse((string) button.Tag);
                CommandContext?.OpenPageWithParameter.Execute(container.GetSelectPartParameter(partId));
            }
        }
    }
}
