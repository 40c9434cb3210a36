using System.Collections.Generic;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.SearchEngine
{
    /// <summary>
    /// Searches the catalogue's defects, one element per defect and language.
    /// </summary>
    public interface ISearchEngineModel
    {
        /// <summary>
        /// The elements that pass the filters and match the query, best score first, then by name;
        /// replaced on every search, filter change and reload.
        /// </summary>
        IReadOnlyReactiveProperty<IReadOnlyList<ISearchableElement>> Searchables { get; }

        /// <summary>Scores every element by the words of the query; an empty query keeps them all.</summary>
        void PerformSearch(string query);

        /// <summary>Keeps the elements that show one of the parts; no part keeps all.</summary>
        void SetPartFilter(int[] partIds);

        /// <summary>Keeps the elements in the language; -1 keeps all.</summary>
        void SetLanguageFilter(int lcid);
    }
}
