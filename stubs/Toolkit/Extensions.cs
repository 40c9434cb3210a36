// Stand-in for the maker's toolkit (FENROREX.Toolkit): string and collection helpers.
using System.Collections.Generic;

namespace FENROREX.Toolkit
{
    public static class Extensions
    {
        public static bool IsNotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>Adds the items one by one, in order.</summary>
        public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                target.Add(item);
            }
        }
    }
}
