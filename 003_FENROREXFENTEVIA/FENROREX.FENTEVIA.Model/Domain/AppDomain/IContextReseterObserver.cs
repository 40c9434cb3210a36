using System;

namespace FENROREX.FENTEVIA.Model.Domain.AppDomain
{
    /// <summary>
    /// Watches the resets of the model.
    /// </summary>
    public interface IContextReseterObserver
    {
        /// <summary>
        /// One progress stream per reset: fractions from 0 to 1, completed when the reset ends.
        /// </summary>
        IObservable<IObservable<float>> OnResetStarted { get; }

        /// <summary>
        /// True while a reset runs.
        /// </summary>
        bool AtUpdateProcess { get; }
    }
}
