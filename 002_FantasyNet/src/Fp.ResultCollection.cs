/*
 * Sequence helpers for results: Concat joins results and raw values in order, Do runs callbacks
 * per result, Fold reduces the Ok values, and the Collect methods consume a sequence to report its
 * errors. The iterator methods are lazy, so their callbacks run only when a consumer such as
 * CollectToResult or CollectIgnoreErrors enumerates them.
 */
using System;
using System.Collections.Generic;

namespace FantasyNet
{
    partial class Fp
    {
        /// <summary>
        /// Each raw parameter is wrapped with Ok, including null values.
        /// </summary>
        public static IEnumerable<IResult<T>> Concat<T>(this IResult<T> firstResult, params T[] parameters) {
            yield return firstResult;
            foreach(var p in parameters) {
                yield return Ok(p);
            }
        }

        public static IEnumerable<IResult<T>> Concat<T>(this IResult<T> firstResult, params IResult<T>[] restResults) {
            yield return firstResult;
            foreach (var r in restResults) {
                yield return r;
            }
        }

        public static IEnumerable<IResult<T>> Concat<T>(this IResult<T> firstResult, IEnumerable<IResult<T>> restResults) {
            yield return firstResult;
            foreach (var r in restResults) {
                yield return r;
            }
        }


        public static IEnumerable<IResult<T>> Concat<T>(this IEnumerable<IResult<T>> firstCollection, params IResult<T>[] secondCollection) {
            foreach(var item in firstCollection) {
                yield return item;
            }
            foreach (var r in secondCollection) {
                yield return r;
            }
        }

        public static IEnumerable<IResult<T>> Concat<T>(this IEnumerable<IResult<T>> firstCollection, IEnumerable<IResult<T>> secondCollection) {
            foreach (var item in firstCollection) {
                yield return item;
            }
            foreach (var item in secondCollection) {
                yield return item;
            }
        }

        /// <summary>
        /// One callback runs per the result's state, and a missing err callback is skipped. If a
        /// callback throws, a new Err with that exception is returned instead of the input.
        /// </summary>
        public static IResult<T> Do<T>(this IResult<T> result, Action<T> ok, Action<Exception> err = null) {
            try {
                result.Match(ok, e => err?.Invoke(e));
            } catch(Exception e) {
                return Err<T>(e);
            }
            return result;
        }

        /// <summary>
        /// Yields each input result as is; the value the inner Do returns is not used.
        /// </summary>
        public static IEnumerable<IResult<T>> Do<T>(this IEnumerable<IResult<T>> collection, Action<T> ok, Action<Exception> err = null) {
            foreach(var result in collection) {
                Do(result, ok, err);
                yield return result;
            }
        }

        public static IEnumerable<IResult> Do(this IEnumerable<IResult> collection, Action ok, Action<Exception> err = null) {
            foreach(var result in collection) {
                Do(result, _ => ok(), err);
                yield return result;
            }
        }

        /// <summary>
        /// Err entries are skipped, and an exception from func leaves the accumulator at its
        /// previous value before the loop moves on, so the result is always Ok. Example: Ok(2),
        /// Err, Ok(5) from 0 with + gives Ok(7).
        /// </summary>
        public static IResult<TA> Fold<T, TA>(this IEnumerable<IResult<T>> collection, TA accum, Func<TA, T, TA> func) {
            var value = accum;
            foreach(var result in collection) {
                try {
                    result.Match(x => value = func(value, x));
                } catch(Exception) {
                }
            }
            return Ok(value);
        }

        /// <summary>
        /// Reads every result and returns Some with all errors in order, or None when there were
        /// none.
        /// </summary>
        public static IOption<IEnumerable<Exception>> CollectErrors<T>(this IEnumerable<IResult<T>> collection) {
            var errorList = new List<Exception>();
            foreach(var result in collection) {
                result.Match(null, e => errorList.Add(e));
            }
            return errorList.Count != 0 ? Some<IEnumerable<Exception>>(errorList) : None<IEnumerable<Exception>>();
        }

        /// <summary>
        /// Stops at the first Err and returns it, leaving the rest of the sequence unenumerated; a
        /// sequence of only Ok gives Ok.
        /// </summary>
        public static IResult CollectToResult(this IEnumerable<IResult> collection) {
            foreach(var result in collection) {
                var isErr = false;
                Exception err = null;
                result.Match(null, e => {
                    isErr = true;
                    err = e;
                });
                if(isErr) {
                    return Err(err);
                }
            }
            return Ok();
        }

        /// <summary>
        /// The empty loop only forces enumeration, running any deferred callbacks in the sequence;
        /// the results themselves are discarded and Ok is returned.
        /// </summary>
        public static IResult CollectIgnoreErrors(this IEnumerable<IResult> collection) {
            foreach(var result in collection) {
            }
            return Ok();
        }

        /// <summary>
        /// An Err input yields a single Err item with its exception; otherwise each item becomes Ok
        /// of its mapped value. An exception from unfoldFunc is not caught and escapes during
        /// enumeration.
        /// </summary>
        public static IEnumerable<IResult<TR>> Unfold<T, TR>(this IResult<IEnumerable<T>> collection, Func<T, TR> unfoldFunc) {
            IEnumerable<T> coll = null;
            Exception error = null;
            collection.Match(x => coll = x, e => error = e);
            if(coll is null) {
                yield return Err<TR>(error);
                yield break;
            }
            foreach(var item in coll) {
                yield return Ok(unfoldFunc(item));
            }
        }

    }
}
