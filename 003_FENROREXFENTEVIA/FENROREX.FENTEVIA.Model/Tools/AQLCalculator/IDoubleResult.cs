namespace FENROREX.FENTEVIA.Model.Tools.AQLCalculator
{
    /// <summary>
    /// A double sampling plan: the first sample (code letter, size, major and minor Ac/Re), then
    /// the second (code letter, cumulative size, major and minor Ac/Re on the cumulative count).
    /// </summary>
    public interface IDoubleResult
    {
        void Deconstruct(out string codeLetter, out string sampleSize,
            out string majorAcceptance, out string majorRejection,
            out string minorAcceptance, out string minorRejection,
            out string secondCodeLetter, out string cumulativeSize,
            out string secondMajorAcceptance, out string secondMajorRejection,
            out string secondMinorAcceptance, out string secondMinorRejection);
    }
}
