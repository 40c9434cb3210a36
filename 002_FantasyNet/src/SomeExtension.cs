namespace FantasyNet
{
    /// <summary>
    /// Some as an extension (value.Some()). Fp.Some stays a plain static method, so that files
    /// importing Fp statically still call Some(value) by its bare name.
    /// </summary>
    public static class SomeExtension
    {
        public static IOption<T> Some<T>(this T value) => Fp.Some(value);
    }
}
