// Stand-in for the maker's toolkit (FENROREX.Toolkit): Rx helpers.
using System;
using System.Reactive.Disposables;

namespace FENROREX.Toolkit.Rx
{
    public static class DisposableExtensions
    {
        /// <summary>Adds the subscription to the composite, which disposes it with the rest.</summary>
        public static T AddTo<T>(this T disposable, CompositeDisposable composite)
            where T : IDisposable
        {
            composite.Add(disposable);
            return disposable;
        }
    }
}
