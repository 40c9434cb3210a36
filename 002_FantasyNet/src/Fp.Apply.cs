/*
 * Builds new delegates from existing ones without calling them yet. Apply fixes one or both
 * arguments of a one- or two-argument function, either to a value captured now or to a supplier
 * that is invoked each time the returned delegate runs. Adopt and Chain compose a function with a
 * step placed before or after it.
 */
using System;

namespace FantasyNet
{
    partial class Fp
    {
        public static Func<TOut> Apply<TIn, TOut>(this Func<TIn, TOut> func, TIn param) => () => func(param);

        /// <summary>
        /// The supplier is not called here; it runs on every invocation of the returned delegate,
        /// so it can yield a fresh value each time.
        /// </summary>
        public static Func<TOut> Apply<TIn, TOut>(this Func<TIn, TOut> func, Func<TIn> supplier) => () => func(supplier());

        /// <summary>
        /// Fixes the second argument and leaves the first open, while the overloads taking a TIn
        /// fix the first argument instead.
        /// </summary>
        public static Func<TIn, TOut> Apply<TIn, TIn2, TOut>(this Func<TIn, TIn2, TOut> func, TIn2 param2) => x => func(x, param2);

        public static Func<TIn, TOut> Apply<TIn, TIn2, TOut>(this Func<TIn, TIn2, TOut> func, Func<TIn2> supplier) => x => func(x, supplier());

        public static Func<TIn2, TOut> Apply<TIn, TIn2, TOut>(this Func<TIn, TIn2, TOut> func, TIn param) => x => func(param, x);

        public static Func<TIn2, TOut> Apply<TIn, TIn2, TOut>(this Func<TIn, TIn2, TOut> func, Func<TIn> supplier) => x => func(supplier(), x);

        public static Func<TOut> Apply<TIn, TIn2, TOut>(this Func<TIn, TIn2, TOut> func, TIn param1, TIn2 param2) => () => func(param1, param2);

        public static Func<TOut> Apply<TIn, TIn2, TOut>(this Func<TIn, TIn2, TOut> func, Func<TIn> supplier1, Func<TIn2> supplier2) => () => func(supplier1(), supplier2());

        public static Func<TIn2, TOut> Adopt<TIn, TIn2, TOut>(this Func<TIn, TOut> func, Func<TIn2, TIn> adapter) => x => func(adapter(x));

        public static Func<TIn, TOut2> Chain<TIn, TOut, TOut2>(this Func<TIn, TOut> func, Func<TOut, TOut2> chain) => x => chain(func(x));
        
    }
}
