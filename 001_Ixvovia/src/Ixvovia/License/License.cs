using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Dorlario.UI;

using LicenseProtection;
using LicenseTypes;
using Ixvovia.Registry;

namespace Ixvovia.License
{
    /// <summary>
    /// Holds the licence state. Status codes: 0 trial, 1 trial expired, 2 valid, 3 invalid or not
    /// checked, 4 hardware ID mismatch.
    /// </summary>
    public static class License
    {
        #region Constructor
        static License()
        {
            // Until a check finishes, the licence counts as invalid and no trial days are known
            // (-1).
            status          = 3;
            demoDaysRemaining = -1;
        }
        #endregion

        #region Public Methods

        public static void AsyncLoad(UserInterface ui, string licensePath)
        {
            // A missing or empty licence path disables the add-in at once, without a background
            // check.
            if (licensePath != null && licensePath.Length > 0 && File.Exists(licensePath))
            {
                Action action = () =>
                {
                    LicenseMonitor.LoadLicense(File.ReadAllBytes(licensePath));

                    // The handler is subscribed after LoadLicense returns, so it only runs if the
                    // check finishes later; it runs on the thread that raises the event.
                    LicenseMonitor.LicenseCheckFinished += () =>
                    {
                        switch ((licenseStatus)LicenseMonitor.GetCurrentLicense().GetLicenseStatus())
                        {
                            case licenseStatus.Valid: // Valid full license, no usage limit
                                status = 2;
                                ui.IsAddinEnabled = true;
                                break;

                            case licenseStatus.Expired: // Expired, a new license is required

                                status = 1; // 1: trial expired
                                demoDaysRemaining = 0;
                                ui.IsAddinEnabled = false;

                                break;

                            case licenseStatus.TrialOneTime: // Trial license

                                status = 0; //0 : trial license
                                // Remaining trial days are the allowed days minus the days used,
                                // e.g. 30 - 12 = 18.
                                demoDaysRemaining = LicenseMonitor.GetCurrentLicense().ExpirationDays - LicenseMonitor.GetCurrentLicense().GetDaysUsed();
                                ui.IsAddinEnabled = true;

                                break;

                            case licenseStatus.InvalidHDW:

                                status = 4; //invalid hardware id
                                demoDaysRemaining = 0;
                                ui.IsAddinEnabled = false;

                                break;

                            // Status and enablement stay unchanged for this case.
                            case licenseStatus.ErrorAndQuit:
                                break;
                        }
                    };
                };
                // Runs the loading on a thread-pool thread so the caller is not blocked.
                action.BeginInvoke(null, null);
            }
            else
            {
                ui.IsAddinEnabled = false;
                License.status = 3; // Invalid license
            }
        }

        /// <summary>
        /// Only subscribes a handler that updates the status; the return value is always 0 and does
        /// not reflect the licence.
        /// </summary>
        public static int CheckStatus()
        {
            string InstallPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
            LicenseMonitor.LicenseCheckFinished += delegate
            {
                MessageBox.Show("Lic: " + LicenseMonitor.GetCurrentLicense().GetLicenseStatus());
                switch ((licenseStatus)LicenseMonitor.GetCurrentLicense().GetLicenseStatus())
                {
                    case licenseStatus.Valid:
                        status = 2;
                        break;
                    case licenseStatus.Expired:
                        status = 1;
                        demoDaysRemaining = 0;
                        break;
                    case licenseStatus.TrialOneTime:
                        status = 0;
                        demoDaysRemaining = LicenseMonitor.GetCurrentLicense().ExpirationDays - LicenseMonitor.GetCurrentLicense().GetDaysUsed();
                        break;
                    case licenseStatus.InvalidHDW:
                        status = 4;
                        demoDaysRemaining = 0;
                        break;
                    case licenseStatus.ErrorAndQuit:
                    default:
                        break;
                }
            };
            return 0;
        }

        public static int Status
        {
            get { return status; }
        }

        public static int DemoDaysRemaining
        {
            get { return demoDaysRemaining; }
        }

        #endregion

        #region Private data
        private static int status;
        private static int demoDaysRemaining;
        #endregion
    }
}
