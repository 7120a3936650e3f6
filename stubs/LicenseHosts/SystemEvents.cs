// Stand-in for the licence runtime host that the LicenseGuard copy of the provider reports to.
// It keeps what it is told in memory, for this process only: setters store, getters return what was
// stored.
namespace HostIntegration
{
    internal enum HostMode { AddIn, Standalone }
}

namespace DataBinding
{
    internal enum BindingMode { AttachedDataAndProgram, DetachedDataAndProgram }
}

namespace LicenseTypes
{
    internal enum LicenseStatus { None, Invalid, Blocked, ValidationTimeout, Locked, Expired, AttachDataAndProgram, DetachData }
}

namespace SystemEvents
{
    internal class ApplicationEvents
    {
        internal delegate void ApplicationEventHandler();

        /// <summary>Nothing raises it here: this stand-in has no host that exits.</summary>
        internal static event ApplicationEventHandler Exiting;

        private static readonly ApplicationEvents instance = new ApplicationEvents();

        internal HostIntegration.HostMode HostMode = HostIntegration.HostMode.AddIn;
        internal DataBinding.BindingMode DataMode = DataBinding.BindingMode.AttachedDataAndProgram;
        internal LicenseTypes.LicenseStatus Status;
        internal LicenseTypes.LicenseStatus AddInStatus;
        internal LicenseTypes.LicenseStatus StandaloneStatus;
        internal int EvaluationDays;
        internal int RunCount;
        internal object ExperimentalData;
        internal bool ExperimentalDataAttached;
        internal bool LicenseLost;

        internal static ApplicationEvents GetInstance() { return instance; }

        internal static void NotifyLicenseLost() { instance.LicenseLost = true; }

        internal HostIntegration.HostMode GetHostMode() { return HostMode; }

        internal DataBinding.BindingMode GetDataMode() { return DataMode; }

        internal void SetStatus(LicenseTypes.LicenseStatus status) { Status = status; }

        internal LicenseTypes.LicenseStatus GetStatus() { return Status; }

        internal void SetAddInStatus(LicenseTypes.LicenseStatus status) { AddInStatus = status; }

        internal void SetStandaloneStatus(LicenseTypes.LicenseStatus status) { StandaloneStatus = status; }

        internal void SetEvaluationDays(int days) { EvaluationDays = days; }

        internal void SetRunCount(int count) { RunCount = count; }

        internal object GetExperimentalData() { return ExperimentalData; }

        internal void AttachExperimentalData(object data) { ExperimentalData = data; ExperimentalDataAttached = true; }

        internal void DetachExperimentalData(object data) { ExperimentalDataAttached = false; }
    }
}
