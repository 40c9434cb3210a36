// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): views, view models and their factories.
using System;
using System.Reactive;

namespace FENROREX.Toolkit.Wpf
{
    /// <summary>A view that a view model of the same key binds to.</summary>
    public interface IView
    {
        string Key { get; }

        IObservable<Unit> OnShow { get; }

        IObservable<Unit> OnHide { get; }
    }

    /// <summary>A view model, found by its key; pages get it as their DataContext.</summary>
    public interface IViewModel
    {
        string Key { get; }

        bool IsBound { get; }

        void Bind(IView view);

        void ApplyActivationParameter(object parameter);
    }

    /// <summary>Makes a new view model of its key on each call.</summary>
    public interface IViewModelFactory
    {
        string Key { get; }

        IViewModel GetViewModel();
    }
}
