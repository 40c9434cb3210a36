namespace FENROREX.AppAuth.AuthInfo
{
	/// <summary>
	/// Plan features
	/// </summary>
	public interface IPlanFeatures
	{
		/// <summary>
		/// Feedback feature
		/// </summary>
		bool IsFeedbackFeatureEnabled { get; }

		/// <summary>
		/// Is demo mode
		/// </summary>
		bool IsDemoMode { get; }

		/// <summary>
		/// Top defects feature
		/// </summary>
		bool IsTopDefectsFeatureEnabled { get; }
	}
}
