/*
 * Recovers from or raises errors in results. Catch turns an Err into Ok using a handler,
 * optionally only for one exception type, and ThrowIf turns an Ok into Err when a predicate holds.
 * Any exception the handler or predicate throws is caught and returned as Err.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FantasyNet
{
    partial class Fp
    {
        /// <summary>
        /// An Ok input is returned as the same instance without calling the handler.
        /// </summary>
        public static IResult<T> Catch<T>(this IResult<T> result, Func<Exception, T> func) {
            try {
                var isError = false;
                var newValue = default(T);
                result.Match(null, e => {
                    newValue = func(e);
                    isError = true;
                });
                return isError ? Ok(newValue) : result;
            } catch(Exception e) {
                return Err<T>(e);
            }
        }

        /// <summary>
        /// Errors of other exception types are left alone, so the original Err is returned.
        /// </summary>
        public static IResult<T> Catch<T, TException>(this IResult<T> result, Func<TException, T> func) 
        where TException : Exception {
            try {
                var isError = false;
                var newValue = default(T);
                result.Match(null, e => {
                    if(e is TException ex) {
                        isError = true;
                        newValue = func(ex);
                    }
                });
                return isError ? Ok(newValue) : result;
            } catch(Exception e) {
                return Err<T>(e);
            }
        }

        /// <summary>
        /// Built on Select, so handlers run only when the sequence is enumerated.
        /// </summary>
        public static IEnumerable<IResult<T>> Catch<T>(this IEnumerable<IResult<T>> collection, Func<Exception, T> func) {
            return collection.Select(result => result.Catch(func));
        }

        public static IEnumerable<IResult<T>> Catch<T, TException>(this IEnumerable<IResult<T>> collection, Func<TException, T> func)
        where TException : Exception {
            return collection.Select(result => result.Catch(func));
        }

        /// <summary>
        /// A false predicate yields a fresh Ok with the same value; an incoming Err keeps its
        /// exception.
        /// </summary>
        public static IResult<T> ThrowIf<T>(this IResult<T> result, Func<T, bool> predicate, Exception error) {
            try{
                IResult<T> final = null;
                result.Match(r => {
                    final = predicate(r) ? Err<T>(error) : Ok(r);
                }, e => {
                    final = Err<T>(e);
                });
                return final;
            }catch(Exception e) {
                return Err<T>(e);
            }
        }
    }
}
