using System;

namespace FENROREX.AppAuth.LicenseInfo
{
	/// <summary>
	/// Notification data
	/// </summary>
	public interface INotification
	{
		/// <summary>
		/// Notification is requiered to show
		/// </summary>
		bool IsNeedShow { get; }

		/// <summary>
		/// Notification repeat period
		/// </summary>
		TimeSpan RepeatPeriod { get; }

		/// <summary>
		/// Notification message
		/// </summary>
		string Message { get; }
	}
}
