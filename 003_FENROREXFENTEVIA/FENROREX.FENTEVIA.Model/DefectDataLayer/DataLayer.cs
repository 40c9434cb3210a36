/*
 * Answers defect, fix-it and image queries from the catalogue the store currently holds, wrapping
 * catalogue defects as Defect objects in one language. The snapshot methods read Catalogue.Value
 * once. The observable ones select over the Catalogue property, so they answer again after each
 * reload.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using FantasyNet;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.DefectDataLayer.Defects;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.Toolkit.Rx;

namespace FENROREX.FENTEVIA.Model.DefectDataLayer
{
    /// <summary>
    /// Reads defects, fix-it steps and image files from the catalogue of the store.
    /// </summary>
    public class DataLayer : IDataLayer, IDefectImageFiles, IDefectRatingProvider
    {
        private readonly CatalogueStore _store;
        /// <summary>
        /// Keyed by (defectId, lcid), so each pair gets one shared collection.
        /// </summary>
        private readonly ConcurrentDictionary<(int, int), IReadOnlyReactiveCollection<IFixItStep>> _steps =
            new ConcurrentDictionary<(int, int), IReadOnlyReactiveCollection<IFixItStep>>();

        public DataLayer(CatalogueStore store)
        {
            _store = store;
        }

        public IEnumerable<IDefect> GetDefects(int processId, int lcid)
        {
            // ToList materializes the result, so it keeps the catalogue as it was at this call;
            // defects with no text in lcid are dropped.
            return _store.Catalogue.Value.Defects
                .Where(d => d.ProcessId == processId)
                .Select(d => Defect.In(d, lcid))
                .Where(d => d != null)
                .ToList();
        }

        public IObservable<IDefect> GetDefect(int defectId, int lcid)
        {
            // Re-evaluated for each catalogue the store emits; a catalogue that lacks the defect
            // or its text emits nothing.
            return _store.Catalogue
                .Select(c => Defect.Find(c, defectId, lcid))
                .Where(d => d != null);
        }

        public IObservable<IDefect> TranslateDefect(IDefect defect, int lcid)
        {
            return Observable.Return(Defect.Find(_store.Catalogue.Value, defect.Id, lcid) ?? defect);
        }

        /// <summary>One collection per defect and language, kept for every later call.</summary>
        public IReadOnlyReactiveCollection<IFixItStep> GetFixItSteps(int defectId, int lcid)
        {
            return _steps.GetOrAdd((defectId, lcid), _ => new FollowingReactiveCollection<IFixItStep>(
                _store.Catalogue.Select(c => c.FixItSteps
                    .Where(s => s.DefectId == defectId && s.Lcid == lcid)
                    .OrderBy(s => s.StepOrder))));
        }

        public IOption<string> GetIconFile(int processId, int defectUniId, int[] partIds)
        {
            // Here the parameters are processId then defectUniId, the reverse of GetImageFiles;
            // GetImages takes uniId first.
            return (GetImages(defectUniId, processId, partIds).FirstOrDefault(i => i.IsIcon)?.Name)
                .Some()
                .Map(name => _store.GetPath(Path.Combine("images", name)));
        }

        public IEnumerable<string> GetImageFiles(int defectUniId, int processId, int[] partIds)
        {
            return GetImages(defectUniId, processId, partIds)
                .Select(i => _store.GetPath(Path.Combine("images", i.Name)))
                .ToList();
        }

        private IEnumerable<CatalogueImage> GetImages(int defectUniId, int processId, int[] partIds)
        {
            // Matches by UniId and process, not by Id, and takes the first such defect. Its images
            // are then filtered to the given parts: parts [3] keeps an image of part 3 and skips
            // one of part 5.
            var defect = _store.Catalogue.Value.Defects.FirstOrDefault(d => d.UniId == defectUniId && d.ProcessId == processId);
            return defect?.Images.Where(i => partIds.Contains(i.PartId)) ?? Enumerable.Empty<CatalogueImage>();
        }
    }
}
