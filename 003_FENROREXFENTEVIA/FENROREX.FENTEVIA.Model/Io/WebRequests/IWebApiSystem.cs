using System;
using FantasyNet;

namespace FENROREX.FENTEVIA.Model.Io.WebRequests
{
    /// <summary>
    /// Sends requests to the program's backend at the API URL of the auth engine.
    /// </summary>
    public interface IWebApiSystem
    {
        /// <summary>
        /// Bytes sent and received so far.
        /// </summary>
        RequestStatistics Statistics { get; }

        /// <summary>
        /// GET of the path below the API URL: one result, the JSON answer read as T (byte[] gives
        /// the raw body), or Err when the request fails.
        /// </summary>
        IObservable<IResult<T>> GetRequest<T>(string path);

        /// <summary>
        /// POST of the body as JSON to the path below the API URL: one result as for GetRequest.
        /// </summary>
        IObservable<IResult<T>> PostRequest<T>(string path, object body);
    }
}
