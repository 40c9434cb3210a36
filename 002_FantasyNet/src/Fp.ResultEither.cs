/*
 * Splits a result into one of two branches by a predicate, giving an IResultEither whose Then and
 * Else sides are results: the chosen side is Ok and the other side is Err with a fixed message. An
 * incoming Err, or an exception from the predicate or branch code, puts the same exception on both
 * sides. EitherResult and the collection Then and Else helpers read sides back out as plain
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FantasyNet
{
    partial class Fp
    {
        /// <summary>
        /// Then and Else default to identity; the predicate and the branch function run inside the
        /// try, so a predicate throwing on Ok(3) gives an ErrorEitherStruct holding that exception.
        /// </summary>
        public static IResultEither<T> Either<T>(
            this IResult<T> result,
            Func<T, bool> If,
            Func<T, T> Then = null,
            Func<T, T> Else = null) {
                var value = default(T);
                var isError = true;
                Exception error = null;
                result.Match(x => { value = x; isError = false; }, e => error = e);
                if(isError) {
                    return new ErrorEitherStruct<T>(error);
                }else {
                    try {
                        Then = Then ?? DoNothing;
                        Else = Else ?? DoNothing;
                        return If(value) ? (IResultEither<T>)new ThenEitherResultStruct<T>(Then(value)) : new ElseEitherResultStruct<T>(Else(value));
                    } catch(Exception e) {
                        return new ErrorEitherStruct<T>(e);
                    }
                }
        }

        /// <summary>
        /// Unlike the option version, the branch action runs before the struct is built, and a
        /// throw from it or from the predicate is caught and becomes an ErrorEitherStruct.
        /// </summary>
        public static IResultEither<T> EitherDo<T>(
            this IResult<T> result,
            Func<T, bool> If,
            Action<T> Then,
            Action<T> Else = null) {
                Else = Else ?? NotAction;
                IResultEither<T> either = null;
                try {
                    result.Match(value =>
                    {
                        if(If(value)) {
                            Then(value);
                            either = new ThenEitherResultStruct<T>(value);
                        } else {
                            Else(value);
                            either = new ElseEitherResultStruct<T>(value);
                        }
                    }, e =>
                    {
                        either = new ErrorEitherStruct<T>(e);
                    });
                }catch(Exception e) {
                    either = new ErrorEitherStruct<T>(e);
                }
                return either;
        }

        public static IEnumerable<IResultEither<T>> Either<T>(
            this IEnumerable<IResult<T>> collection,
            Func<T, bool> If,
            Func<T, T> Then = null,
            Func<T, T> Else = null) {
                return collection.Select(result => result.Either(If, Then, Else));
        }

        /// <summary>
        /// Items that went the Else way carry an Err on their Then side, so they come out as Err
        /// with the "(Then)" message; an exception from func becomes that item's Err.
        /// </summary>
        public static IEnumerable<IResult<T>> Then<T>(this IEnumerable<IResultEither<T>> collection, Func<T, T> func) {
            foreach (var either in collection)
            {
                IResult<T> finalResult = null;
                try {
                    either.Then.Match(x => finalResult = Ok(func(x)), e => finalResult = Err<T>(e));
                } catch(Exception e) {
                    finalResult = Err<T>(e);
                }
                yield return finalResult;
            }
        }

        public static IEnumerable<IResult<T>> Else<T>(this IEnumerable<IResultEither<T>> collection, Func<T, T> func) {
            foreach (var either in collection) {
                IResult<T> finalResult = null;
                try {
                    either.Else.Match(x => finalResult = Ok(func(x)), e => finalResult = Err<T>(e));
                } catch(Exception e) {
                    finalResult = Err<T>(e);
                }
                yield return finalResult;
            }
        }

        /// <summary>
        /// The Then side holds a fixed error, so reading Then on an else-branch value yields Err.
        /// </summary>
        public struct ElseEitherResultStruct<T> : IResultEither<T>
        {
            public ElseEitherResultStruct(T value) {
                Then = Err<T>(new Exception("Result is None! (Then)"));
                Else = Ok(value);
            }
            public IResult<T> Then { get; }
            public IResult<T> Else { get; }
        }
        
        public struct ThenEitherResultStruct<T> : IResultEither<T>
        {
            public ThenEitherResultStruct(T value) {
                Then = Ok(value);
                Else = Err<T>(new Exception("Result is None! (Else)")); 
            }
            public IResult<T> Then { get; }
            public IResult<T> Else { get; }
        }
        
        /// <summary>
        /// Both sides hold the same exception, so the original error survives whichever side is
        /// read later.
        /// </summary>
        public struct ErrorEitherStruct<T> : IResultEither<T>
        {
            public ErrorEitherStruct(Exception error) {
                Then = Err<T>(error);
                Else = Err<T>(error);
            }
            public IResult<T> Then { get; }
            public IResult<T> Else { get; }
        }


        /// <summary>
        /// Both sides are matched; an Ok on either side gives Ok, and Else wins if both were Ok
        /// since it is read second. If both are Err, their exceptions are gathered, Then first,
        /// into the nested AggregateException.
        /// </summary>
        public static IResult<T> EitherResult<T>(this IResultEither<T> either) {
            IResult<T> result = null;
            var haveResult = false;
            var errors = new List<Exception>(2);
            either.Then.Match(x => { result = Ok(x); haveResult = true; }, e => errors.Add(e));
            either.Else.Match(x => { result = Ok(x); haveResult = true; }, e => errors.Add(e));
            return haveResult ? result : Err<T>(new AggregateException("Either have errors on both sides!", errors));
        }

        public static IEnumerable<IResult<T>> EitherResult<T>(this IEnumerable<IResultEither<T>> collection) {
            return collection.Select(either => either.EitherResult());
        }

        /// <summary>
        /// Inside Fp this name refers to this nested class, not System.AggregateException; it keeps
        /// its own list copy of the errors.
        /// </summary>
        class AggregateException : Exception
        {
            public AggregateException(string message, IEnumerable<Exception> errors) : base(message) => Errors = errors.ToList();
            public IEnumerable<Exception> Errors { get; }
        }

    }
}
