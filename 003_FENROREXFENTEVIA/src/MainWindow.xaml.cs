using System.Windows;
using FENROREX.FENTEVIA.Domain;
using FENROREX.FENTEVIA.Domain.DemoView;
using FENROREX.FENTEVIA.Domain.JobContext;
using FENROREX.FENTEVIA.Domain.UiNavigation;
using FENROREX.FENTEVIA.Model.TopMenuInterfaces;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.FENTEVIA.Pages;
using FENROREX.FENTEVIA.Properties;
using FENROREX.FENTEVIA.TopMenu;
using FENROREX.FENTEVIA.ViewModel.Windows;
using FENROREX.FENTEVIA.Windows;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Localization;
using FENROREX.Toolkit.Wpf.Toolkit;
using NLog;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using FENROREX.FENTEVIA.Model;
using Key = System.Windows.Input.Key;

namespace FENROREX.FENTEVIA
{
    [Grace.DependencyInjection.Attributes.Singleton]
    [Grace.DependencyInjection.Attributes.Export]
    [Grace.DependencyInjection.Attributes.ExportByInterfaces]
    public partial class MainWindow : Window, IMainWindow, ICommandContext
    {
        #region Fields

        private readonly IViewViewModelConnector _connector;
        private readonly ILocalizationContext _localizationContext;
        private readonly PageNavigation _navigation;
        private readonly WindowRectSettings _fullScreenSwitcher;

        #endregion Fields

        #region Dependency Properties

        public static DependencyProperty IsShowModalPageProperty = DependencyProperty.Register(
            nameof(IsShowModalPage), typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(false));

        public static DependencyProperty ShowNavigationProperty = DependencyProperty.Register(
            nameof(ShowNavigation), typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(false));

        public static DependencyProperty ShowTopMenuProperty = DependencyProperty.Register(
            nameof(ShowTopMenu), typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty DemoModeModelProperty = DependencyProperty.Register(
            nameof(DemoModeModel), typeof(DemoModeModel), typeof(MainWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty IsLoadingPageShownProperty = DependencyProperty.Register(
            nameof(IsLoadingPageShown), typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty JobStateModelProperty = DependencyProperty.Register(
            nameof(JobStateModel), typeof(IJobStateModel), typeof(MainWindow), new PropertyMetadata(null));

        #endregion Dependency Properties

        #region Properties

        public bool IsLoadingPageShown
        {
            get => (bool) GetValue(IsLoadingPageShownProperty);
            set => SetValue(IsLoadingPageShownProperty, value);
        }

        public DemoModeModel DemoModeModel
        {
            get => (DemoModeModel) GetValue(DemoModeModelProperty);
            set => SetValue(DemoModeModelProperty, value);
        }

        public ICommand SwitchFullScreen { get; }

        public bool IsShowModalPage
        {
            get => (bool) GetValue(IsShowModalPageProperty);
            set => SetValue(IsShowModalPageProperty, value);
        }

        public bool ShowNavigation
        {
            get => (bool) GetValue(ShowNavigationProperty);
            set => SetValue(ShowNavigationProperty, value);
        }

        public bool ShowTopMenu
        {
            get => (bool) GetValue(ShowTopMenuProperty);
            set => SetValue(ShowTopMenuProperty, value);
        }

        public IJobStateModel JobStateModel
        {
            get => (IJobStateModel) GetValue(JobStateModelProperty);
            set => SetValue(JobStateModelProperty, value);
        }

        #endregion Properties

        #region Constructors
        public MainWindow(ILocalizationContext context, IViewViewModelConnector connector, TopMenuBinds topMenu,
            IJobStateModel jobStateModel, DemoModeModel demoModeModel, IJobStateObserver jobStateObserver)
        {
            InitializeComponent();

            _fullScreenSwitcher = new WindowRectSettings("GC - Forming Defects", this, new Size(600, 368));

            SwitchFullScreen = ReactiveCommand.Create(ExecuteSwitchFullscreenMode);
            var fullscreenBinding = new InputBinding(
                SwitchFullScreen,
                new KeyGesture(Key.Return, ModifierKeys.Alt));

            InputBindings.Add(fullscreenBinding);

            Resources.MergedDictionaries.Add(Application.Current.Resources);

            ViewFrame.LoadCompleted += OnViewLoaded;
            ModalPagesFrame.LoadCompleted += OnModalPageLoaded;
            Loaded += OnWindowLoaded;
            MouseLeftButtonDown += ResetFocusFromTextField;

            _localizationContext = context;
            _connector = connector;

            _localizationContext.Register(this);
            

            string rootPageKey = (string) Resources["FENTEVIA.Keys.RootPage"];
            var uri = (Uri) Resources[rootPageKey];
            var navigationSharedData = new NavigationSharedData(ViewFrame, _connector, uri);
            _navigation = new PageNavigation(navigationSharedData);
            jobStateObserver.SetNavigation(_navigation);

            OpenUrl = ReactiveCommand.Create<string>(ExecuteOpenUrl);
            OpenPage = ReactiveCommand.Create<string>(ExecuteShowPage);
            Back = ReactiveCommand.Create(ShowPreviousPage);
            Home = ReactiveCommand.Create(ShowRootPage);
            CloseApp = ReactiveCommand.Create(Close);
            ShowModalPage = ReactiveCommand.Create<string>(ExecuteShowModalPage);
            HideModalPage = ReactiveCommand.Create<string>(ExecuteHideModalPage);
            OpenPageWithParameter = ReactiveCommand.Create<IViewModelParameter>(ExecuteOpenPageWithParameter);
            ShowModalPageWithParameter = ReactiveCommand.Create<IViewModelParameter>(ExecuteShowModalPageWithParameter);
            RootButton.TargetCommand = Home;
            BackButton.Command = Back;

            TopMenu.ShowModalPage = ShowModalPage;
            TopMenu.HideModalPage = HideModalPage;

            connector.Bind(connector.Views.OfType<ITopMenuElement>().Cast<IView>());

            TopMenu.DataContext = connector.Views.OfType<ITopMenuElement>();

            topMenu.TopMenu = TopMenu;

            connector.GetView("ServerState")
                .Match(
                    serverState =>
                    {
                        RootButton.DataContext = serverState;
                    },
                    () => { });

            JobStateModel = jobStateModel;

            demoModeModel.LicenseInfoView = connector.Views
                .OfType<TopMenuElement>()
                .FirstOrDefault(tme => tme.Key.StartsWith("license"));

            DemoModeModel = demoModeModel;
        }

        private void ResetFocusFromTextField(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.FocusedElement is TextBox)
            {
                Keyboard.ClearFocus();
                Keyboard.Focus(ResetFocusTarget);
            }
            if (Keyboard.FocusedElement is PasswordBox)
            {
                Keyboard.ClearFocus();
                Keyboard.Focus(ResetFocusTarget);
            }
        }

        #endregion Constructors
    }

    namespace Properties
    {
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.3.0.0")]
        internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
        {

            public static Settings Default => defaultInstance;

            private static Settings defaultInstance = (Settings) Synchronized(new Settings());
        }
    }
}
