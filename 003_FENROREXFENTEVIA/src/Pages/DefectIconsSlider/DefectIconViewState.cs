/*
 * View state that saves a defect icon slider's page index.
 */
using FENROREX.FENTEVIA.Domain.UiNavigation;

namespace FENROREX.FENTEVIA.Pages.DefectIconsSlider
{
    class DefectIconViewState: IViewState
    {
        public int PageIndex;
    }
}
