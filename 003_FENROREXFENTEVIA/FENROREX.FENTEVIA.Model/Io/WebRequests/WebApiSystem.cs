/*
 * Sends GET and POST requests to the backend and wraps each answer in a result. GetRequest and
 * PostRequest both go through Send, which wraps SendAsync in Observable.FromAsync. A request is
 * therefore sent only when the observable is subscribed, and each subscription sends its own
 * request. SendAsync builds the URL, adds the User-Agent and any JSON body, and reads the whole
 * answer. It counts the bytes before it checks the status code. Any exception on the way is logged
 * and comes back as Err instead of an error on the observable.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using FantasyNet;
using FENROREX.AppAuth;
using FENROREX.Toolkit.RestApiInterfaces;
using Newtonsoft.Json;
using NLog;

namespace FENROREX.FENTEVIA.Model.Io.WebRequests
{
    /// <summary>
    /// HTTP client of the program's backend; every request goes below the URL that the auth engine
    /// gives and is counted in the statistics.
    /// </summary>
    public sealed class WebApiSystem : IWebApiSystem
    {
        private static readonly Logger Logger = LogManager.GetLogger("Io.WebApi");
        /// <summary>
        /// One client is shared by every request; the User-Agent goes on each request message, not
        /// on the client's default headers.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();
        private readonly IApiUrlProvider _apiUrlProvider;
        private readonly IUserAgentHeaderProvider _userAgentProvider;

        public WebApiSystem(IApiUrlProvider apiUrlProvider, IUserAgentHeaderProvider userAgentProvider)
        {
            _apiUrlProvider = apiUrlProvider;
            _userAgentProvider = userAgentProvider;
        }

        public RequestStatistics Statistics { get; } = new RequestStatistics();

        public IObservable<IResult<T>> GetRequest<T>(string path)
        {
            return Send<T>(HttpMethod.Get, path, null);
        }

        public IObservable<IResult<T>> PostRequest<T>(string path, object body)
        {
            // The body becomes UTF-8 bytes of its Newtonsoft JSON, and their length is what
            // Statistics counts as sent.
            return Send<T>(HttpMethod.Post, path, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
        }

        private IObservable<IResult<T>> Send<T>(HttpMethod method, string path, byte[] body)
        {
            // FromAsync starts SendAsync once per subscription, so an observable that nobody
            // subscribes to sends nothing.
            return Observable.FromAsync(() => SendAsync<T>(method, path, body));
        }

        private async Task<IResult<T>> SendAsync<T>(HttpMethod method, string path, byte[] body)
        {
            // Trimming the trailing slash avoids a doubled slash: a base of "base/api/" and a path
            // of "messages" give "base/api/messages".
            var url = _apiUrlProvider.GetApiUrl().TrimEnd('/') + "/" + path;
            try
            {
                using (var request = new HttpRequestMessage(method, url))
                {
                    request.Headers.TryAddWithoutValidation("User-Agent", _userAgentProvider.UserAgent);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    }

                    using (var response = await _client.SendAsync(request).ConfigureAwait(false))
                    {
                        // The body is read and counted before EnsureSuccessStatusCode, so the
                        // bytes of error answers also appear in the statistics.
                        var answer = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        Statistics.Count(body?.Length ?? 0, answer.Length);
                        response.EnsureSuccessStatusCode();

                        // When T is byte[], the raw body is returned unchanged; any other T is
                        // decoded as UTF-8 and deserialized from JSON.
                        return Fp.Ok(typeof(T) == typeof(byte[])
                            ? (T) (object) answer
                            : JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(answer)));
                    }
                }
            }
            catch (Exception e)
            {
                // This catch receives network errors, non-success status codes and JSON errors
                // alike; the url was built before the try, so the log can name it.
                Logger.Warn($"{method} {url} failed: {e.Message}");
                return Fp.Err<T>(e);
            }
        }
    }
}
