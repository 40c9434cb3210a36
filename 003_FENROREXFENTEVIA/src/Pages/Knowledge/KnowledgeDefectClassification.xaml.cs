namespace FENROREX.FENTEVIA.Pages.Knowledge
{
    public partial class KnowledgeDefectClassification : FENTEVIAPageBase
    {
        /// <summary>
        /// CONSTRUCTER - Initializes the page.
        /// </summary>
        public KnowledgeDefectClassification()
        {
            // Named elements such as SnapPanel and DotNavigation stay null until this runs.
            InitializeComponent();
        }
    }
}
