/*
 * Tracks the add-in's license state in static fields that start as not loaded, with no demo days
 * known. AsyncLoad reads the license file in the background, registers it with LicenseHost and
 * subscribes to its CheckFailed event. That handler turns each reported license step into a status
 * code and enables or disables the add-in UI; without an existing file, AsyncLoad disables the
 * add-in at once. CheckStatus subscribes a further handler that updates the same fields, and
 * Status and DemoDaysRemaining read them back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Dorlario.UI;
using LicenseCore;

namespace Ixvovia.License
{
    public static class License
    {
        static private int status; // 0: trial running, 1: trial expired, 2: license ok, 3: License not loaded, not found, ... , 4: blocking

        static private int demoDaysRemaining;

        static License()
        {
            status = 3;
            demoDaysRemaining = -1;
        }

        /// <summary>
        /// Returns before the file is read; until CheckFailed fires, Status keeps its previous
        /// value.
        /// </summary>
        static public void AsyncLoad(UserInterface ui, string licensePath)
        {
            // load license if exists
            if (licensePath != null && licensePath.Length > 0 && File.Exists(licensePath))
            {

                // The delegate runs through BeginInvoke on a thread-pool thread, so the file read
                // and the registration happen off the caller's thread.
                Action licenseAsyncLoadFunction = new Action(delegate()
                {

                    // load license
                    LicenseHost.RegisterLicenseData(File.ReadAllBytes(licensePath));

                    // bind license callback event
                    LicenseHost.CheckFailed += new LicenseHost.LicenseChangedHandler(delegate()
                    {

                        // fill status
                        switch (LicenseHost.GetState().GetStep())
                        {
                            case LicenseStatusCode.LicenseStep.Valid:
                                status = 2;
                                ui.IsAddinEnabled = 1;
                                break;

                            case LicenseStatusCode.LicenseStep.Expired:
                                status = 1;
                                demoDaysRemaining = 0;
                                ui.IsAddinEnabled = 0;
                                break;

                            case LicenseStatusCode.LicenseStep.NotYetExpired:
                                status = 0;
                                // Days left are the license length minus the days used, e.g. 30 -
                                // 12 = 18.
                                demoDaysRemaining = LicenseHost.GetState().ExpirationDays - LicenseHost.GetState().GetElapsedDays();
                                ui.IsAddinEnabled = 1;
                                break;

                            case LicenseStatusCode.LicenseStep.Blocking:
                                status = 4;
                                demoDaysRemaining = 0;
                                ui.IsAddinEnabled = 0;
                                break;
                        }

                    });

                });

                licenseAsyncLoadFunction.BeginInvoke(null, null);

            }
            else
            {
                ui.IsAddinEnabled = 0;
                status = 3;
            }


        }

        /// <summary>
        /// Each call adds another handler to CheckFailed, so after two calls every later event runs
        /// both. Unlike the AsyncLoad handler, this one leaves the add-in's enabled flag alone.
        /// Steps outside the four cases leave the fields unchanged.
        /// </summary>
        static public int CheckStatus()
        {
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);

            // bind callback on status change
            LicenseHost.CheckFailed += new LicenseHost.LicenseChangedHandler(delegate()
            {
                // debug
                MessageBox.Show("Lic: " + LicenseHost.GetState().GetStep());

                // fill status
                switch (LicenseHost.GetState().GetStep())
                {
                    case LicenseStatusCode.LicenseStep.Valid:
                        status = 2;
                        break;

                    case LicenseStatusCode.LicenseStep.Expired:
                        status = 1;
                        demoDaysRemaining = 0;
                        break;

                    case LicenseStatusCode.LicenseStep.NotYetExpired:
                        status = 0;
                        demoDaysRemaining = LicenseHost.GetState().ExpirationDays - LicenseHost.GetState().GetElapsedDays();
                        break;

                    case LicenseStatusCode.LicenseStep.Blocking:
                        status = 4;
                        demoDaysRemaining = 0;
                        break;
                }
                
            });

            // The return value is always 0 and carries no status; read Status instead.
            return 0;
        }

        static public int Status
        {
            get
            {
                return status;
            }
        }

        static public int DemoDaysRemaining
        {
            get
            {
                return demoDaysRemaining;
            }
        }
    }
}
