// Stand-in for the maker's toolkit (FENROREX.Toolkit): Rx helpers, in the namespace the callers import.
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace FENROREX.Toolkit.Wpf.Toolkit
{
    public static class ObservableExtensions
    {
        /// <summary>One Unit for every value of the source.</summary>
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return source.Select(_ => Unit.Default);
        }

        /// <summary>One Unit when the source completes (also when it had no values).</summary>
        public static IObservable<Unit> AsSingleUnitObservable<T>(this IObservable<T> source)
        {
            return source.Select(_ => Unit.Default).LastOrDefaultAsync();
        }
    }
}
