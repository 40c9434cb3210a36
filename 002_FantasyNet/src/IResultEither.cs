/*
 * Pairs two results of the same type as read-only Then and Else properties.
 */
namespace FantasyNet
{
    public interface IResultEither<T>
    {
        IResult<T> Then { get; }
        IResult<T> Else { get; }
    }
}
