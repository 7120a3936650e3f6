/*
 * Answers component license requests by running the shared check Havh9yoTYy, either on a
 * BackgroundWorker or inline, with the static SyncRoot lock held on the worker and initial-check
 * paths. GetLicense raises KCSm8DtXQZ on amCAsrKWgTw5HfW37s.v58M1GTJrIO3XbW9Mu, hands back a
 * placeholder GtKIZHFaYVeWftAaj8 while a background check runs, and calls fHdmkstVIm once a check
 * has finished. RunInitialCheck runs the same check at most once per process with a fresh
 * instance. The path helpers build license file locations from the assembly directory or the temp
 * folder using strings fetched from A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X, and InitRandom sets the
 * per-instance four-word generator state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;
using SolidWorksTools.File;

namespace AlGIp50UdHDsi8ii3t
{
    [DesignTimeVisible(false)]
    internal partial class Kqv4yvPbCpIZvUdMmY : LicenseProvider
    {
        /// <summary>
        /// Compared with GetBypassValue in GetLicense; since that method returns 0, the two never
        /// match.
        /// </summary>
        private const int BypassValue = 1718264361;
        /// <summary>
        /// Equals 2^-31, so a non-negative int times this lies in [0, 1); the next constant is
        /// 2^-32, which does the same for any uint.
        /// </summary>
        private const double IntToUnitScale = 4.656612873077393e-10;
        private const double UIntToUnitScale = 2.3283064365386963e-10;
        /// <summary>
        /// Fixed starting words that InitRandom loads into randomY, randomZ and randomW; only
        /// randomX depends on the seed.
        /// </summary>
        private const uint SeedY = 842502087u;
        private const uint SeedZ = 3579807591u;
        private const uint SeedW = 273326509u;
        /// <summary>
        /// Standard Win32 access rights, share modes and creation dispositions, in the form
        /// expected by the CreateFile imports below.
        /// </summary>
        private const uint GenericWrite = 1073741824u;
        private const uint GenericRead = 2147483648u;
        private const uint FileShareRead = 1u;
        private const uint FileShareWrite = 2u;
        private const uint CreateNew = 1u;
        private const uint CreateAlways = 2u;
        private const uint OpenExisting = 3u;
        private const uint OpenAlways = 4u;

        /// <summary>
        /// Held around every Havh9yoTYy call made from the worker and from RunInitialCheck, so
        /// those checks never overlap.
        /// </summary>
        internal static object SyncRoot;
        internal static object SecondarySyncRoot;
        private static SortedList ValidatedLicenses;
        private static SortedList CheckedTypes;
        /// <summary>
        /// Re-entrancy guard for GetLicense: while set, callers get a placeholder license at once
        /// instead of starting another check.
        /// </summary>
        private static bool IsChecking;
        /// <summary>
        /// Makes RunInitialCheck a one-shot; it is set before the lock is taken.
        /// </summary>
        private static bool HasRunInitialCheck;
        internal static byte[] LicenseData;

        /// <summary>
        /// Per-instance generator state; every instance starts zeroed until InitRandom is called.
        /// </summary>
        private uint randomX;
        private uint randomY;
        private uint randomZ;
        private uint randomW;
        private uint randomBitBuffer;

        internal static byte[] EncryptionKey;
        internal static byte[] EncryptionIV;
        internal static string HardwareId;
        internal static string AlternateHardwareId;
        private static System.Timers.Timer CheckTimer;
        private static DateTime LastCheckTime;
        private static byte[] CachedLicenseBytes;
        private static bool IsLicenseLoaded;
        private static string LicenseFilePath;
        private static string LicenseFileName;
        private static string AlternateLicenseFilePath;
        private static string LicenseFolder;
        private static bool IsLicenseValid;
        private static bool IsLicenseExpired;
        private static object LicenseLock;
        private static bool IsEvaluation;
        internal static bool IsRegistered;
        /// <summary>
        /// Starts at -1 rather than 0, so an unset value differs from a real zero.
        /// </summary>
        internal static int DaysLeft;
        private static string ExpirationText;
        internal static string RegisteredName;
        internal static string RegisteredCompany;
        /// <summary>
        /// Each cached string pairs with a Has flag; the static constructor leaves every pair as an
        /// empty string plus false.
        /// </summary>
        private static string CachedId1;
        private static bool HasCachedId1;
        private static string CachedId2;
        private static bool HasCachedId2;
        private static string CachedId3;
        private static bool HasCachedId3;
        private static string CachedId4;
        private static bool HasCachedId4;
        private static string CachedId5;
        private static bool HasCachedId5;
        private static string CachedId6;
        private static bool HasCachedId6;
        private static string CachedId7;
        private static bool HasCachedId7;
        private static string CachedId8;
        private static bool HasCachedId8;
        private static string CachedId9;
        private static bool HasCachedId9;

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr p0, bool p1);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        public static extern uint GetModuleFileName([In] IntPtr p0, [Out] StringBuilder p1, [In] [MarshalAs(UnmanagedType.U4)] int p2);

        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool TerminateProcess(IntPtr p0, int p1);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(uint p0, IntPtr p1);

        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(uint p0, byte[] p1, uint p2, ref uint p3, IntPtr p4);

        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint CreateFile(string p0, uint p1, uint p2, IntPtr p3, uint p4, uint p5, IntPtr p6);

        /// <summary>
        /// Same Win32 entry as CreateFile but returns the handle as IntPtr and does not set
        /// last-error.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFileHandle(string p0, uint p1, int p2, IntPtr p3, int p4, int p5, IntPtr p6);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(uint p0, byte[] p1, uint p2, ref uint p3, IntPtr p4);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint p0);

        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(IntPtr p0, ref long p1);

        /// <summary>
        /// Gives every static field its starting value; buffers start empty, except the 32-byte key
        /// and 16-byte IV, which are allocated at full size.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Kqv4yvPbCpIZvUdMmY()
        {
            SyncRoot = new object();
            SecondarySyncRoot = new object();
            ValidatedLicenses = new SortedList();
            CheckedTypes = new SortedList();
            IsChecking = false;
            HasRunInitialCheck = false;
            LicenseData = new byte[0];
            EncryptionKey = new byte[32];
            EncryptionIV = new byte[16];
            HardwareId = string.Empty;
            AlternateHardwareId = string.Empty;
            CachedLicenseBytes = new byte[0];
            IsLicenseLoaded = false;
            LicenseFilePath = string.Empty;
            LicenseFileName = string.Empty;
            AlternateLicenseFilePath = string.Empty;
            LicenseFolder = string.Empty;
            IsLicenseValid = false;
            IsLicenseExpired = false;
            LicenseLock = new object();
            IsEvaluation = false;
            IsRegistered = false;
            DaysLeft = -1;
            ExpirationText = null;
            RegisteredName = string.Empty;
            RegisteredCompany = string.Empty;
            CachedId1 = string.Empty;
            HasCachedId1 = false;
            CachedId2 = string.Empty;
            HasCachedId2 = false;
            CachedId3 = string.Empty;
            HasCachedId3 = false;
            CachedId4 = string.Empty;
            HasCachedId4 = false;
            CachedId5 = string.Empty;
            HasCachedId5 = false;
            CachedId6 = string.Empty;
            HasCachedId6 = false;
            CachedId7 = string.Empty;
            HasCachedId7 = false;
            CachedId8 = string.Empty;
            HasCachedId8 = false;
            CachedId9 = string.Empty;
            HasCachedId9 = false;
        }

        /// <summary>
        /// Always returns 0, so the design-time test alone decides between the inline and
        /// background paths in GetLicense.
        /// </summary>
        private static int GetBypassValue()
        {
            return 0;
        }

        /// <summary>
        /// Runs on a pool thread; it unpacks the array in the order GetLicense packs it (context,
        /// type, instance, allowExceptions), so both sides must change together.
        /// </summary>
        private void OnCheckLicenseDoWork(object sender, DoWorkEventArgs e)
        {
            object[] arguments = (object[])e.Argument;
            LicenseContext context = arguments[0] as LicenseContext;
            Type type = arguments[1] as Type;
            object instance = arguments[2];
            bool allowExceptions = (bool)arguments[3];
            bool lockTaken = false;
            object lockObject = null;
            try
            {
                // The ref lockTaken overload sets the flag only once the lock is held, so the
                // finally block exits only a lock that was really taken.
                Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
                // The result is stored in e.Result, but OnCheckLicenseCompleted does not read it.
                e.Result = Havh9yoTYy(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the context captured when RunWorkerAsync was called,
        /// which in a Windows Forms app is usually the UI thread.
        /// </summary>
        private void OnCheckLicenseCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool lockTaken = false;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
                amCAsrKWgTw5HfW37s.v58M1GTJrIO3XbW9Mu.fHdmkstVIm();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// The caller gets either the license from Havh9yoTYy or, for any non-design-time request,
        /// a placeholder while the real check continues on a worker.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            amCAsrKWgTw5HfW37s.v58M1GTJrIO3XbW9Mu.KCSm8DtXQZ = true;
            // This method resets IsChecking only on the inline path, so once a background check
            // starts, later calls here return the placeholder straight away.
            if (IsChecking)
            {
                return new GtKIZHFaYVeWftAaj8(this, "");
            }
            IsChecking = true;
            bool runInBackground = true;
            // A null context counts as runtime; only a design-time context forces the inline
            // check, so the designer receives the actual outcome.
            if (context != null && context.UsageMode == LicenseUsageMode.Designtime)
            {
                runInBackground = false;
            }
            if (GetBypassValue() != BypassValue)
            {
                if (runInBackground)
                {
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += OnCheckLicenseDoWork;
                    backgroundWorker.RunWorkerCompleted += OnCheckLicenseCompleted;
                    // The argument array must match the unpacking order in OnCheckLicenseDoWork.
                    backgroundWorker.RunWorkerAsync((object)new object[] { context, type, instance, allowExceptions });
                    return new GtKIZHFaYVeWftAaj8(this, "");
                }
            }
            // Unlike the worker path, this inline call does not take SyncRoot.
            License license = Havh9yoTYy(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            IsChecking = false;
            amCAsrKWgTw5HfW37s.v58M1GTJrIO3XbW9Mu.fHdmkstVIm();
            return license;
        }

        internal static void RunInitialCheck()
        {
            if (HasRunInitialCheck) return;
            HasRunInitialCheck = true;
            bool lockTaken = false;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
                // Uses a null context, the provider's own type as the type, a boxed true as the
                // instance and allowExceptions set to true.
                new Kqv4yvPbCpIZvUdMmY().Havh9yoTYy(null, typeof(Kqv4yvPbCpIZvUdMmY), (object)true, true, false, false, false, "", "", null, false, false, false);
                amCAsrKWgTw5HfW37s.v58M1GTJrIO3XbW9Mu.fHdmkstVIm();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// The second format argument joins the ILLicenseModule assembly name, the string at index
        /// 26 and fileName; the format at index 0 then places it with the directory.
        /// </summary>
        internal static string GetLicenseFilePath(string fileName)
        {
            string directory = GetAssemblyDirectory(LicenseManager.CurrentContext);
            return string.Format(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(0), directory, typeof(ILLicenseModule).Assembly.GetName().Name + A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(26) + fileName);
        }

        /// <summary>
        /// Same as GetLicenseFilePath except that the format string comes from index 32.
        /// </summary>
        internal static string GetAlternateLicenseFilePath(string fileName)
        {
            string directory = GetAssemblyDirectory(LicenseManager.CurrentContext);
            return string.Format(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(32), directory, typeof(ILLicenseModule).Assembly.GetName().Name + A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(26) + fileName);
        }

        /// <summary>
        /// Same format and name as GetLicenseFilePath, but rooted at the user's temp folder instead
        /// of the assembly directory.
        /// </summary>
        internal static string GetTempLicenseFilePath(string fileName)
        {
            return string.Format(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(0), Path.GetTempPath(), typeof(ILLicenseModule).Assembly.GetName().Name + A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(26) + fileName);
        }

        /// <summary>
        /// Null or empty text gives an empty string. Otherwise the text is encoded with the
        /// machine's ANSI code page, so non-ASCII input can hash differently on another machine.
        /// </summary>
        internal static string HashToHex(string text)
        {
            if (text == null || text.Length == 0)
            {
                return string.Empty;
            }
            byte[] textBytes = Encoding.Default.GetBytes(text);
            byte[] hashBytes = A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.RZbGNHXuK(textBytes);
            // BitConverter.ToString writes bytes as dash-joined pairs, e.g. {0xAB, 0x01} becomes
            // "AB-01"; every occurrence of the string at index 60 is then removed.
            return BitConverter.ToString(hashBytes).Replace(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(60), "");
        }

        /// <summary>
        /// At design time the resolution service gives the assembly path; otherwise the CodeBase
        /// URI or module path is used, and the directory part is returned.
        /// </summary>
        internal static string GetAssemblyDirectory(LicenseContext context)
        {
            string path = null;
            if (context != null)
            {
                ITypeResolutionService resolutionService = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                if (resolutionService != null)
                {
                    path = Path.GetDirectoryName(resolutionService.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
                }
            }
            if (path != null)
            {
                return path;
            }
            path = typeof(ILLicenseModule).Assembly.CodeBase;
            // Replace strips every occurrence of the index-66 string, not only the leading one.
            if (path.StartsWith(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(66)))
            {
                path = path.Replace(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(66), "");
            } else
            {
                // When CodeBase lacks that prefix, the module's file path is used instead.
                path = typeof(ILLicenseModule).Module.FullyQualifiedName;
            }
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Equal seeds give equal states. A negative seed wraps when cast, e.g. -1 becomes
        /// 4294967295. randomBitBuffer is left as it was.
        /// </summary>
        internal void InitRandom(int seed)
        {
            randomX = (uint)seed;
            randomY = SeedY;
            randomZ = SeedZ;
            randomW = SeedW;
        }
    }
}
