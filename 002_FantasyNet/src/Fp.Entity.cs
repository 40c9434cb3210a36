/*
 * Represents a value tagged as created, updated or deleted, where each struct's Match runs only
 * the callback for its own state and ignores the others. MatchCreate, MatchUpdate and MatchDelete
 * pass a single callback in the right slot and return the same entity, so calls can be chained.
 * AsOption uses that chain to turn the state into an option.
 */
using System;

namespace FantasyNet
{
    public static partial class Fp
    {

        public static IEntityMonad<T> MatchUpdate<T>(this IEntityMonad<T> entity, Action<T> updateAction) {
            entity.Match(null, updateAction, null);
            return entity;
        }

        public static IEntityMonad<T> MatchCreate<T>(this IEntityMonad<T> entity, Action<T> createAction) {
            entity.Match(createAction, null, null);
            return entity;
        }

        public static IEntityMonad<T> MatchDelete<T>(this IEntityMonad<T> entity, Action<T> deleteAction) {
            entity.Match(null, null, deleteAction);
            return entity;
        }

        /// <summary>
        /// Created and updated values become Some(e), which still gives None when e is null, and a
        /// deleted value becomes None; for the shown structs only one of the three callbacks fires.
        /// </summary>
        public static IOption<T> AsOption<T>(this IEntityMonad<T> entity) {
            IOption<T> option = null;
            entity.MatchCreate(e =>
            {
                option = Some(e);
            }).MatchUpdate(e =>
            {
                option = Some(e);
            }).MatchDelete(e =>
            {
                option = None<T>();
            });
            return option;
        }
        
        public static IEntityMonad<T> CreateEntity<T>(T value) => new CreatedEntityStruct<T>(value);
        public static IEntityMonad<T> UpdatedEntity<T>(T value) => new UpdatedEntityStruct<T>(value);
        public static IEntityMonad<T> DeletedEntity<T>(T value) => new DeletedEntityStruct<T>(value);
        
        public struct CreatedEntityStruct<T> : IEntityMonad<T>
        {
            readonly T _value;
            public CreatedEntityStruct(T value) { _value = value; }
            public void Match(Action<T> create = null, Action<T> update = null, Action<T> delete = null) { create?.Invoke(_value); }
        }
        public struct UpdatedEntityStruct<T> : IEntityMonad<T>
        {
            readonly T _value;
            public UpdatedEntityStruct(T value) { _value = value; }
            public void Match(Action<T> create = null, Action<T> update = null, Action<T> delete = null) { update?.Invoke(_value); }
        }
        /// <summary>
        /// Not public, so code outside Fp reaches a deleted entity only through DeletedEntity and
        /// the interface.
        /// </summary>
        struct DeletedEntityStruct<T> : IEntityMonad<T>
        {
            readonly T _value;
            public DeletedEntityStruct(T value) { _value = value; }
            public void Match(Action<T> create = null, Action<T> update = null, Action<T> delete = null) { delete?.Invoke(_value); }
        }

    }
}
