/*
 * Keeps a stack of view-state and model-state pairs, pushing one pair for each page left and
 * popping one for each page restored. Pages without IPageRestorable still push a pair of shared
 * default placeholders, so pushes and pops stay matched. For example, after storing page A and
 * then page B, the next restore receives B's pair.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using FENROREX.FENTEVIA.Model.View;
using NLog;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public class UiHistory
    {
        private static readonly Logger Logger = LogManager.GetLogger("PageNavigation");
        private readonly Stack<(IViewState, IModelState)> _history = new Stack<(IViewState, IModelState)>();

        public void StoreState(Page page)
        {
            var restorablePage = page as IPageRestorable;
            if (restorablePage != null)
            {
                // A missing model or a null model state falls back to the default placeholder.
                var modelState = restorablePage.Model?.GetState() ?? DefaultState;
                var viewState = restorablePage.GetState();
                Store(viewState, modelState);
                return;
            }
            else
            {
                Store(DefaultState, DefaultState);
            }

            Logger.Trace($"Storing state for {(page.Name ?? page.Title)}, stack element count is {_history.Count} after this.");
        }

        private static DefaultViewModelStateClass _defaultState;

        /// <summary>
        /// Created on first use and shared by every history instance.
        /// </summary>
        private static DefaultViewModelStateClass DefaultState => _defaultState ?? (_defaultState = new DefaultViewModelStateClass());

        private void Store(IViewState viewState, IModelState modelState)
        {
            _history.Push((viewState, modelState));
        }

        public void RestoreState(Page page)
        {
            // The saved pair is popped before any check, so even skipped pages use up one entry;
            // on an empty stack, Stack.Pop throws InvalidOperationException.
            IViewState viewState;
            IModelState modelState;

            (viewState, modelState) = Restore();

            Logger.Trace($"Restoring state for {(page.Name ?? page.Title)}, stack element count is {_history.Count} after this.");

            var restorablePage = page as IPageRestorable;

            if (restorablePage == null || page is INeedSurvive)
                return;
            restorablePage.Model?.SetState(modelState);
            restorablePage.SetState(viewState);
        }

        private (IViewState, IModelState) Restore()
        {
            return _history.Pop();
        }

        public void ResetHistory()
        {
            _history.Clear();
        }

        private class DefaultViewModelStateClass : IViewState, IModelState
        {
        }
    }
}
