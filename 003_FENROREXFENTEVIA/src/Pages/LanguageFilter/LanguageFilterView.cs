/*
 * Holds an ILanguageFilterModel for data binding and raises PropertyChanged whenever it is
 * replaced. ApplyActivationParameter unwraps an activation parameter carrying such a model and
 * hands it to UpdateView, which stores it through the CurrentModel setter so the notification
 * fires. The view model identifies itself by a fixed key.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FantasyNet;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Wpf;

namespace FENROREX.FENTEVIA.Pages.LanguageFilter
{
    public class LanguageFilterView : INotifyPropertyChanged, IViewModel
    {
        private ILanguageFilterModel _currentModel;
        public ILanguageFilterModel CurrentModel
        {
            get => _currentModel;
            set
            {
                // Assigning the same reference again changes nothing and raises no event, so
                // bindings are not refreshed needlessly.
                if (_currentModel == value) return;
                _currentModel = value;
                OnPropertyChanged(nameof(CurrentModel));
            }
        }
        public string Key => "lang_filter";
        public bool IsBound => true;

        public void Bind(IView view)
        {
            throw new System.NotSupportedException();
        }

        public void ApplyActivationParameter(object parameter)
        {
            // The as cast gives null when the parameter is any other type.
            Fp.Some(parameter as IViewModelParameter<ILanguageFilterModel>)
                .Map(param => param.Parameter)
                .Match(UpdateView, null);
        }
        private void UpdateView(ILanguageFilterModel model)
        {
            CurrentModel = model;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(
            [CallerMemberName] string propertyName = null)
        {
            // The ?. skips raising the event when nothing has subscribed.
            this.PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
