/*
 * Exercises the FantasyNet option, result, either, entity and function helpers through xUnit
 * facts. Each fact builds small values with the Fp factories and asserts the shape of what comes
 * back. Four private helpers at the top unwrap an option or result into its value or error and
 * fail the test on the wrong case, so each assertion reads as one call. The facts share no state.
 * The ThenThrow iterator shows which operations stop reading a sequence once their outcome is
 * fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FantasyNet;
using Xunit;
using static FantasyNet.Fp;

namespace FENTEVIA.Tests
{
    public class FantasyNetTests
    {
        /// <summary>
        /// Unwraps a Some by asserting the option is assignable to ISome; a None fails the test
        /// instead of yielding a default.
        /// </summary>
        static T Val<T>(IOption<T> o) => Assert.IsAssignableFrom<ISome<T>>(o).Value;
        static void IsNone<T>(IOption<T> o) => Assert.IsAssignableFrom<INone<T>>(o);
        /// <summary>
        /// Result counterpart of Val. The single-handler Match sets ok only when its handler runs,
        /// so an Err leaves ok false and the assertion fails with "expected Ok".
        /// </summary>
        static T Val<T>(IResult<T> r)
        {
            var ok = false;
            var v = default(T);
            r.Match(x => { ok = true; v = x; });
            Assert.True(ok, "expected Ok");
            return v;
        }
        /// <summary>
        /// Returns the exception of an Err; an Ok reaches the first handler, which fails the test,
        /// so a null return is never seen for an Ok.
        /// </summary>
        static Exception Error<T>(IResult<T> r)
        {
            Exception e = null;
            r.Match(_ => Assert.Fail("expected Err"), x => e = x);
            return e;
        }

        [Fact]
        public void Option_NullReferencesAreNone_ValueTypesNever_AndMapDoPipeToRunOnlyOnSome()
        {
            // Wrapping a null reference gives None, while Some(0) and false.AsOption stay Some, so
            // value-type defaults are kept as values.
            IsNone(Fp.Some((string)null));
            Assert.Equal(0, Val(Fp.Some(0)));
            Assert.False(Val(false.AsOption()));
            IsNone(((string)null).AsOption());
            // AsOptions converts element by element, so the null keeps its index as a None instead
            // of being dropped.
            var opts = new[] { "a", null }.AsOptions().ToList();
            Assert.Equal("a", Val(opts[0]));
            IsNone(opts[1]);

            Assert.Equal(2, Val("ab".Some().Map(s => s.Length)));
            // A mapper that returns null turns a Some into None, the same null rule as Some
            // itself.
            IsNone("ab".Some().Map(s => (string)null));
            // The throwing mapper proves Map on None never invokes the function.
            IsNone(None<string>().Map<string, int>(_ => throw new Exception()));
            // Map also accepts the function wrapped in an option: a None function gives None, and
            // a Some function is applied, 1 + 2 = 3.
            IsNone(Fp.Some(1).Map(None<Func<int, int>>()));
            Assert.Equal(3, Val(Fp.Some(1).Map(Fp.Some<Func<int, int>>(x => x + 2))));

            // Only a Some value paired with a present action reaches seen: 1 directly and 3
            // through the wrapped action; the None value and the None action add nothing.
            var seen = new List<int>();
            Fp.Some(1).Do(seen.Add);
            None<int>().Do(seen.Add);
            Fp.Some(2).Do(None<Action<int>>());
            Fp.Some(3).Do(Fp.Some<Action<int>>(seen.Add));
            Assert.Equal(new[] { 1, 3 }, seen);

            // PipeTo hands the whole option to the function, which maps "x" to "x!".
            Assert.Equal("x!", Val("x".Some().PipeTo(o => o.Map(s => s + "!"))));
            // On None the function is skipped, as the throwing lambda shows.
            IsNone(None<string>().PipeTo<string, string>(_ => throw new Exception()));
            // Piping a sequence of one Some and one None yields a single item.
            Assert.Single(new[] { Fp.Some(1), None<int>() }.PipeTo(o => o));

            // SomeOr uses the fallback only for None; the lazy overload is not called on Some, and
            // SomeOrNone gives null for a None reference type.
            Assert.Equal("d", None<string>().SomeOr("d"));
            Assert.Equal("v", "v".Some().SomeOr(() => throw new Exception()));
            Assert.Equal("f", None<string>().SomeOr(() => "f"));
            Assert.Null(None<string>().SomeOrNone());
        }

        [Fact]
        public void Result_CatchesIntoErr_UnwrapRethrows_AndConvertsToAndFromOption()
        {
            // One instance is reused so Assert.Same can prove the same exception object is carried
            // through, not a copy or wrapper.
            var boom = new InvalidOperationException("boom");
            // Result runs the delegate and captures a throw as Err; the action overload gives a
            // value-less result that is Ok when nothing throws.
            Assert.Equal(5, Val(Result(() => 5)));
            Assert.Same(boom, Error(Result<int>(() => throw boom)));
            Assert.Same(boom, Error(Result(() => throw boom)));
            Val(Result(() => { }));

            // Unwrap returns the Ok value and rethrows the stored exception itself for Err.
            Assert.Equal(7, Ok(7).Unwrap());
            Assert.Same(boom, Assert.Throws<InvalidOperationException>(() => Err<int>(boom).Unwrap()));
            var inner = Err(boom);
            // An Ok holding an inner result gives that inner result back unchanged, even though it
            // is an Err, instead of flattening it.
            Assert.Same(inner, Ok<IResult>(inner).Unwrap());
            Assert.Same(boom, Assert.Throws<InvalidOperationException>(() => Err<IResult>(boom).Unwrap()));

            // AsOption maps both Err and Ok(null) to None; AsResult turns None into an Err holding
            // a NullReferenceException.
            IsNone(Err<int>(boom).AsOption());
            IsNone(Ok<string>(null).AsOption());
            Assert.Equal(4, Val(Ok(4).AsOption()));
            Assert.IsType<NullReferenceException>(Error(None<int>().AsResult()));
            Assert.Equal(4, Val(Fp.Some(4).AsResult()));

            // OkOr substitutes the fallback only for Err; OkOrErr drops the value to a value-less
            // result and keeps the Err exception.
            Assert.Equal(9, Err<int>(boom).OkOr(9));
            Assert.Equal(1, Ok(1).OkOr(9));
            Val(Ok(1).OkOrErr());
            Assert.Same(boom, Error(Err<int>(boom).OkOrErr()));
        }

        [Fact]
        public void ResultMapCombineConvert_TurnThrowsIntoErr_AndLeftErrorWins()
        {
            var left = new Exception("left");
            Assert.Equal("3", Val(Ok(3).Map(x => x.ToString())));
            // Unlike option Map, result Map keeps a null mapped value as Ok.
            Assert.Null(Val(Ok(3).Map(x => (string)null)));
            // A mapper throw is captured: 1 / 0 becomes an Err holding the DivideByZeroException.
            Assert.IsType<DivideByZeroException>(Error(Ok(0).Map(x => 1 / x)));
            // An existing Err short-circuits: the mapper never runs and the original exception
            // passes through.
            Assert.Same(left, Error(Err<int>(left).Map<int, int>(_ => throw new Exception())));
            // A None function gives Err with NullReferenceException on Ok, but on an existing Err
            // the original error wins.
            Assert.IsType<NullReferenceException>(Error(Ok(1).Map(None<Func<int, int>>())));
            Assert.Same(left, Error(Err<int>(left).Map(None<Func<int, int>>())));
            Assert.Equal(2, Val(Ok(1).Map(Fp.Some<Func<int, int>>(x => x + 1))));
            // The action overload of Map captures the FormatException from int.Parse("x") the same
            // way.
            Assert.IsType<FormatException>(Error(Ok("x").Map(s => { int.Parse(s); })));

            // Convert to object keeps the value; int to long ends as Err with
            // InvalidCastException, captured rather than thrown.
            Assert.Equal("a", Val(Ok("a").Convert<string, object>()));
            Assert.IsType<InvalidCastException>(Error(Ok(1).Convert<int, long>()));

            // Combine applies the function only when both sides are Ok, 2 + 3 = 5; with two Errs
            // the left one is returned.
            Assert.Equal(5, Val(Ok(2).Combine(Ok(3), (a, b) => a + b)));
            Assert.Same(left, Error(Err<int>(left).Combine(Err<int>(new Exception()), (a, b) => a)));
            var called = false;
            // With the right side Err the action is skipped, as called stays false, and that Err
            // is returned.
            Assert.Same(left, Error(Ok(1).Combine(Err<int>(left), (a, b) => { called = true; })));
            Assert.False(called);
            // A throw inside the combining action, 1 / 0, becomes Err.
            Assert.IsType<DivideByZeroException>(Error(Ok(1).Combine(Ok(0), (a, b) => { _ = a / b; })));

            // Result PipeTo captures a throw from the function, and on an Err input it returns the
            // original error, not the function's Ok(0).
            Assert.Equal(2, Val(Ok(1).PipeTo(r => r.Map(x => x + 1))));
            Assert.Same(left, Error(Ok(1).PipeTo<int, int>(_ => throw left)));
            Assert.Same(left, Error(Err<int>(left).PipeTo(r => Ok(0))));
        }

        [Fact]
        public void CatchAndThrowIf_RecoverOnlyTheirErrors()
        {
            var io = new InvalidOperationException();
            // An untyped Catch recovers any Err; the typed overload recovers only a matching
            // exception type and leaves other Errs untouched.
            Assert.Equal(1, Val(Err<int>(io).Catch(e => 1)));
            Assert.Equal(2, Val(Err<int>(io).Catch((InvalidOperationException e) => 2)));
            Assert.Same(io, Error(Err<int>(io).Catch((ArgumentException e) => 3)));
            // A throw from the handler replaces the original error.
            Assert.IsType<FormatException>(Error(Err<int>(io).Catch(e => int.Parse("x"))));
            // On a sequence, Catch leaves Ok 4 alone and turns the Err into 4.
            Assert.Equal(new[] { 4, 4 }, new[] { Ok(4), Err<int>(io) }.Catch(e => 4).Select(Val));

            var neg = new ArgumentException();
            // ThrowIf turns Ok into Err with the given exception when the predicate holds, and
            // leaves an existing Err unchanged even with an always-true predicate.
            Assert.Same(neg, Error(Ok(-1).ThrowIf(x => x < 0, neg)));
            Assert.Equal(1, Val(Ok(1).ThrowIf(x => x < 0, neg)));
            Assert.Same(io, Error(Err<int>(io).ThrowIf(x => true, neg)));
        }

        [Fact]
        public void OptionEither_BranchesSomeIntoThenOrElse_NoneIntoNeither()
        {
            // Either routes a Some by the predicate and maps the chosen side: 5 > 3 gives Then 50
            // and Else None, while 1 fails and gives Else -1.
            var then = Fp.Some(5).Either(x => x > 3, x => x * 10, x => -x);
            Assert.Equal(50, Val(then.Then));
            IsNone(then.Else);
            var @else = Fp.Some(1).Either(x => x > 3, x => x * 10, x => -x);
            IsNone(@else.Then);
            Assert.Equal(-1, Val(@else.Else));
            // None fills neither side, and a Then mapper returning null also leaves Then as None.
            var none = None<int>().Either(_ => true);
            IsNone(none.Then);
            IsNone(none.Else);
            IsNone("a".Some().Either(_ => true, _ => null).Then);

            // EitherDo runs only the action for the side the predicate picks.
            var log = new List<string>();
            "a".Some().EitherDo(_ => true, x => log.Add("then " + x), x => log.Add("else " + x));
            "b".Some().EitherDo(_ => false, x => log.Add("then " + x), x => log.Add("else " + x));
            // On None nothing runs, so log holds only the two Some entries.
            IsNone(None<string>().EitherDo(_ => true, log.Add).Then);
            Assert.Equal(new[] { "then a", "else b" }, log);

            // ThenEither branches again from Then: 50 > 40, so +1 gives 51, and EitherResult takes
            // whichever side holds a value.
            Assert.Equal(51, Val(then.ThenEither(x => x > 40, x => x + 1).EitherResult()));
            // @else has no Then, so branching from it yields neither side.
            IsNone(@else.ThenEither(_ => true).EitherResult());
            // With a null Then mapper, -1 fails the false predicate and the Else mapper gives -1 *
            // 2 = -2.
            Assert.Equal(-2, Val(@else.ElseEither(_ => false, null, x => x * 2).Else));
            Assert.Equal(-1, Val(@else.EitherResult()));
            IsNone(none.EitherResult());

            // Sequence overloads work per element: Then and Else map only elements on their side
            // and give None for the rest, and EitherResult gives 5, 1 and None.
            var eithers = new[] { Fp.Some(5), Fp.Some(1), None<int>() }.Either(x => x > 3).ToList();
            Assert.Equal(new[] { "6", "None", "None" }, eithers.Then(x => x + 1).Select(o => o.ToString()));
            Assert.Equal(new[] { "None", "2", "None" }, eithers.Else(x => x * 2).Select(o => o.ToString()));
            Assert.Equal(new[] { "5", "1", "None" }, eithers.EitherResult().Select(o => o.ToString()));
        }

        [Fact]
        public void ResultEither_BranchesOkIntoThenOrElse_ErrorsIntoBothSides()
        {
            var err = new Exception("e");
            // Ok(5) passes, so Then holds 50, Else is an Err, and EitherResult returns the Ok
            // side.
            var then = Ok(5).Either(x => x > 3, x => x * 10);
            Assert.Equal(50, Val(then.Then));
            Error(then.Else);
            Assert.Equal(50, Val(then.EitherResult()));
            // A null Then mapper is allowed; Ok(1) falls to Else as -1 and Then becomes an Err.
            var @else = Ok(1).Either(x => x > 3, null, x => -x);
            Error(@else.Then);
            Assert.Equal(-1, Val(@else.EitherResult()));
            // A throwing predicate puts the same exception on both sides.
            var failed = Ok(1).Either(x => throw err);
            Assert.Same(err, Error(failed.Then));
            Assert.Same(err, Error(failed.Else));
            // When both sides are Err, EitherResult gives a new exception with a fixed message
            // instead of either original.
            Assert.Equal("Either have errors on both sides!", Error(Err<int>(err).Either(_ => true).EitherResult()).Message);

            var log = new List<int>();
            // EitherDo keeps the input value on the chosen side (Then 2, Else 0), logging 2 and
            // -1; a throwing action becomes Err, and an Err input stays Err on Else.
            Assert.Equal(2, Val(Ok(2).EitherDo(x => x > 1, log.Add).Then));
            Assert.Equal(0, Val(Ok(0).EitherDo(x => x > 1, log.Add, x => log.Add(-1)).Else));
            Assert.Same(err, Error(Ok(3).EitherDo(_ => true, x => throw err).Then));
            Assert.Same(err, Error(Err<int>(err).EitherDo(_ => true, log.Add).Else));
            Assert.Equal(new[] { 2, -1 }, log);

            // The sequence forms report a missing side as Err with a message naming that side,
            // while an Err element keeps its own exception.
            var eithers = new[] { Ok(5), Ok(1), Err<int>(err) }.Either(x => x > 3).ToList();
            var thens = eithers.Then(x => x + 1).ToList();
            Assert.Equal(6, Val(thens[0]));
            Assert.Equal("Result is None! (Then)", Error(thens[1]).Message);
            Assert.Same(err, Error(thens[2]));
            var elses = eithers.Else(x => x * 2).ToList();
            Assert.Equal("Result is None! (Else)", Error(elses[0]).Message);
            Assert.Equal(2, Val(elses[1]));
            // Only the first two elements are read, because the third would be an Err and fail
            // Val.
            Assert.Equal(new[] { 5, 1 }, eithers.EitherResult().Take(2).Select(Val));
        }

        [Fact]
        public void Entity_EachMatchRunsOnlyForItsCase_AndDeletedIsNone()
        {
            var log = new List<string>();
            foreach (var e in new[] { CreateEntity("c"), UpdatedEntity("u"), DeletedEntity("d") })
            {
                // Each Match method returns the entity so the calls chain, and only the one for
                // the entity's case fires, giving one log line per entity.
                e.MatchCreate(x => log.Add("create " + x))
                    .MatchUpdate(x => log.Add("update " + x))
                    .MatchDelete(x => log.Add("delete " + x));
            }
            Assert.Equal(new[] { "create c", "update u", "delete d" }, log);
            // AsOption keeps created and updated values but gives None for a deleted entity or a
            // null created value.
            Assert.Equal("c", Val(CreateEntity("c").AsOption()));
            Assert.Equal("u", Val(UpdatedEntity("u").AsOption()));
            IsNone(DeletedEntity("d").AsOption());
            IsNone(CreateEntity<string>(null).AsOption());
        }

        [Fact]
        public void ApplyAdoptChain_BindTheRightArgument_AndComposeInOrder()
        {
            Func<string, int, string> rep = (s, n) => string.Concat(Enumerable.Repeat(s, n));
            // Apply binds by parameter type: an int fills the count and a string the text, leaving
            // a one-argument function; both together leave a parameterless one.
            Assert.Equal("aaa", rep.Apply(3)("a"));
            Assert.Equal("bb", rep.Apply("b")(2));
            Assert.Equal("cc", rep.Apply("c", 2)());
            var calls = 0;
            // The Func overload defers the argument: the provider runs on each call of the result,
            // not at binding, so calls goes from 0 to 2.
            var f = rep.Apply(() => { calls++; return 1; });
            Assert.Equal(0, calls);
            f("x");
            f("x");
            Assert.Equal(2, calls);
            Assert.Equal("dd", rep.Apply(() => "d")(2));
            Assert.Equal("ee", rep.Apply(() => "e", () => 2)());
            Func<int, int> twice = x => x * 2;
            Assert.Equal(6, twice.Apply(3)());
            Assert.Equal(8, twice.Apply(() => 4)());

            // Chain runs the receiver first, (3 * 2) + 1 = 7; Adopt runs the argument first, (3 +
            // 1) * 2 = 8.
            Func<int, int> inc = x => x + 1;
            Assert.Equal(7, twice.Chain(inc)(3));
            Assert.Equal(8, twice.Adopt(inc)(3));
        }

        [Fact]
        public void OptionCollections_ConcatFirstFoldUnfold_SkipNone()
        {
            // Concat on a Some wraps each raw value, so null becomes None; option arguments and
            // sequences append in order.
            Assert.Equal(new[] { "a", "b", "None" }, "a".Some().Concat("b", null).Select(o => o.ToString()));
            var list = Fp.Some(1).Concat(None<int>(), Fp.Some(3)).Concat(new[] { Fp.Some(4) }).ToList();
            Assert.Equal(new[] { "1", "None", "3", "4" }, list.Select(o => o.ToString()));

            var runs = 0;
            // Do is lazy: nothing runs until ToList, then the action fires for the three Some
            // items of four; the Some-wrapped action adds three more.
            var lazy = list.Do(_ => runs++);
            Assert.Equal(0, runs);
            lazy.ToList();
            Assert.Equal(3, runs);
            list.Do(Fp.Some<Action<int>>(_ => runs++)).ToList();
            Assert.Equal(6, runs);

            // First skips None and returns the first Some, or the first matching one, 3; it gives
            // None when nothing qualifies.
            Assert.Equal(1, Val(list.First()));
            Assert.Equal(3, Val(list.First(x => x > 1)));
            IsNone(new[] { None<int>() }.First());
            IsNone(list.First(x => x > 9));

            Func<int, int, int> minus = (a, x) => a - x;
            // Fold skips None: 10 - 1 - 3 - 4 = 2, whether the seed and function are plain or
            // wrapped in Some.
            Assert.Equal(2, Val(list.Fold(10, minus)));
            Assert.Equal(2, Val(list.Fold(Fp.Some(10), minus)));
            Assert.Equal(2, Val(list.Fold(10, Fp.Some(minus))));
            Assert.Equal(2, Val(list.Fold(Fp.Some(10), Fp.Some(minus))));
            // A null seed, a None seed or a None function each give None.
            IsNone(list.Fold((string)null, (a, x) => a));
            IsNone(list.Fold(None<int>(), minus));
            IsNone(list.Fold(Fp.Some(10), None<Func<int, int, int>>()));
            // ThenThrow with no items throws on the first read, so this shows Fold returns None
            // for a None function without enumerating the source.
            IsNone(ThenThrow<IOption<int>>().Fold(10, None<Func<int, int, int>>()));

            // Unfold maps each element of a Some sequence, a null mapping becoming None; a None
            // sequence unfolds to nothing.
            Assert.Equal(new[] { "1", "None" }, new[] { "a", "" }.AsEnumerable().Some().Unfold(s => s == "" ? null : "1").Select(o => o.ToString()));
            Assert.Empty(None<IEnumerable<int>>().Unfold(x => x));
        }

        /// <summary>
        /// Yields the items, then throws, so a test passes only if the consumer stops before
        /// reading past the last item.
        /// </summary>
        static IEnumerable<T> ThenThrow<T>(params T[] items)
        {
            foreach (var item in items)
            {
                yield return item;
            }
            throw new Exception("enumerated too far");
        }

        [Fact]
        public void ResultCollections_CollectFoldUnfoldMapToResult_KeepErrorsPerElement()
        {
            var err = new Exception("e");
            // Mixed Concat wraps the raw 2 as Ok, giving Ok 1, Ok 2, Err, Ok 3.
            var results = Ok(1).Concat(2).Concat(Err<int>(err), Ok(3)).ToList();
            // Fold skips the Err, 1 + 2 + 3 = 6; when the folder throws on 3 the result is still
            // Ok with the total before that step, 3.
            Assert.Equal(6, Val(results.Fold(0, (a, x) => a + x)));
            Assert.Equal(3, Val(results.Fold(0, (a, x) => x == 3 ? throw err : a + x)));
            // CollectErrors gives Some list of the Err exceptions, or None when there are none.
            Assert.Same(err, Assert.Single(Val(results.CollectErrors())));
            IsNone(results.Take(2).CollectErrors());

            var oks = new List<int>();
            var errs = new List<Exception>();
            // Do with ok and error actions is lazy, as oks stays empty until ToList, and it yields
            // the same results it was given.
            var done = results.Do(oks.Add, errs.Add);
            Assert.Empty(oks);
            Assert.Equal(results, done.ToList());
            Assert.Equal(new[] { 1, 2, 3 }, oks);
            Assert.Same(err, Assert.Single(errs));
            // For a single Ok, a throwing action turns the result into Err.
            Assert.Same(err, Error(Ok(1).Do(x => throw err)));

            // CollectToResult stops at the first Err: ThenThrow would throw after it, yet the
            // result is that error.
            Assert.Same(err, Error(ThenThrow(Ok(), Err(err)).CollectToResult()));
            Val(new[] { Ok(), Ok() }.CollectToResult());
            var count = 0;
            // Each Ok adds 1 and each Err adds 10, so 11; CollectIgnoreErrors still reports Ok.
            Val(new[] { Ok(), Err(err) }.Do(() => count++, e => count += 10).CollectIgnoreErrors());
            Assert.Equal(11, count);

            // MapToResult captures each element's throw: 1 / 0 becomes Err and OkOr turns it into
            // -1.
            Assert.Equal(new[] { 1, -1 }, new[] { 1, 0 }.MapToResult(x => 1 / x).Select(r => r.OkOr(-1)));
            Assert.Same(err, Error(new[] { 1, 2 }.MapToResult(x => { if (x == 2) throw err; }).Last()));
            // A None element becomes an Err with a fixed message instead of being skipped.
            Assert.Equal("Value is none!", Error(new[] { Fp.Some(2), None<int>() }.MapToResult(x => x * 2).Last()).Message);
            // OkOrErr works per element and keeps the third element's Err.
            Assert.Same(err, Error(results.OkOrErr().ElementAt(2)));
            Assert.Equal(new[] { 2, 4 }, results.Map(x => x * 2).Take(2).Select(Val));

            // Unfold on an Ok sequence gives one Ok per element; an Err sequence gives a single
            // item carrying that error.
            Assert.Equal(new[] { "a", "b" }, Ok(new[] { "a", "b" }.AsEnumerable()).Unfold(s => s).Select(Val));
            Assert.Same(err, Error(Assert.Single(Err<IEnumerable<int>>(err).Unfold(x => x))));
        }
    }
}
