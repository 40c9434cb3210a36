/*
 * Keeps one search element per defect and language, rebuilt from each catalogue value; the
 * elements it replaces are dropped, which completes their FieldUpdated. Its state is the query
 * words, the part ids and the lcid. A new query re-scores every element, while a filter change
 * only re-filters; both publish a new list to Searchables. Every change runs under _gate, so a
 * reload cannot interleave with a search or a filter change, and Publish always runs inside that
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.SearchEngine
{
    /// <summary>
    /// Keeps an element for every defect and language of the catalogue and lists those that pass
    /// the part and language filters and match the query.
    /// </summary>
    public class SearchEngineModel : ISearchEngineModel
    {
        /// <summary>
        /// Guards _elements, _words, _partIds and _lcid, which the catalogue subscription and the
        /// public methods all change.
        /// </summary>
        private readonly object _gate = new object();
        private readonly ReactivePropertySlim<IReadOnlyList<ISearchableElement>> _searchables =
            new ReactivePropertySlim<IReadOnlyList<ISearchableElement>>(new ISearchableElement[0]);
        private List<SearchableElement> _elements = new List<SearchableElement>();
        private string[] _words = new string[0];
        private int[] _partIds = new int[0];
        /// <summary>
        /// -1 means no language filter.
        /// </summary>
        private int _lcid = -1;

        public SearchEngineModel(CatalogueStore store)
        {
            store.Catalogue.Subscribe(catalogue =>
            {
                lock (_gate)
                {
                    _elements.ForEach(e => e.Drop());
                    // Each defect is expanded into one element per value that
                    // Defect.InAllLanguages yields for it.
                    _elements = catalogue.Defects.SelectMany(Defect.InAllLanguages).Select(d => new SearchableElement(d)).ToList();
                    // The new elements are scored with the current words, so the query still
                    // applies after a reload.
                    _elements.ForEach(e => e.Score(_words));
                    Publish();
                }
            });
        }

        public IReadOnlyReactiveProperty<IReadOnlyList<ISearchableElement>> Searchables => _searchables;

        public void PerformSearch(string query)
        {
            lock (_gate)
            {
                // A null separator array splits on whitespace, and RemoveEmptyEntries keeps every
                // word non-empty, which the search loop in Split needs. Example: "  cap  crack "
                // gives ["cap","crack"]; a null query gives no words and keeps all elements.
                _words = query?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
                _elements.ForEach(e => e.Score(_words));
                Publish();
            }
        }

        public void SetPartFilter(int[] partIds)
        {
            lock (_gate)
            {
                // Null is taken as an empty filter, which keeps every element.
                _partIds = partIds ?? new int[0];
                Publish();
            }
        }

        public void SetLanguageFilter(int lcid)
        {
            lock (_gate)
            {
                _lcid = lcid;
                Publish();
            }
        }

        private void Publish()
        {
            // The three filters run in order. With no words, every element passes whatever its
            // score. Equal scores are ordered by Name. Each call publishes a new list.
            _searchables.Value = _elements
                .Where(e => _lcid == -1 || e.Defect.Lcid == _lcid)
                .Where(e => _partIds.Length == 0 || e.Defect.PartIds.Intersect(_partIds).Any())
                .Where(e => _words.Length == 0 || e.SearchScore > 0)
                .OrderByDescending(e => e.SearchScore)
                .ThenBy(e => e.Defect.Name)
                .ToList();
        }

        private class SearchableElement : ISearchableElement
        {
            private readonly Subject<Unit> _fieldUpdated = new Subject<Unit>();
            private readonly Defect _defect;

            public SearchableElement(Defect defect)
            {
                _defect = defect;
                // With no words, every field is one unscored part and the score is 0.
                SetFields(new string[0]);
            }

            public ICombinedDefect Defect => _defect;
            public IObservable<Unit> FieldUpdated => _fieldUpdated;
            public double SearchScore { get; private set; }
            public IReadOnlyList<SearchableFieldPart> StandardName { get; private set; }
            public IReadOnlyList<SearchableFieldPart> DefectNumber { get; private set; }
            public IReadOnlyList<SearchableFieldPart> CustomerName { get; private set; }
            public IReadOnlyList<SearchableFieldPart> UniId { get; private set; }
            public IReadOnlyList<SearchableFieldPart> Tags { get; private set; }

            /// <summary>An element that neither matched before nor matches now stays as it is.</summary>
            public void Score(string[] words)
            {
                // The old score is read before SetFields overwrites it.
                var hadMatch = SearchScore > 0;
                SetFields(words);
                if (hadMatch || SearchScore > 0)
                {
                    _fieldUpdated.OnNext(Unit.Default);
                }
            }

            /// <summary>
            /// Subscribers of a dropped element get OnCompleted and are told nothing more.
            /// </summary>
            public void Drop() => _fieldUpdated.OnCompleted();

            /// <summary>The score adds up, per field, the share of its text that the words match.</summary>
            private void SetFields(string[] words)
            {
                // Each field adds between 0 and 1, so the score lies between 0 and 5. Example: the
                // word "cap" against the name "Cap crack" adds 3/9 ≈ 0.33, and a field without a
                // match adds 0.
                double score = 0;
                StandardName = Split(_defect.Name, words, ref score);
                DefectNumber = Split(_defect.DefectNumber, words, ref score);
                CustomerName = Split(_defect.CustomerName, words, ref score);
                UniId = Split(_defect.UniId.ToString(), words, ref score);
                Tags = Split(string.Join(", ", _defect.Tags), words, ref score);
                SearchScore = score;
            }

            /// <summary>
            /// Cuts the text into runs that every occurrence of a word (case aside) covers or not;
            /// the runs joined give the text back.
            /// </summary>
            private static IReadOnlyList<SearchableFieldPart> Split(string text, string[] words, ref double score)
            {
                var parts = new List<SearchableFieldPart>();
                // Null or empty text gives no parts and adds nothing to the score, which also
                // avoids dividing by a length of zero.
                if (string.IsNullOrEmpty(text))
                {
                    return parts;
                }

                // One flag per character of the text, set when any occurrence of any word covers
                // that character.
                var matched = new bool[text.Length];
                foreach (var word in words)
                {
                    // Searching again from i + 1 also finds overlapping occurrences: "aa" in "aaa"
                    // is found at 0 and at 1, so all three characters are marked.
                    for (var i = text.IndexOf(word, StringComparison.OrdinalIgnoreCase); i >= 0; i = text.IndexOf(word, i + 1, StringComparison.OrdinalIgnoreCase))
                    {
                        for (var j = i; j < i + word.Length; j++)
                        {
                            matched[j] = true;
                        }
                    }
                }

                // Groups neighbouring characters with the same flag into runs. Example: "Cap
                // crack" with the word "cr" gives "Cap " unscored, "cr" scored and "ack" unscored.
                var start = 0;
                for (var i = 1; i <= text.Length; i++)
                {
                    // At i == text.Length the last run is added; the short-circuit keeps
                    // matched[i] from being read past the end.
                    if (i == text.Length || matched[i] != matched[start])
                    {
                        parts.Add(new SearchableFieldPart(text.Substring(start, i - start), matched[start]));
                        start = i;
                    }
                }

                // Adds the share of matched characters; in the example above, 2 of 9.
                score += (double)matched.Count(m => m) / text.Length;
                return parts;
            }
        }
    }
}
