/*
 * Creates and converts results, which hold either a value or an exception and report it through
 * Match calling one of two callbacks. Result wraps a call so a thrown exception becomes Err,
 * AsOption and AsResult convert between results and options, and Unwrap turns an Err back into a
 * thrown exception.
 */
using System;

namespace FantasyNet
{
    partial class Fp
    {
        public static IResult<TR> Ok<TR>(TR result) => new OkStruct<TR>(result);
        public static IResult Ok() => new OkStruct();

        public static IResult<TR> Err<TR>(Exception error) => new ErrStruct<TR>(error);
        public static IResult Err(Exception error) => new ErrStruct(error);

        /// <summary>
        /// An error gives None, and an Ok holding null also gives None because Some turns null into
        /// None.
        /// </summary>
        public static IOption<TR> AsOption<TR>(this IResult<TR> result) {
            var value = default(TR);
            var isNone = false;
            result.Match(x => value = x, _ => isNone = true);
            return isNone ? None<TR>() : Some(value);
        }

        /// <summary>
        /// A None option becomes an Err carrying a NullReferenceException with the message "Value
        /// is None".
        /// </summary>
        public static IResult<TR> AsResult<TR>(this IOption<TR> option) {
            var value = default(TR);
            var e = new NullReferenceException("Value is None");
            var isErr = false;
            option.Match(x => value = x, () => isErr = true);
            return isErr ? Err<TR>(e) : Ok(value);
        }

        public static IResult<T> AsResult<T>(this T value) => Ok(value);

        public static IResult<T> Result<T>(Func<T> func) {
            try {
                return Ok(func());
            } catch(Exception e) {
                return Err<T>(e);
            }
        }

        public static IResult Result(Action func) {
            try {
                func();
                return Ok();
            } catch(Exception e) {
                return Err(e);
            }
        }

        /// <summary>
        /// The err callback throws the stored exception, so Unwrap returns the value for Ok and
        /// throws for Err.
        /// </summary>
        public static T Unwrap<T>(this IResult<T> result) {
            var r = default(T);
            result.Match(val => r = val, e => throw e);
            return r;
        }

        public static IResult Unwrap(this IResult<IResult> result) {
            IResult r = null;
            result.Match(val => r = val, e => throw e);
            return r;
        }

        /// <summary>
        /// Untyped Ok that also acts as IResult&lt;object&gt;, passing the shared DefaultObject to
        /// ok since it has no value of its own.
        /// </summary>
        struct OkStruct : IResult, IResult<object>
        {
            public void Match(Action<object> ok = null, Action<Exception> err = null) => ok?.Invoke(DefaultObject);
        }

        static readonly object DefaultObject = new object();
        
        struct OkStruct<T> : IResult<T>
        {
            readonly T _result;
            public OkStruct(T result) => _result = result;
            public void Match(Action<T> ok = null, Action<Exception> err = null) => ok?.Invoke(_result);
        }

        /// <summary>
        /// Untyped Err that also acts as IResult&lt;object&gt;; its ok callback is never called.
        /// </summary>
        struct ErrStruct : IResult, IResult<object>
        {
            readonly Exception _err;
            public ErrStruct(Exception err) => _err = err;
            public void Match(Action<object> ok = null, Action<Exception> err = null) => err?.Invoke(_err);
        }

        struct ErrStruct<TR> : IResult<TR>
        {
            readonly Exception _err;
            public ErrStruct(Exception error) => _err = error;
            public void Match(Action<TR> ok = null, Action<Exception> err = null) => err?.Invoke(_err);
        }
    }
}
