/*
 * A display model for one search result. It wraps a searchable element and turns its scored field
 * parts into lists of styled text pieces (header, id and tags), plus derived strings such as the
 * first letter and the first line of the description. The constructor builds the part-names text,
 * runs every update step once, and then reruns them on each FieldUpdated notification. Each step
 * compares against a cached value or hash and only rebuilds and notifies when that differs. The
 * lists are reused and cleared in place, so the notification is what makes bindings re-read them.
 * Selection and visibility are pushed in from outside.
 */
namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Data;
    using FENROREX.FENTEVIA.Model.Domain.Interfaces;
    using FENROREX.FENTEVIA.Model.SearchEngine;
    using FENROREX.Toolkit;

    public class SearchElementView : INotifyPropertyChanged, IPartNamesView
    {
        private readonly ISearchableElement _searchable;
        private int _lastDefectUniIdHash;
        private int _lastTagsHash;
        private int _lastDefectNumberHash;
        private int _lastStandardNameHash;
        private int _lastCustomerNameHash;
        private double _lastSearchScore;

        public IList<SearchableFieldPartString> DefectHeader { get; } = new List<SearchableFieldPartString>();

        /// <summary>
        /// The initial capacity of 5 only presizes the list. It holds the "id " prefix followed by
        /// the id parts.
        /// </summary>
        public IList<SearchableFieldPartString> DefectId { get; } = new List<SearchableFieldPartString>(5);

        public IList<SearchableFieldPartString> Tags { get; } = new List<SearchableFieldPartString>();

        public SearchElementView(ISearchableElement searchable, IMultiValueConverter converter, FlowDirection flowDir)
        {
            this.LangFlowDirection = flowDir;
            this.PartNameConverter = converter;
            this._searchable = searchable;
            // The converter must be assigned before this call, because CreateParts passes the part
            // ids through it. SetPartNames can later replace this initial text.
            this.Parts = this.CreateParts();
            this.UpdateValues();
            // The notification payload is ignored, and every update step reruns, each one deciding
            // for itself whether anything changed.
            searchable.FieldUpdated.Subscribe(_ =>
            {
                this.UpdateValues();
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICombinedDefect Defect => this._searchable.Defect;

        public int Id => this.Defect.Id;

        public string DefectName => this._searchable.Defect.Name;

        public string FirstLetter { get; private set; }

        public string FirstLineOfDescription { get; private set; }

        public bool IsSelected { get; set; }

        public bool IsVisible { get; set; }

        public FlowDirection LangFlowDirection { get; set; }

        /// <summary>
        /// An empty sequence is returned when either the defect or its part ids are null, so
        /// callers never enumerate null.
        /// </summary>
        public IEnumerable<int> PartIds => this._searchable.Defect?.PartIds ?? new int[0];

        public IMultiValueConverter PartNameConverter { get; set; }

        public string Parts { get; set; }

        public int SearchElementId { get; private set; }

        public double SearchScore => this._searchable.SearchScore;

        /// <summary>
        /// The sort keys are property names, so results are ordered by SearchScore highest first,
        /// and ties fall back to DefectName alphabetically.
        /// </summary>
        public static IEnumerable<SortDescription> GetSortRules()
        {
            yield return new SortDescription(nameof(SearchScore), ListSortDirection.Descending);
            yield return new SortDescription(nameof(DefectName), ListSortDirection.Ascending);
        }

        public void SetPartNames(string partNames)
        {
            // Right-to-left text pads the separators with U+2008 on both sides. Left-to-right uses
            // the same " / name / " form as CreateParts.
            var newPartsName = this.LangFlowDirection == FlowDirection.LeftToRight
                ? $" / {partNames} / "
                : $"\u2008 / {partNames} / \u2008";

            // An unchanged string returns early, so no redundant Parts notification is raised.
            if (string.Equals(newPartsName, this.Parts))
            {
                return;
            }

            this.Parts = newPartsName;
            this.OnPropertyChanged(nameof(this.Parts));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string CreateParts()
        {
            return $" / {this.GetPartNames()} / ";
        }

        /// <summary>
        /// This packs the unique id and the language into one number; for example, UniId 42 with
        /// Lcid 7 gives 42*1000+7 = 42007.
        /// </summary>
        private int CreateSearchableId()
        {
            var uniId = this.Defect.UniId;
            var defectLcid = this.Defect.Lcid;

            return (uniId * 1000) + defectLcid;
        }

        private string GetPartNames()
        {
            // Null part ids are passed as an empty array rather than null. If no converter is set,
            // the result is null, which CreateParts renders as " /  / ".
            if (this._searchable.Defect.PartIds == null)
            {
                return (string)this.PartNameConverter?.Convert(new object[0], null, this, null);
            }
            else
            {
                return (string)this.PartNameConverter?.Convert(this._searchable.Defect.PartIds.Cast<object>().ToArray(), null, this, null);
            }
        }

        private void UpdateValues()
        {
            this.UpdateFirstLetter();
            this.UpdateDefectHeader();
            this.UpdateDefectId();
            this.UpdateFirstLineDescription();
            this.UpdateTags();
            this.UpdateSearchElementId();
            this.UpdateSearchScore();
        }

        private void UpdateFirstLetter()
        {
            // The defect name must be non-empty, since Substring(0, 1) throws on an empty string.
            var firstLetter = this._searchable.Defect.Name.Substring(0, 1).ToUpperInvariant();
            if (string.Equals(firstLetter, this.FirstLetter))
            {
                return;
            }

            this.FirstLetter = firstLetter;
            this.OnPropertyChanged(nameof(this.FirstLetter));
        }

        private void UpdateDefectHeader()
        {
            // The three hashes are taken from the part sequences, not from the defect's plain
            // strings. A change in any one of them rebuilds the whole header.
            var defectNumberHash = this._searchable.DefectNumber.GetHashCode();
            var standardNameHash = this._searchable.StandardName.GetHashCode();
            var customerNameHash = this._searchable.CustomerName.GetHashCode();

            if (standardNameHash == this._lastStandardNameHash &&
                customerNameHash == this._lastCustomerNameHash &&
                defectNumberHash == this._lastDefectNumberHash)
            {
                return;
            }

            this._lastDefectNumberHash = defectNumberHash;
            this._lastStandardNameHash = standardNameHash;
            this._lastCustomerNameHash = customerNameHash;

            this.DefectHeader.Clear();

            this.ConstructDefectHeader();

            this.OnPropertyChanged(nameof(this.DefectHeader));
        }

        private void ConstructDefectHeader()
        {
            // Standard-name parts always come first. Parts marked as scored get the DefectTagFound
            // style in place of their field's normal style.
            this.DefectHeader.AddRange(
                this._searchable.StandardName.Select(
                    namePart => new SearchableFieldPartString() { Value = namePart.Value, Style = namePart.IsScored ? StyleEnum.DefectTagFound : StyleEnum.DefectStandardName }));

            // These emptiness checks read the defect's plain strings, while the appended pieces
            // come from the searchable's part sequences.
            if (string.IsNullOrWhiteSpace(this.Defect.CustomerName) && string.IsNullOrWhiteSpace(this.Defect.DefectNumber))
            {
                return;
            }

            // In right-to-left layout, a right-to-left mark follows the divider so the next
            // segment keeps that direction.
            var divider = this.LangFlowDirection == FlowDirection.LeftToRight ? " / " : " / \u200F";
            this.DefectHeader.Add(new SearchableFieldPartString() { Value = divider, Style = StyleEnum.DefectStandardName });

            this.DefectHeader.AddRange(
                this._searchable.DefectNumber.Select(
                    numPart => new SearchableFieldPartString() { Value = numPart.Value, Style = numPart.IsScored ? StyleEnum.DefectTagFound : StyleEnum.DefectStandardNumber }));

            // The " - " separator appears only when both the number and the customer name are
            // present. For example, a standard name "Crack" with number "12" and no customer gives
            // "Crack", " / ", "12".
            if (string.IsNullOrWhiteSpace(this.Defect.DefectNumber) == false && string.IsNullOrWhiteSpace(this.Defect.CustomerName) == false)
            {
                var displayDelim = this.LangFlowDirection == FlowDirection.LeftToRight ? " - " : " - \u200F";
                this.DefectHeader.Add(new SearchableFieldPartString() { Value = displayDelim, Style = StyleEnum.DefectCustomerName });
            }

            this.DefectHeader.AddRange(
                this._searchable.CustomerName.Select(
                    namePart => new SearchableFieldPartString() { Value = namePart.Value, Style = namePart.IsScored ? StyleEnum.DefectTagFound : StyleEnum.DefectCustomerName }));
        }

        private void UpdateDefectId()
        {
            var id = this._searchable.UniId.GetHashCode();
            if (this._lastDefectUniIdHash == id)
            {
                return;
            }

            this._lastDefectUniIdHash = id;
            this.DefectId.Clear();

            // The literal "id " prefix is re-added on every rebuild, because the list was just
            // cleared.
            this.DefectId.Add(new SearchableFieldPartString() { Style = StyleEnum.DefectTags, Value = "id " });
            this.DefectId.AddRange(
                this._searchable.UniId.Select(
                    idPart => new SearchableFieldPartString() { Value = idPart.Value, Style = idPart.IsScored ? StyleEnum.DefectTagFound : StyleEnum.DefectUniqueNumber }));

            this.OnPropertyChanged(nameof(this.DefectId));
        }

        private void UpdateFirstLineDescription()
        {
            // Only text up to the first '\n' is kept. A null description becomes an empty string.
            var firstLine = this.Defect.Description?.Split('\n').FirstOrDefault() ?? string.Empty;
            if (string.Equals(firstLine, this.FirstLineOfDescription))
            {
                return;
            }

            this.FirstLineOfDescription = firstLine;
            this.OnPropertyChanged(nameof(this.FirstLineOfDescription));
        }

        private void UpdateTags()
        {
            var tagHash = this._searchable.Tags.GetHashCode();
            if (this._lastTagsHash == tagHash)
            {
                return;
            }

            this._lastTagsHash = tagHash;
            this.Tags.Clear();

            this.Tags.AddRange(
                this._searchable.Tags.Select(
                    tagsPart => new SearchableFieldPartString() { Value = tagsPart.Value, Style = tagsPart.IsScored ? StyleEnum.DefectTags : StyleEnum.DefectCustomerName }));

            this.OnPropertyChanged(nameof(this.Tags));
        }

        private void UpdateSearchElementId()
        {
            var searchId = this.CreateSearchableId();
            if (searchId == this.SearchElementId)
            {
                return;
            }

            this.SearchElementId = searchId;
            this.OnPropertyChanged(nameof(this.SearchElementId));
        }

        private void UpdateSearchScore()
        {
            // Score changes smaller than 1e-9 raise no notification. SearchScore itself always
            // reads the live value, so this cache only gates the event.
            const double floatingPrecision = 1e-9;

            if (Math.Abs(this._lastSearchScore - this._searchable.SearchScore) < floatingPrecision)
            {
                return;
            }

            this._lastSearchScore = this._searchable.SearchScore;
            this.OnPropertyChanged(nameof(this.SearchScore));
        }

        internal void SetSelected(bool state)
        {
            // Repeated calls with the same state raise nothing, unlike SetVisible, which notifies
            // on every call.
            if (state == this.IsSelected)
            {
                return;
            }

            this.IsSelected = state;
            this.OnPropertyChanged(nameof(this.IsSelected));
        }

        internal void SetVisible(bool state)
        {
            this.IsVisible = state;
            this.OnPropertyChanged(nameof(this.IsVisible));
        }
    }
}
