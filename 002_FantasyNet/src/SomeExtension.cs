namespace FantasyNet
{
    /// <summary>
    /// <see cref="Fp.Some{T}"/> for the callers that write <c>value.Some()</c>. It lives outside Fp
    /// so that callers importing Fp with <c>using static</c> can still write <c>Some(value)</c>.
    /// </summary>
    public static class SomeExtension
    {
        public static IOption<T> Some<T>(this T value) => Fp.Some(value);
    }
}
