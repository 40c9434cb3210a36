// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): small helpers.
using System;

namespace FENROREX.Toolkit.Wpf
{
    public static class Extensions
    {
        /// <summary>Runs the action on the target.</summary>
        public static void Apply<T>(this T target, Action<T> action)
        {
            action(target);
        }
    }
}
