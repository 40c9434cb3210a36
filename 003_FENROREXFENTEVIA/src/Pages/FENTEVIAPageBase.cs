/*
 * Base page type adding two dependency properties, an untyped Parameters object and an
 * ICommandContext, both defaulting to null. Derived pages can therefore receive them through
 * bindings, styles or code, with change notification. Parameters is stored as object, so each
 * consumer casts it to the type it expects.
 */
using System.Windows;
using System.Windows.Controls;
using FENROREX.Toolkit.Rx;

namespace FENROREX.FENTEVIA.Pages
{
    public class FENTEVIAPageBase : Page
    {
        public static readonly DependencyProperty CommandContextProperty = DependencyProperty.Register("CommandContext", typeof(ICommandContext), typeof(FENTEVIAPageBase), new PropertyMetadata(null));
        public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register("Parameters", typeof(object), typeof(FENTEVIAPageBase), new PropertyMetadata(null));

        public object Parameters
        {
            get { return GetValue(ParametersProperty); }
            set { SetValue(ParametersProperty, value); }
        }

        public ICommandContext CommandContext
        {
            // The property is registered with type ICommandContext, so SetValue rejects other
            // types, and this cast only ever sees null or an ICommandContext.
            get { return (ICommandContext)GetValue(CommandContextProperty); }
            set { SetValue(CommandContextProperty, value); }
        }
        /// <summary>
        /// Points the default style key at this type, so a theme style keyed by FENTEVIAPageBase
        /// applies instead of the plain Page style.
        /// </summary>
        static FENTEVIAPageBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FENTEVIAPageBase),
                 new FrameworkPropertyMetadata(typeof(FENTEVIAPageBase)));
        }
    }
}
