/*
 * Internal contract for an object held by URI that can be unloaded and later restored.
 */
using System;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    internal interface INeedSurvive
    {
        Uri Uri { get; set; }

        void Unload();

        void Restore();
    }
}
