namespace FENROREX.AppAuth.AuthInfo
{
	/// <summary>
	/// Session data
	/// </summary>
	public interface ISessionData : System.IEquatable<ISessionData>
	{
		/// <summary>
		/// Customer Id
		/// </summary>
		uint CustomerId { get; }

		/// <summary>
		/// Line Id
		/// </summary>
		uint LineId { get; }

		/// <summary>
		/// Plan features
		/// </summary>
		IPlanFeatures PlanFeatures { get; }
	}
}
