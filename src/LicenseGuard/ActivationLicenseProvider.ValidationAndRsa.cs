/*
 * Implements the license checks and signature verification behind ActivationLicenseProvider.
 * LicenseChecker asks LicenseManager to validate the provider type, and ValidatedLicense is the
 * License object that carries a key. Two timer callbacks, TrialExpiryChecker.CheckTrialExpiry and
 * UsageLimitMonitor.OnTimerTick, each hold SyncRoot while they run. Each one updates a persisted
 * count through SaveLicenseData and reports it to SystemEvents.ApplicationEvents. Once the limit
 * and the counter condition are met, it changes the status and data mode, stops its own timer,
 * optionally disables the main window and shows a message, and can terminate the process.
 * LicenseCache is an RSA subclass built on BigNumber that checks signature blocks against a
 * 16-byte hash.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Xml;

namespace LicenseGuard {
  internal partial class ActivationLicenseProvider : LicenseProvider {

    #pragma warning disable 0219
    #pragma warning disable 0169

    #region WINDOWS LICENSEMANAGER HIERARCHY EMULATION CLASSES CONTAINER
    /// <summary>
    /// This class is used to emulate LICENSEMANAGER hierarhy control
    /// </summary>
    [LicenseProvider(typeof(ActivationLicenseProvider))]
    private class LicenseChecker {

      private void ValidateLicense() {
        // LicenseManager throws a LicenseException when no valid license can be granted, so a
        // normal return means validation passed.
        LicenseManager.Validate(typeof(ActivationLicenseProvider));
      }
    }
    #endregion

    #region .NET DESIGNTIME CALLOUTS CONTAINER (WINDOWS.LICENSE)
    /// <summary>
    /// License object that keeps the owner and the license key
    /// </summary>
    private class ValidatedLicense:License {
      private object owner;
      private string licenseKey;

      /// <summary>
      /// Creates the license for the given owner and key
      /// </summary>
      /// <param name="licenseOwner"></param>
      /// <param name="key"></param>
      public ValidatedLicense(object licenseOwner, string key) {
        owner = licenseOwner;
        licenseKey = key;
      }

      // license key of license guts
      public override string LicenseKey {
        get { return licenseKey; }
      }

      /// <summary>
      /// license dispose override, nothing to release
      /// </summary>
      public override void Dispose() {
      }
    }
    #endregion

    /// <summary>
    /// Checks the evaluation period of the protected product
    /// </summary>
    private partial class TrialExpiryChecker {

      /// <summary>
      /// Timer callback, checks if the evaluation days are used up, if so shows the warning message
      /// </summary>
      /// <param name="state"></param>
      internal void CheckTrialExpiry(object state) {

        try {
          Monitor.Enter(SyncRoot);

          #region Update the evaluation day count and store the new data
          int count = Record.Level;
          // The test is true exactly when the whole-day difference from LastCheckDate is nonzero,
          // in either direction; count is the level before this tick.
          if (count != Record.Level + (Math.Abs(DateTime.Now.Subtract(Record.LastCheckDate).Days))) {
            // Only forward time adds days. If the clock is behind LastCheckDate, Level stays the
            // same but the date below is still reset to today.
            if (DateTime.Now.CompareTo(Record.LastCheckDate) > 0) {
              Record.Level +=Math.Abs( DateTime.Now.Subtract(Record.LastCheckDate).Days);
            }

            // Storing midnight makes the next difference count calendar days. With a stored date
            // of today 00:00 and a check at 01:00 tomorrow, Days is 1, so Level grows by 1.
            DateTime fakeTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            Record.LastCheckDate = fakeTime;
            SystemEvents.ApplicationEvents.GetInstance().SetEvaluationDays(Record.Level);
            // The new level is published first and then persisted, so a later run continues from
            // the updated count.
            SaveLicenseData(ref Record, ProtectedType, true, null);
           }
          #endregion

          #region Check trial counts

          // Expiry needs Level strictly greater than TrialDays. With TrialDays 30, level 30 still
          // passes and level 31 triggers.
          if (Record.Level > Options.TrialDays) {
            // HasCounted ensures Counter.Count is raised at most once per checker, even though the
            // timer keeps firing after expiry.
            if (!HasCounted) {
              Counter.Count++;
              HasCounted = true;
            }
            // && binds tighter than ||. With AllowRemote the count must reach Threshold; without
            // it, any positive count qualifies, and the increment above already makes the count
            // positive.
            if (Options.AllowRemote && Counter.Threshold <= Counter.Count || !Options.AllowRemote && Counter.Count>0) {
              #region Trial expired routines
              // Any exception in the expiry routine is swallowed, so the finally block still
              // releases SyncRoot.
              try {
                // Locked options select AttachDataAndProgram status; otherwise DetachData is set.
                if (Options != null && Options.IsLocked) {
                  SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.AttachDataAndProgram);
                }
                else {
                  SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.DetachData);
                }
                // The data mode is read again before each test, so the second test sees any change
                // made by the first call.
                if (SystemEvents.ApplicationEvents.GetInstance().GetDataMode() == DataBinding.BindingMode.AttachedDataAndProgram) {
                  SystemEvents.ApplicationEvents.GetInstance().DetachExperimentalData(SystemEvents.ApplicationEvents.GetInstance().GetExperimentalData());
                }
                if (SystemEvents.ApplicationEvents.GetInstance().GetDataMode() == DataBinding.BindingMode.DetachedDataAndProgram) {
                  SystemEvents.ApplicationEvents.GetInstance().AttachExperimentalData(SystemEvents.ApplicationEvents.GetInstance().GetExperimentalData());
                }
                // Disposing the timer stops further ticks while the message is up and the process
                // is being shut down.
                CheckTimer.Dispose();
                if (Options.AllowMigration) {
                  // Clamped so the message never shows a negative number of remaining days.
                  int timeLeft = Options.TrialDays - Record.Level;
                  if (timeLeft < 0) { timeLeft = 0; }
                  #region Create warning string
                  // ProductUrl is used as a message template. The three tokens are replaced with
                  // days used, trial days and days left.
                  string WarnString = Options.ProductUrl;
                  WarnString = WarnString.Replace(RegistryPaths.StorageKey14, Record.Level.ToString());
                  WarnString = WarnString.Replace(RegistryPaths.StorageKey17, Options.TrialDays.ToString());
                  WarnString = WarnString.Replace(RegistryPaths.StorageKey15, timeLeft.ToString());
                  #endregion
                  // Disable the main window
                  if (Options.AllowSilent) {
                    // The first exit tick comes after reminderDelay ms and then repeats every
                    // 30000 ms. Keeping the timer in a static field keeps it from being garbage
                    // collected.
                    if (enableReminder) ExitTimerHandler.ExitTimer = new Timer(new TimerCallback(new ExitTimerHandler().TriggerExit), null, reminderDelay, 30000);
                    try {
                      // Failures are ignored, for example when the process has no main window.
                      EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch { };
                  }

                  #region Show message
                  // The message is shown before the termination below, so the user sees it first.
                  ShowMessage(WarnString);
                  #endregion
                }

                if (Options.AllowSilent) {
                  try {
                    // TerminateProcess ends the process at once with exit code 1. On that path the
                    // finally block does not run.
                    TerminateProcess(GetCurrentProcess(), 1); // exit app
                  }
                  catch { };
                }
              }
              catch { };
              #endregion
            }
          }

          #endregion

        }
        finally {
          // Releases the lock taken at the start so the next tick can enter.
          Monitor.Exit(SyncRoot);
        }
      }
    }

    /// <summary>
    /// Counts the runs of the protected product and enforces the run limit
    /// </summary>
    private class UsageLimitMonitor {
      //instance variables
      internal static UsageLimitMonitor Instance;
      /// <summary>
      /// Must be assigned before a tick reaches the limit, because that path disposes it without a
      /// null check.
      /// </summary>
      internal System.Threading.Timer ReminderTimer = null;
      public void Stop() {
        // Stop disposes the timer and clears the static Instance, so the monitor is no longer
        // reachable through it.
        if (ReminderTimer != null) ReminderTimer.Dispose();
        Instance = null;
      }

      private ActivationLicenseProvider.LicenseContext settings;
      private ActivationLicenseProvider.LicenseData state;
      /// <summary>
      /// Shared counter, also dereferenced on the limit path, so it must be set by the creator
      /// before the limit is reached.
      /// </summary>
      internal ActivationLicenseProvider.AttemptCounter UseCounter;
      private bool hasCounted;
      private System.Type protectedType;

      /// <summary>
      /// Creates the monitor with its options, license data, protected type and data blocks
      /// </summary>
      /// <param name="options"></param>
      /// <param name="data"></param>
      /// <param name="type"></param>
      /// <param name="first"></param>
      /// <param name="second"></param>
      public UsageLimitMonitor(ActivationLicenseProvider.LicenseContext options, ActivationLicenseProvider.LicenseData data, Type type,  byte[] first, byte[] second) {

      firstBlock = new byte[]{}; secondBlock = new byte[]{};

        // The options and data objects are stored as references, and later changes on either side
        // are visible to the other.
        settings = options;
        state = data;
        protectedType = type;

        firstBlock = first;

        secondBlock = second;
      }
      byte[] firstBlock; byte[] secondBlock;
      /// <summary>
      /// Timer callback, counts the run, stores it and if the run limit is reached shows the info message and terminates the application when configured
      /// </summary>
      /// <param name="d">dummy parameter</param>
      internal void OnTimerTick(object d) {
        try {
          Monitor.Enter(SyncRoot);

          // MaxUses serves as the run count here. It is incremented and saved before the limit
          // check, so the count persists even if this tick terminates the process.
          state.MaxUses++;
          SystemEvents.ApplicationEvents.GetInstance().SetRunCount(state.MaxUses);
          SaveLicenseData(ref state, protectedType, true, null);

          // TimeoutSeconds acts as the run limit, and reaching it is enough. With a limit of 10,
          // the tenth tick triggers.
          if (state.MaxUses >= settings.TimeoutSeconds) {
            if (!hasCounted) {
              UseCounter.Count++;
              hasCounted = true;
            }
            // Same rule as the trial check: with AllowRemote the count must reach Threshold,
            // otherwise any positive count qualifies.
            if (settings.AllowRemote && UseCounter.Threshold <= UseCounter.Count || !settings.AllowRemote && UseCounter.Count>0) {

              #region Callout methods to interrupt the main module access, these call RUN countout methods
              if (settings !=null && settings.IsLocked) {
                SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.AttachDataAndProgram);
              } else {
                SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.DetachData);
              }
              if (SystemEvents.ApplicationEvents.GetInstance().GetDataMode() == DataBinding.BindingMode.AttachedDataAndProgram) { // attach data and program, do first detach experimental data and set used bool and then count starts. at count step
                SystemEvents.ApplicationEvents.GetInstance().DetachExperimentalData(SystemEvents.ApplicationEvents.GetInstance().GetExperimentalData());
              }
              if (SystemEvents.ApplicationEvents.GetInstance().GetDataMode() == DataBinding.BindingMode.DetachedDataAndProgram) { // dettach data and program, do first count used bool and at next step attach experimental data
                SystemEvents.ApplicationEvents.GetInstance().AttachExperimentalData(SystemEvents.ApplicationEvents.GetInstance().GetExperimentalData());
              }
              // Stops the run timer before the message and termination steps.
              ReminderTimer.Dispose();
              #endregion
              if (settings.AllowCaching) {
                // Clamped so the message never shows a negative number of remaining runs.
                int timeLeft = settings.TimeoutSeconds - state.MaxUses;
                if (timeLeft < 0) { timeLeft = 0; }
                #region Create message string

                // ValidationUrl serves as the message template. The tokens are replaced with runs
                // used, the limit and runs left.
                string NagString = settings.ValidationUrl;
                NagString = NagString.Replace(RegistryPaths.StorageKey24, state.MaxUses.ToString());
                NagString = NagString.Replace(RegistryPaths.StorageKey25, settings.TimeoutSeconds.ToString());
                NagString = NagString.Replace(RegistryPaths.StorageKey16, timeLeft.ToString());

                #endregion

                // Disable the main window
                if (settings.AllowSilent) {
                  if (enableReminder) ExitTimerHandler.ExitTimer = new Timer(new TimerCallback(new ExitTimerHandler().TriggerExit), null, reminderDelay, 30000);
                  try {
                    EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                  }
                  catch { };
                }
                #region Show message
                ShowMessage(NagString);
                #endregion
              }
              // Exits with code 1 after the optional message. Exceptions here are ignored.
              if (settings.AllowSilent) {
                try {
                  TerminateProcess(GetCurrentProcess(), 1); // exit app
                }
                catch { };
              }
            }
          }
        }
        finally {
          // Releases the lock taken at the start of the tick.
          Monitor.Exit(SyncRoot);
        }
      }
    }

    /// <summary>
    /// RSA implementation used to verify the signatures of the license data
    /// </summary>
    internal class LicenseCache : RSA {
      private const int Version1Marker = 1;
      private const int Version2Marker = 2;
      /// <summary>
      /// These 18 bytes must appear right after the zero separator in a verified block, ahead of
      /// the 16 hash bytes.
      /// </summary>
      internal static byte[] DigestInfoPrefix = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 0, 5, 0, 4, 16 };
      /// <summary>
      /// Modulus size in bytes. Every block passed to the block operations must be exactly this
      /// long.
      /// </summary>
      internal int KeyBytes;
      internal BigNumber Modulus;
      internal BigNumber Exponent;
      internal BigNumber PrimeP;
      internal BigNumber PrimeQ;
      internal BigNumber ExponentP;
      internal BigNumber ExponentQ;
      internal BigNumber Coefficient;
      internal BigNumber PrivateExponent;

      public LicenseCache() {
        // The default is 256 bytes, which is a 2048-bit key.
        KeyBytes = 256;
      }

      public LicenseCache(int keySize) {
        // The key size is given in bits and truncated to whole bytes, so 1024 gives 128.
        KeyBytes = keySize / 8;
      }

      public override void FromXmlString(string xmlString) {
        StringReader stringReader = new StringReader(xmlString);
        XmlTextReader reader = new XmlTextReader(stringReader);
        // With a null resolver, no external resources are resolved while the key XML is parsed.
        reader.XmlResolver = null;
        PrivateExponent = null;
        // All key parts are cleared first so that values from a previous import never mix with the
        // new key.
        Modulus = Exponent = PrimeP = PrimeQ = ExponentP = ExponentQ = Coefficient = null;
        while (true) {
          // MoveToContent skips whitespace, comments and the declaration. XmlNodeType.None means
          // the input is exhausted, and that is the only normal exit.
          XmlNodeType nodeType = reader.MoveToContent();
          if (nodeType == XmlNodeType.None) {
            return;
          }
          if (nodeType == XmlNodeType.Element) {
            string name = reader.Name;
            // Element names are compared without regard to case. The first match reads the
            // element's base64 text into the field.
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(9016), ref Modulus)) continue;
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(9034), ref Exponent)) continue;
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(9054), ref PrimeP)) continue;
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(9060), ref PrimeQ)) continue;
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(9066), ref ExponentP)) continue;
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(9074), ref ExponentQ)) continue;
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(9082), ref Coefficient)) continue;
            if (TryReadValue(reader, name, CryptoHelper.StringDecoder.Decode(3930), ref PrivateExponent)) continue;
            // The text of an unrecognised element is consumed and ignored.
            reader.ReadString();
            continue;
          }
          // Any content other than elements and end elements makes the input invalid.
          if (nodeType != XmlNodeType.EndElement) {
            throw new ArgumentException();
          }
          reader.ReadEndElement();
        }
      }

      public override void ImportParameters(RSAParameters parameters) {
        // Modulus and Exponent are required. The private parts may be null for a public-only key.
        Modulus = new BigNumber(parameters.Modulus);
        Exponent = new BigNumber(parameters.Exponent);
        PrimeP = parameters.P != null ? new BigNumber(parameters.P) : null;
        PrimeQ = parameters.Q != null ? new BigNumber(parameters.Q) : null;
        ExponentP = parameters.DP != null ? new BigNumber(parameters.DP) : null;
        ExponentQ = parameters.DQ != null ? new BigNumber(parameters.DQ) : null;
        Coefficient = parameters.InverseQ != null ? new BigNumber(parameters.InverseQ) : null;
        PrivateExponent = parameters.D != null ? new BigNumber(parameters.D) : null;
      }

      public override RSAParameters ExportParameters(bool includePrivateParameters) {
        RSAParameters parameters = default(RSAParameters);
        parameters.Modulus = Modulus.GetBytes();
        parameters.Exponent = Exponent.GetBytes();
        // Exporting private parts requires all six private fields to be set, because each is
        // dereferenced without a check.
        if (includePrivateParameters) {
          parameters.P = PrimeP.GetBytes();
          parameters.Q = PrimeQ.GetBytes();
          parameters.DP = ExponentP.GetBytes();
          parameters.DQ = ExponentQ.GetBytes();
          parameters.InverseQ = Coefficient.GetBytes();
          parameters.D = PrivateExponent.GetBytes();
        }
        return parameters;
      }

      public byte[] EncryptBlock(byte[] data) {
        // The block must be exactly KeyBytes long, its bytes are read big-endian, and the value
        // must be below Modulus.
        if (data.Length != KeyBytes) {
          throw new ArgumentException(CryptoHelper.StringDecoder.Decode(9102));
        }
        if (Modulus == null) {
          throw new ArgumentException(CryptoHelper.StringDecoder.Decode(9174));
        }
        BigNumber value = new BigNumber(data);
        if (value >= Modulus) {
          throw new ArgumentException(CryptoHelper.StringDecoder.Decode(9200));
        }
        // The public operation is value^Exponent mod Modulus.
        value = value.ModPow(Exponent, Modulus);
        // The result may come back with fewer bytes when its leading bytes are zero. Padding
        // restores the fixed block length.
        return PadToLength(value.GetBytes(), KeyBytes);
      }

      public byte[] DecryptBlock(byte[] data) {
        if (data.Length != KeyBytes) {
          throw new ArgumentException(CryptoHelper.StringDecoder.Decode(9102));
        }
        if (PrivateExponent == null) {
          throw new ArgumentException(CryptoHelper.StringDecoder.Decode(9246));
        }
        BigNumber value = new BigNumber(data);
        if (value >= Modulus) {
          throw new ArgumentException(CryptoHelper.StringDecoder.Decode(9200));
        }
        // The private operation uses PrivateExponent directly, without the prime factors.
        value = value.ModPow(PrivateExponent, Modulus);
        return PadToLength(value.GetBytes(), KeyBytes);
      }

      /// <summary>
      /// Checks a PKCS#1 signature block against the given 16 byte hash
      /// </summary>
      public bool VerifySignature(byte[] hash, byte[] signature) {
        if (signature.Length != KeyBytes) {
          // A signature of the wrong length is rejected with false rather than an exception.
          return false;
        }
        // Applying the public exponent recovers the padded block for inspection.
        byte[] block = EncryptBlock(signature);
        if (block[0] != 0 || block[1] != 1) {
          return false;
        }
        int blockLength = block.Length;
        // After the leading 0 and 1 bytes, only 255 padding bytes may appear up to the first zero
        // separator.
        for (int i = 2; i < blockLength - 1; i++) {
          byte value = block[i];
          if (value == 0) {
            i++;
            // After the separator, exactly 34 bytes must remain: the 18-byte prefix plus a 16-byte
            // hash. For a 256-byte block, the separator must sit at index 221.
            if (blockLength - i != 34) {
              return false;
            }
            // The byte at offset 13 must be 5. It is then zeroed so that it matches the prefix,
            // whose byte at that offset is 0.
            if (block[i + 13] != 5) {
              return false;
            }
            block[i + 13] = 0;
            if (!MatchBytesAt(block, i, DigestInfoPrefix, 0, 18)) {
              return false;
            }
            return MatchBytesAt(block, i + 18, hash, 0, 16);
          }
          // Any other padding byte ends the scan, and the method returns false.
          if (value != 255) {
            break;
          }
        }
        return false;
      }

      public bool VerifyHash(byte[] data, byte[] signature) {
        // The data is hashed by CryptoHelper.StringDecoder.ComputeHash. VerifySignature compares
        // the first 16 bytes of the result.
        byte[] hash = CryptoHelper.StringDecoder.ComputeHash(data);
        return VerifySignature(hash, signature);
      }

      public override byte[] EncryptValue(byte[] rgb) {
        // The raw RSA entry points map straight onto the block operations, with no padding added
        // or removed.
        return EncryptBlock(rgb);
      }

      public override byte[] DecryptValue(byte[] rgb) {
        return DecryptBlock(rgb);
      }

      public override string KeyExchangeAlgorithm {
        get { return CryptoHelper.StringDecoder.Decode(9288); }
      }

      public override string SignatureAlgorithm {
        get { return CryptoHelper.StringDecoder.Decode(9322); }
      }

      public override int KeySize {
        get { return KeyBytes * 8; }
        // The key size is fixed by the constructor, so setting it always throws.
        set { throw new ArgumentException(); }
      }

      protected override void Dispose(bool disposing) {
        // Dropping the references makes later block operations fail their null checks instead of
        // using the old key.
        PrivateExponent = null;
        Modulus = Exponent = PrimeP = PrimeQ = ExponentP = ExponentQ = Coefficient = null;
      }

      /// <summary>
      /// The caller guarantees that both ranges hold count bytes.
      /// </summary>
      private bool MatchBytesAt(byte[] source, int sourceOffset, byte[] expected, int expectedOffset, int count) {
        for (int i = 0; i < count; i++) {
          if (source[i + sourceOffset] != expected[i + expectedOffset]) {
            return false;
          }
        }
        return true;
      }

      internal byte[] PadToLength(byte[] data, int length) {
        int dataLength = data.Length;
        // Data at or above the target length is returned unchanged. For example, 254 bytes padded
        // to 256 gain two leading zero bytes.
        if (dataLength >= length) {
          return data;
        }
        byte[] padded = new byte[length];
        int padding = length - dataLength;
        for (int i = 0; i < padding; i++) {
          padded[i] = 0;
        }
        Array.Copy(data, 0, padded, padding, dataLength);
        return padded;
      }

      private bool TryReadValue(XmlReader reader, string name, string expectedName, ref BigNumber target) {
        // The final argument true makes the comparison ignore case.
        if (string.Compare(name, expectedName, true) != 0) {
          return false;
        }
        string text = reader.ReadString();
        // Invalid base64 throws a FormatException, which ends FromXmlString.
        byte[] bytes = Convert.FromBase64String(text);
        target = new BigNumber(bytes);
        return true;
      }
    }

    /// <summary>
    /// Arbitrary length unsigned number stored as 32 bit words, least significant first
    /// </summary>
    internal partial class BigNumber {
      /// <summary>
      /// length is the number of words in use, and words may hold more. The initializer gives the
      /// single-word constructor a length of 1.
      /// </summary>
      private uint length = 1;
      private uint[] words;

      public BigNumber(Sign sign, uint len) {
        // The words start zeroed, and all len of them count as in use.
        words = new uint[len];
        length = len;
      }

      public BigNumber(BigNumber source) {
        // The word array is cloned, so changes to the copy do not affect the source.
        words = (uint[])source.words.Clone();
        length = source.length;
      }

      public BigNumber(BigNumber source, uint len) {
        // len must be at least source.length. The extra capacity stays zero and is not counted in
        // length.
        words = new uint[len];
        for (uint i = 0; i < source.length; i++) {
          words[i] = source.words[i];
        }
        length = source.length;
      }

      /// <summary>
      /// The bytes are read big-endian. For five bytes 01 02 03 04 05, length becomes 2, word 0
      /// becomes 0x02030405, and word 1 becomes 0x01.
      /// </summary>
      public BigNumber(byte[] data) {
        length = (uint)(data.Length >> 2);
        int remainder = data.Length & 3;
        if (remainder != 0) {
          length++;
        }
        words = new uint[length];
        int position = data.Length - 1;
        int index = 0;
        // Complete four-byte groups are read from the end of the array, giving the least
        // significant word first.
        while (position >= 3) {
          words[index] = (uint)data[position - 3] << 24 | (uint)data[position - 2] << 16 | (uint)data[position - 1] << 8 | data[position];
          position -= 4;
          index++;
        }
        // The one to three leading bytes left over form the top word.
        switch (remainder) {
          case 1:
            words[length - 1] = data[0];
            break;
          case 2:
            words[length - 1] = (uint)data[0] << 8 | data[1];
            break;
          case 3:
            words[length - 1] = (uint)data[0] << 16 | (uint)data[1] << 8 | data[2];
            break;
        }
        Normalize();
      }

      public BigNumber(uint value) {
        words = new uint[] { value };
      }
    }
    #pragma warning restore 0219
    #pragma warning restore 0169
  }
}
