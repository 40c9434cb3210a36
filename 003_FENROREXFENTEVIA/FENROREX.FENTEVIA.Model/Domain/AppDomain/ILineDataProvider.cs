using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Domain.AppDomain
{
    /// <summary>
    /// The customer and line the program runs for.
    /// </summary>
    public interface ILineDataProvider
    {
        IReadOnlyReactiveProperty<int> Customer { get; }

        IReadOnlyReactiveProperty<int> LineId { get; }

        /// <summary>
        /// Null until a catalogue names the line.
        /// </summary>
        IReadOnlyReactiveProperty<string> LineName { get; }
    }
}
