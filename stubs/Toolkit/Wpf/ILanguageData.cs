// Stand-in for the maker's toolkit (FENROREX.Toolkit): a language, in the namespace the callers import.
namespace FENROREX.Toolkit.Wpf.Localization
{
    /// <summary>A language: its LCID, names and writing direction.</summary>
    public interface ILanguageData
    {
        int Lcid { get; }

        string Name { get; }

        string ShortName { get; }

        bool IsRightToLeftOriented { get; }
    }
}
