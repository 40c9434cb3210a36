namespace FENROREX.FENTEVIA.Model.Messaging
{
    /// <summary>
    /// A message for the server; its public properties are what is posted.
    /// </summary>
    public interface IMessage
    {
    }
}
