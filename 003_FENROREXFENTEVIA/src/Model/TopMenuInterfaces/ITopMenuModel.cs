using FantasyNet;
using FENROREX.Toolkit.Wpf;

namespace FENROREX.FENTEVIA.Model.TopMenuInterfaces
{
    /// <summary>
    /// The top menu as models reach it from any thread.
    /// </summary>
    public interface ITopMenuModel
    {
        /// <summary>The entry of that key, or None.</summary>
        IOption<IView> GetViewByKey(string key);

        void ActivateView(string key);

        void DeactivateView(string key);
    }
}
