namespace HardwareFingerprint
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Only what this copy of the provider needs to compile. The add-in uses
    /// Licensing.LicenseStateStore; this copy refuses every licence request.
    /// </summary>
    internal partial class MachineIdProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions) { throw new LicenseException(type, instance); }
            return null;
        }

        internal enum Capacity { None = 0 }

        /// <summary>Joined with the settings record the TrialLicensing copy holds.</summary>
        internal class LicenseSettings : TrialLicensing.LicenseChecker.LicenseSettings
        {
        }

        /// <summary>Joined with the trial record the TrialLicensing copy holds.</summary>
        internal class LicenseUsage : TrialLicensing.LicenseChecker.LicenseRecord
        {
        }

        internal class TrialCounter : TrialLicensing.LicenseChecker.ExecutionCounter
        {
        }
    }
}
