using System;
using System.Reactive.Linq;

namespace FENROREX.FENTEVIA.Model.SchedulerService
{
    /// <summary>
    /// Schedules on the Rx default scheduler (the thread pool); ticks of one action never overlap.
    /// </summary>
    public class IntervalSchedulerService : ISchedulerService
    {
        public IDisposable ScheduleEvery(TimeSpan period, Action<long> action)
        {
            return Observable.Interval(period).Subscribe(action);
        }
    }
}
