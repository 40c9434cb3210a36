/*
 * Modal window that hosts pages in a frame. Each page the frame finishes loading is registered
 * with the localization context until it unloads, and it receives the window's DataContext. Later
 * DataContext changes are pushed to the page currently shown, because frame content does not
 * inherit the window's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using FENROREX.Toolkit.Wpf.Localization;
using FENROREX.Toolkit.Wpf.Windows;

namespace FENROREX.FENTEVIA.Windows
{
    public partial class ModalWindowBase : ModalWindow
    {
        private readonly ILocalizationContext _localizationContext;

        public ModalWindowBase(ILocalizationContext context)
        {
            _localizationContext = context;
            InitializeComponent();
            ViewFrame.LoadCompleted += NewPageWasLoaded;
            DataContextChanged += UpdateDataContext;
        }

        void UpdateDataContext(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewFrame.Content is Page page)
                page.DataContext = e.NewValue;
        }

        void NewPageWasLoaded(object sender, NavigationEventArgs e)
        {
            if (!(e.Content is Page page)) return;
            _localizationContext.Register(page);
            // Declared as null first so that the lambda can refer to itself and detach on the
            // first unload, which leaves one handler per load.
            RoutedEventHandler onUnloaded = null;
            onUnloaded = (c, _) =>
            {
                page.Unloaded -= onUnloaded;
                _localizationContext.Unregister(page);
            };
            page.Unloaded += onUnloaded;
            page.DataContext = DataContext;
        }
    }
}
