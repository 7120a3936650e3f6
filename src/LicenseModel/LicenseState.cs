namespace LicenseStatusCode
{
    /// <summary>
    /// Steps the licence check can end in; written from the callers in LicenseCore,
    /// LicenseChecks and Ixvovia.License.
    /// </summary>
    public enum LicenseStep
    {
        Unknown = 0,
        Valid,
        Expired,
        NotYetExpired,
        Blocking,
        Refresh,
        KeyValidated,
    }
}

namespace LicenseModel
{
    using System;
    using LicenseStatusCode;

    /// <summary>
    /// Result of the last licence check, as LicenseHost.GetState() hands it out.
    /// </summary>
    public class LicenseState
    {
        /// <summary>Trial length in days set by the code (see Licensing.LicenseStateStore.TrialLengthDays).</summary>
        public int ExpirationDays = Licensing.LicenseStateStore.TrialLengthDays;

        internal DateTime TrialStart = DateTime.Today;
        private LicenseStep step = LicenseStep.Unknown;
        private LicenseStep lastNotified = LicenseStep.Unknown;

        public LicenseStep GetStep()
        {
            return step;
        }

        internal void SetStep(LicenseStep s)
        {
            step = s;
        }

        public int GetElapsedDays()
        {
            int days = (int)(DateTime.Today - TrialStart.Date).TotalDays;
            return days < 0 ? 0 : days;
        }

        /// <summary>Refresh and KeyValidated are requests, not results: the step keeps the last checked result.</summary>
        public void ApplyStep(LicenseStep s)
        {
            if (s != LicenseStep.Refresh && s != LicenseStep.KeyValidated)
            {
                step = s;
            }
        }

        public void UpdateStatus(LicenseStep s)
        {
            if (step == LicenseStep.NotYetExpired && GetElapsedDays() >= ExpirationDays)
            {
                step = LicenseStep.Expired;
            }
        }

        public void NotifyStep(LicenseStep s)
        {
            lastNotified = s;
        }
    }
}
