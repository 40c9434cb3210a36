namespace FENROREX.FENTEVIA.Pages.Knowledge
{
    public partial class KnowledgeMenu : FENTEVIAPageBase
    {
        /// <summary>
        /// CONSTRUCTER - Initializes the page.
        /// </summary>
        public KnowledgeMenu()
        {
            // Must run first, because the menu buttons and gear rotate transforms are null until
            // it does.
            InitializeComponent();
        }
    }
}
