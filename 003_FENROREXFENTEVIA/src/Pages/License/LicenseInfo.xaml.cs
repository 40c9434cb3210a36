namespace FENROREX.FENTEVIA.Pages.License
{
    /// <summary>
    /// The licence panel: the current licence and a licence key box.
    /// </summary>
    public partial class LicenseInfo : FENTEVIAPageBase
    {
        public LicenseInfo()
        {
            InitializeComponent();
        }
    }
}
