// Stand-in for the maker's toolkit: a dependency property as a ReactiveProperty, in the namespace
// its caller imports (the served ReactiveProperty 8.2.0 has no such extension).
using System;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;

namespace Reactive.Bindings.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>A ReactiveProperty that holds the dependency property's value and follows its changes.</summary>
        public static ReactiveProperty<T> ToReactiveProperty<T>(this DependencyObject self, DependencyProperty dp,
            IScheduler scheduler, ReactivePropertyMode mode)
        {
            var descriptor = DependencyPropertyDescriptor.FromProperty(dp, self.GetType());
            var changes = Observable.FromEventPattern<EventHandler, EventArgs>(
                    h => descriptor.AddValueChanged(self, h),
                    h => descriptor.RemoveValueChanged(self, h))
                .Select(_ => (T)self.GetValue(dp));
            return new ReactiveProperty<T>(changes, scheduler, (T)self.GetValue(dp), mode);
        }
    }
}
