/*
 * Transforms options and results. Map applies a function to a Some value, optionally a function
 * itself held in an option, and PipeTo hands the whole option or result to a function that returns
 * a new wrapper. For results, PipeTo turns an error input into an error of the new type and any
 * exception thrown inside into an error too.
 */
using System;
using System.Collections.Generic;

namespace FantasyNet
{
    partial class Fp
    {
        /// <summary>
        /// None stays None; the mapped value goes through Some, so a null return also gives None.
        /// </summary>
        public static IOption<TR> Map<T, TR>(this IOption<T> option, Func<T, TR> func) {
            var optionResult = None<TR>();
            option.Match(v => optionResult = Some(func(v)));
            return optionResult;
        }

        /// <summary>
        /// Gives Some only when both the option and the function are Some.
        /// </summary>
        public static IOption<TR> Map<T, TR>(this IOption<T> option, IOption<Func<T, TR>> func) {
            var optionResult = None<TR>();
            option.Match(v => func.Match(f => optionResult = Some(f(v))));
            return optionResult;
        }

        public static IEnumerable<IOption<TR>> Map<T, TR>(this IEnumerable<IOption<T>> collection, Func<T, TR> func) {
            foreach(var o in collection) {
                var r = None<TR>();
                o.Match(x => r = Some(func(x)));
                yield return r;
            }
        }

        public static IEnumerable<IOption<TR>> Map<T, TR>(this IEnumerable<IOption<T>> collection, IOption<Func<T, TR>> optionFunc) {
            foreach(var o in collection) {
                var r = None<TR>();
                o.Match(some => {
                    optionFunc.Match(func => r = Some(func(some)));
                });
                yield return r;
            }
        }

        public static IOption<TR> PipeTo<T, TR>(this IOption<T> option, Func<IOption<T>, IOption<TR>> func) {
            IOption<TR> o = null;
            option.Match(_ => {
                o = func(option);
            }, () => {
                o = None<TR>();
            });
            return o;
        }

        /// <summary>
        /// None entries are dropped rather than passed on, so the output can be shorter than the
        /// input.
        /// </summary>
        public static IEnumerable<IOption<TR>> PipeTo<T, TR>(this IEnumerable<IOption<T>> collection, Func<IOption<T>, IOption<TR>> func) {
            foreach(var option in collection) {
                var isSome = false;
                option.Match(_ => isSome = true);
                if(isSome) {
                    yield return func(option);
                }
            }
        }

        /// <summary>
        /// The function receives the original result, not its value; its own exceptions are caught
        /// and become Err&lt;TR&gt;.
        /// </summary>
        public static IResult<TR> PipeTo<T, TR>(this IResult<T> result, Func<IResult<T>, IResult<TR>> func) {
            IResult<TR> r = null;
            try {
                result.Match(_ => {
                    r = func(result);
                }, error => {
                    r = Err<TR>(error);
                });
            } catch(Exception e) {
                r = Err<TR>(e);
            }
            return r;
        }

        /// <summary>
        /// Each result is piped when it is pulled, and a thrown exception becomes that item's Err
        /// while later items still proceed.
        /// </summary>
        public static IEnumerable<IResult<TR>> PipeTo<T, TR>(this IEnumerable<IResult<T>> collection, Func<IResult<T>, IResult<TR>> func) {
            foreach(var result in collection) {
                IResult<TR> r = null;
                try {
                    result.Match(_ => {
                        r = func(result);
                    }, error => {
                        r = Err<TR>(error);
                    });
                } catch(Exception e) {
                    r = Err<TR>(e);
                }
                yield return r;
            }
        }
    }
}
