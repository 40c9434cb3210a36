using System;

namespace FENROREX.FENTEVIA.Model.SchedulerService
{
    /// <summary>
    /// Runs actions periodically in the background.
    /// </summary>
    public interface ISchedulerService
    {
        /// <summary>
        /// Runs the action with the tick number once every period, the first time one period from
        /// now; disposing the result stops it.
        /// </summary>
        IDisposable ScheduleEvery(TimeSpan period, Action<long> action);
    }
}
