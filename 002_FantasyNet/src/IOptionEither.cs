/*
 * Pairs two options of the same type as read-only Then and Else properties.
 */
namespace FantasyNet
{
    public interface IOptionEither<T>
    {
        IOption<T> Then { get; }
        IOption<T> Else { get; }
    }
}
