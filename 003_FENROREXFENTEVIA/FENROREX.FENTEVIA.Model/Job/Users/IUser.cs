namespace FENROREX.FENTEVIA.Model.Job.Users
{
    /// <summary>
    /// A user of the line from the catalogue.
    /// </summary>
    public interface IUser
    {
        int Id { get; }

        string Name { get; }

        PrivelegesLevel Level { get; }
    }
}
