using System;
using System.Linq;
using FENROREX.AppAuth;
using FENROREX.FENTEVIA.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace FENTEVIA.Tests
{
    /// <summary>
    /// The server stand-in running in-process on a free loopback port. It answers the API URL as the
    /// licence engine would; after Dispose that URL points at a stopped server.
    /// </summary>
    public sealed class ServerFixture : IApiUrlProvider, IDisposable
    {
        private readonly WebApplication _app = StubServer.Build("--urls", "http://127.0.0.1:0");

        public ServerFixture()
        {
            _app.Start();
            BaseUrl = _app.Urls.First();
        }

        public string BaseUrl { get; }

        public string GetApiUrl() => BaseUrl + "/fentevia_api/";

        public void Dispose() => _app.DisposeAsync().AsTask().Wait();
    }
}
