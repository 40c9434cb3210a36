/*
 * Holds the results of two kinds of sampling plan as string-valued dependency properties: one plan
 * with a single sample, and one with a first and a second sample. Each sample carries a size plus
 * major and minor acceptance and rejection numbers. Callers write the values and bindings read
 * them, and the property system raises change notifications without extra code. Each class's Clear
 * method sets all of its values to null, which is also the registered default, so a cleared object
 * reads the same as a new one.
 */
using System.Windows;

namespace FENROREX.FENTEVIA.Pages.Tools.AQL
{
    /// <summary>
    /// Ten text values: five for the first sample and five matching ones for the second. No parsing
    /// or validation happens here, so any string, including an empty one, is accepted. As a
    /// DependencyObject it must be read and written on the thread that created it, because GetValue
    /// and SetValue throw InvalidOperationException from any other thread.
    /// </summary>
    public class DoublePlanResult : DependencyObject
    {


        /// <summary>
        /// Each registration takes its name from the wrapper property through nameof, so renaming
        /// the wrapper keeps the two in step. Registering a second property with the same name on
        /// this owner type throws when the type initializes. The null default means an unset value
        /// reads as null.
        /// </summary>
        public static readonly DependencyProperty FirstSampleSizeProperty = DependencyProperty.Register(nameof(FirstSampleSize), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty FirstMajorAcceptanceNumberProperty = DependencyProperty.Register(nameof(FirstMajorAcceptanceNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty FirstMajorRejectionNumberProperty = DependencyProperty.Register(nameof(FirstMajorRejectionNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty FirstMinorAcceptanceNumberProperty = DependencyProperty.Register(nameof(FirstMinorAcceptanceNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty FirstMinorRejectionNumberProperty = DependencyProperty.Register(nameof(FirstMinorRejectionNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));

        public static readonly DependencyProperty SecondSampleSizeProperty = DependencyProperty.Register(nameof(SecondSampleSize), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty SecondMajorAcceptanceNumberProperty = DependencyProperty.Register(nameof(SecondMajorAcceptanceNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty SecondMajorRejectionNumberProperty = DependencyProperty.Register(nameof(SecondMajorRejectionNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty SecondMinorAcceptanceNumberProperty = DependencyProperty.Register(nameof(SecondMinorAcceptanceNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty SecondMinorRejectionNumberProperty = DependencyProperty.Register(nameof(SecondMinorRejectionNumber), typeof(string), typeof(DoublePlanResult), new PropertyMetadata(null));

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. Bindings and XAML set values through
        /// the property system directly, so any logic added to these accessors would be skipped on
        /// those paths.
        /// </summary>
        public string FirstSampleSize
        {
            get { return (string)GetValue(FirstSampleSizeProperty); }
            set { SetValue(FirstSampleSizeProperty, value); }
        }

        public string FirstMajorAcceptanceNumber
        {
            get { return (string)GetValue(FirstMajorAcceptanceNumberProperty); }
            set { SetValue(FirstMajorAcceptanceNumberProperty, value); }
        }

        public string FirstMajorRejectionNumber
        {
            get { return (string)GetValue(FirstMajorRejectionNumberProperty); }
            set { SetValue(FirstMajorRejectionNumberProperty, value); }
        }

        public string FirstMinorAcceptanceNumber
        {
            get { return (string)GetValue(FirstMinorAcceptanceNumberProperty); }
            set { SetValue(FirstMinorAcceptanceNumberProperty, value); }
        }

        public string FirstMinorRejectionNumber
        {
            get { return (string)GetValue(FirstMinorRejectionNumberProperty); }
            set { SetValue(FirstMinorRejectionNumberProperty, value); }
        }

        public string SecondSampleSize
        {
            get { return (string)GetValue(SecondSampleSizeProperty); }
            set { SetValue(SecondSampleSizeProperty, value); }
        }

        public string SecondMajorAcceptanceNumber
        {
            get { return (string)GetValue(SecondMajorAcceptanceNumberProperty); }
            set { SetValue(SecondMajorAcceptanceNumberProperty, value); }
        }

        public string SecondMajorRejectionNumber
        {
            get { return (string)GetValue(SecondMajorRejectionNumberProperty); }
            set { SetValue(SecondMajorRejectionNumberProperty, value); }
        }

        public string SecondMinorAcceptanceNumber
        {
            get { return (string)GetValue(SecondMinorAcceptanceNumberProperty); }
            set { SetValue(SecondMinorAcceptanceNumberProperty, value); }
        }

        public string SecondMinorRejectionNumber
        {
            get { return (string)GetValue(SecondMinorRejectionNumberProperty); }
            set { SetValue(SecondMinorRejectionNumberProperty, value); }
        }

        /// <summary>
        /// This writes null as a local value rather than calling ClearValue. Since the default is
        /// also null, reads match a new instance. However, a local null still takes precedence over
        /// a style setter or other lower-precedence value for the same property.
        /// </summary>
        public void Clear()
        {
            FirstSampleSize = null;
            FirstMajorAcceptanceNumber = null;
            FirstMajorRejectionNumber = null;
            FirstMinorAcceptanceNumber = null;
            FirstMinorRejectionNumber = null;

            SecondSampleSize = null;
            SecondMajorAcceptanceNumber = null;
            SecondMajorRejectionNumber = null;
            SecondMinorAcceptanceNumber = null;
            SecondMinorRejectionNumber = null;
        }
    }

    /// <summary>
    /// This class uses the same pattern as DoublePlanResult but for one sample. Its property names
    /// have no First or Second prefix, so moving values between the two types means mapping each
    /// name by hand.
    /// </summary>
    public class SinglePlanResult : DependencyObject
    {

        /// <summary>
        /// These properties are registered in a different order from the double plan, with
        /// acceptance before rejection. Order has no effect, because each property is keyed by its
        /// name and owner type.
        /// </summary>
        public static readonly DependencyProperty SampleSizeProperty = DependencyProperty.Register(nameof(SampleSize), typeof(string), typeof(SinglePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty MajorAcceptanceNumberProperty = DependencyProperty.Register(nameof(MajorAcceptanceNumber), typeof(string), typeof(SinglePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty MinorAcceptanceNumberProperty = DependencyProperty.Register(nameof(MinorAcceptanceNumber), typeof(string), typeof(SinglePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty MajorRejectionNumberProperty = DependencyProperty.Register(nameof(MajorRejectionNumber), typeof(string), typeof(SinglePlanResult), new PropertyMetadata(null));
        public static readonly DependencyProperty MinorRejectionNumberProperty = DependencyProperty.Register(nameof(MinorRejectionNumber), typeof(string), typeof(SinglePlanResult), new PropertyMetadata(null));

        public string SampleSize
        {
            get { return (string)GetValue(SampleSizeProperty); }
            set { SetValue(SampleSizeProperty, value); }
        }

        public string MajorAcceptanceNumber
        {
            get { return (string)GetValue(MajorAcceptanceNumberProperty); }
            set { SetValue(MajorAcceptanceNumberProperty, value); }
        }

        public string MinorAcceptanceNumber
        {
            get { return (string)GetValue(MinorAcceptanceNumberProperty); }
            set { SetValue(MinorAcceptanceNumberProperty, value); }
        }

        public string MajorRejectionNumber
        {
            get { return (string)GetValue(MajorRejectionNumberProperty); }
            set { SetValue(MajorRejectionNumberProperty, value); }
        }

        public string MinorRejectionNumber
        {
            get { return (string)GetValue(MinorRejectionNumberProperty); }
            set { SetValue(MinorRejectionNumberProperty, value); }
        }
        /// <summary>
        /// Resets all five values to null in the same way as the double plan's Clear, with the same
        /// local-value precedence effect.
        /// </summary>
        public void Clear()
        {
            SampleSize = null;
            MajorAcceptanceNumber = null;
            MinorAcceptanceNumber = null;
            MajorRejectionNumber = null;
            MinorRejectionNumber = null;
        }
    }
}
