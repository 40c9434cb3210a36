/*
 * Turns the native auth-state record into a managed AuthInfo. The native side fills
 * ExternAuthStateInfo, ToAuthInfo copies its token text and session out, and Dispose then frees
 * the native token string. Equality of auth infos and sessions rests only on the customer and line
 * ids. Two records with different tokens or plan features therefore still compare equal.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth.AuthInfo {
    internal class AuthInfo : IAuthInfo {
        public bool Equals(IAuthInfo other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Static object.Equals falls through to the boxed ExternSessionData's Equals(object),
            // and a null session on both sides counts as equal.
            return Equals(Session, other.Session);
        }
        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }
             
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return Equals(obj as IAuthInfo);
        }

        public override int GetHashCode() {
            return Session?.GetHashCode() ?? 0;
        }

        public AuthInfo(ExternAuthStateInfo stateInfo) {
            // The token text must be copied here, before the caller disposes the
            // ExternAuthStateInfo and with it the native string.
            Token   = stateInfo.Token.GetString();
            Session = stateInfo.SessionData;
        }

        public string        Token   { get; }
        public ISessionData Session { get; }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternSessionData : ISessionData {
        private uint               _customerId;
        private uint               _lineId;
        private ExternPlanFeatures _planFeatures;

        public bool Equals(ISessionData other) {
            // A null other makes the lifted comparison false, so null never equals a session.
            return _customerId == other?.CustomerId && _lineId == other?.LineId;
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }

            return obj is ISessionData s && Equals(s);
        }

        public override int GetHashCode() {
            unchecked {
                return (int)(_customerId * 397) ^ (int)_lineId;
            }
        }

        public uint CustomerId => _customerId;

        public uint LineId => _lineId;

        public IPlanFeatures PlanFeatures => _planFeatures;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternAuthStateInfo : IDisposable {
        public ExternString      Token;
        public ExternSessionData SessionData;

        public void Dispose() {
            // Only the token holds native memory; the session fields are plain numbers.
            Token.Dispose();
        }

        public IAuthInfo ToAuthInfo() {
            return new AuthInfo(this);
        }
    }
}
