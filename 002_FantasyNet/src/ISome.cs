/*
 * Extends IOption with a read-only Value property holding the wrapped T.
 */
namespace FantasyNet
{
    public interface ISome<T> : IOption<T>
    {
        T Value { get; }
    }
}
