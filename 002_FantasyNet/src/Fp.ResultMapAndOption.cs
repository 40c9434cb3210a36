/*
 * Maps results, converts plain values and sequences into options or results, and defines the Some
 * and None structs. Map and MapToResult run a function and catch its exceptions as Err; SomeOr,
 * SomeOrNone and OkOr read values out with a fallback; Convert casts a result's value; Combine
 * joins two results. Some and AsOption turn null references into None.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FantasyNet
{
    partial class Fp
    {
        /// <summary>
        /// Ok runs func and clears isError while Err keeps its exception; an exception from func is
        /// caught and returned as Err&lt;TR&gt;.
        /// </summary>
        public static IResult<TR> Map<T, TR>(this IResult<T> result, Func<T, TR> func) {
            bool isError = true;
            var value = default(TR);
            Exception err = null;
            try {
                result.Match(x => { value = func(x); isError = false; }, e => err = e);
            } catch(Exception e) {
                err = e;
                isError = true;
            }
            return isError ? Err<TR>(err) : Ok(value);
        }

        /// <summary>
        /// A None function gives Err with a NullReferenceException "func is None"; an Err input
        /// keeps its own exception.
        /// </summary>
        public static IResult<TR> Map<T, TR>(this IResult<T> result, IOption<Func<T, TR>> func) {
            var value = default(TR);
            var isError = true;
            Exception err = null;
            try {
                result.Match(
                    x => {
                        func.Match(
                            f => {
                                value = f(x);
                                isError = false;
                            },
                            () => {
                                err = new NullReferenceException("func is None");
                            });
                    },
                    e => err = e);
            } catch(Exception e) {
                err = e;
                isError = true;
            }

            return isError ? Err<TR>(err) : Ok(value);
        }

        /// <summary>
        /// Drops the value: the action runs for Ok and the result is an untyped Ok, or Err with the
        /// input's or the action's exception.
        /// </summary>
        public static IResult Map<T>(this IResult<T> result, Action<T> action) {
            try {
                var isError = false;
                Exception error = null;
                result.Match(
                    x => {
                        action(x);
                    },
                    e => {
                        isError = true;
                        error = e;
                    });
                return isError ? Err(error) : Ok();
            }
            catch (Exception e) {
                return Err(e);
            }
        }

        public static IEnumerable<IResult<TR>> Map<T, TR>(this IEnumerable<IResult<T>> collection, Func<T, TR> func) {
            return collection.Select(result => result.Map(func));
        }

        public static IEnumerable<IResult<TR>> Map<T, TR>(this IEnumerable<IResult<T>> collection, IOption<Func<T, TR>> func) {
            return collection.Select(result => result.Map(func));
        }

        /// <summary>
        /// Each element is mapped as it is pulled, and a throwing element becomes Err without
        /// stopping the sequence.
        /// </summary>
        public static IEnumerable<IResult<TR>> MapToResult<T, TR>(this IEnumerable<T> collection, Func<T, TR> func) {
            IResult<TR> result;
            foreach(var x in collection) {
                try {
                    result = Ok(func(x));
                } catch(Exception e) {
                    result = Err<TR>(e);
                }
                yield return result;
            }
        }

        public static IEnumerable<IResult> MapToResult<T>(this IEnumerable<T> collection, Action<T> func) {
            foreach(var x in collection) {
                IResult result;
                try{
                    func(x);
                    result = Ok();
                } catch(Exception e) {
                    result = Err(e);
                }
                yield return result;
            }
        }

        /// <summary>
        /// Only reference types are checked for null, so a value-type input, including a
        /// Nullable&lt;T&gt;, becomes a SomeStruct.
        /// </summary>
        public static IOption<T> AsOption<T>(this T value) => !typeof(T).IsValueType && value == null ? None<T>() : (IOption<T>) new SomeStruct<T>(value);
        /// <summary>
        /// Null references become None, and every other element goes through Some, which applies
        /// its own default check.
        /// </summary>
        public static IEnumerable<IOption<T>> AsOptions<T>(this IEnumerable<T> coll) {
            foreach(var x in coll) {
                if(!typeof(T).IsValueType && x == null) {
                    yield return None<T>();
                } else {
                    yield return Some(x);
                }
            }
        }

        /// <summary>
        /// Match calls the some callback and ignores none; ToString shows the value's own text.
        /// </summary>
        struct SomeStruct<T> : ISome<T>
        {
            public SomeStruct(T value) => Value = value;
            public void Match(Action<T> some, Action none) { some?.Invoke(Value); }
            public T Value { get; }
            public override string ToString() => Value.ToString();
        
        }

        struct NoneStruct<T> : INone<T>
        {
            public void Match(Action<T> some, Action none) { none?.Invoke(); }
            public override string ToString() => "None";
        }

        /// <summary>
        /// A value equal to default(T) becomes None only when default(T) is null, that is for
        /// reference types and Nullable&lt;T&gt;. Example: Some&lt;string&gt;(null) and
        /// Some&lt;int?&gt;(null) give None, while Some(0) for int gives Some(0).
        /// </summary>
        public static IOption<T> Some<T>(T value) => default(T) == null && EqualityComparer<T>.Default.Equals(value, default(T)) ? None<T>() : (IOption<T>) new SomeStruct<T>(value);
        public static IOption<T> None<T>() => new NoneStruct<T>();
        public static IOption<object> None() => new NoneStruct<object>();

        /// <summary>
        /// No none callback is passed, so for None the preset defaultValue is what remains.
        /// </summary>
        public static T SomeOr<T>(this IOption<T> option, T defaultValue = default(T)) {
            var result = defaultValue;
            option.Match(r => result = r);
            return result;
        }
        static T GetDefault<T>() => default(T);
        /// <summary>
        /// The factory runs only for None; a null factory is replaced by one returning default(T).
        /// </summary>
        public static T SomeOr<T>(this IOption<T> option, Func<T> defaultFactory) {
            defaultFactory = defaultFactory ?? GetDefault<T>;
            var result = default(T);
            option.Match(r => result = r, () => result = defaultFactory());
            return result;
        }

        public static T SomeOrNone<T>(this IOption<T> option) => option.SomeOr(default(T));

        /// <summary>
        /// Err gives defaultValue and the error itself is dropped.
        /// </summary>
        public static T OkOr<T>(this IResult<T> result, T defaultValue = default(T)) {
            var value = defaultValue;
            result.Match(v => value = v);
            return value;
        }

        /// <summary>
        /// The value is cast through object, so only reference conversions and exact unboxing
        /// succeed: an IResult&lt;object&gt; holding a string converts to string, but a boxed int
        /// cast to long throws InvalidCastException, which is caught and returned as Err.
        /// </summary>
        public static IResult<TR> Convert<T, TR>(this IResult<T> result) {
            try{
                IResult<TR> res = null;
                result.Match(
                    v => res = Ok<TR>((TR)(object)v), 
                    e => res = Err<TR>(e));
                return res;
            }catch(Exception e) {
                return Err<TR>(e);
            }
        }

        /// <summary>
        /// The left result is checked first, so if both are Err the left error is returned and the
        /// right one is never matched. The combiner runs only when both are Ok, and its exception
        /// becomes Err.
        /// </summary>
        public static IResult<TR> Combine<T1, T2, TR>(this IResult<T1> left, IResult<T2> right, Func<T1, T2, TR> combiner) {
            try {
                var firstValue = default(T1);
                var secondValue = default(T2);
                var isErr = false;
                Exception err = null;
                left.Match(
                    v => firstValue = v,
                    e => {
                            isErr = true;
                            err = e;
                    });
                if(isErr) {
                    return Err<TR>(err);
                }

                right.Match(
                    v => secondValue = v,
                    e => {
                        isErr = true;
                        err = e;
                    });
                if(isErr) {
                    return Err<TR>(err);
                }

                return Ok(combiner(firstValue, secondValue));
            } catch(Exception e) {
                return Err<TR>(e);
            }
        }

        /// <summary>
        /// Same order of checks as the value-returning Combine; on success the action runs and an
        /// untyped Ok is returned.
        /// </summary>
        public static IResult Combine<T1, T2>(this IResult<T1> left, IResult<T2> right, Action<T1, T2> combiner) {
            try {
                var firstValue = default(T1);
                var secondValue = default(T2);
                var isErr = false;
                Exception err = null;
                left.Match(
                    v => firstValue = v,
                    e => {
                        isErr = true;
                        err = e;
                    });
                if(isErr) {
                    return Err(err);
                }

                right.Match(
                    v => secondValue = v,
                    e => {
                        isErr = true;
                        err = e;
                    });
                if(isErr) {
                    return Err(err);
                }

                combiner(firstValue, secondValue);
                return Ok();
            } catch(Exception e) {
                return Err(e);
            }
        }

        /// <summary>
        /// Keeps only success or failure, dropping the value.
        /// </summary>
        public static IResult OkOrErr<T>(this IResult<T> result) {
            IResult final = null;
            result.Match(_ => final = Ok(), e => final = Err(e));
            return final;
        }

        public static IEnumerable<IResult> OkOrErr<T>(this IEnumerable<IResult<T>> collection) => collection.Select(res => res.OkOrErr());
        /// <summary>
        /// A None option becomes Err with the message "Value is none!", so None entries stay in the
        /// sequence as errors instead of being dropped.
        /// </summary>
        public static IEnumerable<IResult<TR>> MapToResult<T, TR>(this IEnumerable<IOption<T>> options, Func<T, TR> func) {
            foreach(var option in options) {
                IResult<TR> r = null;
                option.Match(
                    some => {
                        try{
                            r = Ok(func(some));
                        }catch(Exception e) {
                            r = Err<TR>(e);
                        }
                    },
                    () => {
                        r = Err<TR>(new Exception("Value is none!"));
                    });
                yield return r;
            }
        }

    }
}
