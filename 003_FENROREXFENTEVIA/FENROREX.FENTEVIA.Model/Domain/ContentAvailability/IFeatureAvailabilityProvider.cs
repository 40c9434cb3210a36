using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.Domain.ContentAvailability
{
    /// <summary>
    /// Which parts of the program have content to show.
    /// </summary>
    public interface IFeatureAvailabilityProvider
    {
        IDefectMainPageFeaturesModel DefectMainPageFeaturesModel { get; }
    }

    public interface IDefectMainPageFeaturesModel
    {
        IDefectMainPagePermission GetDefectDataAvailability(IDefect defect);
    }

    /// <summary>
    /// The sections of a defect's page, each true when the defect has that section.
    /// </summary>
    public interface IDefectMainPagePermission
    {
        bool IsFixitAvailable { get; }
        bool IsSopAvailable { get; }
        bool IsDescriptionAvailable { get; }
        bool IsDetectionAvailable { get; }
        bool IsEffectAvailable { get; }
        bool IsCauseAvailable { get; }
        bool IsPreventionAvailable { get; }
        bool IsImagesAvailable { get; }
        bool IsAnimationAvailable { get; }
    }
}
