// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): visual tree helpers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FENROREX.Toolkit.Wpf.Toolkit
{
    public static class VisualTreeExtensions
    {
        /// <summary>Every descendant of the element in the visual tree that is a T, depth first.</summary>
        public static IEnumerable<T> GetChildsOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in child.GetChildsOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
