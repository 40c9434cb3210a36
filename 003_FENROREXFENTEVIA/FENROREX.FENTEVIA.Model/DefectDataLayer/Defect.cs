/*
 * Pairs a catalogue defect record with one of its texts. Ids, process, parts and classification
 * come from the record; the name and section texts come from the chosen text. The private
 * constructor leaves the static factories as the only way to build one, and they give null rather
 * than a defect without text.
 */
using System.Collections.Generic;
using System.Linq;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.DefectDataLayer
{
    /// <summary>
    /// A catalogue defect with its texts in one language.
    /// </summary>
    internal class Defect : ICombinedDefect
    {
        private readonly CatalogueDefect _record;
        private readonly CatalogueDefectText _text;

        private Defect(CatalogueDefect record, CatalogueDefectText text)
        {
            _record = record;
            _text = text;
        }

        public int Id => _record.Id;
        public int UniId => _record.UniId;
        public int Lcid => _text.Lcid;
        public int ProcessId => _record.ProcessId;
        public IEnumerable<int> PartIds => _record.PartIds;
        public int Classification => _record.Classification;
        public string Name => _text.Name;
        public string Description => _text.Description;
        public string Detection => _text.Detection;
        public string Effect => _text.Effect;
        public string Cause => _text.Cause;
        public string Prevention => _text.Prevention;
        public string CustomerName => _text.CustomerName;
        public string DefectNumber => _text.DefectNumber;
        public IEnumerable<string> Tags => _text.Tags;

        /// <summary>The defect in the language, or null when it has no text in it.</summary>
        public static Defect In(CatalogueDefect record, int lcid)
        {
            // If the list holds several texts with this lcid, the first one wins.
            var text = record.Texts.FirstOrDefault(t => t.Lcid == lcid);
            return text == null ? null : new Defect(record, text);
        }

        /// <summary>The defect in every language it has a text in.</summary>
        public static IEnumerable<Defect> InAllLanguages(CatalogueDefect record)
        {
            // Deferred: the wrappers are built again on each enumeration.
            return record.Texts.Select(t => new Defect(record, t));
        }

        public static Defect Find(Catalogue catalogue, int id, int lcid)
        {
            // Searches by Id, the line's record, not by UniId. Returns null when the id is unknown
            // or when that defect has no text in lcid.
            var record = catalogue.Defects.FirstOrDefault(d => d.Id == id);
            return record == null ? null : In(record, lcid);
        }
    }
}
