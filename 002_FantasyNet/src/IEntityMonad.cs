/*
 * Declares a Match method taking optional create, update and delete callbacks, each receiving T.
 */
using System;

namespace FantasyNet
{
    public interface IEntityMonad<T>
    {
        void Match(Action<T> create = null, Action<T> update = null, Action<T> delete = null);
    }
}
