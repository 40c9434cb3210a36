/*
 * Keeps page instances for each URI, with each URI holding a stack so the most recently stored
 * page is handed back first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public class StoredPagesPool : IEnumerable<Page>
    {
        private readonly Dictionary<Uri, Stack<Page>> _storedPages = new Dictionary<Uri, Stack<Page>>();

        public void Put(Uri key, Page page)
        {
            if (!_storedPages.ContainsKey(key))
            {
                _storedPages.Add(key, new Stack<Page>());
            }
            _storedPages[key].Push(page);
        }

        public bool TryGetPage(Uri key, out Page page)
        {
            page = null;
            Stack<Page> uriPageStack;
            if (_storedPages.TryGetValue(key, out uriPageStack))
            {
                if (uriPageStack.Count > 0)
                {
                    // Taking a page removes it from the pool; a missing key or an empty stack
                    // returns false with the page left null.
                    page = uriPageStack.Pop();
                }
            }
            return page != null;
        }

        public IEnumerator<Page> GetEnumerator()
        {
            // Enumeration lists every pooled page without removing any, starting from the top of
            // each stack.
            return _storedPages.Values.SelectMany(stack => stack.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The stacks are emptied but their URI keys stay in the dictionary.
        /// </summary>
        public void Clear()
        {
            foreach (var stack in _storedPages.Values)
                stack.Clear();
        }
    }
}
