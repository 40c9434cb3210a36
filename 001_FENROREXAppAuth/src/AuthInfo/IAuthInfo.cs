namespace FENROREX.AppAuth.AuthInfo
{
	/// <summary>
	/// Interface for Auth Info
	/// </summary>
	public interface IAuthInfo : System.IEquatable<IAuthInfo>
	{
		/// <summary>
		/// Token
		/// </summary>
		string Token { get; }

		/// <summary>
		/// Session data
		/// </summary>
		ISessionData Session { get; }
	}
}
