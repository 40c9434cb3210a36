using FENROREX.FENTEVIA.Domain.UiNavigation;

namespace FENROREX.FENTEVIA.Domain.JobContext
{
    /// <summary>
    /// The observer for the <see cref="IJobStateModel"/>.
    /// </summary>
    public interface IJobStateObserver
    {
        /// <summary>
        /// Sets new navigation.
        /// </summary>
        /// <param name="navigation">New navigation.</param>
        void SetNavigation(PageNavigation navigation);
    }
}
