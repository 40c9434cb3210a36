namespace FantasyNet
{
    /// <summary>
    /// Absent case of an option.
    /// </summary>
    public interface INone<T> : IOption<T>
    {
    }
}
