/*
 * Draws a column of dots centred horizontally, working up from the bottom edge. The lowest dot is
 * larger than the rest. The whole column is redrawn into one DrawingVisual when the element loads,
 * when its size changes, or when any of its four dependency properties changes. That visual is the
 * element's only visual child.
 */
using System.Windows;
using System.Windows.Media;

namespace FENROREX.FENTEVIA.Pages.DefectMainPage
{
  public class Points : FrameworkElement
  {
    public static readonly DependencyProperty BigDotRadiusProperty =
      DependencyProperty.Register(
        nameof(BigDotRadius),
        typeof(double),
        typeof(Points),
        new PropertyMetadata(6d, OnAnyPropertyChanged));

    public static readonly DependencyProperty SmallDotRadiusProperty =
      DependencyProperty.Register(
        nameof(SmallDotRadius),
        typeof(double),
        typeof(Points),
        new PropertyMetadata(3.5d, OnAnyPropertyChanged));

    public static readonly DependencyProperty MaxDistanceBetweenDotsProperty =
      DependencyProperty.Register(
        nameof(MaxDistanceBetweenDots),
        typeof(double),
        typeof(Points),
        new PropertyMetadata(15d, OnAnyPropertyChanged));

    /// <summary>
    /// This default white brush is a single instance shared by every Points element.
    /// </summary>
    public static readonly DependencyProperty ForegroundProperty =
      DependencyProperty.Register(
        nameof(Foreground),
        typeof(Brush),
        typeof(Points),
        new PropertyMetadata(new SolidColorBrush(Colors.White), OnAnyPropertyChanged));

    private readonly VisualCollection _visuals;

    /// <summary>
    /// One change callback serves all four properties, so any change redraws the column at once.
    /// </summary>
    private static void OnAnyPropertyChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      d.SetCurrentValue(e.Property, e.NewValue);
      ((Points)d).Draw();
    }

    public Brush Foreground
    {
      get { return (Brush)GetValue(ForegroundProperty); }
      // Unlike the other setters this uses SetCurrentValue, which changes the value without
      // replacing an existing binding or style source.
      set { SetCurrentValue(ForegroundProperty, value); }
    }

    public double MaxDistanceBetweenDots
    {
      get { return (double)GetValue(MaxDistanceBetweenDotsProperty); }
      set { SetValue(MaxDistanceBetweenDotsProperty, value); }
    }

    public double SmallDotRadius
    {
      get { return (double)GetValue(SmallDotRadiusProperty); }
      set { SetValue(SmallDotRadiusProperty, value); }
    }

    public double BigDotRadius
    {
      get { return (double)GetValue(BigDotRadiusProperty); }
      set { SetValue(BigDotRadiusProperty, value); }
    }

    public Points()
    {
      _visuals = new VisualCollection(this);
      Loaded += OnLoadEventHandler;
      SizeChanged += OnSizeChangeEventHandler;
    }

    /// <summary>
    /// The element takes whatever size it is arranged to, and Draw reads that size through
    /// ActualWidth and ActualHeight.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
      return finalSize;
    }

    private void OnSizeChangeEventHandler(object sender, SizeChangedEventArgs e)
    {
      Draw();
    }

    private void OnLoadEventHandler(object sender, RoutedEventArgs e)
    {
      Draw();
    }

    /// <summary>
    /// Each dot sits MaxDistanceBetweenDots above the current bottom, and the bottom then moves up
    /// twice that distance. With height 80 and the defaults, the big dot goes at y 65 and bottom
    /// becomes 50, then a small dot goes at 35 and bottom becomes 20. Since 20 minus 30 ends the
    /// loop and 20 minus 18.5 is still positive, a last small dot goes at y 5.
    /// </summary>
    private void Draw()
    {
      // Clearing first keeps at most one visual in the collection.
      _visuals.Clear();
      var center = ActualWidth / 2;
      var bottom = ActualHeight;
      var maxDistanceBetweenDots = MaxDistanceBetweenDots;
      var maxDistance = maxDistanceBetweenDots * 2;

      var dv = new DrawingVisual();
      var renderBigDot = true;

      using (var dc = dv.RenderOpen())
      {
        var smallDotRadius = SmallDotRadius;
        var bigDotRadius = BigDotRadius;

        // If the height is at most twice the spacing the loop never runs. Then no big dot is drawn
        // and only the trailing check below can place a small one.
        while (bottom - maxDistance > 0)
        {
          var point = new Point(center, bottom - maxDistanceBetweenDots);
          var radius = renderBigDot ? bigDotRadius : smallDotRadius;
          renderBigDot = false;
          dc.DrawEllipse(Foreground, null, point, radius, radius);

          bottom -= maxDistance;
        }

        if (bottom - (smallDotRadius + maxDistanceBetweenDots) > 0)
        {
          var point = new Point(center, bottom - maxDistanceBetweenDots);
          dc.DrawEllipse(
            Foreground,
            null,
            point,
            smallDotRadius,
            smallDotRadius);
        }
      }

      _visuals.Add(dv);
    }

    /// <summary>
    /// The index stays within VisualChildrenCount, which is 0 before the first Draw and 1 after it.
    /// </summary>
    protected override Visual GetVisualChild(int index)
    {
      return _visuals[index];
    }

    protected override int VisualChildrenCount => _visuals.Count;
  }
}
