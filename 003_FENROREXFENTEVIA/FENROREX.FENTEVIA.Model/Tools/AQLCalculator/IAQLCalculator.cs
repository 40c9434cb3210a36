namespace FENROREX.FENTEVIA.Model.Tools.AQLCalculator
{
    /// <summary>
    /// Sampling plans for normal inspection (ISO 2859-1) for one lot and two defect classes.
    /// </summary>
    public interface IAQLCalculator
    {
        /// <summary>
        /// False for a lot size below 2, an inspection level other than S-1..S-4, I, II, III or an
        /// AQL that is not a column of the tables.
        /// </summary>
        bool ParametersAreValid(string inspectionLevel, double majorAql, double minorAql, int lotSize);

        /// <summary>
        /// The single and the double sampling plan for the major and the minor AQL.
        /// </summary>
        (ISingleResult single, IDoubleResult @double) Calculate(string inspectionLevel, double majorAql, double minorAql, int lotSize);
    }
}
