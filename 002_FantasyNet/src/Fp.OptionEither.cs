/*
 * Splits an option into one of two branches by a predicate, producing an IOptionEither whose Then
 * and Else sides are options with at most one side Some. Either transforms the value with the
 * chosen branch's function, EitherDo runs side effects instead, ThenEither and ElseEither re-split
 * one side, and EitherResult or the collection Then and Else helpers read a side back out. A None
 * input becomes a struct whose both sides are None, and that state carries through later steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FantasyNet
{
    partial class Fp
    {
        /// <summary>
        /// Identity function used when no branch transform is given.
        /// </summary>
        static T DoNothing<T>(T val) => val;

        /// <summary>
        /// No-op used when EitherDo gets no else action.
        /// </summary>
        static void NotAction<T>(T val) { }

        public static IOptionEither<T> Either<T>(
                this IOption<T> option,
                Func<T, bool> predicate,
                Func<T, T> then = null, 
                Func<T, T> @else = null) {
            then = then ?? DoNothing;
            @else = @else ?? DoNothing;
            var value = default(T);
            var isOptionNone = true;
            option.Match(x => { isOptionNone = false; value = x; });
            if(isOptionNone) {
                return new NoneOptionEitherStruct<T>();
            }
            return predicate(value) ? (IOptionEither<T>) new ThenOptionEitherStruct<T>(then(value)) : new ElseOptionEitherStruct<T>(@else(value));
        }

        /// <summary>
        /// The either struct is assigned before the action runs, and nothing here catches
        /// exceptions, so a throwing predicate or action escapes to the caller.
        /// </summary>
        public static IOptionEither<T> EitherDo<T>(
                this IOption<T> option,
                Func<T, bool> predicate,
                Action<T> then,
                Action<T> @else = null) {
            @else = @else ?? NotAction;
            var isNone = true;
            IOptionEither<T> either = null;
            option.Match(x => {
                isNone = false;
                if (predicate(x)) {
                    either = new ThenOptionEitherStruct<T>(x);
                    then(x);
                }
                else {
                    either = new ElseOptionEitherStruct<T>(x);
                    @else(x);
                }
            });
            return isNone ? new NoneOptionEitherStruct<T>() : either;
        }

        /// <summary>
        /// Re-splits only the Then side; an input on the Else branch has a None Then side and so
        /// yields the all-None struct.
        /// </summary>
        public static IOptionEither<T> ThenEither<T>(
                this IOptionEither<T> either,
                Func<T, bool> predicate,
                Func<T, T> then = null,
                Func<T, T> @else = null) {
            return Either(either.Then, predicate, then, @else);
        }

        public static IOptionEither<T> ElseEither<T>(
                this IOptionEither<T> either,
                Func<T, bool> predicate,
                Func<T, T> then = null,
                Func<T, T> @else = null) {
            return Either(either.Else, predicate, then, @else);
        }

        /// <summary>
        /// Then is checked first, so a Some on Then wins; both sides None gives None.
        /// </summary>
        public static IOption<T> EitherResult<T>(this IOptionEither<T> either) {
            var thenValue = default(T);
            var isThen = false;
            either.Then.Match(x =>
            {
                isThen = true;
                thenValue = x;
            });
            if (isThen) {
                return Some(thenValue);
            }
            var elseValue = default(T);
            var isElse = false;
            either.Else.Match(x => 
            {
                isElse = true;
                elseValue = x;
            });
            return isElse ? Some(elseValue) : None<T>();
        }

        public static IEnumerable<IOptionEither<T>> Either<T>(
                this IEnumerable<IOption<T>> collection,
                Func<T, bool> predicate,
                Func<T, T> then = null,
                Func<T, T> @else = null) {
            return collection.Select(option => option.Either(predicate, then, @else));
        }

        public static IEnumerable<IOption<T>> EitherResult<T>(this IEnumerable<IOptionEither<T>> collection) {
            return collection.Select(either => either.EitherResult());
        }

        /// <summary>
        /// For an either not on the Then branch its None Then side is yielded as is, so output
        /// positions line up with the input sequence.
        /// </summary>
        public static IEnumerable<IOption<T>> Then<T>(this IEnumerable<IOptionEither<T>> collection, Func<T, T> func = null) {
            func = func ?? DoNothing;
            foreach (var either in collection)
            {
                var value = default(T);
                var isNone = true;
                either.Then.Match(x => { isNone = false; value = x; });
                yield return isNone ? either.Then : Some(func(value));
            }
        }

        public static IEnumerable<IOption<T>> Else<T>(this IEnumerable<IOptionEither<T>> collection, Func<T, T> func = null)
        {
            func = func ?? DoNothing;
            foreach (var either in collection)
            {
                var value = default(T);
                var isNone = true;
                either.Else.Match(x => { isNone = false; value = x; });
                yield return isNone ? either.Else : Some(func(value));
            }
        }

        /// <summary>
        /// Public, unlike the None and Then structs, so code outside Fp can construct an
        /// else-branch value directly.
        /// </summary>
        public struct ElseOptionEitherStruct<T> : IOptionEither<T>
        {
            public ElseOptionEitherStruct(T value) => Else = Some(value);
            public IOption<T> Then => None<T>();
            public IOption<T> Else { get; }
        }
        
        struct NoneOptionEitherStruct<T> : IOptionEither<T>
        {
            public IOption<T> Then => None<T>();
            public IOption<T> Else => None<T>();
        }
        
        struct ThenOptionEitherStruct<T> : IOptionEither<T>
        {
            public ThenOptionEitherStruct(T then) => Then = Some(then);
            public IOption<T> Then { get; }
            public IOption<T> Else => None<T>();
        }
        
    }
}
