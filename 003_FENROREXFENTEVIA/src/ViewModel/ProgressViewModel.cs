using System;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.ViewModel
{
    /// <summary>
    /// The loading page's progress (percent). Reports may come from any thread.
    /// </summary>
    public class ProgressViewModel : IProgress<double>
    {
        private readonly ReactivePropertySlim<double> _progress = new ReactivePropertySlim<double>();

        /// <summary>The last reported value; the loading page binds to Progress.Value.</summary>
        public IReadOnlyReactiveProperty<double> Progress => _progress;

        public void Report(double value)
        {
            _progress.Value = value;
        }
    }
}
