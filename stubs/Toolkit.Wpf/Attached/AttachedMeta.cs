// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): page metadata set in XAML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FENROREX.Toolkit.Wpf.Attached
{
    /// <summary>
    /// Metadata of a page, set in its XAML as entries separated by ';', each "Key=Value" or a bare
    /// "Key": <c>attached:AttachedMeta.Meta="ViewKey=fix_it;HideTopMenu"</c> with
    /// <c>xmlns:attached="clr-namespace:FENROREX.Toolkit.Wpf.Attached;assembly=Toolkit.Wpf"</c>.
    /// </summary>
    public static class AttachedMeta
    {
        public static readonly DependencyProperty MetaProperty = DependencyProperty.RegisterAttached(
            "Meta", typeof(string), typeof(AttachedMeta), new PropertyMetadata(null));

        public static void SetMeta(DependencyObject element, string value) => element.SetValue(MetaProperty, value);

        public static string GetMeta(DependencyObject element) => (string)element.GetValue(MetaProperty);

        /// <summary>The metadata entries of the element; a bare key has an empty value.</summary>
        public static IDictionary<string, string> GetMetaData(this DependencyObject element)
        {
            return (GetMeta(element) ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0].Trim(), pair => pair.Length > 1 ? pair[1].Trim() : string.Empty);
        }
    }
}
