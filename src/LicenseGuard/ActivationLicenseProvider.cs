/*
 * Loads, checks and activates a license, and supplies the random numbers and timers it relies on.
 * An instance carries a xorshift128 generator whose four state words are shared by every Next*
 * method, so each call moves the same sequence on. The static side reads stored license records
 * from the registry and other stores, regenerates them from hardware IDs when none can be used,
 * and compares hardware ID groups against the licensed value. Activation sends a nonce-stamped
 * request, checks the signed reply echoes that nonce, and then installs a session object that
 * rechecks on a timer. Failures go through two handlers that may show a message, disable the main
 * window and end the process.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace LicenseGuard
{
    internal partial class ActivationLicenseProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// Resets the generator. Only stateX takes the caller's seed; the other three words are set
        /// to fixed values, so equal seeds always give equal sequences.
        /// </summary>
        internal void Seed(int seed)
        {
            stateX = (uint)seed;
            EY8sVqZEUR = DefaultSeedY;
            jlFsnM2dir = KpisLU20xX;
            stateW = DefaultSeedW;
        }

        /// <summary>
        /// Takes one xorshift128 step and keeps the low 31 bits. A result equal to int.MaxValue is
        /// thrown away and a new step is drawn, so callers get 0 through int.MaxValue - 1.
        /// </summary>
        internal int NextNonNegativeInt()
        {
            uint temp = stateX ^ (stateX << 11);
            stateX = EY8sVqZEUR;
            EY8sVqZEUR = jlFsnM2dir;
            jlFsnM2dir = stateW;
            stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8));
            uint result = stateW & 2147483647U;
            if (result == 2147483647U)
            {
                return NextNonNegativeInt();
            }
            return (int)result;
        }

        /// <summary>
        /// A negative maxValue throws, and the message is built around that value. Otherwise one
        /// step's 31-bit output is scaled by ItasqFtj30 and by maxValue, and the product is
        /// truncated to an int.
        /// </summary>
        internal int NextIntUpTo(int maxValue)
        {
            if (maxValue < 0)
                throw new Exception(StringResources.StringLookup.Get(86) + maxValue.ToString() + StringResources.StringLookup.Get(112));
            uint temp = stateX ^ (stateX << 11);
            stateX = EY8sVqZEUR;
            EY8sVqZEUR = jlFsnM2dir;
            jlFsnM2dir = stateW;
            return (int)(ItasqFtj30 * (int.MaxValue & (int)(stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8)))) * maxValue);
        }

        /// <summary>
        /// Any result from the core outside [minValue, maxValue] is replaced by maxValue, so
        /// callers never see a value outside the inclusive range.
        /// </summary>
        internal int NextIntInRange(int minValue, int maxValue)
        {
            int result = NextIntRangeCore(minValue, maxValue);
            if (result < minValue || result > maxValue)
            {
                return maxValue;
            }
            return result;
        }

        /// <summary>
        /// Throws when minValue &gt; maxValue; equal bounds are allowed.
        /// </summary>
        private int NextIntRangeCore(int minValue, int maxValue)
        {
            if (minValue > maxValue)
                throw new Exception(StringResources.StringLookup.Get(164));
            uint temp = stateX ^ (stateX << 11);
            stateX = EY8sVqZEUR;
            EY8sVqZEUR = jlFsnM2dir;
            jlFsnM2dir = stateW;
            // range can overflow when the bounds are far apart. For example, minValue =
            // int.MinValue and maxValue = int.MaxValue give range = -1.
            int range = maxValue - minValue;
            // In that overflow case the full 32-bit output is scaled by ReciprocalUIntRange, and
            // the true difference is taken as a long (4294967295 in the example), so no bits of
            // the word are masked off.
            if (range < 0)
                return minValue + (int)(ReciprocalUIntRange * (stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8))) * (maxValue - (long)minValue));
            return minValue + (int)(ItasqFtj30 * (int.MaxValue & (int)(stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8)))) * range);
        }

        /// <summary>
        /// Returns one step's 31-bit output multiplied by ItasqFtj30.
        /// </summary>
        internal double NextDouble()
        {
            uint temp = stateX ^ (stateX << 11);
            stateX = EY8sVqZEUR;
            EY8sVqZEUR = jlFsnM2dir;
            jlFsnM2dir = stateW;
            return ItasqFtj30 * (int.MaxValue & (int)(stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8))));
        }

        /// <summary>
        /// Copies the state into locals, fills the buffer, and writes the locals back at the end.
        /// Each generator step supplies four bytes, lowest byte first.
        /// </summary>
        internal void NextBytes(byte[] buffer)
        {
            uint s0 = stateX;
            uint s1 = EY8sVqZEUR;
            uint s2 = jlFsnM2dir;
            uint s3 = stateW;
            int index = 0;
            uint temp;
            // limit is Length - 3, so the loop runs only while at least four bytes are left. For a
            // 6-byte buffer, limit is 3: the loop fills bytes 0 to 3 and stops at index 4. An
            // empty buffer skips both the loop and the tail and leaves the state unchanged.
            int limit = buffer.Length - 3;
            while (index < limit)
            {
                temp = s0 ^ (s0 << 11);
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = (s3 ^ (s3 >> 19)) ^ (temp ^ (temp >> 8));
                buffer[index++] = (byte)s3;
                buffer[index++] = (byte)(s3 >> 8);
                buffer[index++] = (byte)(s3 >> 16);
                buffer[index++] = (byte)(s3 >> 24);
            }
            // Fills the 1 to 3 remaining bytes from one more step, using the low bytes of that
            // word. In the 6-byte example, bytes 4 and 5 come from a second word and its top two
            // bytes are dropped.
            if (index < buffer.Length)
            {
                temp = s0 ^ (s0 << 11);
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = (s3 ^ (s3 >> 19)) ^ (temp ^ (temp >> 8));
                buffer[index++] = (byte)s3;
                if (index < buffer.Length)
                {
                    buffer[index++] = (byte)(s3 >> 8);
                    if (index < buffer.Length)
                    {
                        buffer[index++] = (byte)(s3 >> 16);
                        if (index < buffer.Length)
                        {
                            buffer[index] = (byte)(s3 >> 24);
                        }
                    }
                }
            }
            stateX = s0;
            EY8sVqZEUR = s1;
            jlFsnM2dir = s2;
            stateW = s3;
        }

        /// <summary>
        /// Returns the full 32-bit word of one step, with no masking.
        /// </summary>
        internal uint NextUInt()
        {
            uint temp = stateX ^ (stateX << 11);
            stateX = EY8sVqZEUR;
            EY8sVqZEUR = jlFsnM2dir;
            jlFsnM2dir = stateW;
            return stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8));
        }

        /// <summary>
        /// Masks the sign bit off one step's output. Unlike NextNonNegativeInt, int.MaxValue is a
        /// possible result here.
        /// </summary>
        internal int NextPositiveInt()
        {
            uint temp = stateX ^ (stateX << 11);
            stateX = EY8sVqZEUR;
            EY8sVqZEUR = jlFsnM2dir;
            jlFsnM2dir = stateW;
            return int.MaxValue & (int)(stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8)));
        }

        /// <summary>
        /// Hands out bits of a cached word one at a time. bitReserve is a mask that moves down one
        /// bit per call. When it reaches 1, a new word is drawn and the mask restarts at
        /// TopBitMask. The result is true when the masked bit is zero.
        /// </summary>
        internal bool NextBit()
        {
            if (bitReserve == 1U)
            {
                uint temp = stateX ^ (stateX << 11);
                stateX = EY8sVqZEUR;
                EY8sVqZEUR = jlFsnM2dir;
                jlFsnM2dir = stateW;
                lastOutput = stateW = (stateW ^ (stateW >> 19)) ^ (temp ^ (temp >> 8));
                bitReserve = TopBitMask;
                return (lastOutput & bitReserve) == 0U;
            }
            else
            {
                return (lastOutput & (bitReserve = bitReserve >> 1)) == 0U;
            }
        }

        /// <summary>
        /// Timer handler. File time counts in 100-nanosecond units, so 10000000 is one second. If
        /// this tick comes less than a second from the last one, in either direction, the process
        /// is ended with exit code 1. Otherwise the current time becomes the new reference.
        /// </summary>
        private static void CheckClockRollback(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (Math.Abs(DateTime.Now.ToFileTimeUtc() - lastTickTime.ToFileTimeUtc()) < 10000000L)
            {
                TerminateProcess(GetCurrentProcess(), 1);
            }
            lastTickTime = DateTime.Now;
        }

        /// <summary>
        /// Returns false instead of throwing when either span would run past its array's end. A
        /// count of 0 inside bounds returns true.
        /// </summary>
        private static bool BytesEqualAt(byte[] first, byte[] second, int firstOffset, int secondOffset, int count)
        {
            if (firstOffset + count > first.Length || secondOffset + count > second.Length)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The message and the window handling run only when AllowBeta is set; termination depends
        /// on AllowSilent alone. With AllowSilent, the repeating exit timer (first after
        /// reminderDelay, then every 30000 ms) and the disabled main window are set up before the
        /// message is shown. Errors from EnableWindow and TerminateProcess are ignored.
        /// </summary>
        private static void HandleInvalidLicense(LicenseContext context)
        {
            if (context.AllowBeta)
            {
                string message = context.PublicKey;
                if (context.AllowSilent)
                {
                    if (enableReminder)
                    {
                        ExitTimerHandler.ExitTimer = new Timer(new TimerCallback(new ExitTimerHandler().TriggerExit), null, reminderDelay, 30000);
                    }
                    try
                    {
                        EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }
                ShowMessage(message);
            }
            if (context.AllowSilent)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same sequence as HandleInvalidLicense, but it is gated by AllowTelemetry and shows
        /// ExponentKey as the message.
        /// </summary>
        private static void HandleBlockedLicense(LicenseContext context)
        {
            if (context.AllowTelemetry)
            {
                string message = context.ExponentKey;
                if (context.AllowSilent)
                {
                    if (enableReminder)
                    {
                        ExitTimerHandler.ExitTimer = new Timer(new TimerCallback(new ExitTimerHandler().TriggerExit), null, reminderDelay, 30000);
                    }
                    try
                    {
                        EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }
                ShowMessage(message);
            }
            if (context.AllowSilent)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        private static bool TryActivateWithCipher(byte[] key, byte[] iv, byte[] payload, LicenseContext settings, LicenseContext context, ref LicenseTypes.LicenseStatus status)
        {
            try
            {
                // A fresh random 8-byte nonce is sent, and the decrypted reply must echo it. A
                // reply recorded from an earlier request therefore fails the comparison below.
                byte[] nonceBytes = new byte[8];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(nonceBytes);
                }
                ulong nonce = BitConverter.ToUInt64(nonceBytes, 0);
                byte[] hardwareId = Encoding.Unicode.GetBytes(ComputeHardwareIdV3(true, true, true, true, true, true, true));
                byte[] payloadLength = BitConverter.GetBytes(payload.Length);
                // Request layout: byte 0 is 0, bytes 1-8 are the nonce, byte 9 is the hardware ID
                // length, and bytes 10-13 are the payload length in BitConverter byte order. The
                // ID and then the payload follow. A 29-character ID becomes 58 UTF-16 bytes, so
                // with a 100-byte payload the request is 14 + 58 + 100 = 172 bytes. An ID longer
                // than 255 bytes makes Convert.ToByte throw, which ends as Invalid.
                byte[] request = new byte[14 + hardwareId.Length + payload.Length];
                request[0] = (byte)0;
                Array.Copy(nonceBytes, 0, request, 1, 8);
                request[9] = Convert.ToByte(hardwareId.Length);
                Array.Copy(payloadLength, 0, request, 10, 4);
                Array.Copy(hardwareId, 0, request, 14, hardwareId.Length);
                Array.Copy(payload, 0, request, 14 + hardwareId.Length, payload.Length);
                HmacSigner signer = new HmacSigner(settings.CompanyName);
                byte[] response = signer.ActivateLicense(request);
                // A first byte of 1 in the raw reply means Blocked and is checked before any
                // decryption. An empty or null reply means Invalid.
                if (response != null && response.Length > 0 && response[0] == (byte)1)
                {
                    status = LicenseTypes.LicenseStatus.Blocked;
                    HandleBlockedLicense(context);
                    return false;
                }
                else if (response == null || response.Length == 0)
                {
                    status = LicenseTypes.LicenseStatus.Invalid;
                    HandleInvalidLicense(context);
                    return false;
                }
                byte[] decrypted = new byte[0];
                // The whole reply is decrypted in CBC mode with the caller's key and IV. A padding
                // or length error throws and is handled as Invalid by the outer catch.
                SymmetricAlgorithm cipher = StringResources.StringLookup.CreateCipher();
                cipher.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = cipher.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(response, 0, response.Length);
                cryptoStream.FlushFinalBlock();
                decrypted = output.ToArray();
                output.Close();
                cryptoStream.Close();
                if (context.VerifySignature(decrypted))
                {
                    MemoryStream input = new MemoryStream(decrypted);
                    BinaryReader reader = new BinaryReader(input);
                    input.Position = 0;
                    // The decrypted data is a 4-byte signature length, the signature, and then the
                    // body that fills the rest.
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] body = reader.ReadBytes((int)(input.Length - 4 - signature.Length));
                    reader.Close();
                    // Body layout: byte 0 is a status (0 means accepted, anything else means
                    // Blocked) and bytes 1-8 are the echoed nonce. Bytes 9-24 are the session
                    // GUID, 25-28 the session limit and 29-32 the recheck interval in seconds. A
                    // body shorter than 33 bytes throws while being read and ends as Invalid.
                    if (body.Length > 0 && body[0] == (byte)0)
                    {
                        if (BytesEqualAt(nonceBytes, body, 0, 1, 8))
                        {
                            byte[] sessionBytes = new byte[16];
                            Array.Copy(body, 9, sessionBytes, 0, 16);
                            Guid sessionId = new Guid(sessionBytes);
                            int sessionLimit = BitConverter.ToInt32(body, 25);
                            int checkInterval = BitConverter.ToInt32(body, 29);
                            // Any previous session is released before it is replaced. Its timer
                            // then starts with the interval as both the first delay and the
                            // period, converted from seconds to milliseconds.
                            if (LicenseSession.Instance != null)
                            {
                                LicenseSession.Instance.Release();
                            }
                            LicenseSession.Instance = new LicenseSession(nonce, hardwareId, sessionId, sessionLimit, settings.CompanyName, checkInterval, context);
                            LicenseSession.Instance.ExpiryTimer = new Timer(new TimerCallback(LicenseSession.Instance.CheckLicense), null, checkInterval * 1000, checkInterval * 1000);
                            return true;
                        }
                        else
                        {
                            status = LicenseTypes.LicenseStatus.Invalid;
                            HandleInvalidLicense(context);
                            return false;
                        }
                    }
                    else
                    {
                        status = LicenseTypes.LicenseStatus.Blocked;
                        HandleBlockedLicense(context);
                        return false;
                    }
                }
                else
                {
                    status = LicenseTypes.LicenseStatus.Invalid;
                    HandleInvalidLicense(context);
                    return false;
                }
            }
            catch
            {
                status = LicenseTypes.LicenseStatus.Invalid;
                HandleInvalidLicense(context);
                return false;
            }
        }

        /// <summary>
        /// On process exit, asks the remote checker for one last check, passing true. Any error is
        /// ignored so that shutdown goes on.
        /// </summary>
        private static void OnProcessExit(object sender, EventArgs e)
        {
            try
            {
                if (RemoteLicenseChecker.Instance != null)
                {
                    RemoteLicenseChecker.Instance.CheckLicense(true);
                }
            }
            catch
            {
            }
        }

        private static bool TryActivateOverNetwork(byte[] key, byte[] iv, LicenseContext settings, LicenseContext context, ref LicenseTypes.LicenseStatus status)
        {
            try
            {
                // processExitHooked makes sure the exit handler is added only once, however many
                // times activation is tried.
                if (!processExitHooked)
                {
                    processExitHooked = true;
                    AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);
                }
                byte[] nonceBytes = new byte[8];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(nonceBytes);
                }
                ulong nonce = BitConverter.ToUInt64(nonceBytes, 0);
                byte[] hardwareId = Encoding.Unicode.GetBytes(ComputeHardwareIdV3(true, true, true, true, true, true, true));
                byte[] machineName = Encoding.Unicode.GetBytes(Environment.MachineName);
                // Request layout: byte 0 is 0, bytes 1-8 are the nonce and byte 9 is the hardware
                // ID length, followed by the ID. After it come a 1-byte machine name length and
                // the UTF-16 machine name. With a 58-byte ID and a 4-character name (8 bytes), the
                // request is 11 + 58 + 8 = 77 bytes.
                byte[] request = new byte[11 + hardwareId.Length + machineName.Length];
                request[0] = (byte)0;
                Array.Copy(nonceBytes, 0, request, 1, 8);
                request[9] = Convert.ToByte(hardwareId.Length);
                Array.Copy(hardwareId, 0, request, 10, hardwareId.Length);
                request[10 + hardwareId.Length] = Convert.ToByte(machineName.Length);
                Array.Copy(machineName, 0, request, 11 + hardwareId.Length, machineName.Length);
                // settings.ContactEmail is used as the endpoint URI for a NetTcpBinding channel.
                // The channel and its factory are kept by the RemoteLicenseChecker created below.
                EndpointAddress address = new EndpointAddress(new Uri(settings.ContactEmail));
                ChannelFactory<ILicenseService> factory = new ChannelFactory<ILicenseService>(new NetTcpBinding(), address);
                ILicenseService service = factory.CreateChannel();
                byte[] response = service.Activate(request);
                if (response != null && response.Length > 0 && response[0] == (byte)1)
                {
                    status = LicenseTypes.LicenseStatus.Blocked;
                    HandleBlockedLicense(context);
                    return false;
                }
                else if (response == null || response.Length == 0)
                {
                    status = LicenseTypes.LicenseStatus.Invalid;
                    HandleInvalidLicense(context);
                    return false;
                }
                // Unlike the cipher path, this reply is not decrypted. It is checked by the static
                // VerifyResponse and then parsed with the same layout as above.
                byte[] signed = response;
                if (LicenseContext.VerifyResponse(signed))
                {
                    MemoryStream input = new MemoryStream(signed);
                    BinaryReader reader = new BinaryReader(input);
                    input.Position = 0;
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] body = reader.ReadBytes((int)(input.Length - 4 - signature.Length));
                    reader.Close();
                    if (body.Length > 0 && body[0] == (byte)0)
                    {
                        if (BytesEqualAt(nonceBytes, body, 0, 1, 8))
                        {
                            byte[] sessionBytes = new byte[16];
                            Array.Copy(body, 9, sessionBytes, 0, 16);
                            Guid sessionId = new Guid(sessionBytes);
                            int sessionLimit = BitConverter.ToInt32(body, 25);
                            int checkInterval = BitConverter.ToInt32(body, 29);
                            // The old checker's timer is released before a new checker replaces
                            // it, so only one recheck timer stays active.
                            if (RemoteLicenseChecker.Instance != null)
                            {
                                RemoteLicenseChecker.Instance.ReleaseTimer();
                            }
                            RemoteLicenseChecker.Instance = new RemoteLicenseChecker(nonce, hardwareId, sessionId, sessionLimit, settings.ContactEmail, checkInterval, context, service, factory);
                            RemoteLicenseChecker.Instance.RetryTimer = new Timer(new TimerCallback(RemoteLicenseChecker.Instance.CheckLicense), null, checkInterval * 1000, checkInterval * 1000);
                            return true;
                        }
                        else
                        {
                            status = LicenseTypes.LicenseStatus.Invalid;
                            HandleInvalidLicense(context);
                            return false;
                        }
                    }
                    else
                    {
                        status = LicenseTypes.LicenseStatus.Blocked;
                        HandleBlockedLicense(context);
                        return false;
                    }
                }
                else
                {
                    status = LicenseTypes.LicenseStatus.Invalid;
                    HandleInvalidLicense(context);
                    return false;
                }
            }
            catch (Exception)
            {
                status = LicenseTypes.LicenseStatus.Invalid;
                HandleInvalidLicense(context);
                return false;
            }
        }

        /// <summary>
        /// Background worker entry point. It always forces a full reload.
        /// </summary>
        private static void OnBackgroundWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            LoadLicense(true);
        }

        /// <summary>
        /// Runs its body once, unless force is set. initialized is set first, so a second unforced
        /// call returns at once even if this load fails.
        /// </summary>
        internal static void LoadLicense(bool force)
        {
            if (!initialized || force)
            {
                initialized = true;
                string storageKey = "";
                bool loaded = false;
                LicenseData data = null;
                try
                {
                    // The three stores are read in order and share the same data reference. If
                    // GetStorageKey throws, storageKey stays empty and the later save uses that
                    // empty key.
                    storageKey = GetStorageKey(false);
                    ReadRegistryRecord(ref data, null, storageKey);
                    ReadTypeRecord(ref data, typeof(ActivationLicenseProvider), storageKey);
                    ReadFileRecord(ref data, null, storageKey);
                    // A stored record is used only when the load is not forced. ProductName must
                    // split on backslashes into at least three parts. With fewer parts the index
                    // throws and the catch leaves loaded false, so the record is regenerated.
                    if (!force && data != null && data.ProductName != null && data.ProductName.Length > 0)
                    {
                        string[] parts = data.ProductName.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        licenseProduct = parts[0].Trim();
                        licenseEdition = parts[1].Trim();
                        licenseTag = parts[2].Trim();
                        licenseMessage = Encoding.Unicode.GetString(Convert.FromBase64String(data.ProductCode));
                        loaded = true;
                    }
                }
                catch
                {
                }
                // A sentinel value found by ReadSentinel overrides a good record and forces
                // regeneration.
                if (ReadSentinel() == SentinelValue)
                {
                    loaded = false;
                }
                // Regenerates the record from the three hardware ID variants. The message is the
                // first non-empty one of primaryMessage, secondaryMessage and SaUZheeXBm; if all
                // three are empty, licenseMessage keeps its earlier value.
                if (!loaded)
                {
                    licenseProduct = ComputeHardwareIdV1(true, true, true, true, true, true, false);
                    licenseEdition = ComputeHardwareIdV2(true, true, true, true, true, true, false);
                    licenseTag = ComputeHardwareIdV3(true, true, true, true, true, true, false);
                    if (primaryMessage != null && primaryMessage.Length > 0)
                    {
                        licenseMessage = primaryMessage;
                    }
                    else if (secondaryMessage != null && secondaryMessage.Length > 0)
                    {
                        licenseMessage = secondaryMessage;
                    }
                    else if (SaUZheeXBm != null && SaUZheeXBm.Length > 0)
                    {
                        licenseMessage = SaUZheeXBm;
                    }
                    if (data == null)
                    {
                        data = new LicenseData();
                    }
                    // The three IDs are joined with a separator string before saving. The message
                    // is stored as Base64 of its UTF-16 bytes, the same form that is decoded on
                    // load.
                    data.ProductName = licenseProduct + StringResources.StringLookup.Get(230) + licenseEdition + StringResources.StringLookup.Get(230) + licenseTag;
                    data.ProductCode = Convert.ToBase64String(Encoding.Unicode.GetBytes(licenseMessage));
                    SaveRecords(ref data, typeof(ActivationLicenseProvider), false, storageKey);
                }
                bool lockTaken = false;
                try
                {
                    // Under syncLock, the 500 ms validation timer and the Exiting handler are
                    // started at most once. This happens only for an unforced load that used a
                    // stored record.
                    Monitor.Enter(syncLock, ref lockTaken);
                    if (!force)
                    {
                        if (loaded && !pollingStarted)
                        {
                            pollingStarted = true;
                            PollHost.validationTimer = new Timer(new TimerCallback(PollHost.OnValidationTick), null, 500, 500);
                            SystemEvents.ApplicationEvents.Exiting += new SystemEvents.ApplicationEvents.ApplicationEventHandler(UnhookSystemEvent);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncLock);
                    }
                }
            }
        }

        /// <summary>
        /// Removes itself from the Exiting event the first time it runs. unhookRequested makes
        /// later calls do nothing.
        /// </summary>
        private static void UnhookSystemEvent()
        {
            if (!unhookRequested)
            {
                unhookRequested = true;
                try
                {
                    SystemEvents.ApplicationEvents.Exiting -= new SystemEvents.ApplicationEvents.ApplicationEventHandler(UnhookSystemEvent);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Checks hardware IDs of six 4-character groups at offsets 0, 5, 10, 15, 20 and 25. Any ID
        /// that is not 29 characters fails at once. Groups are compared with ProductFamily only
        /// when their flag is on: AllowCopy goes with offset 0, RequireRegistration 5, ShowReminder
        /// 10, AllowTransfer 15, AllowReporting 20 and IsFloating 25.
        /// </summary>
        private static bool IsLicenseMatch(int tolerance, LicenseContext context)
        {
            string hardwareId = ComputeHardwareIdV3(context.RequireRegistration, context.ShowReminder, context.AllowTransfer, context.AllowReporting, context.AllowCopy, context.IsFloating, true);
            if (hardwareId.Length == 29)
            {
                int mismatches = 0;
                if (context.AllowCopy && context.ProductFamily.Substring(0, 4) != hardwareId.Substring(0, 4))
                {
                    mismatches++;
                }
                if (context.RequireRegistration && context.ProductFamily.Substring(5, 4) != hardwareId.Substring(5, 4))
                {
                    mismatches++;
                }
                if (context.ShowReminder && context.ProductFamily.Substring(10, 4) != hardwareId.Substring(10, 4))
                {
                    mismatches++;
                }
                if (context.AllowTransfer && context.ProductFamily.Substring(15, 4) != hardwareId.Substring(15, 4))
                {
                    mismatches++;
                }
                if (context.AllowReporting && context.ProductFamily.Substring(20, 4) != hardwareId.Substring(20, 4))
                {
                    mismatches++;
                }
                if (context.IsFloating && context.ProductFamily.Substring(25, 4) != hardwareId.Substring(25, 4))
                {
                    mismatches++;
                }
                // When mismatches exceed WarningDays, the V2 and then the V1 ID are tried. Each
                // recounts only if its ID is 29 characters long; otherwise the earlier count
                // stands. For example, with WarningDays 1 and tolerance 2, V3 has 2 mismatches so
                // V2 is tried; V2 gives 1, which is kept, and 2 - 1 >= 0 returns true.
                if (context.WarningDays - mismatches < 0)
                {
                    hardwareId = ComputeHardwareIdV2(context.RequireRegistration, context.ShowReminder, context.AllowTransfer, context.AllowReporting, context.AllowCopy, context.IsFloating, true);
                    if (hardwareId.Length == 29)
                    {
                        mismatches = 0;
                        if (context.AllowCopy && context.ProductFamily.Substring(0, 4) != hardwareId.Substring(0, 4))
                        {
                            mismatches++;
                        }
                        if (context.RequireRegistration && context.ProductFamily.Substring(5, 4) != hardwareId.Substring(5, 4))
                        {
                            mismatches++;
                        }
                        if (context.ShowReminder && context.ProductFamily.Substring(10, 4) != hardwareId.Substring(10, 4))
                        {
                            mismatches++;
                        }
                        if (context.AllowTransfer && context.ProductFamily.Substring(15, 4) != hardwareId.Substring(15, 4))
                        {
                            mismatches++;
                        }
                        if (context.AllowReporting && context.ProductFamily.Substring(20, 4) != hardwareId.Substring(20, 4))
                        {
                            mismatches++;
                        }
                        if (context.IsFloating && context.ProductFamily.Substring(25, 4) != hardwareId.Substring(25, 4))
                        {
                            mismatches++;
                        }
                    }
                    if (context.WarningDays - mismatches < 0)
                    {
                        hardwareId = ComputeHardwareIdV1(context.RequireRegistration, context.ShowReminder, context.AllowTransfer, context.AllowReporting, context.AllowCopy, context.IsFloating, true);
                        if (hardwareId.Length == 29)
                        {
                            mismatches = 0;
                            if (context.AllowCopy && context.ProductFamily.Substring(0, 4) != hardwareId.Substring(0, 4))
                            {
                                mismatches++;
                            }
                            if (context.RequireRegistration && context.ProductFamily.Substring(5, 4) != hardwareId.Substring(5, 4))
                            {
                                mismatches++;
                            }
                            if (context.ShowReminder && context.ProductFamily.Substring(10, 4) != hardwareId.Substring(10, 4))
                            {
                                mismatches++;
                            }
                            if (context.AllowTransfer && context.ProductFamily.Substring(15, 4) != hardwareId.Substring(15, 4))
                            {
                                mismatches++;
                            }
                            if (context.AllowReporting && context.ProductFamily.Substring(20, 4) != hardwareId.Substring(20, 4))
                            {
                                mismatches++;
                            }
                            if (context.IsFloating && context.ProductFamily.Substring(25, 4) != hardwareId.Substring(25, 4))
                            {
                                mismatches++;
                            }
                        }
                        if (context.WarningDays - mismatches < 0)
                        {
                            // As a last step, a whole-string match with the fallback ID resets the
                            // count to 0. This does not happen when that ID equals the string from
                            // lookup 236.
                            hardwareId = GetFallbackHardwareId();
                            if (context.ProductFamily == hardwareId && hardwareId != StringResources.StringLookup.Get(236))
                            {
                                mismatches = 0;
                            }
                        }
                    }
                }
                if (tolerance - mismatches < 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the optional primary subkey and then the fallback subkey into the same reference.
        /// The later record wins only if its checksum is higher.
        /// </summary>
        internal static void LoadRegistryRecords(ref LicenseData data, string basePath, bool includePrimary)
        {
            if (includePrimary)
            {
                ReadRegistryRecord(ref data, basePath, primaryRegistrySubkey);
            }
            ReadRegistryRecord(ref data, basePath, fallbackRegistrySubkey);
        }

        /// <summary>
        /// Opens the key under CurrentUser. With no basePath it tries StorageKey01 and then
        /// StorageKey03; either way it adds the subkey and a separator. The named value is
        /// decrypted with KeyMaterialA and KeyMaterialB. A null data takes the new record;
        /// otherwise the record replaces data only when its Checksum is strictly higher. Any error
        /// leaves data unchanged.
        /// </summary>
        internal static void ReadRegistryRecord(ref LicenseData data, string basePath, string subkey)
        {
            try
            {
                string primaryPath = RegistryPaths.StorageKey01;
                string secondaryPath = RegistryPaths.StorageKey03;
                string suffix = subkey + StringResources.StringLookup.Get(230);
                Microsoft.Win32.RegistryKey root = null;
                root = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey key = null;
                if (basePath == null)
                {
                    key = root.OpenSubKey(primaryPath + suffix, false);
                    if (key == null)
                    {
                        key = root.OpenSubKey(secondaryPath + suffix, false);
                    }
                }
                else
                {
                    key = root.OpenSubKey(basePath + suffix, false);
                }
                if (key != null)
                {
                    LicenseData record = new LicenseData();
                    record.TryLoad((string)key.GetValue(StringResources.StringLookup.Get(290)), KeyMaterialA, KeyMaterialB);
                    if (data == null)
                    {
                        data = record;
                    }
                    if (record.Checksum > data.Checksum)
                    {
                        data = record;
                    }
                }
            }
            catch
            {
            }
        }
    }
}
