using System;
using FantasyNet;

namespace FENROREX.FENTEVIA.Model.CacheModel
{
    public interface ICacheSystem
    {
        /// <summary>
        /// Downloads the catalogue and its images into the cache folder and has the model reloaded;
        /// one result, Err when the update failed and the cache and the model were left as they were.
        /// </summary>
        IObservable<IResult> UpdateCache();
    }
}
