namespace FENROREX.FENTEVIA.Model.Job.Users
{
    /// <summary>
    /// A user's level as the catalogue names it; the header shows the name as it is.
    /// </summary>
    public enum PrivelegesLevel
    {
        Administrator,
        Supervisor,
        Operator,
        Service
    }
}
