namespace Licensing
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using LicenseChecks;
    using LicenseCore;
    using LicenseModel;
    using LicenseStatusCode;

    /// <summary>
    /// Core of the licence provider the add-in names, written from the callers in LicenseCore,
    /// LicenseChecks, CryptoHelpers and KeyProtection.
    /// </summary>
    internal partial class LicenseStateStore
    {
        /// <summary>Trial length in days. Fixed in code; no setting, date or file extends it.</summary>
        internal const int TrialLengthDays = 30;

        internal static readonly object SyncRoot = new object();
        internal static byte[] LicenseBytes = new byte[0];
        internal static readonly byte[] EncryptionKey = DeriveBytes("Licensing.LicenseStateStore.Key", 32);
        internal static readonly byte[] EncryptionIV = DeriveBytes("Licensing.LicenseStateStore.IV", 16);
        internal static readonly string DefaultKeyName = "DorlarioTrial";
        internal static readonly string AlternateKeyName = "DorlarioTrialAlt";

        /// <summary>Where the trial record is kept (HKCU registry, assembly folder, common data folder).</summary>
        internal static class StoragePaths
        {
            internal static readonly string PrimaryRegistryPath = "Software\\Dorlario\\";
            internal static readonly string SecondaryRegistryPath = "Software\\Wow6432Node\\Dorlario\\";
            internal static readonly string CommonDataFolder = Path.DirectorySeparatorChar + "Dorlario" + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Trial record: the fields the trial check reads (as in TrialLicensing's LicenseRecord)
        /// plus the Revision the loaders compare. It is stored in its own form: LicenseRecord's
        /// Serialize builds its text from hidden strings, which are not decoded here, so its dates
        /// would not read back and every start would begin the trial again.
        /// </summary>
        internal class LicenseData
        {
            internal DateTime IssueDate = DateTime.Today;
            internal DateTime ValidUntilDate = DateTime.Today;
            internal int UsageLimit;
            internal bool IsActivated = true;
            internal int Revision;

            internal string SaveEncrypted(byte[] key, byte[] iv)
            {
                string text = string.Join(";", IssueDate.Ticks, ValidUntilDate.Ticks, UsageLimit, IsActivated, Revision);
                using (SymmetricAlgorithm alg = Aes.Create())
                using (ICryptoTransform t = alg.CreateEncryptor(key, iv))
                {
                    byte[] plain = Encoding.Unicode.GetBytes(text);
                    return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
                }
            }

            /// <summary>Throws on a record that does not decrypt or parse, as the loaders expect.</summary>
            internal bool LoadEncrypted(string data, byte[] key, byte[] iv)
            {
                byte[] cipher = Convert.FromBase64String(data);
                string[] parts;
                using (SymmetricAlgorithm alg = Aes.Create())
                using (ICryptoTransform t = alg.CreateDecryptor(key, iv))
                {
                    parts = Encoding.Unicode.GetString(t.TransformFinalBlock(cipher, 0, cipher.Length)).Split(';');
                }
                IssueDate = new DateTime(long.Parse(parts[0]));
                ValidUntilDate = new DateTime(long.Parse(parts[1]));
                UsageLimit = int.Parse(parts[2]);
                IsActivated = bool.Parse(parts[3]);
                Revision = int.Parse(parts[4]);
                return true;
            }
        }

        /// <summary>Keyed cipher used by KeyProtection.KeyEncryptor.</summary>
        internal class KeyedCipher
        {
            private readonly byte[] key;
            private readonly byte[] iv;

            internal KeyedCipher(string keyText)
            {
                key = DeriveBytes(keyText ?? "", 32);
                iv = DeriveBytes("iv" + (keyText ?? ""), 16);
            }

            internal byte[] Encrypt(byte[] data)
            {
                using (SymmetricAlgorithm alg = Aes.Create())
                using (ICryptoTransform t = alg.CreateEncryptor(key, iv))
                {
                    return t.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        private class StoreLicense : License
        {
            private readonly string key;
            internal StoreLicense(string key) { this.key = key; }
            public override string LicenseKey { get { return key; } }
            public override void Dispose() { }
        }

        private static byte[] DeriveBytes(string text, int length)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                byte[] result = new byte[length];
                Array.Copy(hash, result, length);
                return result;
            }
        }

        /// <summary>
        /// Returns a licence object for every add-in class so the host can load it; the
        /// trial/licence result is carried in LicenseHost.GetState() and enforced through
        /// IsAddinEnabled. The check runs once per process.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            lock (SyncRoot)
            {
                if (!LicenseHost.LicenseCheckDone)
                {
                    Validate(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
                }
                return new StoreLicense(type == null ? "" : type.FullName);
            }
        }

        /// <summary>
        /// The 13-argument core check. A licence (file or bytes) is verified; the trial is checked
        /// when none is given. Returns a licence only when the requested check passed.
        /// </summary>
        internal License Validate(LicenseContext context, Type type, object instance, bool allowExceptions,
            bool register, bool messageOnly, bool queryKey, string options, string filename, byte[] data,
            bool checkDataOnly, bool extractOnly, bool flag13)
        {
            lock (SyncRoot)
            {
                LicenseState state = LicenseHost.CurrentState;
                bool hasLicense = data != null || (filename != null && filename.Length > 0);

                // Key query, data check and extraction need the real signing material, which is
                // held only in hidden strings: they fail closed.
                if (queryKey || checkDataOnly || extractOnly || flag13)
                {
                    return null;
                }

                if (hasLicense)
                {
                    byte[] bytes = data;
                    try { if (bytes == null) { bytes = ReadKey(filename); } } catch { bytes = null; }
                    LicenseBytes = bytes ?? new byte[0];
                    if (VerifyLicenseData(bytes))
                    {
                        state.SetStep(LicenseStep.Valid);
                        LicenseHost.LicenseCheckDone = true;
                        return new StoreLicense("licensed");
                    }
                    state.SetStep(LicenseStep.Blocking);
                    LicenseValidator.LicenseMessage = StringTables.StringLookup.Get(9718);
                    LicenseHost.LicenseCheckDone = true;
                    return null;
                }

                // A licence refused earlier in this process is not replaced by the trial.
                if (state.GetStep() == LicenseStep.Blocking || state.GetStep() == LicenseStep.Valid)
                {
                    LicenseHost.LicenseCheckDone = true;
                    return state.GetStep() == LicenseStep.Valid ? new StoreLicense("licensed") : null;
                }

                bool running = CheckTrial(state);
                LicenseHost.LicenseCheckDone = true;
                if (messageOnly)
                {
                    LicenseValidator.LicenseMessage = running
                        ? (state.ExpirationDays - state.GetElapsedDays()).ToString()
                        : StringTables.StringLookup.Get(9850);
                }
                return running ? new StoreLicense("trial") : null;
            }
        }

        /// <summary>
        /// Reads the trial record through the store's own loaders; with none, the trial begins now
        /// and the record is saved. Returns true while the trial runs.
        /// </summary>
        internal static bool CheckTrial(LicenseState state)
        {
            LicenseData record = LoadTrialRecord();
            DateTime today = DateTime.Today;
            if (record == null)
            {
                record = new LicenseData();
                record.IssueDate = today;
                record.ValidUntilDate = today;
                record.UsageLimit = TrialLengthDays;
                SaveState(ref record, typeof(LicenseStateStore), false, null);
            }
            state.ExpirationDays = TrialLengthDays;
            state.TrialStart = record.IssueDate;
            int elapsed = (int)(today - record.IssueDate.Date).TotalDays;
            // Expired when the days are used up, the record was switched off, or the clock was
            // set back before the start or the last day seen.
            bool expired = elapsed >= TrialLengthDays || elapsed < 0 || today < record.ValidUntilDate.Date || !record.IsActivated;
            if (expired)
            {
                state.SetStep(LicenseStep.Expired);
                return false;
            }
            if (record.ValidUntilDate.Date < today)
            {
                record.ValidUntilDate = today;
                SaveState(ref record, typeof(LicenseStateStore), false, null);
            }
            state.SetStep(LicenseStep.NotYetExpired);
            return true;
        }

        internal static LicenseData LoadTrialRecord()
        {
            LicenseData record = null;
            LoadFromRegistry(ref record, null, DefaultKeyName);
            LoadFromAssemblyFolder(ref record, typeof(LicenseStateStore), null);
            LoadFromCommonFolders(ref record, null, false);
            return record;
        }

        /// <summary>
        /// Licence files are signed with material held only in hidden strings, which are not
        /// decoded here, so no licence file verifies: fails closed.
        /// </summary>
        internal static bool VerifyLicenseData(byte[] data)
        {
            return false;
        }

        internal static byte[] ReadKey(string filename)
        {
            return File.ReadAllBytes(filename);
        }

        internal static string BuildStoreName(string name)
        {
            return typeof(LicenseStateStore).Assembly.GetName().Name + "_" + name;
        }

        internal static string GetPrimaryPath(string storeName)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dorlario");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, storeName);
        }

        internal static string GetKeyInfoPath(string storeName)
        {
            return GetPrimaryPath(storeName) + ".info";
        }

        internal static string GetFallbackPath(string storeName)
        {
            return Path.Combine(Path.GetTempPath(), storeName);
        }

        internal static void WriteLicenseFile(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }

        internal static void ShowMessage(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        internal static string BuildOptions(bool a, bool b, bool c, bool d, bool e, bool f)
        {
            bool[] flags = new bool[] { a, b, c, d, e, f };
            StringBuilder sb = new StringBuilder();
            foreach (bool flag in flags) { sb.Append(flag ? '1' : '0'); }
            return sb.ToString();
        }

        internal static string ReadFolderFile(string directory, string name)
        {
            string path = Path.Combine(directory, name + ".dat");
            return File.Exists(path) ? File.ReadAllText(path, Encoding.Unicode) : null;
        }

        internal static void WriteFolderFile(string directory, string name, string content)
        {
            File.WriteAllText(Path.Combine(directory, name + ".dat"), content, Encoding.Unicode);
        }

        internal static byte[] ReadAllFileBytes(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
