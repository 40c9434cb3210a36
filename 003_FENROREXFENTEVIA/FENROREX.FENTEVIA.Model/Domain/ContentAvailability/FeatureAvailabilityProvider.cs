/*
 * Decides which sections of a defect's page to offer. Each call builds a new set of flags from the
 * catalogue the store holds at that moment, and DefectMainPageFeaturesModel hands out this same
 * object.
 */
using System.Linq;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.Domain.ContentAvailability
{
    /// <summary>
    /// Tells from the catalogue which sections a defect has in its language.
    /// </summary>
    public class FeatureAvailabilityProvider : IFeatureAvailabilityProvider, IDefectMainPageFeaturesModel
    {
        private readonly CatalogueStore _store;

        public FeatureAvailabilityProvider(CatalogueStore store)
        {
            _store = store;
        }

        public IDefectMainPageFeaturesModel DefectMainPageFeaturesModel => this;

        public IDefectMainPagePermission GetDefectDataAvailability(IDefect defect)
        {
            var catalogue = _store.Catalogue.Value;
            // Matched by Id; when no record is found, images and animation both come out false.
            var record = catalogue.Defects.FirstOrDefault(d => d.Id == defect.Id);
            // Fix-it needs a step for this defect in the defect's language. SOP only needs a
            // message for its classification in that language: a classification-2 defect in lcid
            // 1031 shows SOP if any such message exists. Text sections need non-whitespace
            // content, and images need at least one image of any part.
            return new Permission
            {
                IsFixitAvailable = catalogue.FixItSteps.Any(s => s.DefectId == defect.Id && s.Lcid == defect.Lcid),
                IsSopAvailable = catalogue.SopMessages.Any(m => m.Classification == defect.Classification && m.Lcid == defect.Lcid),
                IsDescriptionAvailable = !string.IsNullOrWhiteSpace(defect.Description),
                IsDetectionAvailable = !string.IsNullOrWhiteSpace(defect.Detection),
                IsEffectAvailable = !string.IsNullOrWhiteSpace(defect.Effect),
                IsCauseAvailable = !string.IsNullOrWhiteSpace(defect.Cause),
                IsPreventionAvailable = !string.IsNullOrWhiteSpace(defect.Prevention),
                IsImagesAvailable = record?.Images.Count > 0,
                IsAnimationAvailable = !string.IsNullOrEmpty(record?.Animation)
            };
        }

        private class Permission : IDefectMainPagePermission
        {
            public bool IsFixitAvailable { get; set; }
            public bool IsSopAvailable { get; set; }
            public bool IsDescriptionAvailable { get; set; }
            public bool IsDetectionAvailable { get; set; }
            public bool IsEffectAvailable { get; set; }
            public bool IsCauseAvailable { get; set; }
            public bool IsPreventionAvailable { get; set; }
            public bool IsImagesAvailable { get; set; }
            public bool IsAnimationAvailable { get; set; }
        }
    }
}
