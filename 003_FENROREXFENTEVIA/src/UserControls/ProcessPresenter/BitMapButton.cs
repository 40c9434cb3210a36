/*
 * Adds a HoveredBrush dependency property to a button, with no default brush, and points the
 * default style key at its own type so the button takes its look from a style keyed by
 * BitMapButton.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace FENROREX.FENTEVIA.UserControls.ProcessPresenter
{
    public class BitMapButton : Button
    {
        static BitMapButton()
        {
            HoveredBrushProperty = DependencyProperty.Register("HoveredBrush", typeof(Brush), typeof(BitMapButton), new PropertyMetadata(null));
            // Without this override the control would keep the plain Button style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BitMapButton), new FrameworkPropertyMetadata(typeof(BitMapButton)));
        }

     
        public static readonly DependencyProperty HoveredBrushProperty;

        public Brush HoveredBrush
        {
            get { return (Brush)GetValue(HoveredBrushProperty); }
            set { SetValue(HoveredBrushProperty, value); }
        }

    }
}
