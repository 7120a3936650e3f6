/*
 * Partial members of LicenseChecker: a GetLicense override that refuses every request, a lock and
 * message box shared with Licensing.LicenseStateStore, Win32 imports, an in-process table of saved
 * records, and BigNumber arithmetic handed to System.Numerics.BigInteger. LoadPublicKey fills a
 * LicenseState with a modulus and exponent read in turn from one resource, and VerifyData checks a
 * signature with that key. BigNumber holds its value as 32-bit words, least significant first,
 * with a count. ToInteger folds these words into a BigInteger, and ToBigEndian turns results back
 * into bytes for the byte-array constructor, so every operation goes through BigInteger.
 */
namespace TrialLicensing
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Numerics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Only what this copy of the provider needs to compile. The add-in uses
    /// Licensing.LicenseStateStore; this copy refuses every licence request.
    /// </summary>
    internal partial class LicenseChecker
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // With allowExceptions a LicenseException naming the type and instance is thrown;
            // otherwise null comes back, which LicenseManager.IsValid reports as false.
            if (allowExceptions) { throw new LicenseException(type, instance); }
            return null;
        }

        /// <summary>
        /// The enum's only member is None = 0, so default(RandomSeed) is None.
        /// </summary>
        internal enum RandomSeed { None = 0 }

        /// <summary>The lock and the message box are the ones the add-in's provider uses.</summary>
        internal static readonly object SyncRoot = Licensing.LicenseStateStore.SyncRoot;

        internal static bool enableWatchdog;
        internal static int watchdogDelayMs;
        /// <summary>
        /// Lives only as long as the process; nothing is written anywhere else.
        /// </summary>
        private static readonly Hashtable SavedRecords = new Hashtable();

        internal static void ShowMessage(string message)
        {
            Licensing.LicenseStateStore.ShowMessage(message);
        }

        /// <summary>
        /// Win32 call that turns mouse and keyboard input to a window on or off.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);

        [DllImport("kernel32.dll")]
        internal static extern bool TerminateProcess(IntPtr process, int exitCode);

        /// <summary>
        /// Returns the pseudo-handle for the calling process, which is valid only inside that
        /// process.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetCurrentProcess();

        /// <summary>Keeps the record for this process; this copy has no store of its own.</summary>
        internal static void SaveRecord(ref LicenseRecord record, Type type, bool overwrite, string storageKey)
        {
            // The key joins the type's full name and the storage key, e.g. type "A.B" with key "k"
            // gives "A.Bk". A later save with the same pair replaces the entry, and a null type
            // throws NullReferenceException.
            SavedRecords[type.FullName + storageKey] = record;
        }

        internal class ExecutionCounter
        {
            internal int ExpiredCount;
            internal int FloatingLimit;
        }

        internal class ExpiryWatcher
        {
            internal static System.Threading.Timer WatchdogTimer;

            internal void OnWatchdog(object state)
            {
                // The static timer is disposed before the process ends, and any exception from the
                // termination call is swallowed. If WatchdogTimer is still null, a
                // NullReferenceException is thrown here and termination is never reached.
                WatchdogTimer.Dispose();
                // Ends the whole process at once with exit code 1; no finally blocks or shutdown
                // handlers run.
                try { TerminateProcess(GetCurrentProcess(), 1); } catch { }
            }
        }

        private partial class TrialExpiryChecker
        {
            internal System.Threading.Timer CheckTimer;
            internal ExecutionCounter Counter;
            private LicenseSettings settings;
            private LicenseRecord state;
            private Type ownerType;
            private bool counted;
        }

        internal partial class RegistryKeys
        {
            /// <summary>
            /// These static strings stay null until some code assigns them.
            /// </summary>
            internal static string KeyName01, KeyName02, KeyName03, KeyName04, KeyName05, KeyName06, KeyName07,
                KeyName08, KeyName09, KeyName10, KeyName11, KeyName12, KeyName13, KeyName14, KeyName15, KeyName16,
                KeyName17, KeyName18, KeyName19, KeyName20, KeyName21, KeyName22, KeyName23, KeyName24, KeyName25,
                KeyName26, KeyName27, KeyName28;
            internal static string UsageCountKey, UsageLimitKey, GraceDaysKey, EditionKey, SerialKey, IssueDateKey,
                ValidUntilKey, OwnerNameKey, ReferenceDateKey, IsActivatedKey, CompanyNameKey, ContactEmailKey;
        }

        internal partial class LicenseSettings
        {
            /// <summary>Reads the public key (modulus, then exponent) from the named resource.</summary>
            static LicenseState LoadPublicKey(string resourceName, int bits)
            {
                // GetManifestResourceStream gives null for a resource name that is not found, so
                // stream.Length then throws NullReferenceException.
                Stream stream = typeof(LicenseChecker).Assembly.GetManifestResourceStream(resourceName);
                byte[] data = new BinaryReader(stream).ReadBytes((int)stream.Length);
                LicenseState key = new LicenseState(bits);
                int offset = 0;
                // The modulus must be read before the exponent, because both reads share offset
                // and each moves it past the field it read.
                key.Modulus = new BigNumber(ReadLengthPrefixed(ref offset, data));
                key.Exponent = new BigNumber(ReadLengthPrefixed(ref offset, data));
                return key;
            }

            static bool VerifyData(LicenseState key, byte[] payload, byte[] signature)
            {
                // A null key throws NullReferenceException here rather than returning false.
                return key.VerifyData(payload, signature);
            }
        }

        /// <summary>The arithmetic the RSA key needs, handed on to System.Numerics.BigInteger.</summary>
        internal partial class BigNumber
        {
            private void Normalize()
            {
                // Strips high zero words but keeps at least one, so zero keeps length 1; words {5,
                // 0, 0} with length 3 end with length 1.
                while (length > 1 && words[length - 1] == 0)
                    length--;
            }

            private BigInteger ToInteger()
            {
                return ToInteger(words, length);
            }

            /// <summary>The value of the low length words, least significant first; the other copies use it too.</summary>
            internal static BigInteger ToInteger(uint[] words, uint length)
            {
                BigInteger value = BigInteger.Zero;
                // Words above length are ignored, and length 0 gives zero. Example: words {1, 2}
                // with length 2 give 2 after the first step, then (2 << 32) + 1 = 8589934593.
                for (int i = (int)length - 1; i >= 0; i--)
                    value = (value << 32) + words[i];
                return value;
            }

            /// <summary>Big-endian bytes without leading zeros.</summary>
            internal static byte[] ToBigEndian(BigInteger value)
            {
                // ToByteArray gives little-endian two's complement and may append a 0x00 sign
                // byte. Trimming high zeros drops it, and the loop reverses the order. Example:
                // 255 gives {0xFF, 0x00}, trimmed to {0xFF}. Zero stays one 0x00 byte.
                byte[] bytes = value.ToByteArray();
                int count = bytes.Length;
                while (count > 1 && bytes[count - 1] == 0)
                    count--;
                byte[] result = new byte[count];
                for (int i = 0; i < count; i++)
                    result[i] = bytes[count - 1 - i];
                return result;
            }

            internal byte[] GetBytes()
            {
                return ToBigEndian(ToInteger());
            }

            internal BigNumber ModPow(BigNumber exponent, BigNumber modulus)
            {
                // BigInteger.ModPow throws DivideByZeroException for a zero modulus. The result
                // goes back through big-endian bytes into a new BigNumber.
                return new BigNumber(ToBigEndian(BigInteger.ModPow(ToInteger(), exponent.ToInteger(), modulus.ToInteger())));
            }

            public static bool operator >=(BigNumber a, BigNumber b)
            {
                // The values are compared, not the word arrays, so numbers that differ only in
                // high zero words compare equal. A null operand throws NullReferenceException.
                return a.ToInteger() >= b.ToInteger();
            }

            public static bool operator <=(BigNumber a, BigNumber b)
            {
                return a.ToInteger() <= b.ToInteger();
            }
        }
    }
}
