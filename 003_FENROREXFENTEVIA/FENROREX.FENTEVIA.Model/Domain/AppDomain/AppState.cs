using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Domain.AppDomain
{
    /// <summary>
    /// The app's ready flag; it starts not ready and the loader sets it.
    /// </summary>
    public class AppState : IAppStateProvider
    {
        private readonly ReactivePropertySlim<bool> _isInReadyState = new ReactivePropertySlim<bool>(false);

        public IReadOnlyReactiveProperty<bool> IsInReadyState => _isInReadyState;

        public void SetState(bool ready)
        {
            _isInReadyState.Value = ready;
        }
    }
}
