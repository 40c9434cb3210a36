namespace FENROREX.AppAuth.LicenseInfo
{
	/// <summary>
	/// Plan info
	/// </summary>
	public interface IPlanInfo
	{
		/// <summary>
		/// Plan Id
		/// </summary>
		uint PlanId { get; }

		/// <summary>
		/// Plan name
		/// </summary>
		string PlanName { get; }
	}
}
