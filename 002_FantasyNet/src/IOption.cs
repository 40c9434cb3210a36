/*
 * Declares an option Match with optional callbacks: one receives T, one receives nothing.
 */
using System;


namespace FantasyNet
{
    public interface IOption<T>
    {
        void Match(Action<T> some = null, Action none = null);
    }
}
