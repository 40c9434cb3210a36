using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.View
{
    /// <summary>
    /// The defect page's view of one defect: as it was opened (InitialDefect) and in the language
    /// shown (Defect). Each pair of them reaches the properties and the callback on the dispatcher
    /// of the thread that made this view.
    /// </summary>
    public sealed class DefectView : INotifyPropertyChanged, IDisposable
    {
        private readonly IDisposable _updates;
        private IDefect _defect;
        private IDefect _initialDefect;
        private bool _haveImages;
        private FlowDirection _langFlowDirection;

        /// <param name="defect">The defect in the language shown; one for each initial defect.</param>
        /// <param name="initialDefect">The defect in the language the page was opened with.</param>
        /// <param name="onLoaded">Called with (initial, translated).</param>
        public DefectView(IObservable<IDefect> defect, IObservable<IDefect> initialDefect, Action<IDefect, IDefect> onLoaded)
        {
            _updates = initialDefect
                .Zip(defect, (initial, translated) => new { initial, translated })
                .ObserveOnDispatcher()
                .Subscribe(pair =>
                {
                    InitialDefect = pair.initial;
                    Defect = pair.translated;
                    onLoaded(pair.initial, pair.translated);
                });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IDefect Defect
        {
            get => _defect;
            private set => Set(ref _defect, value);
        }

        public IDefect InitialDefect
        {
            get => _initialDefect;
            private set => Set(ref _initialDefect, value);
        }

        /// <summary>Whether the defect has an icon, so its images can be opened.</summary>
        public bool HaveImages
        {
            get => _haveImages;
            set => Set(ref _haveImages, value);
        }

        public FlowDirection LangFlowDirection
        {
            get => _langFlowDirection;
            set => Set(ref _langFlowDirection, value);
        }

        public void Dispose()
        {
            _updates.Dispose();
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
