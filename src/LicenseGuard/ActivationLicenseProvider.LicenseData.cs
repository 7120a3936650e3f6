using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Management;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Web.Services.Protocols;
using System.Security.Cryptography;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Resources;
using System.Linq;

namespace LicenseGuard {
  internal partial class ActivationLicenseProvider : LicenseProvider {

    internal partial class RegistryPaths {
      /// <summary>
      /// Runs once, before any RegistryPaths member is first read. TryLoad matches these names and
      /// SerializeEncrypted writes them, so changing a value makes records written with the old
      /// name load without that field.
      /// </summary>
      static RegistryPaths() {
        StorageKey01 = CryptoHelper.StringDecoder.GetString(2942);
        StorageKey02 = CryptoHelper.StringDecoder.GetString(2988);
        StorageKey03 = CryptoHelper.StringDecoder.GetString(3004);
        StorageKey04 = CryptoHelper.StringDecoder.GetString(3054);
        StorageKey05 = CryptoHelper.StringDecoder.GetString(3094);
        StorageKey06 = CryptoHelper.StringDecoder.GetString(3132);
        StorageKey07 = CryptoHelper.StringDecoder.GetString(3164);
        StorageKey08 = CryptoHelper.StringDecoder.GetString(3202);
        StorageKey09 = CryptoHelper.StringDecoder.GetString(3244);
        StorageKey10 = CryptoHelper.StringDecoder.GetString(3286);
        StorageKey11 = CryptoHelper.StringDecoder.GetString(3324);
        StorageKey12 = CryptoHelper.StringDecoder.GetString(3362);
        StorageKey13 = CryptoHelper.StringDecoder.GetString(3408);
        ProductFamilyKey = CryptoHelper.StringDecoder.GetString(3442);
        StorageKey14 = CryptoHelper.StringDecoder.GetString(3504);
        StorageKey15 = CryptoHelper.StringDecoder.GetString(3536);
        StorageKey16 = CryptoHelper.StringDecoder.GetString(3562);
        StorageKey17 = CryptoHelper.StringDecoder.GetString(3592);
        StorageKey18 = CryptoHelper.StringDecoder.GetString(3616);
        StorageKey19 = CryptoHelper.StringDecoder.GetString(3654);
        StorageKey20 = CryptoHelper.StringDecoder.GetString(3686);
        StorageKey21 = CryptoHelper.StringDecoder.GetString(3728);
        StorageKey22 = CryptoHelper.StringDecoder.GetString(3764);
        StorageKey23 = CryptoHelper.StringDecoder.GetString(3802);
        StorageKey24 = CryptoHelper.StringDecoder.GetString(3836);
        StorageKey25 = CryptoHelper.StringDecoder.GetString(3872);
        UsageCountKey = CryptoHelper.StringDecoder.GetString(3900);
        MaxUsesKey = CryptoHelper.StringDecoder.GetString(3906);
        LevelKey = CryptoHelper.StringDecoder.GetString(3912);
        RevisionKey = CryptoHelper.StringDecoder.GetString(3918);
        ChecksumKey = CryptoHelper.StringDecoder.GetString(3924);
        StartDateKey = CryptoHelper.StringDecoder.GetString(3930);
        EndDateKey = CryptoHelper.StringDecoder.GetString(3936);
        CustomerNameKey = CryptoHelper.StringDecoder.GetString(3942);
        LowerBoundDateKey = CryptoHelper.StringDecoder.GetString(3948);
        IsActiveKey = CryptoHelper.StringDecoder.GetString(3954);
        ProductNameKey = CryptoHelper.StringDecoder.GetString(3960);
        ProductCodeKey = CryptoHelper.StringDecoder.GetString(3966);
        StorageKey26 = CryptoHelper.StringDecoder.GetString(3972);
        StorageKey27 = CryptoHelper.StringDecoder.GetString(3980);
      }
    }

    /// <summary>
    /// One license record. It is stored as alternating key|value text, encoded as UTF-16, encrypted
    /// in CBC mode and then Base64-encoded.
    /// </summary>
    internal class LicenseData {
      internal DateTime StartDate;
      internal DateTime LastCheckDate;
      internal DateTime LowerBoundDate;
      internal int UsageCount;
      internal int MaxUses;
      internal int Level;
      internal UInt64 Checksum;
      internal int Revision;
      internal string CustomerName;
      internal bool IsActive;
      internal string ProductName;
      internal string ProductCode;
      string serialBuffer;

      /// <summary>
      /// These defaults survive any load whose record lacks the key. UsageCount, MaxUses, Revision
      /// and Checksum stay 0.
      /// </summary>
      public LicenseData() {
        // Only year, month and day are kept, so the time is midnight and the value round-trips
        // exactly through the yyyyMMdd form used on save.
        this.StartDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
        this.LastCheckDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
        this.LowerBoundDate = new DateTime(1700, 1, 1);
        this.Level = 1;
        this.CustomerName = "";
        this.IsActive = true;
        this.ProductName = "";
        this.ProductCode = "";
        this.serialBuffer = "";
      }

      /// <summary>
      /// d is the Base64 ciphertext, e the key and t the IV. Errors from Base64 decoding or
      /// decryption are outside the try and reach the caller. Only a failed value parse returns
      /// false.
      /// </summary>
      internal bool TryLoad(string d, byte[] e, byte[] t) {

        byte[] x = Convert.FromBase64String(d);
        SymmetricAlgorithm @as = CryptoHelper.StringDecoder.CreateCipher();
        // Must match the mode in SerializeEncrypted. Padding is left as the cipher creates it on
        // both sides.
        @as.Mode = CipherMode.CBC;

        ICryptoTransform by = @as.CreateDecryptor(e, t);
        MemoryStream @do = new MemoryStream();
        CryptoStream ez = new CryptoStream(@do, by, CryptoStreamMode.Write);
        ez.Write(x, 0, x.Length);
        // Decrypts the final block and removes its padding. An exception here propagates out of
        // TryLoad.
        ez.FlushFinalBlock();
        byte[] fa = @do.ToArray();
        @do.Close();
        ez.Close();

        // Encoding.Unicode is UTF-16, matching the GetBytes call in SerializeEncrypted.
        d = Encoding.Unicode.GetString(fa, 0, fa.Length);

        try {
          // Tokens pair up as key, value, so no stored string may contain '|'. Integer division
          // drops a trailing unpaired token. For example, "A|5|B|7|C" gives pairs (A,5) and (B,7)
          // and ignores C.
          string[] fb = d.Split(Convert.ToChar("|"));
          for (int fc = 0; fc < (fb.Length / 2); fc++) {
            // Unknown keys are skipped. If a key appears twice, the later value wins.
            if (fb[fc * 2] == RegistryPaths.UsageCountKey) {
              this.UsageCount = ParseInt(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.MaxUsesKey) {
              this.MaxUses = ParseInt(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.LevelKey) {
              this.Level = ParseInt(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.RevisionKey) {
              this.Revision = ParseInt(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.ChecksumKey) {
              this.Checksum = ParseULong(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.StartDateKey) {
              this.StartDate = ParseDate(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.EndDateKey) {
              // EndDateKey maps to LastCheckDate, the same pairing SerializeEncrypted uses when
              // writing.
              this.LastCheckDate = ParseDate(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.LowerBoundDateKey) {
              this.LowerBoundDate = ParseDate(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.IsActiveKey) {
              this.IsActive = ParseBool(fb[fc * 2 + 1]);
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.CustomerNameKey) {
              this.CustomerName = fb[fc * 2 + 1];
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.ProductNameKey) {
              this.ProductName = fb[fc * 2 + 1];
              continue;
            }

            if (fb[fc * 2] == RegistryPaths.ProductCodeKey) {
              this.ProductCode = fb[fc * 2 + 1];
              continue;
            }
          }
        } catch {
          // Fields assigned before the failing pair keep their new values, so a false result can
          // leave the record partly updated.
          return false;
        }
        return true;
      }

      internal bool ParseBool(string d) {
        // Only the exact text "1" is true. "true", " 1" and "" all give false without throwing.
        if (d == "1")
          return true;
        else
          return false;
      }

      internal int ParseInt(string d) {
        // A null argument gives 0. Non-numeric text throws FormatException, and values outside the
        // int range throw OverflowException. Both are caught by TryLoad.
        return Convert.ToInt32(d);
      }

      internal UInt64 ParseULong(string d) {
        // A negative value throws OverflowException, as does anything above UInt64.MaxValue.
        return Convert.ToUInt64(d);
      }

      /// <summary>
      /// Expects yyyyMMdd; "17000101" gives 1 Jan 1700. Fewer than 8 characters throws
      /// ArgumentOutOfRangeException, and characters after the eighth are ignored. An impossible
      /// month or day throws from the DateTime constructor.
      /// </summary>
      internal DateTime ParseDate(string d) {
        string e = d.Substring(0, 4);
        string t = d.Substring(4, 2);
        string x = d.Substring(6, 2);
        return new DateTime(Convert.ToInt32(e), Convert.ToInt32(t), Convert.ToInt32(x));
      }

      /// <summary>
      /// d is the key and e the IV. The buffer is cleared first so repeated calls do not
      /// accumulate. On return it holds the Base64 result, not the plain text.
      /// </summary>
      internal string SerializeEncrypted(byte[] d, byte[] e) {
        this.serialBuffer = "";
        // All twelve pairs are always written. Their order does not matter to TryLoad, which
        // matches by key.
        this.AppendKey(RegistryPaths.UsageCountKey);
        this.AppendValue(this.UsageCount);
        this.AppendKey(RegistryPaths.MaxUsesKey);
        this.AppendValue(this.MaxUses);
        this.AppendKey(RegistryPaths.LevelKey);
        this.AppendValue(this.Level);
        this.AppendKey(RegistryPaths.RevisionKey);
        this.AppendValue(this.Revision);
        this.AppendKey(RegistryPaths.ChecksumKey);
        // Checksum is boxed as UInt64, so AppendValue takes its UInt64 branch rather than the int
        // one.
        this.AppendValue(this.Checksum);
        this.AppendKey(RegistryPaths.StartDateKey);
        this.AppendValue(this.StartDate);
        this.AppendKey(RegistryPaths.EndDateKey);
        this.AppendValue(this.LastCheckDate);
        this.AppendKey(RegistryPaths.LowerBoundDateKey);
        this.AppendValue(this.LowerBoundDate);
        this.AppendKey(RegistryPaths.IsActiveKey);
        this.AppendValue(this.IsActive);
        this.AppendKey(RegistryPaths.CustomerNameKey);
        this.AppendValue(this.CustomerName);
        this.AppendKey(RegistryPaths.ProductNameKey);
        this.AppendValue(this.ProductName);
        this.AppendKey(RegistryPaths.ProductCodeKey);
        this.AppendValue(this.ProductCode);

        // Two bytes per character before encryption; "A|5" becomes 6 bytes.
        byte[] t = Encoding.Unicode.GetBytes(this.serialBuffer);
        SymmetricAlgorithm x = CryptoHelper.StringDecoder.CreateCipher();
        x.Mode = CipherMode.CBC;

        ICryptoTransform @as = x.CreateEncryptor(d, e);
        MemoryStream by = new MemoryStream();
        CryptoStream @do = new CryptoStream(by, @as, CryptoStreamMode.Write);
        @do.Write(t, 0, t.Length);
        @do.FlushFinalBlock();
        byte[] ez = by.ToArray();
        by.Close();
        @do.Close();
        this.serialBuffer = Convert.ToBase64String(ez);
        return this.serialBuffer;
      }

      internal void AppendKey(string d) {
        // No separator before the first key, so the text never starts with '|'.
        if (this.serialBuffer.Length > 0)
          this.serialBuffer += "|";
        this.serialBuffer += d;
      }

      internal void AppendValue(object d) {
        // Every value follows a key, so the separator is always needed here.
        this.serialBuffer += "|";
        if (d is int) {
          this.serialBuffer += ((int)d).ToString();
        } else if (d is DateTime) {
          // Pads to fixed widths, so 1 Jan 1700 becomes "17000101", the exact layout ParseDate
          // slices.
          this.serialBuffer += ((DateTime)d).Year.ToString("D4") + ((DateTime)d).Month.ToString("D2") + ((DateTime)d).Day.ToString("D2");
        } else if (d is UInt64) {
          this.serialBuffer += ((UInt64)d).ToString();
        } else if (d is string) {
          // A null string fails the "is string" test and falls through to the exception.
          // CustomerName, ProductName and ProductCode must therefore be non-null when saving.
          this.serialBuffer += d.ToString();
        } else if (d is bool) {
          if ((bool)d)
            this.serialBuffer += "1";
          else
            this.serialBuffer += "0";
        } else
          throw new Exception("Invalid object type");
      }
    }

    internal partial class LicenseContext {
      /// <summary>
      /// Fields not set in the constructor start as false, 0 or null.
      /// </summary>
      internal string LicenseHolder;
      internal ArrayList Entries;
      internal bool AllowTrial;
      internal bool AllowOffline;
      internal bool AllowDowngrade;
      internal bool AllowUpgrade;
      internal bool AllowRenewal;
      internal string CompanyName;
      internal string ContactEmail;
      internal bool AllowExport;
      internal bool AllowNetwork;
      internal bool AllowReporting;
      internal bool RequireRegistration;
      internal bool ShowReminder;
      internal bool AllowCopy;
      internal bool IsFloating;
      internal bool AllowOverride;
      internal bool IsLocked;
      internal string LicenseKey2;
      internal bool AllowTransfer;
      internal bool IsEvaluation;
      internal bool IsSubscription;
      internal string Edition;
      internal bool AllowDebug;
      internal int GraceDays;
      internal string ProductFamily;
      internal int MaxDevices;
      internal int WarningDays;
      internal bool AllowBackup;
      internal bool IsMachineBound;
      internal int TrialDays;
      internal bool IsExpired;
      internal DateTime NextCheckDate;
      internal bool IsRevoked;
      internal int RetryLimit;
      internal bool IsOnline;
      internal int ReconnectLimit;
      internal bool IsSigned;
      internal int TimeoutSeconds;
      internal bool IsTrusted;
      internal int SeatCount;
      internal bool AllowRoaming;
      internal bool AllowRemote;
      internal bool AllowLocal;
      internal bool AllowAnonymous;
      internal bool AllowSilent;
      internal bool AllowExtension;
      internal bool AllowMigration;
      internal bool AllowRepair;
      internal bool AllowRelease;
      internal bool AllowAddOn;
      internal bool AllowPlugin;
      internal bool AllowSharing;
      internal bool AllowCaching;
      internal bool AllowPreview;
      internal bool AllowBeta;
      internal bool AllowRemoteCheck;
      internal bool AllowTelemetry;
      internal string ProductUrl;
      internal string SupportUrl;
      internal string PurchaseUrl;
      internal string ActivationUrl;
      internal string RenewalUrl;
      internal string ValidationUrl;
      internal string ReportUrl;
      internal string HelpUrl;
      internal string PublicKey;
      internal string SigningKey;
      internal string ExponentKey;
      internal bool CacheEnabled;
      internal int CacheDays;
      internal string MachineId;
      internal string StoragePath;
      internal System.Collections.Hashtable Properties;
      internal static LicenseCache DefaultCache;

      public LicenseContext() {
        this.LicenseHolder = "";
        this.Entries = new ArrayList();
        this.AllowTrial = true;
        this.AllowOffline = true;
        this.CompanyName = "";
        this.ContactEmail = "";
        this.AllowReporting = true;
        this.AllowCopy = true;
        this.LicenseKey2 = "";
        this.AllowTransfer = true;
        this.Edition = "System";
        this.GraceDays = 28;
        this.ProductFamily = RegistryPaths.ProductFamilyKey;
        this.MaxDevices = 5;
        this.TrialDays = 31;
        // Unlike the LicenseData dates, this keeps the current time of day.
        this.NextCheckDate = System.DateTime.Now.AddDays(1);
        this.RetryLimit = 20;
        this.ReconnectLimit = 10;
        this.TimeoutSeconds = 60;
        this.SeatCount = 1;
        this.AllowRemote = true;
        this.AllowLocal = true;
        this.AllowAnonymous = true;
        this.AllowSilent = true;
        this.AllowExtension = true;
        this.AllowMigration = true;
        this.AllowRepair = true;
        this.AllowRelease = true;
        this.AllowAddOn = true;
        this.AllowPlugin = true;
        this.AllowSharing = true;
        this.AllowCaching = true;
        this.AllowBeta = true;
        this.AllowRemoteCheck = true;
        this.AllowTelemetry = true;
        // From here the string fields hold a product title and notification texts, whatever their
        // names say. The NEW_PASSWORD_PLACEHOLDER token is literal text; nothing in this
        // constructor replaces it.
        this.ProductUrl = "SOLIDWORKS - Dorlario v.2019";
        this.SupportUrl = "Reset password successfully. New password is NEW_PASSWORD_PLACEHOLDER.";
        this.PurchaseUrl = "Dear Customer:\r\n\r\n" +
                      "As per your request we have sent a password reset to your current email.\r\n" +
                      "Please note that your new password has been successfully reset to NEW_PASSWORD_PLACEHOLDER.\r\n" +
                      "You can use this new password to login.\r\n" +
                      "You can change your password at the anytime when you use this product.\r\n\r\n\r\n" +
                      "Thank you for your business. Please call us if you have any questions.\r\n\r\n\r\n" +
                      "Best regards\r\n\r\n" +
                      "____________________\r\n" +
                      "http://www.cadtools.example\r\n" +
                      "Phone: (+00 0) 0000 0100\r\n" +
                      "Fax: (+00 0) 0000 0101";
        this.ActivationUrl = "Dear Customer:\r\n\r\n" +
                      "We would like to inform you that the demand time of Dorlario through remote connection is approaching its deadline.\r\n" +
                      "Please inform us if you would like to extend the ending day.\r\n" +
                      "We hope that Dorlario has met your expectation.  We will very eager to serve any request if necessary.\r\n\r\n\r\n" +
                      "Thank you for your business. Please call us if you have any questions.\r\n\r\n\r\n" +
                      "Best regards\r\n\r\n" +
                      "____________________\r\n" +
                      "http://www.cadtools.example\r\n" +
                      "Phone: (+00 0) 0000 0100\r\n" +
                      "Fax: (+00 0) 0000 0101";
        this.RenewalUrl = "Dear Customer:\r\n\r\n" +
                      "In order to integrate Dorlario to your SolidWorks, you will need to do a few things\r\n" +
                      "   (only the first time you initiate Dorlario during the remote connection or not).\r\n\r\n" +
                      "1.  Please use right click on the file \"Dorlario\" in your SolidWorks installation folder.  For example,\r\n" +
                      "      “C:\\Program Files\\SolidWorks Corp\\SolidWorks\\Dorlario\".  Select “Browse To File Location”. \r\n" +
                      "      We’re positive that you will find your SolidWorks license there, a picture of license is attached below, too.\r\n\r\n" +
                      "2.  Right click on your license and select ‘Run as Administrator’.\r\n\r\n" +
                      "3.  A program will pop up and say \"Administrator: Dorlario\".  Press \"Yes\" to proceed\r\n\r\n" +
                      "4.  You will see two programs: \"Dorlario\" and \"EDM Module 1.6.1\".  Right click on “Dorlario\".\r\n" +
                      "      Select “Mark as Install”.  Right click on “EDM Module 1.6.1\".  Select “Mark as Install”.\r\n" +
                      "      Then, click on the center of the program to activate.  You will see the words show up \r\n" +
                      "      “MARK FOR INSTALLATION”.\r\n\r\n" +
                      "5.  Please proceed to steps 2-4 if you have new update of Dorlario.\r\n\r\n\r\n" +
                      "Thank you for your business. Please call us if you have any questions.\r\n\r\n\r\n" +
                      "Best regards\r\n\r\n" +
                      "____________________\r\n" +
                      "http://www.cadtools.example\r\n" +
                      "Phone: (+00 0) 0000 0100\r\n" +
                      "Fax: (+00 0) 0000 0101";
        this.ValidationUrl = "Dear Customer:\r\n\r\n" +
                       "In order to setup your ThinPrint software in the server, please use Dorlario to setup. \r\n" +
                       "Should you have question, please contact our technical department.  Thank you\r\n" +
                       "Best regards\r\n\r\n" +
                       "____________________\r\n" +
                       "http://www.cadtools.example\r\n" +
                       "Phone: (+00 0) 0000 0100\r\n" +
                       "Fax: (+00 0) 0000 0101";
        this.ReportUrl = "Dear Customer:\r\n\r\n" +
                       "In order to setup all functionalities in Dorlario, we strongly recommend that your team should not do anything else except while Dorlario is working. \r\n" +
                       "It will take 2-6 minutes to complete the whole process and all activities (commands) to SolidWorks will be locked, until Dorlario finish process (then you will have changes saveded and loaded locally or from Autodesk Vault).\r\n" +
                       "Thank you\r\n" +
                       "Best regards\r\n\r\n" +
                       "____________________\r\n" +
                       "http://www.cadtools.example\r\n" +
                       "Phone: (+00 0) 0000 0100\r\n" +
                       "Fax: (+00 0) 0000 0101";
        this.HelpUrl = "Dear Customer:\r\n\r\n" +
                       "In order to finish process of all functionalities in Dorlario, we strongly recommend that your team should not do anything else except while Dorlario is working. \r\n" +
                       "The process will pause and users are unable to save your data. It will take 2-10 seconds to complete then you could save the file as usual.\r\n" +
                       "Thank you\r\n" +
                       "Best regards\r\n\r\n" +
                       "____________________\r\n" +
                       "http://www.cadtools.example\r\n" +
                       "Phone: (+00 0) 0000 0100\r\n" +
                       "Fax: (+00 0) 0000 0101";
        this.PublicKey = "Dear Customer:\r\n\r\n" +
                      "Thank you very much for your interest in using Dorlario.  Here are instructions for evaluation:\r\n\r\n" +
                      "1. Please use this attachment to install the software.\r\n" +
                      "2. Login name and password are attached in this email.\r\n" +
                      "3. Please restart your SolidWorks after installation.\r\n" +
                      "4. Please visit this website for more detail:  https://docs.cadtools.example/guide\r\n" +
                      "5. Or you can watch this video tutorial:  https://docs.cadtools.example/video\r\n\r\n" +
                      "Thank you for your business. Please call us if you have any questions.\r\n\r\n\r\n" +
                      "Best regards\r\n\r\n" +
                      "____________________\r\n" +
                      "http://www.cadtools.example\r\n" +
                      "Phone: (+00 0) 0000 0100\r\n" +
                      "Fax: (+00 0) 0000 0101";
        this.SigningKey = "Dear Customer:\r\n\r\n" +
                      "Thank you very much for your interest in using Dorlario.\r\n" +
                      "You do not need the password to access to Dorlario.\r\n" +
                      "You could integrate Dorlario to SolidWorks right away.\r\n" +
                      "Please refer to our user manual for instructions:  https://docs.cadtools.example/manual\r\n\r\n" +
                      "Thank you for your business. Please call us if you have any questions.\r\n\r\n\r\n" +
                      "Best regards\r\n\r\n" +
                      "____________________\r\n" +
                      "http://www.cadtools.example\r\n" +
                      "Phone: (+00 0) 0000 0100\r\n" +
                      "Fax: (+00 0) 0000 0101";
        this.ExponentKey = "Dear Customer:\r\n\r\n" +
                      "This email is sent to you to notice that your subscription of Dorlario license will expire in a month. Here are the instructions to renew your subscription:\r\n\r\n" +
                      "1.  You need to extend the subscription to one more year from the current expired date\r\n" +
                      "2.  You can choose to pay in the form of credit card (or Visa card).  CadTools or its personel are not responsible for your credit card information.  All payment will go to SolidWorks company.\r\n" +
                      "3.  Please do not transfer the amount through your bank account as we will never request you to do so. Should any person requests you to do so, please contact us or SolidWorks immediately.\r\n" +
                      "4.  We will send you a new password for ensure access for next year.\r\n" +
                      "5.  We will send you the latest version of Dorlario (if any) for next subscription year.\r\n" +
                      "6.  Your subscription will begin on the date when we send you this new license, or at your request.\r\n" +
                      "7.  Please reply to us for further information.\r\n\r\n" +
                      "Thank you for your business. Please call us if you have any questions.\r\n\r\n\r\n" +
                      "Best regards\r\n\r\n" +
                      "____________________\r\n" +
                      "http://www.cadtools.example\r\n" +
                      "Phone: (+00 0) 0000 0100\r\n" +
                      "Fax: (+00 0) 0000 0101";
        this.CacheEnabled = true;
        this.CacheDays = 90;
        this.MachineId = "";
        this.StoragePath = "default";
        this.Properties = new System.Collections.Hashtable();
      }

      internal bool VerifySignature(byte[] d) {
        try {
          MemoryStream e = new MemoryStream(d);
          BinaryReader t = new BinaryReader(e);
          // Reading must start at offset 0, where the length prefix sits.
          e.Position = 0;

          // If N exceeds the bytes left, ReadBytes returns fewer bytes instead of throwing, and
          // @as is then empty. A negative N throws, and the catch below turns that into false.
          byte[] x = t.ReadBytes(t.ReadInt32());
          byte[] @as = t.ReadBytes((int)(e.Length - 4 - x.Length));
          t.Close();

          // The key is rebuilt from the embedded hex text on every call. The first block and the
          // remainder are passed after the key in that order.
          if (ActivationLicenseProvider.VerifyData(ActivationLicenseProvider.CreateKey("69d355f7686a3acae3b8a7d88d520ca652aee64cf488c216373bfa376c54a857271559bc57cec119ecab04d1a49bc647e16c160dad058e9d57082295783b3666", 2048), @as, x))
            return true;
          return false;
        } catch {
          // Any failure, including a null or short buffer, counts as not verified rather than an
          // error.
          return false;
        }
      }

      /// <summary>
      /// The length prefix is a single byte, so the payload holds at most 255 bytes. d is advanced
      /// past the prefix and the payload. With e[0] = 3 and d = 0, this copies e[1] to e[3] and
      /// leaves d = 4. Too few remaining bytes makes Array.Copy throw.
      /// </summary>
      private static byte[] ReadLengthPrefixed(ref int d, byte[] e) {
        byte[] t = new byte[(int)e[d]];
        System.Array.Copy(e, d + 1, t, 0, t.Length);
        d = d + 1 + t.Length;

        return t;
      }
    }

  }
}
