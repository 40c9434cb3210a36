/*
 * A navigation model that can also unload and restore itself.
 */
namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public interface INeedSurviveModel : INavigationModel
    {
        void Unload();
        void Restore();
    }
}
