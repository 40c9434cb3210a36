using System;

namespace FENROREX.AppAuthModule.Information
{
    /// <summary>
    /// The licence notice the engine asks to show, and how often to repeat it.
    /// </summary>
    public interface INotification
    {
        bool IsNeedShow { get; }

        TimeSpan RepeatPeriod { get; }

        string Message { get; }
    }
}
