namespace FENROREX.FENTEVIA.Model.Tools.AQLCalculator
{
    /// <summary>
    /// A single sampling plan: code letter, sample size, then acceptance and rejection numbers of
    /// the major and of the minor class.
    /// </summary>
    public interface ISingleResult
    {
        void Deconstruct(out string codeLetter, out string sampleSize,
            out string majorAcceptance, out string majorRejection,
            out string minorAcceptance, out string minorRejection);
    }
}
