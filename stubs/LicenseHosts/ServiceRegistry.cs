// Stand-in for the licence runtime host that the HardwareFingerprint copy of the provider reports to.
// It keeps plain state in memory, for this process only: one instance, each report stores its value,
// each getter returns what was stored. Nothing is sent anywhere.
namespace ServiceState
{
    internal enum Mode { None, Server, Client }
}

namespace LicenseMessage
{
    internal enum Kind { None, Expired, AlternateExpired }
}

namespace ServiceRegistry
{
    internal class Connection
    {
        private static readonly Connection instance = new Connection();
        private readonly object sync = new object();
        private ServiceState.Mode state = ServiceState.Mode.None;
        private int sessionId = 0;

        /// <summary>The last values reported.</summary>
        internal int DaysUsed { get; private set; }
        internal int RunCount { get; private set; }
        internal LicenseMessage.Kind Message { get; private set; }

        internal static Connection GetInstance()
        {
            return instance;
        }

        internal void ReportDaysUsed(int days)
        {
            lock (sync) { DaysUsed = days; }
        }

        internal void ReportRunCount(int runs)
        {
            lock (sync) { RunCount = runs; }
        }

        internal void ReportMessage(LicenseMessage.Kind kind)
        {
            lock (sync) { Message = kind; }
        }

        internal ServiceState.Mode GetState()
        {
            lock (sync) { return state; }
        }

        internal int GetSessionId()
        {
            lock (sync) { return sessionId; }
        }

        /// <summary>Closing the current server session leaves no session (state None).</summary>
        internal void CloseServerSession(int id)
        {
            lock (sync)
            {
                if (state == ServiceState.Mode.Server && id == sessionId) { state = ServiceState.Mode.None; }
            }
        }

        internal void CloseClientSession(int id)
        {
            lock (sync)
            {
                if (state == ServiceState.Mode.Client && id == sessionId) { state = ServiceState.Mode.None; }
            }
        }
    }
}
