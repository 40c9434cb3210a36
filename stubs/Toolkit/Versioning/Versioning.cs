// Stand-in for the maker's toolkit (FENROREX.Toolkit): the program's version.
using System.Linq;

namespace FENROREX.Toolkit.Versioning
{
    public interface IVersion
    {
        /// <summary>The first <paramref name="parts"/> dot-separated parts of the version.</summary>
        string GetAsString(int parts);
    }

    public interface IVersionProvider
    {
        IVersion GetVersion();

        string GetVersionAsString();
    }

    /// <summary>A version written as dot-separated parts, e.g. "4.2.1.9.134".</summary>
    public class VersionImplementation : IVersion
    {
        private readonly string[] _parts;

        public VersionImplementation(string version)
        {
            _parts = version.Split('.');
        }

        public string GetAsString(int parts) => string.Join(".", _parts.Take(parts));
    }
}
