/*
 * State flags for a root navigation button: online, authenticated and updating.
 */
namespace FENROREX.FENTEVIA.UserControls.Navigation
{
    public interface IRootButtonView
    {
        bool IsOnline { get; set; }
        
        bool IsAuthencated { get; set; }
        
        bool IsUpdating { get; set; }
    }
}
