// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): a button that a click selects and deselects.
using System.Windows;
using System.Windows.Controls;

namespace FENROREX.Toolkit.Wpf.Controls
{
    public class SelectableButton : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(SelectableButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        protected override void OnClick()
        {
            IsSelected = !IsSelected;
            base.OnClick();
        }
    }
}
