using System.Collections.Generic;
using System.Windows;

namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    /// <summary>
    /// View interface for the <see cref="PartIdsToNamesConverter"/>.
    /// </summary>
    internal interface IPartNamesView
    {
        IEnumerable<int> PartIds { get; }

        /// <summary>
        /// Takes all names as a single string, not one per id.
        /// </summary>
        void SetPartNames(string partNames);
    }
}
