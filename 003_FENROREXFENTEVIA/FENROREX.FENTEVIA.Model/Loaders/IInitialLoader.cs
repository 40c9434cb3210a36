using System.Threading.Tasks;

namespace FENROREX.FENTEVIA.Model.Loaders
{
    public interface IInitialLoader
    {
        /// <summary>
        /// Reads what the cache folder holds into the model, then shows the root page.
        /// </summary>
        Task Load();
    }
}
