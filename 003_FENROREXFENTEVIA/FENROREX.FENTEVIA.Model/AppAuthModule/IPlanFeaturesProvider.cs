using FENROREX.AppAuth.AuthInfo;
using Reactive.Bindings;

namespace FENROREX.AppAuthModule
{
    /// <summary>
    /// The plan features of the current licence (demo mode, feedback, top defects).
    /// </summary>
    public interface IPlanFeaturesProvider
    {
        IReadOnlyReactiveProperty<IPlanFeatures> PlanFeatures { get; }
    }
}
