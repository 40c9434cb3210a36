// Stand-in for the maker's toolkit (FENROREX.Toolkit): math helpers.
namespace FENROREX.Toolkit.MathTools
{
    public static class MathHelper
    {
        /// <summary>Linear interpolation: <paramref name="t"/> 0 gives from, 1 gives to.</summary>
        public static double Lerp(double from, double to, double t) => from + (to - from) * t;
    }
}
