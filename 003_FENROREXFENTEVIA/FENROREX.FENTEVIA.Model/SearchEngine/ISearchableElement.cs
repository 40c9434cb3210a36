using System;
using System.Collections.Generic;
using System.Reactive;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.SearchEngine
{
    /// <summary>
    /// One defect in one language as the search shows it: each field is its text cut into the parts
    /// that match the query and those that do not; a search publishes new field lists.
    /// </summary>
    public interface ISearchableElement
    {
        ICombinedDefect Defect { get; }

        /// <summary>Fires when a search changes the fields or the score; completes when a reload drops the element.</summary>
        IObservable<Unit> FieldUpdated { get; }

        /// <summary>0 when nothing matches; higher is a better match.</summary>
        double SearchScore { get; }

        IReadOnlyList<SearchableFieldPart> StandardName { get; }

        IReadOnlyList<SearchableFieldPart> DefectNumber { get; }

        IReadOnlyList<SearchableFieldPart> CustomerName { get; }

        IReadOnlyList<SearchableFieldPart> UniId { get; }

        IReadOnlyList<SearchableFieldPart> Tags { get; }
    }

    /// <summary>A piece of a field's text; IsScored when it matches the query.</summary>
    public class SearchableFieldPart
    {
        public SearchableFieldPart(string value, bool isScored)
        {
            Value = value;
            IsScored = isScored;
        }

        public string Value { get; }

        public bool IsScored { get; }
    }
}
