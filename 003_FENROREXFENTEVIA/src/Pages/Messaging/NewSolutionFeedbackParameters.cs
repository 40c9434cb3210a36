/*
 * Activation data for the message page: a defect and a callback run when its send ends.
 */
using System;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Pages.Messaging
{
    public class NewSolutionFeedbackParameters
    {
        public IDefect Defect { get; set; }
        public Action OnMessageSentCallback { get; set; }
    }
}
