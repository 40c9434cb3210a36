namespace FENROREX.FENTEVIA.Model.Job.Users
{
    internal class User : IUser
    {
        public User(int id, string name, PrivelegesLevel level)
        {
            Id = id;
            Name = name;
            Level = level;
        }

        public int Id { get; }

        public string Name { get; }

        public PrivelegesLevel Level { get; }
    }
}
