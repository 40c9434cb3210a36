// Stand-in for the maker's toolkit (FENROREX.Toolkit): a read-only collection that follows a source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace FENROREX.Toolkit.Rx
{
    /// <summary>A read-only list that reports when its items change.</summary>
    public interface IReadOnlyReactiveCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
    }

    /// <summary>
    /// Holds the latest item list of a source, as long as the source lives; each new list
    /// replaces the items and raises a Reset.
    /// </summary>
    public sealed class FollowingReactiveCollection<T> : IReadOnlyReactiveCollection<T>
    {
        private IReadOnlyList<T> _items = new T[0];

        public FollowingReactiveCollection(IObservable<IEnumerable<T>> source)
        {
            source.Subscribe(items =>
            {
                _items = items.ToList();
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class ReactiveCollectionExtensions
    {
        /// <summary>One Unit for every change of the collection.</summary>
        public static IObservable<Unit> ObserveAnyChange<T>(this IReadOnlyReactiveCollection<T> source)
        {
            return Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => source.CollectionChanged += h,
                    h => source.CollectionChanged -= h)
                .Select(_ => Unit.Default);
        }
    }
}
