/*
 * Reads plan feature flags that the native side writes as three ints, in declaration order.
 */
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth.AuthInfo {
    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternPlanFeatures : IPlanFeatures {
        private int _isFeedbackFeatureEnabled;
        private int _isDemoMode;
        private int _isTopDefectsFeatureEnabled;

        /// <summary>
        /// Only the exact value 1 counts as enabled; 0, 2 or -1 all read as false.
        /// </summary>
        public bool IsFeedbackFeatureEnabled => _isFeedbackFeatureEnabled == 1;

        public bool IsDemoMode => _isDemoMode == 1;

        public bool IsTopDefectsFeatureEnabled => _isTopDefectsFeatureEnabled == 1;
    }
}
