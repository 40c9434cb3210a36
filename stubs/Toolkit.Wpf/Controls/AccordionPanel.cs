// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): a panel with one child expanded at a time.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FENROREX.Toolkit.Wpf.Controls
{
    /// <summary>
    /// Stacks its children; the expanded one takes the height left, the others show only their top
    /// CollapsedHeight, and a click on a collapsed child expands it.
    /// </summary>
    public class AccordionPanel : Panel
    {
        private const double CollapsedHeight = 32;

        private int _expandedIndex;

        private double CollapsedTotal => CollapsedHeight * Math.Max(0, InternalChildren.Count - 1);

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size(0, CollapsedTotal);
            for (var i = 0; i < InternalChildren.Count; i++)
            {
                var child = InternalChildren[i];
                child.Measure(i == _expandedIndex
                    ? new Size(availableSize.Width, Math.Max(0, availableSize.Height - CollapsedTotal))
                    : new Size(availableSize.Width, CollapsedHeight));
                size.Width = Math.Max(size.Width, child.DesiredSize.Width);
                if (i == _expandedIndex)
                {
                    size.Height += child.DesiredSize.Height;
                }
            }

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var top = 0.0;
            for (var i = 0; i < InternalChildren.Count; i++)
            {
                var height = i == _expandedIndex ? Math.Max(0, finalSize.Height - CollapsedTotal) : CollapsedHeight;
                InternalChildren[i].Arrange(new Rect(0, top, finalSize.Width, height));
                top += height;
            }

            return finalSize;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            for (var i = 0; i < InternalChildren.Count; i++)
            {
                if (InternalChildren[i].IsMouseOver)
                {
                    _expandedIndex = i;
                    InvalidateMeasure();
                }
            }
        }
    }
}
