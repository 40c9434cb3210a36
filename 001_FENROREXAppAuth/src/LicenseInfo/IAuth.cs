namespace FENROREX.AppAuth.LicenseInfo
{
	/// <summary>
	/// Auth data
	/// </summary>
	public interface IAuth
	{
		/// <summary>
		/// Auth key
		/// </summary>
		string Key { get; }

		/// <summary>
		/// Activation Id
		/// </summary>
		uint ActivationId { get; }
	}
}
