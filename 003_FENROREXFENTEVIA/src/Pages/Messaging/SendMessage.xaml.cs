/*
 * Code-behind for the send-message view; it only loads the components declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FENROREX.FENTEVIA.Pages.Messaging
{
    public partial class SendMessage
    {
        public SendMessage()
        {
            InitializeComponent();
        }
    }
}
