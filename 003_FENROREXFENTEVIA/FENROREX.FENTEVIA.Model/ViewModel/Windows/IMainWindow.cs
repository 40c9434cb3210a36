using System;
using FENROREX.FENTEVIA.Model.View;

namespace FENROREX.FENTEVIA.ViewModel.Windows
{
    /// <summary>
    /// The main window's navigation, as the model and the domain drive it.
    /// </summary>
    public interface IMainWindow
    {
        /// <summary>
        /// Shows the loading page and returns what reports its progress in percent.
        /// </summary>
        IProgress<double> OpenLoadingPage();

        void ShowPage(Uri uri);

        void ShowPage(IViewModelParameter viewModelParameter);

        void ShowPageModal(Uri page);

        void ShowPageModal(IViewModelParameter viewModelParameter);

        void ShowPreviousPage();

        void ShowRootPage();
    }
}
