using System;
using FENROREX.AppAuth.AuthInfo;

namespace FENROREX.AppAuth.LicenseInfo
{
	/// <summary>
	/// License info
	/// </summary>
	public interface ILicenseData
	{
		/// <summary>
		/// Creation date
		/// </summary>
		DateTime CreatedDate { get; }

		/// <summary>
		/// Next payment date
		/// </summary>
		DateTime NextPayment { get; }

		/// <summary>
		/// Product Id
		/// </summary>
		int ProductId { get; }

		/// <summary>
		/// Ordet nubmer
		/// </summary>
		string OrderNumber { get; }

		/// <summary>
		/// License type
		/// </summary>
		string LicenseType { get; }

		/// <summary>
		/// License key
		/// </summary>
		string LicenseKey { get; }

		/// <summary>
		/// Auth data
		/// </summary>
		IAuth Auth { get; }

		/// <summary>
		/// Client info
		/// </summary>
		IClient Client { get; }

		/// <summary>
		/// Plan info
		/// </summary>
		IPlanInfo PlanInfo { get; }

		/// <summary>
		/// Plan features (options)
		/// </summary>
		IPlanFeatures PlanFeatures { get; }

		/// <summary>
		/// Notification
		/// </summary>
		INotification Notification { get; }
	}
}
