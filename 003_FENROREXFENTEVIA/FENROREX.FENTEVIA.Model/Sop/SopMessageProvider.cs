/*
 * Projects every catalogue the store publishes onto the one SOP message that has both the
 * requested classification and language id, so each subscriber gets a new message whenever the
 * catalogue changes.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.Sop
{
    /// <summary>
    /// Reads the SOP texts from the catalogue of the store.
    /// </summary>
    public class SopMessageProvider : ISopMessageProvider
    {
        private readonly CatalogueStore _store;

        public SopMessageProvider(CatalogueStore store)
        {
            _store = store;
        }

        public IObservable<ISopMessage> GetSopMessage(int classification, int lcid)
        {
            // Catalogues without a matching message are filtered out rather than passed on as
            // null; if several match, the first one wins.
            return _store.Catalogue
                .Select(c => c.SopMessages.FirstOrDefault(m => m.Classification == classification && m.Lcid == lcid))
                .Where(m => m != null);
        }
    }
}
