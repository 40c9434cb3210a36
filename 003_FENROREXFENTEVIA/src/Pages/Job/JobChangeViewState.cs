/*
 * Job change page view: supervisor login, or the job change itself.
 */
namespace FENROREX.FENTEVIA.Pages.Job
{
    public enum JobChangeViewState
    {
        SupervisorLogin,
        JobChange
    }
}
