// Stand-in for the licence runtime host that the TrialLicensing copy of the provider reports to.
// It keeps what it is told in memory, for this process only.
namespace HostState
{
    internal enum HostMode { Attached, Detached }
}

namespace StatusCodes
{
    internal enum LicenseStatus { None, TrialExpired, CloudTrialExpired }
}

namespace LicenseServices
{
    internal class LicenseHost
    {
        private static readonly LicenseHost instance = new LicenseHost();

        internal int UsageCount;
        internal int ElapsedDays;
        internal StatusCodes.LicenseStatus Status;
        internal HostState.HostMode Mode = HostState.HostMode.Attached;
        internal int Handle = 1;
        internal bool Released;

        internal static LicenseHost GetInstance() { return instance; }

        internal void ReportUsage(int count) { UsageCount = count; }

        internal void ReportElapsedDays(int days) { ElapsedDays = days; }

        internal void SetLicenseStatus(StatusCodes.LicenseStatus status) { Status = status; }

        internal HostState.HostMode GetHostMode() { return Mode; }

        internal int GetHostHandle() { return Handle; }

        internal void ReleaseAttached(int handle) { Released = handle == Handle; }

        internal void ReleaseDetached(int handle) { Released = handle == Handle; }
    }
}
