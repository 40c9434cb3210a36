using System.Collections.Generic;

namespace FENROREX.FENTEVIA.Model.Domain.Interfaces
{
    /// <summary>
    /// One defect of the line in one content language: the texts the defect page shows.
    /// </summary>
    public interface IDefect
    {
        int Id { get; }

        /// <summary>The standard defect it stands for; the same in every language.</summary>
        int UniId { get; }

        int Lcid { get; }

        int ProcessId { get; }

        IEnumerable<int> PartIds { get; }

        /// <summary>0 Undefined, 1 Critical, 2 Major, 3 Minor.</summary>
        int Classification { get; }

        string Name { get; }

        string Description { get; }

        string Detection { get; }

        string Effect { get; }

        string Cause { get; }

        string Prevention { get; }
    }

    /// <summary>
    /// The standard defect together with the line's own number and name for it.
    /// </summary>
    public interface ICombinedDefect : IDefect
    {
        string CustomerName { get; }

        string DefectNumber { get; }
    }
}
