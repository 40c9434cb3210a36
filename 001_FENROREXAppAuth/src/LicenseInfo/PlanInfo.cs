/*
 * Copies a native plan id and name into the managed PlanInfo. The parameterless form gives id 0
 * and an empty name for the default license record, and Dispose frees the native name.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth.LicenseInfo {
    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternPlanInfo : IDisposable {
        public uint PlanId;
        public ExternString PlanName;

        public void Dispose() {
            PlanName.Dispose();
        }

        public IPlanInfo ToPlanInfo() {
            return new PlanInfo(this);
        }
    }
    
    internal class PlanInfo : IPlanInfo {
        public PlanInfo() {
            PlanName = string.Empty;
            PlanId = 0;
        }

        public PlanInfo(ExternPlanInfo externPlanInfo) {
            PlanId = externPlanInfo.PlanId;
            // Must be copied before the extern struct is disposed; empty native text becomes an
            // empty string.
            PlanName = externPlanInfo.PlanName.GetString();
        }

        public uint PlanId { get; }
        public string PlanName { get; }
    }
}
