using System;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Timer = System.Threading.Timer;

namespace LicenseGuard
{
    #region Helper Classes

    partial class ActivationLicenseProvider : LicenseProvider
    {
        #region Nested type: LicenseContext

        internal partial class LicenseContext
        {
            internal bool LoadLicenseData(byte[] d)
            {
                try
                {
                    var e0 = new MemoryStream(d);
                    BinaryReader r = new BinaryReader(e0);
                    e0.Position = 0;

                    byte[] re = r.ReadBytes(r.ReadInt32());
                    byte[] by = r.ReadBytes((int)e0.Length - 4 - re.Length);
                    r.Close();

                    string text = Encoding.Unicode.GetString(by, 0, by.Length);

                    Entries.Clear();
                    Properties.Clear();

                    string[] lines = text.Split('|');

                    for (int t0 = 0; t0 < lines.Length / 2; t0++)
                    {
                        switch (lines[t0 * 2])
                        {
                            case "AD": AllowUpgrade = ParseBool(lines[t0 * 2 + 1]); break;
                            case "AU": AllowRenewal = ParseBool(lines[t0 * 2 + 1]); break;
                            case "EK": CompanyName = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "EP": ContactEmail = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "ER": AllowExport = ParseBool(lines[t0 * 2 + 1]); break;
                            case "ES": AllowTrial = ParseBool(lines[t0 * 2 + 1]); break;
                            case "FM": AllowOffline = ParseBool(lines[t0 * 2 + 1]); break;
                            case "GV": AllowDowngrade = ParseBool(lines[t0 * 2 + 1]); break;
                            case "IP": AllowNetwork = ParseBool(lines[t0 * 2 + 1]); break;
                            case "IR": AllowReporting = ParseBool(lines[t0 * 2 + 1]); break;
                            case "IW": RequireRegistration = ParseBool(lines[t0 * 2 + 1]); break;
                            case "IZ": AllowCopy = ParseBool(lines[t0 * 2 + 1]); break;
                            case "MG": IsFloating = ParseBool(lines[t0 * 2 + 1]); break;
                            case "ML": AllowOverride = ParseBool(lines[t0 * 2 + 1]); break;
                            case "OD": IsLocked = ParseBool(lines[t0 * 2 + 1]); break;
                            case "OH": LicenseKey2 = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "OV": ShowReminder = ParseBool(lines[t0 * 2 + 1]); break;
                            case "PC": AllowTransfer = ParseBool(lines[t0 * 2 + 1]); break;
                            case "PU": IsEvaluation = ParseBool(lines[t0 * 2 + 1]); break;
                            case "RG": IsSubscription = ParseBool(lines[t0 * 2 + 1]); break;
                            case "RP": Edition = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "SR": AllowDebug = ParseBool(lines[t0 * 2 + 1]); break;
                            case "T2": GraceDays = ParseInt(lines[t0 * 2 + 1]); break;
                            case "T3": ProductFamily = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "T4": MaxDevices = ParseInt(lines[t0 * 2 + 1]); break;
                            case "TI": WarningDays = ParseInt(lines[t0 * 2 + 1]); break;
                            case "TS": AllowBackup = ParseBool(lines[t0 * 2 + 1]); break;
                            case "TU": IsMachineBound = ParseBool(lines[t0 * 2 + 1]); break;
                            case "TV": TrialDays = ParseInt(lines[t0 * 2 + 1]); break;
                            case "TW": IsExpired = ParseBool(lines[t0 * 2 + 1]); break;
                            case "US": NextCheckDate = ParseDate(lines[t0 * 2 + 1]); break;
                            case "VU": IsRevoked = ParseBool(lines[t0 * 2 + 1]); break;
                            case "XP": RetryLimit = ParseInt(lines[t0 * 2 + 1]); break;
                            case "YP": IsOnline = ParseBool(lines[t0 * 2 + 1]); break;
                            case "YW": ReconnectLimit = ParseInt(lines[t0 * 2 + 1]); break;
                            case "ZO": IsSigned = ParseBool(lines[t0 * 2 + 1]); break;
                            case "ZS": TimeoutSeconds = ParseInt(lines[t0 * 2 + 1]); break;
                            case "ZW": IsTrusted = ParseBool(lines[t0 * 2 + 1]); break;
                            case "axx": SeatCount = ParseInt(lines[t0 * 2 + 1]); break;
                            case "cse": AllowRoaming = ParseBool(lines[t0 * 2 + 1]); break;
                            case "dv": AllowRemote = ParseBool(lines[t0 * 2 + 1]); break;
                            case "el": AllowLocal = ParseBool(lines[t0 * 2 + 1]); break;
                            case "fo": AllowAnonymous = ParseBool(lines[t0 * 2 + 1]); break;
                            case "gd": AllowSilent = ParseBool(lines[t0 * 2 + 1]); break;
                            case "hr": AllowExtension = ParseBool(lines[t0 * 2 + 1]); break;
                            case "mz": AllowMigration = ParseBool(lines[t0 * 2 + 1]); break;
                            case "niv": AllowRepair = ParseBool(lines[t0 * 2 + 1]); break;
                            case "ocs": AllowRelease = ParseBool(lines[t0 * 2 + 1]); break;
                            case "orc": AllowPlugin = ParseBool(lines[t0 * 2 + 1]); break;
                            case "pdc": AllowSharing = ParseBool(lines[t0 * 2 + 1]); break;
                            case "shc": AllowCaching = ParseBool(lines[t0 * 2 + 1]); break;
                            case "spi": AllowPreview = ParseBool(lines[t0 * 2 + 1]); break;
                            case "sti": AllowBeta = ParseBool(lines[t0 * 2 + 1]); break;
                            case "tsm": AllowTelemetry = ParseBool(lines[t0 * 2 + 1]); break;
                            case "unr": AllowRemoteCheck = ParseBool(lines[t0 * 2 + 1]); break;
                            case "ush": AllowAddOn = ParseBool(lines[t0 * 2 + 1]); break;
                            case "ut": ProductUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "vmware": SupportUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "vs": PurchaseUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "xts": ActivationUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "yvm": RenewalUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "zio": ValidationUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "zsc": HelpUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "cri": PublicKey = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "fse": SigningKey = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "mwa": ExponentKey = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "gca": ReportUrl = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "Is_subscribe": CacheEnabled = ParseBool(lines[t0 * 2 + 1]); break;
                            case "Subscribe_edays": CacheDays = ParseInt(lines[t0 * 2 + 1]); break;
                            case "Text": MachineId = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "HG": StoragePath = DecodeBase64Text(lines[t0 * 2 + 1]); break;
                            case "CI":
                                string[] itmes = DecodeBase64Text(lines[t0 * 2 + 1]).Split('|');
                                for (int inner = 0; inner < itmes.Length / 2; inner++)
                                {
                                    Properties.Add(
                                        itmes[inner * 2].Replace("@#@AP@#@", "|"),
                                        itmes[inner * 2 + 1].Replace("@#@AP@#@", "|"));
                                }

                                break;
                        }
                    }

                    if (IsMachineBound || IsExpired || IsRevoked || IsOnline || IsSigned || IsTrusted)
                        AllowRoaming = false;
                }
                catch
                {
                    return false;
                }

                return true;
            }

            internal bool ParseBool(string d)
            {
                if (d == "true")
                    return true;
                
                return false;
            }

            internal int ParseInt(string d)
            {
                return Convert.ToInt32(d);
            }

            internal string DecodeBase64Text(string d)
            {
                if (d.Length == 0)
                    return "";

                byte[] by = Convert.FromBase64String(d);
                return Encoding.Unicode.GetString(by, 0, by.Length).Trim();
            }

            internal DateTime ParseDate(string d)
            {
                string di = d.Substring(0, 4);
                string m = d.Substring(4, 2);
                string days = d.Substring(6, 2);

                return new DateTime(Convert.ToInt32(di), Convert.ToInt32(m), Convert.ToInt32(days));
            }
        }

        #endregion

        #region Activator Proxy Classes

        internal class HmacSigner
        {
            private object activationClient;

            public HmacSigner(string d)
            {
                activationClient = new ActivationServiceClient(d);
            }

            public byte[] ActivateLicense(byte[] d)
            {
                return ((ActivationServiceClient)activationClient).Activate(d);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Web.Services.WebServiceBindingAttribute(Name = "ActivationServiceSoap",
            Namespace = "http://tempuri.org/")]
        internal class ActivationServiceClient : System.Web.Services.Protocols.SoapHttpClientProtocol
        {
            private
                System.Threading.SendOrPostCallback
                    activateCompletedCallback;

            public ActivationServiceClient(string d)
            {
                this.Url = d;
            }

            public event ActivateCompletedEventHandler ActivateCompleted;

            [
                System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate",
                    RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/",
                    Use = System.Web.Services.Description.SoapBindingUse.Literal,
                    ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
            public byte[] Activate([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
                byte[] license)
            {
                object[] d = this.Invoke("Activate", new object[]
                {
                    license
                });
                return ((byte[]) (d[0]));
            }

            public System.IAsyncResult BeginActivate(byte[] d, System.AsyncCallback e, object t)
            {
                return this.BeginInvoke("Activate", new object[]
                {
                    d
                }, e, t);
            }

            public byte[] EndActivate(System.IAsyncResult d)
            {
                object[] e = this.EndInvoke(d);
                return ((byte[]) (e[0]));
            }

            public void ActivateAsync(byte[] d)
            {
                this.ActivateAsync(d, null);
            }

            public void ActivateAsync(byte[] d, object e)
            {
                if ((this.activateCompletedCallback == null))
                {
                    this.activateCompletedCallback = new System.Threading.SendOrPostCallback(this.OnActivateCompleted);
                }

                this.InvokeAsync("Activate", new object[]
                {
                    d
                }, this.activateCompletedCallback, e);
            }

            private void OnActivateCompleted(object d)
            {
                if ((this.ActivateCompleted != null))
                {
                    System.Web.Services.Protocols.InvokeCompletedEventArgs e =
                        ((System.Web.Services.Protocols.InvokeCompletedEventArgs) (d));
                    this.ActivateCompleted(this, new ActivateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                }
            }

            public void CancelActivateAsync(object d)
            {
                this.CancelAsync(d);
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.Diagnostics.DebuggerStepThrough()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        internal class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
        {
            private object[] results;

            internal ActivateCompletedEventArgs(object[] d, System.Exception e, bool t, object x) :
                base(e, t, x)
            {
                this.results = d;
            }

            public byte[]
                Result()
            {
                base.RaiseExceptionIfNecessary();
                return ((byte[]) (this.results[0]));
            }
        }

        #endregion

        private class PollHost
        {
            internal static Timer validationTimer;
            private static bool initialized = false;

            private static object syncLock = new object();

            internal static void OnValidationTick(Object d)
            {
                lock (syncLock)
                {
                    if (!initialized && unhookRequested)
                    {
                        initialized = true;

                        LoadLicense(true);

                        DisposeTimer();
                    }
                }
            }

            public static void DisposeTimer()
            {
                if (validationTimer != null)
                    validationTimer.Dispose();

                validationTimer = null;
            }
        }
    }

    #endregion
}
