using System;


namespace FantasyNet
{
    public interface IResult<TResult>
    {
        /// <summary>
        /// Handlers are optional; err receives the failure as an Exception.
        /// </summary>
        void Match(Action<TResult> ok = null, Action<Exception> err = null);
    }

    /// <summary>
    /// Result without a value of its own; Ok passes a placeholder object.
    /// </summary>
    public interface IResult : IResult<object>
    {
    }
}
