/*
 * Code-behind for the defect main page: it exposes the DataContext as a navigation model, passes
 * the selected parts to the page-opening command, and runs a hover-driven fix-it popup. The popup
 * opens only when the view model reports fix-it content as unavailable. Each close waits four
 * seconds, and the popup stays open if the pointer is then over the popup or its button.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FENROREX.FENTEVIA.Domain.UiNavigation;
using FENROREX.FENTEVIA.Pages.DefectMainPage;

namespace FENROREX.FENTEVIA.Pages.DefectMainPage
{
    public partial class DefectMainPage : IPageRestorable
    {
        public DefectMainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext does not implement INavigationModel.
        /// </summary>
        public INavigationModel Model => DataContext as INavigationModel;

        public IViewState GetState()
        {
            return null;
        }

        public void SetState(IViewState viewState)
        {
        }

        /// <summary>
        /// A part click has just set the view model's DefectIconSliderParameters; this opens the tiles.
        /// </summary>
        private void OpenSelectedParts(object sender, RoutedEventArgs e)
        {
            // This hard cast throws if DataContext is not a DefectMainPageViewModel, whereas Model
            // returns null in that case.
            CommandContext.OpenPageWithParameter.Execute(((DefectMainPageViewModel) DataContext).DefectIconSliderParameters);
        }

        private async void ShowPopup(object sender, RoutedEventArgs routedEventArgs)
        {
            if (DataContext is DefectMainPageViewModel viewModel && viewModel.ContentAvailability.IsFixitAvailable)
            {
                return;
            }

            FixItPopup.IsOpen = true;
            // Each hover starts its own delay. The popup closes only if neither element is under
            // the pointer when that delay ends.
            await Task.Delay(4000);
            if (FixItPopup.IsMouseOver)
            {
                return;
            }

            if (FixItButton.IsMouseOver)
            {
                return;
            }

            FixItPopup.IsOpen = false;
        }

        private async void HidePopup(object sender, MouseEventArgs e)
        {
            await Task.Delay(4000);

            if (FixItPopup.IsMouseOver)
            {
                return;
            }

            if (FixItButton.IsMouseOver)
            {
                return;
            }

            FixItPopup.IsOpen = false;
        }

        private async void OpenUrl(object sender, MouseButtonEventArgs e)
        {
            // A missing, non-string or blank resource value returns here and leaves the popup as
            // it is.
            if(!(Application.Current.Resources["Fenrorex.Uri.Gob.Plans"] is string url) || string.IsNullOrWhiteSpace(url))
                return;
            System.Diagnostics.Process.Start(url);

            await Task.Delay(1000);

            FixItPopup.IsOpen = false;
        }
    }
}
