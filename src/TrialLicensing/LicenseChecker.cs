/*
 * Holds the persisted state and settings of a trial or paid license. The nested record type
 * converts its usage counts, dates, serial and owner fields to and from an encrypted Base64 string
 * of name and value pairs, and it matches names against the key names that the RegistryKeys static
 * constructor resolves once from the string table. The settings type holds feature flags, limits
 * and display texts. It also checks a length-prefixed, signed byte blob against a public key that
 * is loaded from the string table. Every literal string comes from StringTable.StringLookup by
 * numeric index, so the shared text lives in that table.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Management;

namespace TrialLicensing
{
    internal partial class LicenseChecker : LicenseProvider
    {
        internal partial class RegistryKeys
        {
            /// <summary>
            /// The runtime runs this once, before the first use of any static member of
            /// RegistryKeys. LoadEncrypted and Serialize compare against these names, and the
            /// settings initializer reads KeyName14, so all of those uses see filled values. Each
            /// field gets the table entry at its own index, and no two fields in this list share an
            /// index.
            /// </summary>
            static RegistryKeys()
            {
                KeyName01 = StringTable.StringLookup.GetString( 2942 );
                KeyName02 = StringTable.StringLookup.GetString( 2988 );
                KeyName03 = StringTable.StringLookup.GetString( 3004 );
                KeyName04 = StringTable.StringLookup.GetString( 3054 );
                KeyName05 = StringTable.StringLookup.GetString( 3094 );
                KeyName06 = StringTable.StringLookup.GetString( 3132 );
                KeyName07 = StringTable.StringLookup.GetString( 3164 );
                KeyName08 = StringTable.StringLookup.GetString( 3202 );
                KeyName09 = StringTable.StringLookup.GetString( 3244 );
                KeyName10 = StringTable.StringLookup.GetString( 3286 );
                KeyName11 = StringTable.StringLookup.GetString( 3324 );
                KeyName12 = StringTable.StringLookup.GetString( 3362 );
                KeyName13 = StringTable.StringLookup.GetString( 3408 );
                KeyName14 = StringTable.StringLookup.GetString( 3442 );
                KeyName15 = StringTable.StringLookup.GetString( 3504 );
                KeyName16 = StringTable.StringLookup.GetString( 3536 );
                KeyName17 = StringTable.StringLookup.GetString( 3562 );
                KeyName18 = StringTable.StringLookup.GetString( 3592 );
                KeyName19 = StringTable.StringLookup.GetString( 3616 );
                KeyName20 = StringTable.StringLookup.GetString( 3654 );
                KeyName21 = StringTable.StringLookup.GetString( 3686 );
                KeyName22 = StringTable.StringLookup.GetString( 3728 );
                KeyName23 = StringTable.StringLookup.GetString( 3764 );
                KeyName24 = StringTable.StringLookup.GetString( 3802 );
                KeyName25 = StringTable.StringLookup.GetString( 3836 );
                KeyName26 = StringTable.StringLookup.GetString( 3872 );
                UsageCountKey = StringTable.StringLookup.GetString( 3900 );
                UsageLimitKey = StringTable.StringLookup.GetString( 3906 );
                GraceDaysKey = StringTable.StringLookup.GetString( 3912 );
                EditionKey = StringTable.StringLookup.GetString( 3918 );
                SerialKey = StringTable.StringLookup.GetString( 3924 );
                IssueDateKey = StringTable.StringLookup.GetString( 3930 );
                ValidUntilKey = StringTable.StringLookup.GetString( 3936 );
                OwnerNameKey = StringTable.StringLookup.GetString( 3942 );
                ReferenceDateKey = StringTable.StringLookup.GetString( 3948 );
                IsActivatedKey = StringTable.StringLookup.GetString( 3954 );
                CompanyNameKey = StringTable.StringLookup.GetString( 3960 );
                ContactEmailKey = StringTable.StringLookup.GetString( 3966 );
                KeyName27 = StringTable.StringLookup.GetString( 3972 );
                KeyName28 = StringTable.StringLookup.GetString( 3980 );
            }
        }

        /// <summary>
        /// A mutable record. Serialize always writes every field in one fixed order. LoadEncrypted
        /// accepts the pairs in any order and skips names it does not know, so a field that is
        /// absent from the data keeps the value the constructor gave it.
        /// </summary>
        internal class LicenseRecord
        {
            internal DateTime IssueDate;
            internal DateTime ValidUntilDate;
            internal DateTime ReferenceDate;
            internal int UsageCount;
            internal int UsageLimit;
            internal int GraceDays;
            internal ulong Serial;
            internal int Edition;
            internal string OwnerName = "";
            internal bool IsActivated = true;
            internal string CompanyName = "";
            internal string ContactEmail = "";
            /// <summary>
            /// Scratch text that Serialize builds through AppendField and AppendValue. It is
            /// cleared at the start of each Serialize call and holds the Base64 output once that
            /// call returns.
            /// </summary>
            string serialBuffer = "";

            public LicenseRecord()
            {
                // The current local date with the time of day dropped, which matches the day-level
                // precision that ParseDate can restore.
                IssueDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                ValidUntilDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                ReferenceDate = new DateTime(1700, 1, 1);
                GraceDays = 1;
            }

            /// <summary>
            /// Decodes Base64, decrypts in CBC mode with the caller's key and IV, reads the plain
            /// bytes as UTF-16, then assigns the fields from the name and value pairs. Bad Base64,
            /// or a key or IV that fails to remove the padding, throws before the try block and
            /// reaches the caller as an exception. Only failures while parsing the pairs return
            /// false.
            /// </summary>
            internal bool LoadEncrypted(string data, byte[] key, byte[] iv)
            {
                byte[] cipherBytes = Convert.FromBase64String(data);
                SymmetricAlgorithm algorithm = StringTable.StringLookup.CreateAlgorithm();
                // CBC mode and the algorithm from CreateAlgorithm must match what Serialize uses,
                // and the key and IV must be the same pair used to encrypt, or the plain text will
                // not come back.
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
                // Processes the last block and removes its padding. Without this call the final
                // block would be missing from the output.
                cryptoStream.FlushFinalBlock();
                byte[] plainBytes = output.ToArray();
                output.Close();
                cryptoStream.Close();
                // Reads the bytes as UTF-16 little-endian, the same encoding Serialize uses to
                // produce them.
                data = System.Text.Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);

                try
                {
                    // The pieces alternate name and value. For "n1|5|n2|7" there are four pieces,
                    // so the loop runs twice, reading pieces 0 and 1, then pieces 2 and 3. With
                    // five pieces the last one has no partner and is skipped, because the loop
                    // bound is Length / 2.
                    string[] parts = data.Split(new char[] { '|' });
                    for (int i = 0; i < parts.Length / 2; i++)
                    {
                        // Names are compared with exact, case-sensitive string equality. A name
                        // that matches no key is skipped. If a name appears twice, the later
                        // pair's value wins.
                        if (parts[i * 2] == LicenseChecker.RegistryKeys.UsageCountKey)
                        {
                            // A non-numeric or out-of-range value throws inside the try block, so
                            // the method returns false. Any fields assigned by earlier pairs keep
                            // their new values.
                            UsageCount = ParseInt(parts[i * 2 + 1]);
                        }
                        else
                            if (parts[i * 2] == LicenseChecker.RegistryKeys.UsageLimitKey)
                            {
                                UsageLimit = ParseInt(parts[i * 2 + 1]);
                            }
                            else
                                if (parts[i * 2] == LicenseChecker.RegistryKeys.GraceDaysKey)
                                {
                                    GraceDays = ParseInt(parts[i * 2 + 1]);
                                }
                                else
                                    if (parts[i * 2] == LicenseChecker.RegistryKeys.EditionKey)
                                    {
                                        Edition = ParseInt(parts[i * 2 + 1]);
                                    }
                                    else
                                        if (parts[i * 2] == LicenseChecker.RegistryKeys.SerialKey)
                                        {
                                            Serial = ParseULong(parts[i * 2 + 1]);
                                        }
                                        else
                                            if (parts[i * 2] == LicenseChecker.RegistryKeys.IssueDateKey)
                                            {
                                                IssueDate = ParseDate(parts[i * 2 + 1]);
                                            }
                                            else
                                                if (parts[i * 2] == LicenseChecker.RegistryKeys.ValidUntilKey)
                                                {
                                                    ValidUntilDate = ParseDate(parts[i * 2 + 1]);
                                                }
                                                else
                                                    if (parts[i * 2] == LicenseChecker.RegistryKeys.ReferenceDateKey)
                                                    {
                                                        ReferenceDate = ParseDate(parts[i * 2 + 1]);
                                                    }
                                                    else
                                                        if (parts[i * 2] == LicenseChecker.RegistryKeys.IsActivatedKey)
                                                        {
                                                            // ParseBool returns true only for the exact true
                                                            // marker, so any other text clears IsActivated.
                                                            IsActivated = ParseBool(parts[i * 2 + 1]);
                                                        }
                                                        else
                                                            if (parts[i * 2] == LicenseChecker.RegistryKeys.OwnerNameKey)
                                                            {
                                                                // Text values are stored as they are. A value that
                                                                // itself contained the pipe character would already
                                                                // have been split apart.
                                                                OwnerName = parts[i * 2 + 1];
                                                            }
                                                            else
                                                                if (parts[i * 2] == LicenseChecker.RegistryKeys.CompanyNameKey)
                                                                {
                                                                    CompanyName = parts[i * 2 + 1];
                                                                }
                                                                else
                                                                    if (parts[i * 2] == LicenseChecker.RegistryKeys.ContactEmailKey)
                                                                    {
                                                                        ContactEmail = parts[i * 2 + 1];
                                                                    }
                    }
                }
                catch
                {
                    // Fields from pairs read before the failure remain changed, so the record may
                    // be only partly updated.
                    return false;
                }

                return true;
            }

            /// <summary>
            /// True only when the text exactly matches table entry 290, the same marker AppendValue
            /// writes for true. Any other text, including null, gives false.
            /// </summary>
            internal bool ParseBool(string value)
            {
                if (value == StringTable.StringLookup.GetString( 290 ))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Convert.ToInt32 returns 0 for a null string. It throws FormatException for text that
            /// is not a number and OverflowException for values outside the Int32 range.
            /// </summary>
            internal int ParseInt(string value)
            {
                return Convert.ToInt32(value);
            }

            /// <summary>
            /// Same rules as ParseInt but for UInt64, so negative text throws OverflowException.
            /// </summary>
            internal ulong ParseULong(string value)
            {
                return Convert.ToUInt64(value);
            }

            /// <summary>
            /// Expects a year in characters 0 to 3, a month in 4 and 5, and a day in 6 and 7, with
            /// no separators. Text shorter than eight characters makes Substring throw. An
            /// impossible month or day makes the DateTime constructor throw. Characters after the
            /// eighth are ignored.
            /// </summary>
            internal DateTime ParseDate(string value)
            {
                string year = value.Substring(0, 4);
                string month = value.Substring(4, 2);
                string day = value.Substring(6, 2);
                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }

            /// <summary>
            /// Writes every field as a name and value pair in a fixed order, encodes the text as
            /// UTF-16, encrypts it in CBC mode with the given key and IV, and returns the Base64
            /// result. LoadEncrypted with the same key and IV reverses this.
            /// </summary>
            internal string Serialize(byte[] key, byte[] iv)
            {
                // Clearing the buffer first lets the first AppendField call write its name with no
                // leading separator.
                serialBuffer = "";
                AppendField(LicenseChecker.RegistryKeys.UsageCountKey);
                AppendValue(UsageCount);
                AppendField(LicenseChecker.RegistryKeys.UsageLimitKey);
                AppendValue(UsageLimit);
                AppendField(LicenseChecker.RegistryKeys.GraceDaysKey);
                AppendValue(GraceDays);
                AppendField(LicenseChecker.RegistryKeys.EditionKey);
                AppendValue(Edition);
                AppendField(LicenseChecker.RegistryKeys.SerialKey);
                AppendValue(Serial);
                AppendField(LicenseChecker.RegistryKeys.IssueDateKey);
                AppendValue(IssueDate);
                AppendField(LicenseChecker.RegistryKeys.ValidUntilKey);
                AppendValue(ValidUntilDate);
                AppendField(LicenseChecker.RegistryKeys.ReferenceDateKey);
                AppendValue(ReferenceDate);
                AppendField(LicenseChecker.RegistryKeys.IsActivatedKey);
                AppendValue(IsActivated);
                AppendField(LicenseChecker.RegistryKeys.OwnerNameKey);
                AppendValue(OwnerName);
                AppendField(LicenseChecker.RegistryKeys.CompanyNameKey);
                AppendValue(CompanyName);
                AppendField(LicenseChecker.RegistryKeys.ContactEmailKey);
                AppendValue(ContactEmail);
                byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(serialBuffer);
                SymmetricAlgorithm algorithm = StringTable.StringLookup.CreateAlgorithm();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform encryptor = algorithm.CreateEncryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write);
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                cryptoStream.FlushFinalBlock();
                byte[] cipherBytes = output.ToArray();
                output.Close();
                cryptoStream.Close();
                // The buffer is reused to keep the Base64 result, so the plain text no longer
                // remains in the field.
                serialBuffer = Convert.ToBase64String(cipherBytes);
                return serialBuffer;
            }

            /// <summary>
            /// A separator goes in only when the buffer already holds text, so the serialized
            /// string never starts with a separator.
            /// </summary>
            internal void AppendField(string name)
            {
                if (serialBuffer.Length > 0)
                {
                    serialBuffer += StringTable.StringLookup.GetString( 3986 );
                }
                serialBuffer += name;
            }

            /// <summary>
            /// Always writes a separator first, because a value always follows its name. It then
            /// picks the format from the runtime type of the boxed value. int and ulong need
            /// separate branches because a boxed ulong does not match "is int", so Serial is
            /// handled by its own branch.
            /// </summary>
            internal void AppendValue(object value)
            {
                serialBuffer += StringTable.StringLookup.GetString( 3986 );
                if (value is int)
                {
                    serialBuffer += ((int)value).ToString();
                }
                else
                    if (value is DateTime)
                    {
                        // Year, month and day are formatted with table format strings and joined
                        // with nothing between them. ParseDate reads them back at fixed offsets,
                        // so a round trip needs four characters for the year and two each for the
                        // month and day.
                        serialBuffer += ((DateTime)value).Year.ToString(StringTable.StringLookup.GetString( 3992 )) + ((DateTime)value).Month.ToString(StringTable.StringLookup.GetString( 4000 )) + ((DateTime)value).Day.ToString(StringTable.StringLookup.GetString( 4000 ));
                    }
                    else
                        if (value is ulong)
                        {
                            serialBuffer += ((ulong)value).ToString();
                        }
                        else
                            if (value is string)
                            {
                                serialBuffer += value.ToString();
                            }
                            else
                                if (value is bool)
                                {
                                    if ((bool)value)
                                    {
                                        // Table entry 290 is also the text ParseBool treats as
                                        // true. Table entry 4008 is written for false and reads
                                        // back as false.
                                        serialBuffer += StringTable.StringLookup.GetString( 290 );
                                    }
                                    else
                                    {
                                        serialBuffer += StringTable.StringLookup.GetString( 4008 );
                                    }
                                }
                                else
                                {
                                    // Reached for any type the branches above do not handle,
                                    // including null, so a Serialize call fails instead of writing
                                    // a value that cannot be read back.
                                    throw new Exception(StringTable.StringLookup.GetString( 4014 ));
                                }
            }
        }

        internal partial class LicenseSettings
        {
            internal string ProductCode = "";
            /// <summary>
            /// An untyped list, so the code does not fix what kind of items it holds.
            /// </summary>
            internal ArrayList ValidationErrors = new ArrayList();
            internal bool AllowOffline = true;
            internal bool AllowTrial = true;
            internal bool RequireSignature;
            internal bool CheckClockRollback;
            internal bool AllowExtension;
            internal string SupportEmail = "";
            internal string SupportUrl = "";
            internal bool ShowDialog;
            internal bool EnableLogging;
            internal bool AllowExport = true;
            internal bool AllowPrint;
            internal bool AllowEdit;
            internal bool AllowNetwork = true;
            internal bool AllowPlugins;
            internal bool AllowUpdates;
            internal bool AllowCloud;
            internal string LicenseNote = "";
            internal bool ShowWatermark = true;
            internal bool AllowSave;
            internal bool AllowSharing;
            internal string BrandName = StringTable.StringLookup.GetString( 4050 );
            internal bool AllowRemote;
            internal int WarningDays = 28;
            /// <summary>
            /// Reading KeyName14 here runs the RegistryKeys static constructor if it has not
            /// already run.
            /// </summary>
            internal string DefaultKeyName = LicenseChecker.RegistryKeys.KeyName14;
            internal int MaxRetries = 5;
            internal int MaxDevices;
            internal bool AllowTransfer;
            internal bool AllowDowngrade;
            internal int OfflineDays = 31;
            internal bool AllowBackup;
            /// <summary>
            /// Computed when each instance is created: one day after the current local time,
            /// keeping the time of day.
            /// </summary>
            internal DateTime NextCheckDate = System.DateTime.Now.AddDays(1);
            internal bool AllowRoaming;
            internal int CheckInterval = 20;
            internal bool AllowDebug;
            internal int RetryDelay = 10;
            internal bool AllowHardwareChange;
            internal int TimeoutSeconds = 60;
            internal bool AllowCopy;
            internal int LicenseCount = 1;
            internal bool AllowReinstall;
            internal bool AllowFloating = true;
            internal bool AllowVirtual = true;
            internal bool AllowRemoteDesktop = true;
            internal bool AllowImport = true;
            internal bool AllowSync = true;
            internal bool AllowArchive = true;
            internal bool AllowScripting = true;
            internal bool AllowAddons = true;
            internal bool AllowReporting = true;
            internal bool AllowApi = true;
            internal bool AllowLocalization = true;
            internal bool AllowThemes = true;
            internal bool AllowTelemetry;
            internal bool AllowMacros = true;
            internal bool AllowTemplates = true;
            internal bool AllowCustomize = true;
            internal string MessageTitle = StringTable.StringLookup.GetString( 4068 );
            internal string MessageBody = StringTable.StringLookup.GetString( 4380 );
            internal string PurchaseUrl = StringTable.StringLookup.GetString( 4602 );
            internal string RenewalText = StringTable.StringLookup.GetString( 5030 );
            internal string ExpiredText = StringTable.StringLookup.GetString( 5300 );
            internal string TrialText = StringTable.StringLookup.GetString( 5474 );
            internal string ActivationText = StringTable.StringLookup.GetString( 5808 );
            internal string DeactivationText = StringTable.StringLookup.GetString( 5862 );
            internal string ErrorText = StringTable.StringLookup.GetString( 6024 );
            internal string HelpText = StringTable.StringLookup.GetString( 6216 );
            internal string ContactText = StringTable.StringLookup.GetString( 6402 );
            internal bool ShowBanner = true;
            internal int RefreshDays = 90;
            internal string PendingRequest = "";
            internal string ServerUrl = StringTable.StringLookup.GetString( 6512 );
            internal Hashtable ExtraSettings = new Hashtable();
            /// <summary>
            /// Static, so every settings instance shares one value. It stays null until something
            /// assigns it.
            /// </summary>
            internal static LicenseState CurrentLicense;

            /// <summary>
            /// The expected layout is a 4-byte little-endian length, that many signature bytes,
            /// then the payload in all remaining bytes. For a 360-byte blob whose first Int32 is
            /// 256, the signature is bytes 4 to 259 and the payload is 360 − 4 − 256 = 100 bytes.
            /// The result comes from VerifyData, using a public key loaded from table entry 302
            /// with size 2048.
            /// </summary>
            internal bool VerifySignature(byte[] data)
            {
                try
                {
                    MemoryStream stream = new MemoryStream(data);
                    BinaryReader reader = new BinaryReader(stream);
                    stream.Position = 0;
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    // The payload length comes from the number of signature bytes actually read.
                    // If the stated length is larger than the data, ReadBytes returns fewer bytes
                    // and the payload is empty.
                    byte[] payload = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
                    reader.Close();
                    if (VerifyData(LoadPublicKey(StringTable.StringLookup.GetString( 302 ), 2048), payload, signature))
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    // Any exception returns false. This includes data shorter than four bytes, a
                    // negative length prefix, and any failure in key loading or verification.
                    return false;
                }
            }

            /// <summary>
            /// Reads a field whose length is given by the single byte at offset, so a field can
            /// hold at most 255 bytes. It then moves offset past the length byte and the data, so
            /// successive calls walk through consecutive fields. For buffer [3,a,b,c,2,d,e]
            /// starting at offset 0, the first call returns abc and sets offset to 4. The next call
            /// returns de and sets offset to 7.
            /// </summary>
            static byte[] ReadLengthPrefixed(ref int offset, byte[] buffer)
            {
                byte[] result = new byte[buffer[offset]];
                // If the stated length runs past the end of the buffer, Array.Copy throws. An
                // offset already past the end makes the length read above throw
                // IndexOutOfRangeException.
                Array.Copy(buffer, offset + 1, result, 0, result.Length);
                offset += 1 + result.Length;
                return result;
            }
        }
    }
}
