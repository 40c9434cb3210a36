namespace FENROREX.FENTEVIA.Model.CacheModel
{
    public enum CacheUpdaterState
    {
        Idle,

        /// <summary>
        /// A cache update runs.
        /// </summary>
        Update
    }
}
