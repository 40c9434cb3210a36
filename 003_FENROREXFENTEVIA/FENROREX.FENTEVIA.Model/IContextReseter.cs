using System;
using System.Reactive;

namespace FENROREX.FENTEVIA.Model
{
    /// <summary>
    /// Tells when the model has been reloaded from the cache folder.
    /// </summary>
    public interface IContextReseter
    {
        /// <summary>
        /// One Unit after each reset has ended.
        /// </summary>
        IObservable<Unit> OnContextReseted { get; }
    }
}
