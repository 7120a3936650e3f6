namespace LicenseGuard
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Numerics;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Only what this copy of the provider needs to compile. The add-in uses
    /// Licensing.LicenseStateStore; this copy refuses every licence request.
    /// </summary>
    internal partial class ActivationLicenseProvider
    {
        public override License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions) { throw new LicenseException(type, instance); }
            return null;
        }

        internal enum Sign { None = 0 }

        internal delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);

        // Xorshift state: x from the seed, y, z and w from the fixed starting values (the same ones
        // the AlGIp50UdHDsi8ii3t copy uses).
        private const uint DefaultSeedY = 842502087u;
        private const uint KpisLU20xX = 3579807591u;
        private const uint DefaultSeedW = 273326509u;
        private const uint TopBitMask = 0x80000000u;
        /// <summary>1/2^31: a non-negative int into [0, 1).</summary>
        private const double ItasqFtj30 = 1.0 / 2147483648.0;
        /// <summary>1/2^32: a uint into [0, 1).</summary>
        private const double ReciprocalUIntRange = 1.0 / 4294967296.0;
        private uint stateX, EY8sVqZEUR, jlFsnM2dir, stateW;
        private uint lastOutput;
        private uint bitReserve = 1U;

        /// <summary>The lock and the message box are the ones the add-in's provider uses.</summary>
        internal static readonly object SyncRoot = Licensing.LicenseStateStore.SyncRoot;
        internal static readonly object SyncLock = SyncRoot;
        private static readonly object syncLock = new object();

        private static DateTime lastTickTime = DateTime.Now;
        private static bool enableReminder;
        private static int reminderDelay = 30000;
        private static bool initialized, pollingStarted, unhookRequested, processExitHooked;
        private static string licenseProduct = "", licenseEdition = "", licenseTag = "", licenseMessage = "";
        private static string primaryMessage, secondaryMessage, SaUZheeXBm;

        /// <summary>Record key and IV: the ones Licensing.LicenseStateStore keeps its record with.</summary>
        internal static readonly byte[] KeyMaterialA = Licensing.LicenseStateStore.EncryptionKey;
        internal static readonly byte[] KeyMaterialB = Licensing.LicenseStateStore.EncryptionIV;
        private static readonly string primaryRegistrySubkey = "LicenseGuard";
        private static readonly string fallbackRegistrySubkey = "LicenseGuardAlt";

        /// <summary>No sentinel is set in this copy: ReadSentinel gives 0, which never forces regeneration.</summary>
        private const int SentinelValue = 1;

        private static int ReadSentinel() { return 0; }

        internal static void ShowMessage(string message)
        {
            Licensing.LicenseStateStore.ShowMessage(message);
        }

        [DllImport("user32.dll")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);

        [DllImport("kernel32.dll")]
        internal static extern bool TerminateProcess(IntPtr process, uint exitCode);

        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// The machine id is the one the HardwareFingerprint copy computes; this copy knows one id form, so the flags
        /// (which groups IsLicenseMatch compares) and the older versions give the same id.
        /// </summary>
        internal static string ComputeHardwareIdV3(bool a, bool b, bool c, bool d, bool e, bool f, bool g)
        {
            return HardwareFingerprint.MachineIdProvider.ComputeMachineId();
        }

        internal static string ComputeHardwareIdV2(bool a, bool b, bool c, bool d, bool e, bool f, bool g)
        {
            return ComputeHardwareIdV3(a, b, c, d, e, f, g);
        }

        internal static string ComputeHardwareIdV1(bool a, bool b, bool c, bool d, bool e, bool f, bool g)
        {
            return ComputeHardwareIdV3(a, b, c, d, e, f, g);
        }

        /// <summary>No fallback id in this copy: the marker IsLicenseMatch treats as none.</summary>
        internal static string GetFallbackHardwareId()
        {
            return StringResources.StringLookup.Get(236);
        }

        internal static string GetStorageKey(bool fallback)
        {
            return fallback ? fallbackRegistrySubkey : primaryRegistrySubkey;
        }

        /// <summary>Reads the record file beside the type's assembly.</summary>
        internal static void ReadTypeRecord(ref LicenseData data, Type type, string name)
        {
            try
            {
                string location = StringTables.StringLookup.GetAssemblyLocation(type.Assembly);
                if (location.Length > 0 && File.Exists(location))
                {
                    KeepNewer(ref data, Licensing.LicenseStateStore.ReadFolderFile(Path.GetDirectoryName(location), name));
                }
            }
            catch
            {
            }
        }

        /// <summary>Reads the record file under the common data folder (or basePath).</summary>
        internal static void ReadFileRecord(ref LicenseData data, string basePath, string name)
        {
            try
            {
                string path = CommonRecordPath(basePath, name);
                if (File.Exists(path))
                {
                    KeepNewer(ref data, File.ReadAllText(path, Encoding.Unicode));
                }
            }
            catch
            {
            }
        }

        private static string CommonRecordPath(string basePath, string name)
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + (basePath ?? Licensing.LicenseStateStore.StoragePaths.CommonDataFolder) + name;
        }

        /// <summary>As ReadRegistryRecord: a record replaces the held one only with a higher Checksum.</summary>
        private static void KeepNewer(ref LicenseData data, string text)
        {
            if (text == null || text.Length == 0)
            {
                return;
            }
            LicenseData record = new LicenseData();
            record.TryLoad(text, KeyMaterialA, KeyMaterialB);
            if (data == null || record.Checksum > data.Checksum)
            {
                data = record;
            }
        }

        /// <summary>
        /// Writes the record where the readers look: the registry subkey (and the fallback subkey
        /// when alsoFallback is set), beside the type's assembly and under the common data folder.
        /// Each store is written in its own try.
        /// </summary>
        internal static void SaveRecords(ref LicenseData data, Type type, bool alsoFallback, string name)
        {
            if (name == null || name.Length == 0)
            {
                name = primaryRegistrySubkey;
            }
            string text = data.SerializeEncrypted(KeyMaterialA, KeyMaterialB);
            WriteRegistryRecord(name, text);
            if (alsoFallback)
            {
                WriteRegistryRecord(fallbackRegistrySubkey, text);
            }
            try
            {
                string location = StringTables.StringLookup.GetAssemblyLocation(type.Assembly);
                if (location.Length > 0 && File.Exists(location))
                {
                    Licensing.LicenseStateStore.WriteFolderFile(Path.GetDirectoryName(location), name, text);
                }
            }
            catch
            {
            }
            try
            {
                File.WriteAllText(CommonRecordPath(null, name), text, Encoding.Unicode);
            }
            catch
            {
            }
        }

        private static void WriteRegistryRecord(string subkey, string text)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPaths.StorageKey01 + subkey + StringResources.StringLookup.Get(230)))
                {
                    key.SetValue(StringResources.StringLookup.Get(290), text);
                }
            }
            catch
            {
            }
        }

        internal static void SaveLicenseData(ref LicenseData data, Type type, bool alsoFallback, string name)
        {
            SaveRecords(ref data, type, alsoFallback, name);
        }

        internal static void StoreLicenseData(ref LicenseData data, Type type, bool alsoFallback, string name)
        {
            SaveRecords(ref data, type, alsoFallback, name);
        }

        /// <summary>Makes no key: the text is not loaded, so nothing verifies against it.</summary>
        internal static LicenseCache CreateKey(string keyText, int keySize)
        {
            return new LicenseCache(keySize);
        }

        /// <summary>Fails closed: no signature is accepted in this copy.</summary>
        internal static bool VerifyData(LicenseCache key, byte[] data, byte[] signature)
        {
            return false;
        }

        internal static class CipherProviders
        {
            internal static class AesFactory
            {
                internal static SymmetricAlgorithm Create()
                {
                    return CryptoHelper.StringDecoder.CreateCipher();
                }
            }
        }

        /// <summary>The service contract, with the two calls this copy makes on top of the add-in's one.</summary>
        [System.ServiceModel.ServiceContract]
        internal interface ILicenseService : global::ILicenseService
        {
            [System.ServiceModel.OperationContract]
            byte[] Activate(byte[] request);

            [System.ServiceModel.OperationContract]
            byte[] Validate(byte[] request);
        }

        internal partial class RegistryPaths
        {
            internal static string StorageKey01, StorageKey02, StorageKey03, StorageKey04, StorageKey05, StorageKey06,
                StorageKey07, StorageKey08, StorageKey09, StorageKey10, StorageKey11, StorageKey12, StorageKey13,
                StorageKey14, StorageKey15, StorageKey16, StorageKey17, StorageKey18, StorageKey19, StorageKey20,
                StorageKey21, StorageKey22, StorageKey23, StorageKey24, StorageKey25, StorageKey26, StorageKey27;
            internal static string ProductFamilyKey, UsageCountKey, MaxUsesKey, LevelKey, RevisionKey, ChecksumKey,
                StartDateKey, EndDateKey, CustomerNameKey, LowerBoundDateKey, IsActiveKey, ProductNameKey, ProductCodeKey;
        }

        internal partial class LicenseContext
        {
            /// <summary>Fails closed: no response is accepted in this copy.</summary>
            internal static bool VerifyResponse(byte[] response)
            {
                return false;
            }

            /// <summary>Fails closed: no response is accepted in this copy.</summary>
            internal static bool IsValidResponse(byte[] response)
            {
                return false;
            }
        }

        partial class LicenseSession
        {
            internal void Release()
            {
                ReleaseTimer();
            }
        }

        /// <summary>The arithmetic the RSA key needs, handed on to System.Numerics.BigInteger.</summary>
        internal partial class BigNumber
        {
            private void Normalize()
            {
                while (length > 1 && words[length - 1] == 0)
                {
                    length--;
                }
            }

            private BigInteger ToInteger()
            {
                return TrialLicensing.LicenseChecker.BigNumber.ToInteger(words, length);
            }

            private static byte[] ToBigEndian(BigInteger value)
            {
                return TrialLicensing.LicenseChecker.BigNumber.ToBigEndian(value);
            }

            internal byte[] GetBytes()
            {
                return ToBigEndian(ToInteger());
            }

            internal BigNumber ModPow(BigNumber exponent, BigNumber modulus)
            {
                return new BigNumber(ToBigEndian(BigInteger.ModPow(ToInteger(), exponent.ToInteger(), modulus.ToInteger())));
            }

            public static bool operator >=(BigNumber a, BigNumber b)
            {
                return a.ToInteger() >= b.ToInteger();
            }

            public static bool operator <=(BigNumber a, BigNumber b)
            {
                return a.ToInteger() <= b.ToInteger();
            }
        }
    }
}
