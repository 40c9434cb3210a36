/*
 * Extension methods that treat a sequence of options as a stream where None entries are carried
 * along but skipped by value-level work. Concat builds sequences, Do runs side effects on each
 * Some, First finds a Some, Fold reduces the Some values into one accumulator, and Unfold expands
 * an optional collection into options. The methods returning IEnumerable are iterators, so
 * nothing, including the Do callbacks, runs until the caller enumerates, and enumerating twice
 * runs the callbacks twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FantasyNet
{
    partial class Fp
    {
        /// <summary>
        /// Each raw parameter goes through AsOption, so a null reference among them becomes None
        /// rather than Some.
        /// </summary>
        public static IEnumerable<IOption<T>> Concat<T>(this IOption<T> firstOption, params T[] parameters)
        {
            yield return firstOption;
            foreach (var p in parameters)
            {
                yield return p.AsOption();
            }
        }

        public static IEnumerable<IOption<T>> Concat<T>(this IOption<T> firstOption, params IOption<T>[] options)
        {
            yield return firstOption;
            foreach (var option in options)
            {
                yield return option;
            }
        }

        public static IEnumerable<IOption<T>> Concat<T>(this IOption<T> firstOption, IEnumerable<IOption<T>> collection)
        {
            yield return firstOption;
            foreach (var option in collection)
            {
                yield return option;
            }
        }

        /// <summary>
        /// Keeps order: every item of the first sequence, then the params array; an empty array
        /// just yields the first sequence.
        /// </summary>
        public static IEnumerable<IOption<T>> Concat<T>(this IEnumerable<IOption<T>> firstOption, params IOption<T>[] options)
        {
            foreach (var firstOpt in firstOption)
            {
                yield return firstOpt;
            }

            foreach (var option in options)
            {
                yield return option;
            }
        }

        public static IEnumerable<IOption<T>> Concat<T>(this IEnumerable<IOption<T>> firstOption, IEnumerable<IOption<T>> collection)
        {
            foreach (var firstOpt in firstOption)
            {
                yield return firstOpt;
            }

            foreach (var option in collection)
            {
                yield return option;
            }
        }

        /// <summary>
        /// The callback runs only when the option is Some; the same option is returned so calls can
        /// be chained.
        /// </summary>
        public static IOption<T> Do<T>(this IOption<T> option, Action<T> func)
        {
            option.Match(func);
            return option;
        }

        /// <summary>
        /// The action runs only when both the option and the optional action are Some; otherwise
        /// nothing happens and the option comes back unchanged.
        /// </summary>
        public static IOption<T> Do<T>(this IOption<T> option, IOption<Action<T>> func)
        {
            option.Match(v =>
            {
                func.Match(f =>
                {
                    f(v);
                });
            });
            return option;
        }

        /// <summary>
        /// The action for each Some runs when that item is pulled by the enumerator, just before it
        /// is yielded, so a sequence that is never enumerated never runs it.
        /// </summary>
        public static IEnumerable<IOption<T>> Do<T>(this IEnumerable<IOption<T>> options, Action<T> action)
        {
            foreach (var option in options)
            {
                option.Match(action);
                yield return option;
            }
        }

        public static IEnumerable<IOption<T>> Do<T>(this IEnumerable<IOption<T>> options, IOption<Action<T>> action)
        {
            foreach (var option in options)
            {
                option.Match(v =>
                {
                    action.Match(f =>
                    {
                        f(v);
                    });
                });
                yield return option;
            }
        }

        /// <summary>
        /// Returns the first Some in order and stops enumerating there; an empty sequence or one
        /// holding only None gives None.
        /// </summary>
        public static IOption<T> First<T>(this IEnumerable<IOption<T>> collection)
        {
            foreach (var option in collection)
            {
                var isSome = false;
                option.Match(_ => isSome = true);
                
                if (isSome) {
                    return option;
                }
            }
            return None<T>();
        }

        /// <summary>
        /// None entries are skipped without calling the predicate, which only ever sees values of
        /// Some entries.
        /// </summary>
        public static IOption<T> First<T>(this IEnumerable<IOption<T>> collection, Func<T, bool> predicate)
        {
            foreach (var option in collection)
            {
                var value = default(T);
                var isSome = false;
                option.Match(v => 
                {
                    isSome = true;
                    value = v;
                });
                if (isSome && predicate(value)) {
                    return option;
                }
            }
            return None<T>();
        }

        /// <summary>
        /// None entries leave the accumulator untouched. Example: over Some(1), None, Some(3) with
        /// acc 0 and (a, x) =&gt; a + x, accum goes 0, 1, 1, 4 and the result is Some(4). A null
        /// acc gives None without enumerating.
        /// </summary>
        public static IOption<TA> Fold<TA, T>(this IEnumerable<IOption<T>> collection, TA acc, Func<TA, T, TA> foldFunc)
        {
            if(acc is null) {
                return None<TA>();
            }

            var accum = acc;
            foreach(var o in collection) {
                o.Match(x => accum = foldFunc(accum, x));
            }
            // Wrapped through Some, so an accumulator that ends as null becomes None.
            return Some(accum);
        }

        /// <summary>
        /// A None fold function gives None before the collection is enumerated.
        /// </summary>
        public static IOption<TA> Fold<TA, T>(this IEnumerable<IOption<T>> collection, TA acc, IOption<Func<TA, T, TA>> foldFunc)
        {
            if(acc is null) {
                return None<TA>();
            }
            
            var accum = acc;
            var foldFuncIsNone = true;
            Func<TA, T, TA> func = null;
            foldFunc.Match(f => {
                foldFuncIsNone = false;
                func = f;
            });
            if(foldFuncIsNone) {
                return None<TA>();
            }

            foreach(var o in collection) {
                o.Match(x => accum = func(accum, x));
            }
            return Some(accum);
        }

        /// <summary>
        /// A null option reference or a None accumulator both give None; otherwise the Some value
        /// seeds the fold.
        /// </summary>
        public static IOption<TA> Fold<TA, T>(this IEnumerable<IOption<T>> collection, IOption<TA> acc, Func<TA, T, TA> foldFunc)
        {
            if(acc is null) {
                return None<TA>();
            }

            var isNone = true;
            var accum = default(TA);
            acc.Match(a => {
                isNone = false;
                accum = a;
            });
            if(isNone) {
                return None<TA>();
            }

            foreach(var o in collection) {
                o.Match(x => accum = foldFunc(accum, x));
            }
            return Some(accum);
        }

        /// <summary>
        /// The accumulator is checked first, then the function; if either is None the result is
        /// None and the collection is never enumerated.
        /// </summary>
        public static IOption<TA> Fold<TA, T>(this IEnumerable<IOption<T>> collection, IOption<TA> acc, IOption<Func<TA, T, TA>> foldFunc)
        {
            if(acc is null) {
                return None<TA>();
            }

            var isNone = true;
            var accum = default(TA);
            acc.Match(a => {
                isNone = false;
                accum = a;
            });
            if(isNone) {
                return None<TA>();
            }

            var foldFuncIsNone = true;
            Func<TA, T, TA> func = null;
            foldFunc.Match(f => {
                foldFuncIsNone = false;
                func = f;
            });
            if(foldFuncIsNone) {
                return None<TA>();
            }

            foreach(var o in collection) {
                o.Match(x => accum = func(accum, x));
            }
            return Some(accum);
        }

        /// <summary>
        /// A None option gives an empty sequence; otherwise each item is mapped and wrapped with
        /// Some, so a null mapped value comes out as None. Being an iterator, it inspects the
        /// option only when enumeration starts.
        /// </summary>
        public static IEnumerable<IOption<TR>> Unfold<T,TR>(this IOption<IEnumerable<T>> optionalCollection, Func<T,TR> unfoldFunc) {
            IEnumerable<T> coll = null;
            optionalCollection.Match(x => coll = x);
            if(coll is null) {
                yield break;
            }
            foreach(var item in coll) {
                yield return Some(unfoldFunc(item));
            }
        }

    }
}
