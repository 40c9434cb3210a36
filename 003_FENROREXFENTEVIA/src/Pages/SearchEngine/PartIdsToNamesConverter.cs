/*
 * Turns a set of part ids into a comma-separated list of localized part names, and weakly
 * remembers the views that asked so it can rename them when the language changes. Convert records
 * its parameter as a view, parses the bound values to ints and keeps those from 1 to 6 in
 * ascending order, falling back to all six names. OnLocalizationUpdated reruns that naming for
 * every view still alive.
 */
namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using FENROREX.Toolkit.Wpf.Localization;

    using MoreLinq;

    public class PartIdsToNamesConverter : IMultiValueConverter, ILocalizedObject, IEnumerable<ILocalizedString>
    {
        /// <summary>
        /// Views registered through Convert, held weakly so this converter does not keep them
        /// alive; dead entries are pruned on each Convert and each language update.
        /// </summary>
        private readonly List<WeakReference<IPartNamesView>> _objects = new List<WeakReference<IPartNamesView>>(100);

        #region interface implementation

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            AddObjectToList(parameter);
            // With no bound values or more than six, all six part names are returned.
            if (values.Length > 6 || values.Length == 0)
            {
                return ConvertToNames(AllParts);
            }

            return GetNames(values);
        }

        private void AddObjectToList(object observerForPartNames)
        {
            // A view is added only if it is not already present by reference, so a view bound
            // repeatedly is kept once.
            if (observerForPartNames is IPartNamesView view
                && _objects.FindIndex(wr => wr.TryGetTarget(out var current) && ReferenceEquals(current, view))
                < 0)
            {
                _objects.Add(new WeakReference<IPartNamesView>(view));
            }

            _objects.RemoveAll(wr => !wr.TryGetTarget(out var _));
        }

        private string ConvertToNames(IEnumerable<int> allParts) => string.Join(", ", allParts.Select(value => ConvertToName(value)));

        private string GetNames(object[] values)
        {
            // Sorting runs before filtering and duplicates stay: with default names, { "5", 2,
            // null } becomes 5, 2, 0, sorts to 0, 2, 5, filters to 2, 5 and gives "Part 2, Part
            // 5", while { 3, 3 } gives "Part 3, Part 3".
            var sortedParts =
                values.Select(value => ConvertToInt(value))
                    .OrderBy(value => value)
                    .Where(value => value > 0 && value <= 6)
                    .ToArray();

            if (sortedParts.Length == 0 || sortedParts.Length > 6)
            {
                sortedParts = AllParts;
            }

            return ConvertToNames(sortedParts);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        private static readonly int[] AllParts = { 1, 2, 3, 4, 5, 6 };

        #region partnames for header
        private static readonly ILocalizedString[] Parts =
            {
                new LocalizedString { StringId = 9750, Value = "Part 1" },
                new LocalizedString { StringId = 9751, Value = "Part 2" },
                new LocalizedString { StringId = 9752, Value = "Part 3" },
                new LocalizedString { StringId = 9753, Value = "Part 4" },
                new LocalizedString { StringId = 9754, Value = "Part 5" },
                new LocalizedString { StringId = 9755, Value = "Part 6" }
            };

        #endregion

        private string ConvertToName(int partId)
        {
            // Parts is 0-based and ids are 1-based; ConvertToNames only receives AllParts or ids
            // that GetNames has filtered to 1 through 6.
            var part = partId - 1;
            return Parts[part].Value;
        }

        private int ConvertToInt(object value)
        {
            if (value is int intValue)
            {
                return intValue;
            }

            if (value is string strValue)
            {
                return GetIntFromString(strValue);
            }

            // Other values go through ToString; null gives a null string, which int.TryParse
            // rejects, so it becomes 0 and GetNames drops it.
            return GetIntFromString(value?.ToString());
        }

        private int GetIntFromString(string str)
        {
            if (!int.TryParse(str, out var intValue))
            {
                return 0;
            }

            return intValue;
        }

        public int Lcid { get; set; }

        /// <summary>
        /// Renames every live view's parts as Convert names them: ids outside 1 to 6 dropped.
        /// </summary>
        public void OnLocalizationUpdated(int lcid)
        {
            Lcid = lcid;
            _objects.RemoveAll(wr => !wr.TryGetTarget(out var _));
            foreach (var weak in _objects)
            {
                // A view can be collected between the prune and this loop, so its target is
                // checked again.
                if (weak.TryGetTarget(out var view))
                {
                    view.SetPartNames(GetNames(view.PartIds.Cast<object>().ToArray()));
                }
            }
        }

        public IEnumerator<ILocalizedString> GetEnumerator()
        {
            // Yields the six shared LocalizedString instances whose Value ConvertToName reads, so
            // changing a Value through them changes the names produced afterwards.
            return Parts.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <remarks>
        /// fuh, just to get it localizable and translatable
        /// </remarks>
        private class LocalizedString : ILocalizedString
        {
            public int StringId { get; set; }

            public string Value { get; set; }
        }
    }
}
