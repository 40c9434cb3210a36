namespace FENROREX.FENTEVIA.Pages.Knowledge
{
    public partial class KnowledgeFormingProcess : FENTEVIAPageBase
    {
        /// <summary>
        /// CONSTRUCTER - Initializes the page.
        /// </summary>
        public KnowledgeFormingProcess()
        {
            // Loads the XAML, so SnapPanel, DotNavigation and both arrow buttons are null before
            // this call.
            InitializeComponent();
        }
    }
}
