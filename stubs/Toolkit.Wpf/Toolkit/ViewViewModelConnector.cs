// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): finds views and view models by key.
using System.Collections.Generic;
using System.Linq;
using FantasyNet;

namespace FENROREX.Toolkit.Wpf.Toolkit
{
    public interface IViewViewModelConnector
    {
        IEnumerable<IView> Views { get; }

        void Bind(IEnumerable<IView> views);

        IOption<IView> GetView(string key);

        IOption<IViewModel> GetViewModel(string key);
    }

    /// <summary>
    /// Holds the program's views, view models and view-model factories and matches them by key.
    /// </summary>
    public class ViewViewModelConnector : IViewViewModelConnector
    {
        private readonly List<IViewModel> _viewModels;
        private readonly List<IViewModelFactory> _factories;

        public ViewViewModelConnector(IEnumerable<IView> views, IEnumerable<IViewModel> viewModels,
            IEnumerable<IViewModelFactory> factories)
        {
            Views = views.ToList();
            _viewModels = viewModels.ToList();
            _factories = factories.ToList();
        }

        public IEnumerable<IView> Views { get; }

        /// <summary>Binds each view to the not yet bound view model of the same key, if there is one.</summary>
        public void Bind(IEnumerable<IView> views)
        {
            foreach (var view in views)
            {
                _viewModels.FirstOrDefault(vm => vm.Key == view.Key && !vm.IsBound)?.Bind(view);
            }
        }

        public IOption<IView> GetView(string key) => Views.FirstOrDefault(v => v.Key == key).Some();

        /// <summary>The view model of that key, or else a new one from the factory of that key.</summary>
        public IOption<IViewModel> GetViewModel(string key)
        {
            return (_viewModels.FirstOrDefault(vm => vm.Key == key)
                    ?? _factories.FirstOrDefault(f => f.Key == key)?.GetViewModel())
                .Some();
        }
    }
}
