/*
 * Navigates a WPF frame using its own back history instead of the frame's journal. When left,
 * pages that implement INeedSurvive are unloaded and pooled, and on return the same instance is
 * restored. Other pages are recorded by their source URI and rebuilt by navigating to that URI.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    class NavigationHelper : INavigationHelper
    {
        private readonly Frame _frame;
        private readonly Stack<Uri> _pageHistory = new Stack<Uri>();
        private readonly StoredPagesPool _pool = new StoredPagesPool();

        public NavigationHelper(Frame frame, Uri rootUri)
        {
            _frame = frame;
            RootUri = rootUri;
            // Gives a surviving page its URI on first load; ShowPage later uses that URI as the
            // page's pool key.
            _frame.LoadCompleted += OnLoaded;
        }

        public bool IsRootPage(Uri pageUri)
        {
            return pageUri == RootUri;
        }

        public Uri RootUri { get; }

        public void ShowPage(Uri pageUri)
        {
            if (IsRootPage(pageUri))
            {
                // Going to the root discards all back history and all pooled pages.
                _pageHistory.Clear();
                _pool.Clear();
            }
            else
            {
                var survivor = _frame.Content as INeedSurvive;
                if (survivor != null)
                {
                    survivor.Unload();
                    _pool.Put(survivor.Uri, (Page)_frame.Content);
                    _pageHistory.Push(survivor.Uri);
                }
                else
                {
                    // Non-surviving pages are remembered only by the frame's current source, so
                    // returning to them creates a new page.
                    _pageHistory.Push(_frame.Source);
                }
            }

            // Navigation is marshalled onto the frame's dispatcher thread when the call comes from
            // another thread.
            if (_frame.Dispatcher.CheckAccess())
            {
                _frame.Navigate(pageUri);
                ClearHistory();
            }
            else
            {
                _frame.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _frame.Navigate(pageUri);
                    ClearHistory();
                }));
            }
        }

        private void OnLoaded(object sender, NavigationEventArgs e)
        {
            var survivor = e.Content as INeedSurvive;
            if (survivor != null && survivor.Uri == null)
                survivor.Uri = _frame.Source;
        }

        public void GoBack()
        {
            // With empty history this does nothing.
            if (_pageHistory.Count == 0)
                return;

            var uri = _pageHistory.Pop();

            if (_frame.Dispatcher.CheckAccess())
            {
                GoBackSynchronous(uri);
            }
            else
            {
                _frame.Dispatcher.BeginInvoke(new Action(() => GoBackSynchronous(uri)));
            }
        }

        private void GoBackSynchronous(Uri uri)
        {
            Page page;
            if (_pool.TryGetPage(uri, out page))
            {
                var survivor = page as INeedSurvive;
                if (survivor != null)
                {
                    survivor.Restore();
                    // Navigating to the page object reuses the pooled instance along with its
                    // state.
                    _frame.Navigate(page);
                    ClearHistory();
                    return;
                }
            }

            _frame.Navigate(uri);
            ClearHistory();
        }

        /// <summary>
        /// Removing every journal entry keeps the frame's own back stack empty, so only
        /// _pageHistory decides where back goes.
        /// </summary>
        private void ClearHistory()
        {
            while (_frame.CanGoBack)
                _frame.RemoveBackEntry();
        }
    }
}
