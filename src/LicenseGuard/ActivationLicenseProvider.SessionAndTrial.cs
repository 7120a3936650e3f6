/*
 * Runs timer-driven licence checks and the shutdown steps they trigger when a check fails.
 * LicenseSession and RemoteLicenseChecker each send a request holding the product id, a fresh
 * random nonce, the licence GUID and the payload. They move LastValidated forward only when the
 * reply proves it answers that nonce. Once GraceSeconds pass without such a reply, they set a
 * ValidationTimeout status, release their timer, raise NotifyLicenseLost and run HandleFailure.
 * AssemblyLicenseWatcher and TrialChecker each add one attempt to a shared AttemptCounter and,
 * once the threshold rule holds, set Locked or Expired, may show a message and may end the
 * process. The checker classes keep a static Instance that ReleaseTimer clears.
 */
namespace LicenseGuard {
    using System;
    using System.Windows.Forms;
    using System.Reflection;
    using System.Threading;
    using System.Security.Cryptography;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using System.Management;
    using System.IO;
    using System.ServiceModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Security.Permissions;
    using System.Xml.Serialization;
    using System.ServiceModel.Channels;
    using System.Text;

    partial class ActivationLicenseProvider: LicenseProvider {

        partial class LicenseSession {
            internal static LicenseSession Instance;
            /// <summary>
            /// Assigned from outside this class; CheckLicense has the TimerCallback signature, and
            /// ReleaseTimer disposes the timer.
            /// </summary>
            internal System.Threading.Timer ExpiryTimer;
            ulong ProductId;
            byte[] Payload;
            /// <summary>
            /// Maximum gap in seconds between successful validations; the test is strictly
            /// greater-than, so with 300 a gap of exactly 300 s still passes.
            /// </summary>
            int GraceSeconds;
            string SigningKey;
            /// <summary>
            /// Starts at construction time and moves only when a reply echoes this call's nonce.
            /// </summary>
            System.DateTime LastValidated;
            System.Guid LicenseId;
            int Version;
            LicenseContext Options;
            /// <summary>
            /// With AllowRemoteCheck the SigningKey text is shown; with AllowSilent as well, the
            /// main window is disabled and an exit timer may start before it. With AllowSilent the
            /// process then ends with exit code 1, whether or not AllowRemoteCheck is set.
            /// </summary>
            internal static void HandleFailure(LicenseContext options) {
                if(options.AllowRemoteCheck) {
                    string message = options.SigningKey;
                    if(options.AllowSilent) {
                        // The timer first fires after reminderDelay ms with a 30000 ms period, but
                        // TriggerExit disposes it and terminates on its first call.
                        if(enableReminder)ExitTimerHandler.ExitTimer = new System.Threading.Timer(new ExitTimerHandler().TriggerExit, null, reminderDelay, 30000);
                        try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); } catch { }
                    }
                    ShowMessage(message);
                }
                // Termination comes only after ShowMessage returns, so the message is shown before
                // the process ends.
                if(options.AllowSilent) { try { TerminateProcess(GetCurrentProcess(), 1); } catch { } }
            }
            public LicenseSession(ulong productId, byte[] payload, System.Guid licenseId, int graceSeconds, string signingKey, int version, LicenseContext options) {
                this.ProductId = productId;
                this.Payload = payload;
                this.LicenseId = licenseId;
                this.GraceSeconds = graceSeconds;
                this.SigningKey = signingKey;
                this.Version = version;
                this.Options = options;
                this.LastValidated = System.DateTime.Now;
            }
            /// <summary>
            /// Clears the static Instance even when no timer was assigned.
            /// </summary>
            public void ReleaseTimer() {
                if(ExpiryTimer != null) ExpiryTimer.Dispose();
                Instance = null;
            }
            internal void CheckLicense(object state) {
                // The grace test comes before any request. For example, with GraceSeconds 600 and
                // the last success 601 s ago, no request is sent and the failure path runs.
                if((System.DateTime.Now - LastValidated).TotalSeconds > GraceSeconds) {
                    if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.AddIn) SystemEvents.ApplicationEvents.GetInstance().SetAddInStatus(LicenseTypes.LicenseStatus.ValidationTimeout);
                    if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.Standalone) SystemEvents.ApplicationEvents.GetInstance().SetStandaloneStatus(LicenseTypes.LicenseStatus.ValidationTimeout);
                    // Status, timer release and notification all happen before HandleFailure,
                    // because HandleFailure may terminate the process and nothing after it would
                    // run.
                    ReleaseTimer();
                    SystemEvents.ApplicationEvents.NotifyLicenseLost();
                    HandleFailure(Options);
                    return;
                }
                // Any exception here is swallowed and LastValidated stays as it was, so repeated
                // failures lead to the grace timeout on a later tick.
                try {
                    byte[] productBytes = BitConverter.GetBytes(ProductId);
                    RandomNumberGenerator random = RandomNumberGenerator.Create();
                    byte[] nonce = new byte[8];
                    random.GetBytes(nonce);
                    // Layout: byte 0 is request type 1, bytes 1-8 the product id in machine byte
                    // order, 9-16 the nonce, 17-32 the GUID bytes, and the payload from 33. A
                    // 20-byte payload gives a 53-byte request.
                    byte[] request = new byte[33 + Payload.Length];
                    request[0] = 1;
                    Array.Copy(productBytes, 0, request, 1, 8);
                    Array.Copy(nonce, 0, request, 9, 8);
                    Array.Copy(LicenseId.ToByteArray(), 0, request, 17, 16);
                    Array.Copy(Payload, 0, request, 33, Payload.Length);
                    HmacSigner signer = new HmacSigner(this.SigningKey);
                    byte[] response = signer.ActivateLicense(request);
                    // Null replies and replies shorter than 8 bytes are ignored and count as no
                    // validation.
                    if(response != null && response.Length >= 8) {
                        byte[] decrypted = new byte[0];
                        // The reply is decrypted in CBC mode with KeyMaterialA as key and
                        // KeyMaterialB as IV, the argument order of CreateDecryptor.
                        System.Security.Cryptography.SymmetricAlgorithm algorithm = CipherProviders.AesFactory.Create();
                        algorithm.Mode = CipherMode.CBC;
                        System.Security.Cryptography.ICryptoTransform decryptor = algorithm.CreateDecryptor(KeyMaterialA, KeyMaterialB);
                        MemoryStream buffer = new MemoryStream();
                        System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(buffer, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);
                        cryptoStream.Write(response, 0, response.Length);
                        // A reply that does not decrypt throws here and is swallowed by the catch
                        // below.
                        cryptoStream.FlushFinalBlock();
                        decrypted = buffer.ToArray();
                        buffer.Close();
                        cryptoStream.Close();
                        // Only a plaintext of exactly 8 bytes that matches this call's fresh nonce
                        // refreshes the timestamp, so a reply recorded for an earlier nonce does
                        // not match.
                        if(decrypted != null && decrypted.Length == 8 && BytesEqualAt(decrypted, nonce, 0, 0, 8)) LastValidated = System.DateTime.Now;
                    }
                } catch { }
            }
        }
        /// <summary>
        /// Follows the same grace rules as LicenseSession, but sends requests over a WCF channel
        /// and accepts a length-prefixed signed reply instead of an encrypted one.
        /// </summary>
        class RemoteLicenseChecker {
            internal static RemoteLicenseChecker Instance;
            internal System.Threading.Timer RetryTimer;
            private ulong ProductId;
            private byte[] Payload;
            private int GraceSeconds;
            private string SigningKey;
            private System.DateTime LastValidated;
            private Guid LicenseId;
            private int Version;
            /// <summary>
            /// Created by OpenChannel and set to null by CloseChannel, so the next CheckLicense
            /// reopens it.
            /// </summary>
            private ILicenseService Channel;
            private LicenseContext Options;
            private System.ServiceModel.ChannelFactory<ILicenseService> ChannelFactory;
            /// <summary>
            /// True while OpenChannel runs; CheckLicense returns early then, because timer
            /// callbacks can overlap on pool threads.
            /// </summary>
            private bool IsConnecting;
            private static void ReportFailure(LicenseContext options) { LicenseSession.HandleFailure(options); }
            public RemoteLicenseChecker(ulong productId, byte[] payload, System.Guid licenseId, int graceSeconds, string signingKey, int version, LicenseContext options, ILicenseService channel, System.ServiceModel.ChannelFactory<ILicenseService> _factory) {
                this.ProductId = productId;
                this.Payload = payload;
                this.LicenseId = licenseId;
                this.GraceSeconds = graceSeconds;
                this.SigningKey = signingKey;
                this.Version = version;
                this.Options = options;
                this.Channel = channel;
                this.LastValidated = System.DateTime.Now;
                ChannelFactory = _factory;
            }
            public void ReleaseTimer() {
                if(RetryTimer != null) RetryTimer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Closes normally unless the channel is faulted, and aborts on any exception. Channel
            /// is nulled in finally in every case, so a failed close never leaves a stale proxy.
            /// </summary>
            internal void CloseChannel() {
                System.ServiceModel.Channels.IChannel channel = null;
                try {
                    if(Channel != null) {
                        channel = (System.ServiceModel.Channels.IChannel)Channel;
                        if(channel.State != System.ServiceModel.CommunicationState.Faulted) {
                            channel.Close();
                        } else {
                            channel.Abort();
                        }
                    }
                } catch(System.ServiceModel.CommunicationException) {
                    if(channel != null) channel.Abort();
                } catch(TimeoutException) {
                    if(channel != null) channel.Abort();
                } catch(System.Exception) {
                    if(channel != null) channel.Abort();
                } finally {
                    Channel = null;
                }
            }
            internal void OpenChannel() {
                IsConnecting = true;
                // If creation throws, Channel keeps its earlier value, which is null when called
                // from CheckLicense or after CloseChannel.
                try { Channel = ChannelFactory.CreateChannel(); } catch { }
                IsConnecting = false;
            }
            internal void CheckLicense(object state) {
                if((System.DateTime.Now - LastValidated).TotalSeconds > GraceSeconds) {
                    if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.AddIn) SystemEvents.ApplicationEvents.GetInstance().SetAddInStatus(LicenseTypes.LicenseStatus.ValidationTimeout);
                    if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.Standalone) SystemEvents.ApplicationEvents.GetInstance().SetStandaloneStatus(LicenseTypes.LicenseStatus.ValidationTimeout);
                    ReleaseTimer();
                    SystemEvents.ApplicationEvents.NotifyLicenseLost();
                    ReportFailure(Options);
                    return;
                }
                // Skips this tick while another callback is opening the channel.
                if(IsConnecting) return;
                if(Channel == null) OpenChannel();
                // With no channel no request is sent, so LastValidated keeps ageing toward the
                // grace limit.
                if(Channel == null) return;
                try {
                    byte[] productBytes = BitConverter.GetBytes(ProductId);
                    RandomNumberGenerator random = RandomNumberGenerator.Create();
                    byte[] nonce = new byte[8];
                    random.GetBytes(nonce);
                    byte[] request = new byte[33 + Payload.Length];
                    // A boxed true state selects request type 2; a null timer state or false
                    // selects type 1.
                    if(state is bool && (bool)state){
                        request[0] = 2;
                    } else {
                        request[0] = 1;
                    }
                    Array.Copy(productBytes, 0, request, 1, 8);
                    Array.Copy(nonce, 0, request, 9, 8);
                    Array.Copy(LicenseId.ToByteArray(), 0, request, 17, 16);
                    Array.Copy(Payload, 0, request, 33, Payload.Length);
                    byte[] response = Channel.Validate(request);
                    if(response != null && response.Length >= 8) {
                        byte[] signedResponse = response;
                        // Only replies that LicenseContext.IsValidResponse accepts are parsed
                        // further.
                        if(LicenseContext.IsValidResponse(signedResponse)) {
                            MemoryStream stream = new MemoryStream(signedResponse);
                            BinaryReader reader = new BinaryReader(stream);
                            stream.Position = 0;
                            // The reply holds an Int32 length, then that many signature bytes,
                            // then the body. For example, a 100-byte reply with prefix 64 gives a
                            // 64-byte signature and a 100-4-64 = 32-byte body.
                            byte[] signature = reader.ReadBytes(reader.ReadInt32());
                            byte[] body = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
                            reader.Close();
                            // The reply counts only when BytesEqualAt matches the body against
                            // this call's nonce and the licence GUID bytes.
                            if(BytesEqualAt(nonce, body, 0, 0, 8) && BytesEqualAt(LicenseId.ToByteArray(), body, 0, 8, 16)) {
                                LastValidated = System.DateTime.Now;
                            }
                        }
                    }
                } catch {
                    // Any failure recycles the channel, so the next tick uses a new proxy.
                    try { CloseChannel(); OpenChannel(); } catch { }
                }
            }
        }

        /// <summary>
        /// Shared tally: Count is raised at most once by each checker instance and compared with
        /// Threshold.
        /// </summary>
        class AttemptCounter {
            internal int Threshold;
            internal int Count;
        }

        /// <summary>
        /// Runs once: the first callback disposes the timer, counts one attempt and applies the
        /// failure steps when the threshold rule holds.
        /// </summary>
        class AssemblyLicenseWatcher {
            internal static AssemblyLicenseWatcher Instance;
            internal System.Threading.Timer CheckTimer;
            internal AttemptCounter Counter;
            bool HasCounted;
            LicenseContext Options;
            System.Reflection.Assembly Assembly;
            public AssemblyLicenseWatcher(LicenseContext options, System.Reflection.Assembly assembly) {
                this.Assembly = assembly;
                this.Options = options;
            }
            public void ReleaseTimer() {
                if(CheckTimer != null) CheckTimer.Dispose();
                Instance = null;
            }
            internal void CheckLicense(object state) {
                // Disposing its own timer first stops further callbacks; an exception here, such
                // as a null timer, is ignored.
                try { CheckTimer.Dispose(); } catch { }
                // HasCounted keeps each instance from adding more than one attempt.
                if(!HasCounted) {
                    Counter.Count++;
                    HasCounted = true;
                }
                try {
                    // && binds tighter than ||. With AllowRemote, failure comes when Count reaches
                    // Threshold (with Threshold 3, on the third counted attempt). Without it, any
                    // count above zero fails, which includes this instance's own increment.
                    if(this.Options.AllowRemote && Counter.Threshold <= Counter.Count || this.Options.AllowRemote == false && Counter.Count > 0){
                        if(Options != null && Options.IsLocked) {
                            SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.Locked);
                        } else {
                            SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.Expired);
                        }
                        // Copies the status just set into the add-in or standalone slot that
                        // matches the host mode.
                        if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.AddIn) SystemEvents.ApplicationEvents.GetInstance().SetAddInStatus(SystemEvents.ApplicationEvents.GetInstance().GetStatus());
                        if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.Standalone) SystemEvents.ApplicationEvents.GetInstance().SetStandaloneStatus(SystemEvents.ApplicationEvents.GetInstance().GetStatus());
                        // Only with AllowAddOn is the ReportUrl text shown; termination below
                        // depends on AllowSilent alone.
                        if(this.Options.AllowAddOn) {
                            if(enableReminder)ExitTimerHandler.ExitTimer = new System.Threading.Timer(new ExitTimerHandler().TriggerExit, null, reminderDelay, 30000);
                            if(this.Options.AllowSilent) { try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); } catch { } }
                            string message = Options.ReportUrl;
                            ShowMessage(message);
                        }
                        if(Options.AllowSilent) { try { TerminateProcess(GetCurrentProcess(), 1); } catch { } }
                    }
                } catch { }
            }
        }

        /// <summary>
        /// ExitTimer is static, so a new timer replaces the reference to any earlier one.
        /// </summary>
        class ExitTimerHandler {
            internal static System.Threading.Timer ExitTimer;
            internal void TriggerExit(object state) {
                ExitTimer.Dispose();
                try { TerminateProcess(GetCurrentProcess(), 1); } catch { }
            }
        }

        /// <summary>
        /// Trial enforcement: keeps Record.StartDate moving forward, then applies the threshold
        /// rule once that date reaches Options.NextCheckDate.
        /// </summary>
        class TrialChecker {
            internal static TrialChecker Instance;
            internal System.Threading.Timer Timer;
            internal AttemptCounter Counter;
            bool HasCounted;
            LicenseContext Options;
            LicenseData Record;
            System.Type ProtectedType;
            byte[] Token;
            byte[] Nonce;
            /// <summary>
            /// The empty arrays set first are replaced by the token and nonce arguments.
            /// </summary>
            public TrialChecker(LicenseContext options, LicenseData record, System.Type protectedType, byte[] token, byte[] nonce) {
                this.Token = new byte[0];
                this.Nonce = new byte[0];
                this.Options = options;
                this.Record = record;
                this.ProtectedType = protectedType;
                this.Token = token;
                this.Nonce = nonce;
            }
            public void ReleaseTimer() {
                if(Timer != null) Timer.Dispose();
                Instance = null;
            }
            internal void EnforceTrial(object state) {
                string message;
                bool lockTaken = false;
                object lockObject = null;
                try {
                    // Monitor.Enter with a ref flag lets finally release SyncLock only when it was
                    // actually taken.
                    System.Threading.Monitor.Enter(lockObject = SyncLock, ref lockTaken);
                    // StartDate moves to now and is stored only when the clock is at or past it.
                    // If the clock is set back, the stored value stays and the later comparison
                    // uses it.
                    if(System.DateTime.Compare(System.DateTime.Now, Record.StartDate) >= 0) {
                        Record.StartDate = System.DateTime.Now;
                        StoreLicenseData(ref Record, ProtectedType, true, null);
                    }
                    // When the moved StartDate has reached NextCheckDate, one attempt is counted
                    // and the threshold rule is checked.
                    if(Record.StartDate >= Options.NextCheckDate) {
                        if(!HasCounted) {
                            Counter.Count++;
                            HasCounted = true;
                        }
                        if(Options.AllowRemote && Counter.Threshold <= Counter.Count || Options.AllowRemote == false && Counter.Count > 0) {
                            try {
                                if(Options != null && Options.IsLocked) {
                                    SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.Locked);
                                } else {
                                    SystemEvents.ApplicationEvents.GetInstance().SetStatus(LicenseTypes.LicenseStatus.Expired);
                                }
                                if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.AddIn) SystemEvents.ApplicationEvents.GetInstance().SetAddInStatus(SystemEvents.ApplicationEvents.GetInstance().GetStatus());
                                if(SystemEvents.ApplicationEvents.GetInstance().GetHostMode() == HostIntegration.HostMode.Standalone) SystemEvents.ApplicationEvents.GetInstance().SetStandaloneStatus(SystemEvents.ApplicationEvents.GetInstance().GetStatus());
                                // The timer is disposed once the trial has failed, so no further
                                // checks run.
                                Timer.Dispose();
                                if(Options.AllowRepair) {
                                    message = Options.SupportUrl;
                                    // The two placeholder keys in the SupportUrl text are replaced
                                    // with NextCheckDate and the current time, both formatted in
                                    // the current culture.
                                    message = message.Replace(RegistryPaths.StorageKey18, Options.NextCheckDate.ToString());
                                    message = message.Replace(RegistryPaths.StorageKey19, System.DateTime.Now.ToString());
                                    if(Options.AllowSilent) {
                                        if(enableReminder)ExitTimerHandler.ExitTimer = new System.Threading.Timer(new ExitTimerHandler().TriggerExit, null, reminderDelay, 30000);
                                        try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); } catch { }
                                    }
                                    ShowMessage(message);
                                }
                                // Termination is attempted inside the lock; the return and the
                                // finally block's release of the lock only matter if it fails.
                                if(Options.AllowSilent) { try { TerminateProcess(GetCurrentProcess(), 1); } catch { } return; }
                            } catch { }
                        }
                    }
                } finally {
                    if(lockTaken) System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        partial class TrialExpiryChecker {
            /// <summary>
            /// Keeps the same state as TrialChecker; this part holds only the fields, the
            /// constructor and ReleaseTimer.
            /// </summary>
            internal static TrialExpiryChecker Instance;
            internal System.Threading.Timer CheckTimer;
            LicenseContext Options;
            LicenseData Record;
            internal AttemptCounter Counter;
            bool HasCounted;
            System.Type ProtectedType;
            byte[] Token;
            byte[] Nonce;
            /// <summary>
            /// As in TrialChecker, the empty token and nonce arrays are replaced by the arguments.
            /// </summary>
            public TrialExpiryChecker(LicenseContext options, LicenseData record, System.Type protectedType, byte[] token, byte[] nonce) {
                this.Token = new byte[0];
                this.Nonce = new byte[0];
                this.Options = options;
                this.Record = record;
                this.ProtectedType = protectedType;
                this.Token = token;
                this.Nonce = nonce;
            }
            public void ReleaseTimer() {
                if(CheckTimer != null) CheckTimer.Dispose();
                Instance = null;
            }
        }
    }
}
