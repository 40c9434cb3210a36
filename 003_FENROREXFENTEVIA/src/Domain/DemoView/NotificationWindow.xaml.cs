/*
 * Code-behind for a notification window: OpenUrl passes its string parameter straight to
 * Process.Start, and CloseWindow is an event handler that closes the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using FENROREX.Toolkit.Rx;

namespace FENROREX.FENTEVIA.Domain.DemoView
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        public ICommand OpenUrl { get; } = ReactiveCommand.Create<string>(ExecuteOpenUrlCommand);

        public NotificationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static because the OpenUrl field initializer cannot refer to instance members.
        /// </summary>
        private static void ExecuteOpenUrlCommand(string uri)
        {
            Process.Start(uri);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
