// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): base class of the program's modal windows.
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace FENROREX.Toolkit.Wpf.Windows
{
    /// <summary>
    /// A dialog window centred on its owner and kept out of the task bar; when its resources hold a
    /// "CloseSB" storyboard, closing plays it first.
    /// </summary>
    public class ModalWindow : Window
    {
        private bool _closeStoryboardDone;

        public ModalWindow()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel || _closeStoryboardDone || !(Resources["CloseSB"] is Storyboard storyboard))
            {
                return;
            }

            e.Cancel = true;
            storyboard = storyboard.Clone();
            storyboard.Completed += (sender, args) =>
            {
                _closeStoryboardDone = true;
                Close();
            };
            storyboard.Begin(this);
        }
    }
}
