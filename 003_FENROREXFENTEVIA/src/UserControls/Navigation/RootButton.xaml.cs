/*
 * Code-behind for a user control that stores a bindable TargetCommand; nothing in this code
 * invokes the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FENROREX.FENTEVIA.UserControls.Navigation
{
    /// <summary>
    /// Interaction logic for RootButton.xaml
    /// </summary>
    public partial class RootButton : UserControl
    {
        /// <summary>
        /// A dependency property, so TargetCommand can be set through data binding or styles; it
        /// defaults to null.
        /// </summary>
        public static readonly DependencyProperty TargetCommandProperty = DependencyProperty.Register(
            "TargetCommand",
            typeof(ICommand),
            typeof(RootButton),
            new PropertyMetadata(default(ICommand)));

        public ICommand TargetCommand
        {
            get { return (ICommand) GetValue(TargetCommandProperty); }
            set { SetValue(TargetCommandProperty, value); }
        }

        public RootButton()
        {
            InitializeComponent();
        }
    }
}
