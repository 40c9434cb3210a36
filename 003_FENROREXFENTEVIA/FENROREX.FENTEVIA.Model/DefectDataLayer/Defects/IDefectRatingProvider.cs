namespace FENROREX.FENTEVIA.Model.DefectDataLayer.Defects
{
    /// <summary>
    /// How often the line meets a defect, shown where the plan's top-defects feature is on.
    /// </summary>
    public interface IDefectRatingProvider
    {
        int GetRating(int defectId);
    }
}
