/*
 * Shows one defect in a WPF view model, with its icon, a language filter, links to its fix-it and
 * SOP pages, and the text flow direction of its language. Activation, a restored navigation state
 * or a language choice passes a defect id, part ids, a process id and two language ids into
 * UpdateViewModel. UpdateViewModel saves these values as the navigation state and builds
 * observables that load the defect in its initial language and translate it if needed. On the
 * dispatcher thread it then replaces the DefectView. A callback given to DefectView gets the
 * initial and translated defect and rebuilds the icon, page parameters, language filter and flow
 * direction.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using FantasyNet;
using FENROREX.FENTEVIA.Domain.UiNavigation;
using FENROREX.FENTEVIA.Model.Domain.ContentAvailability;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.FENTEVIA.Pages.DefectIconsSlider;
using FENROREX.FENTEVIA.Pages.LanguageFilter;
using FENROREX.FENTEVIA.Pages.SearchEngine;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Localization;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Pages.DefectMainPage
{
    /// <summary>
    /// The view model derives from DependencyObject, so its dependency properties must be set on
    /// the thread that created it, which is why updates are marshalled through Dispatcher.
    /// </summary>
    public sealed class DefectMainPageViewModel : DependencyObject, IViewModel, INavigationModel, IDisposable
    {
        public static readonly DependencyProperty DefectIconProperty = DependencyProperty.Register(
            nameof(DefectIcon), typeof(DefectIconView), typeof(DefectMainPageViewModel), new PropertyMetadata(default(DefectIconView)));


        public static readonly DependencyProperty DefectIconSliderParametersProperty = DependencyProperty.Register(
            nameof(DefectIconSliderParameters), typeof(OpenPageParameters<DefectIconSliderParameters>), typeof(DefectMainPageViewModel), new PropertyMetadata(default(OpenPageParameters<DefectIconSliderParameters>)));


        public static readonly DependencyProperty DefectViewProperty = DependencyProperty.Register("DefectView",
            typeof(DefectView), typeof(DefectMainPageViewModel), new PropertyMetadata(null));

        public static readonly DependencyProperty FixItPageParameterProperty = DependencyProperty.Register(
            nameof(FixItPageParameter), typeof(IViewModelParameter<(int defectId, int lcid)>), typeof(DefectMainPageViewModel), new PropertyMetadata(default(IViewModelParameter<(int defectId, int lcid)>)));

        public static readonly DependencyProperty SopPageParameterProperty = DependencyProperty.Register(
            nameof(SopPageParameter), typeof(IViewModelParameter<(DefectClassificationName, int)>), typeof(DefectMainPageViewModel), new PropertyMetadata(null));

        public static readonly DependencyProperty LangFilterViewProperty = DependencyProperty.Register(
            nameof(LangFilterView), typeof(ILanguageFilterModel), typeof(DefectMainPageViewModel), new PropertyMetadata(default(ILanguageFilterModel)));

        /// <summary>
        /// The empty array in the metadata is a single default instance, shared by every view model
        /// that has not set PartIds.
        /// </summary>
        public static readonly DependencyProperty PartIdsProperty = DependencyProperty.Register(
            nameof(PartIds), typeof(int[]), typeof(DefectMainPageViewModel), new PropertyMetadata(new int[0]));

        public static readonly DependencyProperty SearchEngineParameterProperty = DependencyProperty.Register(
            nameof(SearchEngineParameter), typeof(SearchEngineParameter), typeof(DefectMainPageViewModel), new PropertyMetadata(new SearchEngineParameter()));

        public static readonly DependencyProperty LangFlowDirectionProperty = DependencyProperty.Register(
            nameof(LangFlowDirection), typeof(FlowDirection), typeof(DefectMainPageViewModel), new PropertyMetadata(FlowDirection.LeftToRight));

        private readonly IDataLayer _dataLayer;
        private readonly IDefectIconProvider _iconProvider;
        private readonly IContentLanguageProvider _languageProvider;
        /// <summary>
        /// Starts as true and is exposed read-only through IsRestored.
        /// </summary>
        private readonly ReactiveProperty<bool> _restoreState = new ReactiveProperty<bool>(true, ReactivePropertyMode.DistinctUntilChanged);
        /// <summary>
        /// Starts empty, so the parameterless UpdateViewModel does nothing until
        /// ApplyActivationParameter has stored a parameter.
        /// </summary>
        private IOption<IViewModelParameter<DefectMainPageParameters>> _parameter = Fp.None<IViewModelParameter<DefectMainPageParameters>>();
        
        /// <summary>
        /// Stays null until the first UpdateViewModel call, so GetState returns null before that.
        /// </summary>
        private NavigationModelState _internalNavState;

        public DefectMainPageViewModel(IDataLayer dataLayer, IDefectIconProvider iconProvider, IContentLanguageProvider languageProvider,
            IFeatureAvailabilityProvider featureProvider)
        {
            _dataLayer = dataLayer;
            _iconProvider = iconProvider;
            _languageProvider = languageProvider;

            ContentAvailability = new DefectMainPagePermissionView(featureProvider.DefectMainPageFeaturesModel);

            // Bound commands send the selected part ids to ExecuteSelectPartCommand.
            SelectPart = FENROREX.Toolkit.Rx.ReactiveCommand.Create<int[]>(ExecuteSelectPartCommand);
        }

        public DefectMainPagePermissionView ContentAvailability { get; }

        public DefectIconView DefectIcon
        {
            get => (DefectIconView) GetValue(DefectIconProperty);
            set => SetValue(DefectIconProperty, value);
        }


        public OpenPageParameters<DefectIconSliderParameters> DefectIconSliderParameters
        {
            get => (OpenPageParameters<DefectIconSliderParameters>) GetValue(DefectIconSliderParametersProperty);
            set => SetValue(DefectIconSliderParametersProperty, value);
        }

        public DefectView DefectView
        {
            get => (DefectView) GetValue(DefectViewProperty);
            set => SetValue(DefectViewProperty, value);
        }

        public ILanguageFilterModel LangFilterView
        {
            get => (ILanguageFilterModel) GetValue(LangFilterViewProperty);
            set => SetValue(LangFilterViewProperty, value);
        }

        public int[] PartIds
        {
            get => (int[]) GetValue(PartIdsProperty);
            set => SetValue(PartIdsProperty, value);
        }

        public SearchEngineParameter SearchEngineParameter
        {
            get => (SearchEngineParameter) GetValue(SearchEngineParameterProperty);
            set => SetValue(SearchEngineParameterProperty, value);
        }

        public System.Windows.Input.ICommand SelectPart { get; }

        private void ExecuteChangeDefectLanguage(int lcid)
        {
            // A language switch reuses the values of the defect shown, also after a Back restore,
            // and keeps its initial language. Only the displayed language changes.
            UpdateViewModel(_internalNavState.DefectId, _internalNavState.PartsId, _internalNavState.ProcessId, lcid, _internalNavState.InitialLcid);
        }

        private void ExecuteSelectPartCommand(int[] partIds)
        {
            // Uses the process id from the saved state and the part ids from the command; for
            // example, process 7 with parts [3, 5] opens the slider page with exactly those
            // values.
            DefectIconSliderParameters =
                new OpenPageParameters<DefectIconSliderParameters>
                {
                    ViewUriKey = "FENTEVIA.Keys.DefectIconSliderPage",
                    Parameter = new DefectIconSliderParameters {ProcessId = _internalNavState.ProcessId, PartIds = partIds}
                };
        }

        public IViewModelParameter<(int defectId, int lcid)> FixItPageParameter
        {
            get => (IViewModelParameter<(int defectId, int lcid)>) GetValue(FixItPageParameterProperty);
            set => SetValue(FixItPageParameterProperty, value);
        }

        /// <summary>The SOP page of the shown defect's classification, in its language.</summary>
        public IViewModelParameter<(DefectClassificationName, int)> SopPageParameter
        {
            get => (IViewModelParameter<(DefectClassificationName, int)>) GetValue(SopPageParameterProperty);
            set => SetValue(SopPageParameterProperty, value);
        }

        public bool IsBound => true;

        public string Key => "defect_main_page";

        public FlowDirection LangFlowDirection
        {
            get => (FlowDirection) GetValue(LangFlowDirectionProperty);
            set => SetValue(LangFlowDirectionProperty, value);
        }

        public void ApplyActivationParameter(object parameter)
        {
            // The parameter is read by UpdateViewModel at once; a later language switch rebuilds
            // from the saved navigation state.
            _parameter = Fp.Some(parameter as IViewModelParameter<DefectMainPageParameters>);
            UpdateViewModel();
        }


        public void Bind(IView view)
        {
            // Binding is not done through this method; IsBound always reports true instead.
            throw new NotSupportedException();
        }

        private void UpdateDefectViewHaveImages(bool haveIcon)
        {
            // Icon data may arrive on another thread, so the flag is set through the dispatcher,
            // on whichever DefectView is current when the action runs.
            Dispatcher.BeginInvoke((Action) (() => { DefectView.HaveImages = haveIcon; }));
        }

        private void UpdateViewModel()
        {
            // Only the Some branch acts. On activation the requested language also serves as the
            // initial language, so no translation happens at first.
            _parameter.Match(
                p => { UpdateViewModel(p.Parameter.DefectId, p.Parameter.PartIds, p.Parameter.ProcessId, p.Parameter.Lcid, p.Parameter.Lcid); }, null);
        }

        private void UpdateViewModel(int defectId, int[] partIds, int processId, int lcid, int initialLcid)
        {
            // The state is saved before any loading, so GetState and a later language switch
            // already see the new values while the defect is still loading.
            _internalNavState = new NavigationModelState()
            {
                DefectId = defectId,
                Lcid = lcid,
                ProcessId = processId,
                PartsId = partIds,
                InitialLcid = initialLcid
            };
            // ContentAvailability is updated from the defect in its initial language, not from the
            // translation.
            var initialDefectObservable = _dataLayer.GetDefect(defectId, initialLcid)
                .Do(defect => { ContentAvailability.UpdateViewForDefect(defect); });
            // With initial language 1033 and requested language 1031, the loaded defect has Lcid
            // 1033 and goes through TranslateDefect. A defect already in 1031 passes through
            // unchanged.
            var defectObservable = initialDefectObservable
                .SelectMany(defect => defect.Lcid != lcid ? TryTranslate(defect, lcid) : Observable.Return(defect));
            // If the caller is already on the owning thread, the view is rebuilt at once;
            // otherwise the rebuild is queued on the dispatcher.
            if (CheckAccess())
                UpdateViewModel(defectObservable, initialDefectObservable, partIds, processId);
            else
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    UpdateViewModel(defectObservable, initialDefectObservable, partIds, processId);
                }));
        }

        private IObservable<IDefect> TryTranslate(IDefect defect, int lcid)
        {
            return _dataLayer.TranslateDefect(defect, lcid);
        }

        private void UpdateViewModel(IObservable<IDefect> defectObservable, IObservable<IDefect> initialDefectObservable, int[] partIds, int processId)
        {
            // The previous view is disposed before it is replaced, so a rebuild does not leave the
            // old one alive.
            DefectView?.Dispose();
            DefectView = new DefectView(
                defectObservable,
                initialDefectObservable,
                (initial, translated) =>
                {
                    // The name and icon come from the defect in its initial language, while the
                    // fix-it and SOP parameters below use the translated defect's id and language.
                    var name = initial.Name;

                    // The old icon view is disposed each time the callback runs, before a new one
                    // is built.
                    DefectIcon?.Dispose();

                    var iconData =
                        _iconProvider.GetIconData(processId, initial.UniId, partIds)
                            .Do(optionalIcon => UpdateDefectViewHaveImages(optionalIcon.Map(icon => true).SomeOrNone()));

                    DefectIcon = new DefectIconView(
                        name,
                        iconData,
                        (
                            initial.UniId,
                            new[] {processId},
                            partIds));

                    // The fix-it page opens with the translated defect's id and language.
                    FixItPageParameter = new OpenPageParameters<(int defectId, int lcid)>
                        {Parameter = (translated.Id, translated.Lcid), ViewUriKey = "FENTEVIA.Keys.FixItViewPage"};
                    // The classification value is cast to DefectClassificationName and paired with
                    // the translated language.
                    SopPageParameter = new OpenPageParameters<(DefectClassificationName, int)>
                        {Parameter = ((DefectClassificationName) translated.Classification, translated.Lcid), ViewUriKey = "FENTEVIA.Keys.SopMessagePage"};

                    (LangFilterView as IDisposable)?.Dispose();
                    // The new filter preselects the translated language. A choice in it runs
                    // ExecuteChangeDefectLanguage, which rebuilds the page from the saved state.
                    LangFilterView = new LangFilterView(
                        _languageProvider,
                        FENROREX.Toolkit.Rx.ReactiveCommand.Create<int>(ExecuteChangeDefectLanguage),
                        translated.Lcid);

                    // The page, the icon view and the defect view all get the same direction,
                    // worked out from the translated language.
                    LangFlowDirection = GetFlowDirectionForLanguage(translated.Lcid);
                    DefectIcon.LangFlowDirection = LangFlowDirection;
                    DefectView.LangFlowDirection = LangFlowDirection;
                });
            // PartIds is set as soon as the new DefectView exists, without waiting for the
            // callback.
            PartIds = partIds;
        }

        private FlowDirection GetFlowDirectionForLanguage(int lcid)
        {
            // A language id that is not among the content languages gives null, which falls back
            // to LeftToRight.
            var language = _languageProvider.ContentLanguages.Value.FirstOrDefault(l => l.Lcid == lcid);
            // The ?? operator binds more tightly than ?:, so a null language counts as false
            // before the direction is chosen.
            return language?.IsRightToLeftOriented ?? false
                ? FlowDirection.RightToLeft
                : FlowDirection.LeftToRight;
        }

        public IReadOnlyReactiveProperty<bool> IsRestored => _restoreState;

        /// <summary>
        /// Returns the current state object. Each update creates a new one, so a returned state
        /// keeps the values it had when it was taken.
        /// </summary>
        public IModelState GetState()
        {
            return _internalNavState;
        }

        public void SetState(IModelState modelState)
        {
            // Other state types are ignored. A saved state replays both the displayed and the
            // initial language, so a translated page comes back translated.
            if (modelState is NavigationModelState navModelState)
            {
                UpdateViewModel(navModelState.DefectId, navModelState.PartsId, navModelState.ProcessId, navModelState.Lcid,
                    navModelState.InitialLcid);
            }
        }

        /// <summary>
        /// Disposes the defect view, icon view, language filter and restore flag that this view
        /// model created.
        /// </summary>
        public void Dispose()
        {
            DefectView?.Dispose();
            DefectIcon?.Dispose();
            (LangFilterView as IDisposable)?.Dispose();
            _restoreState.Dispose();
        }

        /// <summary>
        /// Holds everything UpdateViewModel needs to rebuild the page. PartsId keeps a reference to
        /// the caller's array rather than a copy of it.
        /// </summary>
        private class NavigationModelState : IModelState
        {
            public int DefectId;
            public int InitialLcid;
            public int Lcid;
            public int[] PartsId;
            public int ProcessId;
        }
    }
}
