/*
 * Multi-binding converter that reports whether the bound values, read as integers, are not all
 * equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Data;

namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    public class IntNumbersNotEqualConverter : IMultiValueConverter
    {
        /// <summary>
        /// Nulls, unparseable strings and values of other types are dropped, and fewer than two
        /// integers left gives false. Example: [3, "3", null] gives [3, 3] and false, while [3,
        /// "4"] gives true.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var elements = ConvertToInt(values).ToArray();
            if (elements.Length < 2)
            {
                return false;
            }

            var first = elements[0];
            return elements.Any(v => v != first);
        }

        private static IEnumerable<int> ConvertToInt(IEnumerable<object> values)
        {
            foreach (var val in values)
            {
                if (val == null)
                {
                    continue;
                }

                if (val is int v)
                {
                    yield return v;
                    continue;
                }

                if (!(val is string str))
                {
                    continue;
                }

                if (int.TryParse(str, out var num))
                {
                    yield return num;
                }
            }
        }

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
