/*
 * Converts the native license record into the managed LicenseData. ExternLicenseData nests
 * strings, auth, client, plan, feature and notification records in native order. ToLicenseData
 * copies them out, after which the caller's Dispose frees the native strings listed there. The
 * parameterless LicenseData stands for no license yet: empty strings, zero ids and demo-mode
 * features.
 */
using System;
using System.Runtime.InteropServices;
using FENROREX.AppAuth.AuthInfo;
using System.Globalization;
namespace FENROREX.AppAuth.LicenseInfo {
    /// <summary>
    /// Field order, including the nested structs, is the marshaled layout and must match the native
    /// record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternLicenseData : IDisposable {
        public ExternString CreatedDate;
        public ExternString NextPayment;
        public int          ProductId;
        public ExternString OrderNumber;
        public ExternString LicenseType;
        public ExternString LicenseKey;
        public ExternAuth   Auth;
        public ExternClient Client;
        public ExternPlanInfo PlanInfo;
        public ExternPlanFeatures PlanFeatures;
        
        public ExternNotification Notification;

        public ILicenseData ToLicenseData() {
            return new LicenseData(this);
        }


        public void Dispose() {
            CreatedDate.Dispose();
            NextPayment.Dispose();
            OrderNumber.Dispose();
            LicenseType.Dispose();
            LicenseKey.Dispose();
            Auth.Dispose();
            Client.Dispose();
        }
    }

    internal class LicenseData : ILicenseData {
        private readonly DateTime _createdDate;
        private readonly DateTime _nextPayment;

        public LicenseData(ExternLicenseData eld) {
            // Dates arrive as text; an unparsable or empty value becomes default(DateTime) instead
            // of throwing.
            _createdDate = ToDateTime(eld.CreatedDate.GetString());
            _nextPayment = ToDateTime(eld.NextPayment.GetString());
            ProductId = eld.ProductId;
            OrderNumber = eld.OrderNumber.GetString();
            LicenseType = eld.LicenseType.GetString();
            LicenseKey = eld.LicenseKey.GetString();
            Auth = eld.Auth.ToAuth();
            Client = eld.Client.ToClient();
            PlanInfo = eld.PlanInfo.ToPlanInfo();
            // Boxes a copy of the flag struct, which holds no native memory, so it outlives the
            // record's disposal.
            PlanFeatures = eld.PlanFeatures;
            Notification = eld.Notification.ToNotification();
        }
        
        public LicenseData() {
            _createdDate =  default;
            _nextPayment = default;
            ProductId = 0;
            OrderNumber = string.Empty;
            LicenseType = string.Empty;
            LicenseKey = string.Empty;
            Auth = new Auth();
            Client = new Client();
            PlanInfo = new PlanInfo();
            PlanFeatures = new DefaultPlanFeatures();
            Notification = new Notification();
        }

        /// <summary>
        /// Parses with the invariant culture so the result does not depend on the machine's locale;
        /// any exception is swallowed and yields DateTime.MinValue.
        /// </summary>
        private static DateTime ToDateTime(string str) {
            try {
                var val = Convert.ToDateTime(str, CultureInfo.InvariantCulture);

                return val;
            }
            catch (Exception) {
            }

            return default;
        }

        public DateTime CreatedDate => _createdDate;

        public DateTime NextPayment => _nextPayment;

        public int ProductId { get; }

        public string OrderNumber { get; }

        public string LicenseType { get; }

        public string LicenseKey { get; }

        public IAuth Auth { get; }

        public IClient Client { get; }

        public IPlanInfo PlanInfo { get; }

        public IPlanFeatures PlanFeatures { get; }

        public INotification Notification { get; }

        /// <summary>
        /// Used until a check runs: demo mode on, both features off.
        /// </summary>
        private class DefaultPlanFeatures : IPlanFeatures {
            public bool IsFeedbackFeatureEnabled   => false;
            public bool IsDemoMode                 => true;
            public bool IsTopDefectsFeatureEnabled => false;
        }
    }
}
