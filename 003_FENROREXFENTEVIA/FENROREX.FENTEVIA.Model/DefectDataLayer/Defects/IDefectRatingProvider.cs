namespace FENROREX.FENTEVIA.Model.DefectDataLayer.Defects
{
    /// <summary>
    /// How often the line meets a defect; the search page takes it but reads no member of it.
    /// </summary>
    public interface IDefectRatingProvider
    {
    }
}
