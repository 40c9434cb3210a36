/*
 * A button that expands to show a text block when clicked and shrinks back on the next click,
 * animating its Height each time. OnApplyTemplate looks up the two named template parts and sizes
 * the control for its starting state. It then watches the text block's rendered height to decide
 * whether there is anything to expand. The button is enabled only when the template's rows
 * together are taller than MinHeight. Each Click flips IsCollapsed, and ApplyState animates to the
 * matching height.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FENROREX.FENTEVIA.Controls
{
    [TemplatePart(Name = "PART_ContentHost", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_ContentLayer", Type = typeof(Grid))]
    public class DefectDescription : Button
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(DefectDescription),
                new PropertyMetadata(default(ImageSource)));

        public static readonly DependencyProperty CharProperty = DependencyProperty.Register(nameof(Char),
            typeof(string),
            typeof(DefectDescription), new PropertyMetadata("i"));

        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register(nameof(IsCollapsed), typeof(bool),
                typeof(DefectDescription), new PropertyMetadata(true));

        public static readonly DependencyProperty DefectDescriptionNameProperty =
            DependencyProperty.Register(nameof(DefectDescriptionName), typeof(string),
                typeof(DefectDescription), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty ArrowColorProperty =
            DependencyProperty.Register(nameof(ArrowColor), typeof(Color),
                typeof(DefectDescription), new PropertyMetadata(default(Color)));

        public static readonly DependencyProperty IsTextVisibleProperty =
            DependencyProperty.Register(nameof(IsTextVisible), typeof(bool),
                typeof(DefectDescription), new PropertyMetadata(false));

        /// <summary>
        /// Both fields are set in OnApplyTemplate and stay null until a template is applied, which
        /// ApplyState checks for.
        /// </summary>
        private TextBlock _textBlock;
        private Grid _grid;

        public ImageSource ImageSource
        {
            get => (ImageSource) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public bool IsTextVisible
        {
            get => (bool) GetValue(IsTextVisibleProperty);
            set => SetValue(IsTextVisibleProperty, value);
        }

        public Color ArrowColor
        {
            get => (Color) GetValue(ArrowColorProperty);
            set => SetValue(ArrowColorProperty, value);
        }

        public string DefectDescriptionName
        {
            get => (string) GetValue(DefectDescriptionNameProperty);
            set => SetValue(DefectDescriptionNameProperty, value);
        }

        public bool IsCollapsed
        {
            get => (bool) GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }

        public string Char
        {
            get => (string) GetValue(CharProperty);
            set => SetValue(CharProperty, value);
        }

        static DefectDescription()
        {
            // Makes WPF look up this control's template in a style keyed by this type instead of
            // reusing the plain Button look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DefectDescription),
                new FrameworkPropertyMetadata(typeof(DefectDescription)));
        }

        public DefectDescription()
        {
            // A disabled button raises no Click, so while IsEnabled is false (the content fits
            // within MinHeight) the state cannot be toggled.
            Click += ToggleState;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBlock = (TextBlock) GetTemplateChild("PART_ContentHost");
            _grid = (Grid) GetTemplateChild("PART_ContentLayer");

            // Sizes the control for its starting IsCollapsed value, which is true by default.
            ApplyState();


            // Runs on the UI thread once on subscribing and again each time the text block's
            // ActualHeight changes; repeated equal heights are filtered out. Example: MinHeight 30
            // with rows of 24 and 40 gives 64 > 30, so the button is enabled.
            _textBlock.ToReactiveProperty<double>(ActualHeightProperty, new DispatcherScheduler(_textBlock.Dispatcher),
                    ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .Subscribe(_ =>
                {
                    IsEnabled = MinHeight < _grid.RowDefinitions.Sum(rd => rd.ActualHeight);
                });
            
        }

        private void ToggleState(object sender, RoutedEventArgs e)
        {
            IsCollapsed = !IsCollapsed;
            ApplyState();
        }


        private void ApplyState()
        {
            if (_textBlock == null || _grid == null) return;
            var rowHeight = _grid.RowDefinitions[0].ActualHeight;
            // The expanded height is the text's measured height plus the first row plus 2 pixels;
            // for example, a text height of 40 and a row of 24 give 66.
            var presentedHeight = _textBlock.DesiredSize.Height + rowHeight + 2d;

            // Starting from ActualHeight rather than a stored value lets a click during a running
            // animation reverse smoothly from wherever the height currently is.
            var heightAnim = new DoubleAnimation()
            {
                From = ActualHeight,
                To = IsCollapsed ? MinHeight : presentedHeight,
                Duration = new Duration(System.TimeSpan.FromSeconds(0.125))
            };

            // The animation keeps holding Height after it ends, so its final value stays in
            // effect.
            BeginAnimation(HeightProperty, heightAnim);
        }
    }
}
