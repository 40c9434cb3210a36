/*
 * Derives the customer and line ids from the auth session and the line name from the store's
 * catalogue, each as a read-only property that follows its source.
 */
using System.Reactive.Linq;
using FENROREX.AppAuthModule;
using FENROREX.FENTEVIA.Model.CacheModel;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Domain.AppDomain
{
    /// <summary>
    /// Customer and line from the auth session, the line's name from the catalogue.
    /// </summary>
    public class LineDataProvider : ILineDataProvider
    {
        public LineDataProvider(ISessionProvider sessionProvider, CatalogueStore catalogueStore)
        {
            // The session is raised on subscribe, so both ids hold a value from the start; the
            // engine's ids are cast to int.
            Customer = sessionProvider.Session.Select(s => (int)s.Session.CustomerId).ToReadOnlyReactivePropertySlim();
            LineId = sessionProvider.Session.Select(s => (int)s.Session.LineId).ToReadOnlyReactivePropertySlim();
            LineName = catalogueStore.Catalogue.Select(c => c.LineName).ToReadOnlyReactivePropertySlim();
        }

        public IReadOnlyReactiveProperty<int> Customer { get; }

        public IReadOnlyReactiveProperty<int> LineId { get; }

        public IReadOnlyReactiveProperty<string> LineName { get; }
    }
}
