/*
 * Shows the SOP message for a defect classification in a chosen content language. The page only
 * loads its XAML. Its view model gets a classification and language code through
 * ApplyActivationParameter and asks the SOP message provider for that message. On the dispatcher
 * it turns the text into inlines and sets the flow direction from the matching content language.
 * Each activation replaces the previous subscription, and Dispose ends the current one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using FantasyNet;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.FENTEVIA.Pages.DefectMainPage;
using FENROREX.Toolkit.Wpf;

namespace FENROREX.FENTEVIA.Pages.SopMessageViewer
{
    /// <summary>
    /// Interaction logic for DefectSopMessage.xaml
    /// </summary>
    public partial class DefectSopMessage : FENTEVIAPageBase
    {
        public DefectSopMessage()
        {
            this.InitializeComponent();
        }
    }

    /// <summary>
    /// Setters raise PropertyChanged only when the value actually differs, so bindings refresh once
    /// per real change.
    /// </summary>
    public sealed class DefectSopMessageViewModel : INotifyPropertyChanged, IViewModel, IDisposable
    {
        private readonly FENROREX.FENTEVIA.Model.Sop.ISopMessageProvider _sopMessageProvider;
        private readonly IContentLanguageProvider _languageProvider;
        private DefectClassificationName _classification;
        private FlowDirection _langFlowDirection;
        private ObservableCollection<Inline> _message;

        public DefectClassificationName Classification
        {
            get { return this._classification; }
            set
            {
                if (value == this._classification) return;
                this._classification = value;
                this.OnPropertyChanged();
            }
        }

        public string Key => "sop";

        public bool IsBound => true;

        public ObservableCollection<Inline> Message
        {
            get { return this._message; }
            set
            {
                if (Equals(value, this._message)) return;
                this._message = value;
                this.OnPropertyChanged();
            }
        }

        public FlowDirection LangFlowDirection
        {
            get { return this._langFlowDirection; }
            set
            {
                if (value == this._langFlowDirection) return;
                this._langFlowDirection = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the subscription to the latest SOP message request. Assigning a new one disposes
        /// the one before, so a slower earlier reply cannot overwrite the current view.
        /// </summary>
        private readonly SerialDisposable _updates = new SerialDisposable();

        public DefectSopMessageViewModel(FENROREX.FENTEVIA.Model.Sop.ISopMessageProvider sopMessageProvider,
            IContentLanguageProvider languageProvider)
        {
            this._sopMessageProvider = sopMessageProvider;
            this._languageProvider = languageProvider;

        }

        public void Bind(IView view)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The as-cast yields null for any parameter that is not a view-model parameter carrying a
        /// classification and language code. A carried pair is handed to UpdateView.
        /// </summary>
        public void ApplyActivationParameter(object parameter)
        {
            Fp.Map(
                    Fp.Some(parameter as IViewModelParameter<(DefectClassificationName, int)>),
                    p => p.Parameter)
                .Match(
                    this.UpdateView,
                    null);
            
        }

        private void UpdateView((DefectClassificationName classification, int lcid) parameters)
        {
            // The provider takes the classification as its integer enum value and the language as
            // an LCID.
            int classification = (int)parameters.Item1;
            int languageCode = parameters.Item2;

            // ObserveOnDispatcher moves the reply onto the UI thread, where the Run and LineBreak
            // elements are built and the bound properties change.
            this._updates.Disposable = this._sopMessageProvider.GetSopMessage(classification, languageCode)
                .ObserveOnDispatcher()
                .Subscribe((message) => this.UpdateView(message, parameters.Item1, parameters.Item2));
            
        }

        private void UpdateView(FENTEVIA.Model.Domain.Interfaces.ISopMessage message, DefectClassificationName classification, int lcid)
        {

            // ContentLanguages.Value may be null and the LCID may match no language; either case
            // falls back to left-to-right.
            var language = this._languageProvider.ContentLanguages.Value
                ?.FirstOrDefault((l) => l.Lcid == lcid);
            this.LangFlowDirection = language != null && language.IsRightToLeftOriented
                ? FlowDirection.RightToLeft
                : FlowDirection.LeftToRight;
            this.Classification = classification;
            // Each newline becomes a LineBreak between Runs: "A\nB" gives Run A, LineBreak, Run B,
            // and a trailing newline leaves an empty final Run.
            var lines = message.MessageText.Split('\n');

            var newContent = new ObservableCollection<Inline>();
            
            for (int i = 0; i < lines.Length; i++)
            {
                newContent.Add(new Run(lines[i]));

                if (i < lines.Length - 1)
                {
                    newContent.Add(new LineBreak());
                }
            }

            // A fresh collection is assigned rather than edited in place, so one change
            // notification replaces the whole text.
            this.Message = newContent;
        }

        public void Dispose()
        {
            // Ends the current message subscription; SerialDisposable also disposes any
            // subscription assigned after this.
            this._updates.Dispose();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
