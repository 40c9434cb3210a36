using System.Windows.Controls;

namespace FENROREX.FENTEVIA.Pages.Loading
{
    /// <summary>
    /// Shown while the model loads or reloads; its progress bar follows ProgressViewModel.Progress.
    /// </summary>
    public partial class LoadingPage : Page
    {
        public LoadingPage()
        {
            InitializeComponent();
        }
    }
}
