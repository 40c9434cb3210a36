/*
 * Builds the whole object graph in the Grace container in one Configure call, then binds the
 * separately made server-state button to its view model and resolves the main window along with
 * its constructor dependencies. Each export maps one concrete class to the interfaces it serves.
 * The views are made by hand and registered as instances, so the container hands them out but does
 * not build them. Locating the connector and the window must come after Configure, because before
 * it nothing is registered.
 */
using System.Windows;
using FantasyNet;
using FENROREX.AppAuth;
using FENROREX.AppAuthModule;
using FENROREX.FENTEVIA.Domain;
using FENROREX.FENTEVIA.Domain.DemoView;
using FENROREX.FENTEVIA.Domain.JobContext;
using FENROREX.FENTEVIA.Domain.ServerState;
using FENROREX.FENTEVIA.Environments.Stubs;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.DefectDataLayer.Defects;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using FENROREX.FENTEVIA.Model.Domain.ContentAvailability;
using FENROREX.FENTEVIA.Model.Io;
using FENROREX.FENTEVIA.Model.Io.WebRequests;
using FENROREX.FENTEVIA.Model.Job;
using FENROREX.FENTEVIA.Model.Job.Containers;
using FENROREX.FENTEVIA.Model.Job.Users;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.Loaders;
using FENROREX.FENTEVIA.Model.Messaging;
using FENROREX.FENTEVIA.Model.SchedulerService;
using FENROREX.FENTEVIA.Model.SearchEngine;
using FENROREX.FENTEVIA.Model.Sop;
using FENROREX.FENTEVIA.Model.Tools.AQLCalculator;
using FENROREX.FENTEVIA.Model.TopMenuInterfaces;
using FENROREX.FENTEVIA.Pages.DefectIconsSlider;
using FENROREX.FENTEVIA.Pages.DefectMainPage;
using FENROREX.FENTEVIA.Pages.FixItViewer;
using FENROREX.FENTEVIA.Pages.ImageSlider;
using FENROREX.FENTEVIA.Pages.Job;
using FENROREX.FENTEVIA.Pages.LanguageFilter;
using FENROREX.FENTEVIA.Pages.License;
using FENROREX.FENTEVIA.Pages.Messaging;
using FENROREX.FENTEVIA.Pages.SearchEngine;
using FENROREX.FENTEVIA.Pages.SopMessageViewer;
using FENROREX.FENTEVIA.Pages.Tools.AQL;
using FENROREX.FENTEVIA.TopMenu;
using FENROREX.FENTEVIA.UserControls.Navigation;
using FENROREX.FENTEVIA.ViewModel.Windows;
using FENROREX.Toolkit.RestApiInterfaces;
using FENROREX.Toolkit.Versioning;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Localization;
using FENROREX.Toolkit.Wpf.Toolkit;
using Grace.DependencyInjection;

namespace FENROREX.FENTEVIA.Model
{
    /// <summary>
    /// Composes the program in the container and makes its main window.
    /// </summary>
    public static class AppConfiguration
    {
        /// <summary>
        /// Registers every class the program's constructors ask for (singletons: one object per
        /// thing, whatever interfaces it serves), makes the views and binds them, and locates the
        /// main window. Runs on the UI thread, where the views and the view models that are
        /// dependency objects must be made. An exception comes back as Err.
        /// </summary>
        public static IResult<Window> GetMainWindow(DependencyInjectionContainer container)
        {
            return Fp.Result<Window>(() =>
            {
                // Made before Configure so that the object exported as an IView and the object
                // later passed to Bind are one and the same.
                var serverStateView = new RootButtonView();

                container.Configure(c =>
                {
                    // Settings, version and the auth module over the licence engine.
                    c.Export<CacheFolderProvider>().As<ICacheFolderProvider>().Lifestyle.Singleton();
                    // One VersionProvider answers both version requests and the user-agent header,
                    // so the header comes from the same object that reports the version.
                    c.Export<VersionProvider>().As<IVersionProvider>().As<IUserAgentHeaderProvider>().Lifestyle.Singleton();
                    c.Export<AppAuthSettings>().As<IAppAuthSettings>().Lifestyle.Singleton();
                    // Auth, plan features, session and API URL all resolve to this one
                    // AppAuthService, so consumers of any of the four share the same object and
                    // its state.
                    c.Export<AppAuthService>()
                        .As<IAppAuthService>().As<IPlanFeaturesProvider>().As<ISessionProvider>().As<IApiUrlProvider>()
                        .Lifestyle.Singleton();

                    // The model services.
                    c.Export<CatalogueStore>().As<CatalogueStore>().Lifestyle.Singleton();
                    // Also exported under its own type, so constructors that ask for the concrete
                    // ContextReseter get the same instance as those asking for either interface.
                    c.Export<ContextReseter>()
                        .As<ContextReseter>().As<IContextReseter>().As<IContextReseterObserver>()
                        .Lifestyle.Singleton();
                    c.Export<WebApiSystem>().As<IWebApiSystem>().Lifestyle.Singleton();
                    // The cache and its update state are one object, so the reported update state
                    // is that of the cache in use.
                    c.Export<CacheSystem>().As<ICacheSystem>().As<ICacheUpdateStateProvider>().Lifestyle.Singleton();
                    c.Export<InitialLoader>().As<IInitialLoader>().Lifestyle.Singleton();
                    c.Export<IntervalSchedulerService>().As<ISchedulerService>().Lifestyle.Singleton();
                    c.Export<PingService>().As<IPingService>().Lifestyle.Singleton();
                    c.Export<LineDataProvider>().As<ILineDataProvider>().Lifestyle.Singleton();
                    c.Export<ContentLanguageProvider>().As<IContentLanguageProvider>().Lifestyle.Singleton();
                    // The data layer, the defect image files and the ratings are one object;
                    // DefectImageProvider reads its files through the IDefectImageFiles side of
                    // it.
                    c.Export<DataLayer>()
                        .As<IDataLayer>().As<IDefectImageFiles>().As<IDefectRatingProvider>()
                        .Lifestyle.Singleton();
                    // Icons and full images come from one provider, which decodes the files named
                    // by the IDefectImageFiles registered above.
                    c.Export<DefectImageProvider>().As<IDefectIconProvider>().As<IDefectImageProvider>().Lifestyle.Singleton();
                    // The defect main page's feature model is the same object as the general
                    // feature availability, so both report the same features.
                    c.Export<FeatureAvailabilityProvider>()
                        .As<IFeatureAvailabilityProvider>().As<IDefectMainPageFeaturesModel>()
                        .Lifestyle.Singleton();
                    c.Export<SopMessageProvider>().As<ISopMessageProvider>().Lifestyle.Singleton();
                    c.Export<SearchEngineModel>().As<ISearchEngineModel>().Lifestyle.Singleton();
                    // The AQL view model reaches the calculator only through IAQLCalculator, and
                    // one instance serves every calculation.
                    c.Export<SamplingPlanCalculator>().As<IAQLCalculator>().Lifestyle.Singleton();
                    // The user context and the user-state observer are one object.
                    c.Export<UserContext>().As<IUserContext>().As<IUserStateObserver>().Lifestyle.Singleton();
                    c.Export<ContainerContext>().As<IContainerContext>().Lifestyle.Singleton();
                    c.Export<JobContext>().As<IJobContext>().Lifestyle.Singleton();
                    c.Export<Messenger>().As<IMessenger>().Lifestyle.Singleton();

                    // The window and the models behind its header, top menu and demo notice.
                    c.Export<LocalizationContext>().As<ILocalizationContext>().Lifestyle.Singleton();
                    // Reachable by its concrete type and as ITopMenuModel, both giving the same
                    // object.
                    c.Export<TopMenuBinds>().As<TopMenuBinds>().As<ITopMenuModel>().Lifestyle.Singleton();
                    c.Export<JobStateModel>().As<IJobStateModel>().Lifestyle.Singleton();
                    c.Export<JobStateObserver>().As<IJobStateObserver>().Lifestyle.Singleton();
                    c.Export<DemoModeModel>().As<DemoModeModel>().Lifestyle.Singleton();
                    // Exported as its own type because the final Locate asks for MainWindow
                    // itself; pages that navigate through IMainWindow, and anything needing
                    // ICommandContext, get this same window.
                    c.Export<MainWindow>().As<MainWindow>().As<IMainWindow>().As<ICommandContext>().Lifestyle.Singleton();
                    c.Export<ContextResetView>().As<ContextResetView>().Lifestyle.Singleton();

                    // The view models, each found by its Key, and the factories.
                    c.Export<ServerStateModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<LoginPageViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<SendMessageViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<FixItViewViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<LanguageFilterView>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<DefectIconSliderViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<DefectMainPageViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<ImageSliderViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<DefectSopMessageViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<AQLCalcModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<JobChangeViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    c.Export<LicenseInfoViewModel>().As<IViewModel>().Lifestyle.Singleton();
                    // Registered as an IViewModelFactory rather than an IViewModel.
                    c.Export<SearchEngineModelFactory>().As<IViewModelFactory>().Lifestyle.Singleton();

                    // The views: the top-menu entries (Key, Order, two-step modal page key) and the
                    // server-state button.
                    c.ExportInstance(MenuElement("login", 1, "FENTEVIA.Keys.LoginPage")).As<IView>();
                    c.ExportInstance(MenuElement("send_message", 2, "FENTEVIA.Keys.SendMessagePage")).As<IView>();
                    c.ExportInstance(MenuElement("job_change", 3, "FENTEVIA.Keys.JobChangePage")).As<IView>();
                    c.ExportInstance(MenuElement("settings", 4, "FENTEVIA.Keys.SettingsMenuPage")).As<IView>();
                    c.ExportInstance(MenuElement("license_info", 5, "FENTEVIA.Keys.LicenseInfoPage")).As<IView>();
                    // The same button created at the top, which sits among the IView instances
                    // next to the menu entries.
                    c.ExportInstance(serverStateView).As<IView>();

                    // As a singleton, the connector located after Configure to bind the button is
                    // the same one every later Locate returns.
                    c.Export<ViewViewModelConnector>().As<IViewViewModelConnector>().Lifestyle.Singleton();
                });

                // MainWindow binds the top-menu entries; the server-state button is bound here.
                container.Locate<IViewViewModelConnector>().Bind(new IView[] { serverStateView });

                // The first Locate builds the window singleton and whatever its constructor needs;
                // later requests for MainWindow, IMainWindow or ICommandContext return this
                // object.
                return container.Locate<MainWindow>();
            });
        }

        /// <summary>
        /// Fills only Key, Order and ModalPageUriKey; the element's other properties keep their
        /// defaults.
        /// </summary>
        private static TopMenuElement MenuElement(string key, int order, string modalPageUriKey)
        {
            return new TopMenuElement { Key = key, Order = order, ModalPageUriKey = modalPageUriKey };
        }
    }
}
