// Stand-in for the maker's toolkit (FENROREX.Toolkit): the User-Agent header of web requests.
namespace FENROREX.Toolkit.RestApiInterfaces
{
    public interface IUserAgentHeaderProvider
    {
        string UserAgent { get; }
    }
}
