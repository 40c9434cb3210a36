using System;
using System.Reactive.Linq;
using FantasyNet;
using FENROREX.FENTEVIA.Model.Io.WebRequests;
using Newtonsoft.Json.Linq;

namespace FENROREX.FENTEVIA.Model.Messaging
{
    /// <summary>
    /// Sends messages to the server (POST messages).
    /// </summary>
    public class Messenger : IMessenger
    {
        private readonly IWebApiSystem _webApiSystem;

        public Messenger(IWebApiSystem webApiSystem)
        {
            _webApiSystem = webApiSystem;
        }

        public IObservable<JObject> SendMessage(IMessage message)
        {
            // Unwrap throws the request's error, which Select hands on as OnError.
            return _webApiSystem
                .PostRequest<JObject>("messages", message)
                .Select(result => result.Unwrap());
        }
    }
}
