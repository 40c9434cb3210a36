// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): dots for the pages of a SnapPanel.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FENROREX.Toolkit.Wpf.Toolkit;

namespace FENROREX.Toolkit.Wpf.Controls
{
    /// <summary>
    /// One dot per page of the nearest SnapPanel around it, the current page's dot marked; a click
    /// on a dot shows its page.
    /// </summary>
    public class DotNavigation : StackPanel
    {
        private SnapPanel _snapPanel;

        public DotNavigation()
        {
            Orientation = Orientation.Horizontal;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_snapPanel != null)
            {
                return;
            }

            for (var ancestor = VisualTreeHelper.GetParent(this);
                 ancestor != null && _snapPanel == null;
                 ancestor = VisualTreeHelper.GetParent(ancestor))
            {
                _snapPanel = ancestor.GetChildsOfType<SnapPanel>().FirstOrDefault();
            }

            if (_snapPanel != null)
            {
                _snapPanel.StateChanged += (s, args) => UpdateDots();
                UpdateDots();
            }
        }

        private void UpdateDots()
        {
            Children.Clear();
            for (var i = 0; i < _snapPanel.Count; i++)
            {
                var index = i;
                var dot = new Ellipse
                {
                    Width = 10,
                    Height = 10,
                    Margin = new Thickness(4),
                    Cursor = Cursors.Hand,
                    Fill = index == _snapPanel.CurrentIndex ? Brushes.SteelBlue : Brushes.LightGray
                };
                dot.MouseLeftButtonUp += (s, args) => _snapPanel.SetElementAtIndex(index);
                Children.Add(dot);
            }
        }
    }
}
