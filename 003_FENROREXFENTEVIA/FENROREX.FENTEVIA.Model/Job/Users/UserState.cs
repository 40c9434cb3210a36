namespace FENROREX.FENTEVIA.Model.Job.Users
{
    /// <summary>
    /// How many times a user has logged in on this computer.
    /// </summary>
    public class UserState
    {
        public int UserId { get; set; }

        public int UserLoginCount { get; set; }
    }
}
