using System;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.Sop
{
    public interface ISopMessageProvider
    {
        /// <summary>The SOP text of the classification in the language, again after every reload.</summary>
        IObservable<ISopMessage> GetSopMessage(int classification, int lcid);
    }
}
