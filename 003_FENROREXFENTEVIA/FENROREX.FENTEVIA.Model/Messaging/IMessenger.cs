using System;
using Newtonsoft.Json.Linq;

namespace FENROREX.FENTEVIA.Model.Messaging
{
    public interface IMessenger
    {
        /// <summary>
        /// Posts the message to the server when subscribed: yields what the server stored, or
        /// fails with the error of the request.
        /// </summary>
        IObservable<JObject> SendMessage(IMessage message);
    }
}
