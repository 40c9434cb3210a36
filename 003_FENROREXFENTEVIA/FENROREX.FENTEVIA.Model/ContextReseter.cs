using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using NLog;

namespace FENROREX.FENTEVIA.Model
{
    /// <summary>
    /// Reloads every part of the model from the cache folder: the parts follow the catalogue of the
    /// store, so a reset is the store's reload, reported as it starts, progresses and ends.
    /// </summary>
    public sealed class ContextReseter : IContextReseter, IContextReseterObserver
    {
        private static readonly Logger Logger = LogManager.GetLogger("Model.ContextReseter");
        private readonly CatalogueStore _catalogueStore;
        private readonly Subject<IObservable<float>> _resetStarted = new Subject<IObservable<float>>();
        private readonly Subject<Unit> _contextReseted = new Subject<Unit>();
        private volatile bool _atUpdateProcess;

        public ContextReseter(CatalogueStore catalogueStore)
        {
            _catalogueStore = catalogueStore;
        }

        public IObservable<IObservable<float>> OnResetStarted => _resetStarted;

        public bool AtUpdateProcess => _atUpdateProcess;

        public IObservable<Unit> OnContextReseted => _contextReseted;

        /// <summary>
        /// Runs a reset on a pool thread; the result completes when the reset has ended and carries
        /// the error when the cache folder could not be read.
        /// </summary>
        public IObservable<Unit> Reset()
        {
            return Observable.Start(() =>
            {
                // Replayed, so a watcher that subscribes late still sees the whole progress.
                var progress = new ReplaySubject<float>();
                _atUpdateProcess = true;
                _resetStarted.OnNext(progress);
                try
                {
                    progress.OnNext(0f);
                    _catalogueStore.Reload();
                    progress.OnNext(1f);
                }
                finally
                {
                    _atUpdateProcess = false;
                    progress.OnCompleted();
                }

                Logger.Info("Model reloaded from the cache folder.");
                _contextReseted.OnNext(Unit.Default);
            });
        }
    }
}
