namespace HardwareFingerprint
{
    using System;
    using System.ComponentModel;
    using System.Numerics;
    using System.Runtime.InteropServices;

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
            // This copy's names for the fields the TrialLicensing copy's trial and run timers read
            // at the same places.
            internal int MaxDays { get { return OfflineDays; } }
            internal int MaxRuns { get { return TimeoutSeconds; } }
            internal bool UseAllowedCount { get { return AllowFloating; } }
            internal bool UseAlternateMessage { get { return AllowCloud; } }
            internal bool ShowDaysMessage { get { return AllowArchive; } }
            internal bool ShowRunsMessage { get { return AllowThemes; } }
            internal bool TerminateOnExpiry { get { return AllowImport; } }
            internal string DaysMessage { get { return MessageTitle; } }
            internal string RunsMessage { get { return TrialText; } }
        }

        /// <summary>Joined with the trial record the TrialLicensing copy holds.</summary>
        internal class LicenseUsage : TrialLicensing.LicenseChecker.LicenseRecord
        {
            // This copy's names for the record fields the TrialLicensing copy's timers update.
            internal int DaysUsed { get { return GraceDays; } set { GraceDays = value; } }
            internal DateTime LastRunDate { get { return ValidUntilDate; } set { ValidUntilDate = value; } }
            internal int RunCount { get { return UsageLimit; } set { UsageLimit = value; } }
        }

        internal class TrialCounter : TrialLicensing.LicenseChecker.ExecutionCounter
        {
            internal int AllowedCount { get { return FloatingLimit; } }
        }

        /// <summary>The lock and the message box are the ones the add-in's provider uses.</summary>
        internal static readonly object SyncRoot = Licensing.LicenseStateStore.SyncRoot;

        internal static void ShowMessage(string message)
        {
            Licensing.LicenseStateStore.ShowMessage(message);
        }

        /// <summary>Kept as the TrialLicensing copy keeps its records (for this process).</summary>
        internal static void SaveUsage(ref LicenseUsage record, Type type, bool alsoAlternate, string name)
        {
            TrialLicensing.LicenseChecker.LicenseRecord saved = record;
            TrialLicensing.LicenseChecker.SaveRecord(ref saved, type, alsoAlternate, name);
        }

        private static bool UseCallbackTimer { get { return TrialLicensing.LicenseChecker.enableWatchdog; } }
        private static int CallbackDelay { get { return TrialLicensing.LicenseChecker.watchdogDelayMs; } }

        /// <summary>The TrialLicensing copy's watchdog: ends the process when it fires.</summary>
        class TimerCallbackHost : TrialLicensing.LicenseChecker.ExpiryWatcher
        {
            internal static System.Threading.Timer CallbackTimer { get { return WatchdogTimer; } set { WatchdogTimer = value; } }

            internal void OnTimer(object state)
            {
                OnWatchdog(state);
            }
        }

        partial class TrialTimerHandler
        {
            internal System.Threading.Timer CheckTimer;
            private LicenseSettings settings;
            private LicenseUsage usage;
            internal TrialCounter Counter;
            private bool counted;
            private Type licensedType;
        }

        // Hardware id: the built id, its optional prefix, and each source's cached value with its
        // loaded flag (every source is queried at most once).
        private static string MachineId = "";
        private static string cachedHardwareId = null;
        internal static string IdPrefix = "";
        private static string SaUZheeXBm = string.Empty;
        private static string cachedProcessorId = string.Empty;
        private static string cachedMacAddress = string.Empty;
        private static string cachedEthernetMac = string.Empty;
        private static string cachedSystemUuid = string.Empty;
        private static string cachedDiskSerial = string.Empty;
        private static string cachedNicSerial = string.Empty;
        private static string cachedDeviceSerial = string.Empty;
        private static string cachedDeviceName = string.Empty;
        private static bool boardSerialLoaded, processorIdLoaded, macAddressLoaded, ethernetMacLoaded, systemUuidLoaded, diskSerialLoaded, nicSerialLoaded, deviceSerialLoaded, deviceNameLoaded;

        /// <summary>The id transform: the hash (HiddenStringStandIns.cs) of the text's UTF-16 bytes, as hex.</summary>
        private static string VIfhScej3A(string text)
        {
            return BitConverter.ToString(StringLookup.HashData(System.Text.Encoding.Unicode.GetBytes(text))).Replace("-", "");
        }

        private const uint GenericReadAccess = 0x80000000, GenericWriteAccess = 0x40000000;

        [DllImport("kernel32.dll")]
        private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll")]
        private static extern uint GetFileSize(uint file, IntPtr fileSizeHigh);

        [DllImport("kernel32.dll")]
        private static extern bool ReadFile(uint file, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(uint file, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(uint handle);

        [DllImport("iphlpapi.dll")]
        private static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferSize);

        internal static bool EnableWindow(IntPtr hWnd, bool enable)
        {
            return TrialLicensing.LicenseChecker.EnableWindow(hWnd, enable);
        }

        internal static bool TerminateProcess(IntPtr process, int exitCode)
        {
            return TrialLicensing.LicenseChecker.TerminateProcess(process, exitCode);
        }

        internal static IntPtr GetCurrentProcessHandle()
        {
            return TrialLicensing.LicenseChecker.GetCurrentProcess();
        }

        /// <summary>
        /// The start of IP_ADAPTER_INFO, up to the first adapter's address: Rtkf7RbrFw is the
        /// address length and BWSfKWyyVL the address bytes. The fields before them place them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct AdapterInfoBlock
        {
            internal IntPtr Next;
            internal int ComboIndex;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
            internal byte[] AdapterName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 132)]
            internal byte[] Description;
            internal uint Rtkf7RbrFw;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] BWSfKWyyVL;
        }

        /// <summary>Arithmetic through System.Numerics.BigInteger; bytes are big-endian and unsigned.</summary>
        internal partial class BigNumber
        {
            /// <summary>Drops high zero words, keeping at least one.</summary>
            private void Normalize()
            {
                while (wordCount > 1 && words[wordCount - 1] == 0)
                {
                    wordCount--;
                }
            }

            private BigInteger ToBigInteger()
            {
                return TrialLicensing.LicenseChecker.BigNumber.ToInteger(words, wordCount);
            }

            private static byte[] ToBigEndian(BigInteger value)
            {
                return TrialLicensing.LicenseChecker.BigNumber.ToBigEndian(value);
            }

            public byte[] ToByteArray()
            {
                return ToBigEndian(ToBigInteger());
            }

            public BigNumber ModPow(BigNumber exponent, BigNumber modulus)
            {
                return new BigNumber(ToBigEndian(BigInteger.ModPow(ToBigInteger(), exponent.ToBigInteger(), modulus.ToBigInteger())));
            }

            public static bool operator >=(BigNumber left, BigNumber right)
            {
                return left.ToBigInteger() >= right.ToBigInteger();
            }

            public static bool operator <=(BigNumber left, BigNumber right)
            {
                return left.ToBigInteger() <= right.ToBigInteger();
            }
        }
    }
}
