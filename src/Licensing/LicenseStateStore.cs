/*
 * Loads and saves an encrypted license record in several places: current-user registry keys, a
 * file beside a given type's assembly, and a file under the common application data folder. Each
 * loader decrypts one copy with EncryptionKey and EncryptionIV and merges it into the caller's ref
 * record, taking the copy if the record is null or the copy's Revision is strictly higher, so
 * after calling several loaders the caller holds the highest revision found. SaveState writes the
 * same encrypted string to all these places. Every read or write of a location is in its own try
 * with an empty catch, so one failing location does not stop the others.
 */
using System.Management;
using System.Security.Cryptography;
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.IO;
using System.Text;
using System.Reflection;
namespace Licensing
{
    internal partial class LicenseStateStore : LicenseProvider
    {
        internal static void LoadFromRegistry(ref LicenseStateStore.LicenseData d, string e, string t)
        {
            try
            {
                string x = StoragePaths.PrimaryRegistryPath;
                string @as = StoragePaths.SecondaryRegistryPath;
                // The key path is the base path followed by the key name t and a table suffix;
                // when e is null, the primary path is tried first and the secondary only if the
                // primary key is missing, while a non-null e replaces both.
                string by = t + StringTables.StringLookup.Get(230);
                Microsoft.Win32.RegistryKey @do = null;
                @do = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey fb = null;
                if (e == null)
                {
                    fb = @do.OpenSubKey(x + by, false);
                    if (fb == null) { fb = @do.OpenSubKey(@as + by, false); }
                }
                else { fb = @do.OpenSubKey(e + by, false); }
                if (fb != null)
                {
                    LicenseStateStore.LicenseData fc = new LicenseStateStore.LicenseData();
                    fc.LoadEncrypted((string)fb.GetValue(StringTables.StringLookup.Get(290)), EncryptionKey, EncryptionIV);
                    if (d == null) { d = fc; }
                    // Ties keep the existing record: with d at Revision 3, a copy at Revision 5
                    // replaces it, but a copy at Revision 3 does not.
                    if (fc.Revision > d.Revision) { d = fc; }
                }
            }
            catch { }
        }
        internal static void LoadFromAssemblyFolder(ref LicenseStateStore.LicenseData d, Type e, string t)
        {
            try
            {
                string x = DefaultKeyName;
                // A non-empty t overrides DefaultKeyName as the file name looked up in the
                // assembly's folder.
                if (t != null && t.Length > 0) { x = t; }
                if (StringTables.StringLookup.GetAssemblyLocation(e.Assembly).ToString().Length > 0 && System.IO.File.Exists(StringTables.StringLookup.GetAssemblyLocation(e.Assembly).ToString()))
                {
                    LicenseStateStore.LicenseData @as = new LicenseStateStore.LicenseData();
                    string by = ReadFolderFile(Path.GetDirectoryName(StringTables.StringLookup.GetAssemblyLocation(e.Assembly).ToString()), x);
                    // A null or empty result from ReadFolderFile means there is no copy, and d is
                    // left unchanged.
                    if (by != null && by.Length > 0)
                    {
                        @as.LoadEncrypted(by, EncryptionKey, EncryptionIV);
                        if (d == null) { d = @as; }
                        if (@as.Revision > d.Revision) { d = @as; }
                    }
                }
            }
            catch { }
        }
        internal static void LoadFromCommonFolders(ref LicenseStateStore.LicenseData d, string e, bool t)
        {
            LoadFromCommonFolder(ref d, e, DefaultKeyName);
            if (t)
            {
                LoadFromCommonFolder(ref d, e, AlternateKeyName);
            }
        }
        internal static void LoadFromCommonFolder(ref LicenseStateStore.LicenseData d, string e, string t)
        {
            try
            {
                string x = StoragePaths.CommonDataFolder;
                if (e != null) { x = e; }
                // The path is plain string concatenation, so the folder value (the default or e)
                // must supply its own separators around the file name t.
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + x + t))
                {
                    LicenseStateStore.LicenseData @as = new LicenseStateStore.LicenseData();
                    // The file bytes are decoded as UTF-16, which matches the encoding SaveState
                    // uses when writing this file.
                    @as.LoadEncrypted(System.Text.Encoding.Unicode.GetString(ReadAllFileBytes(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + x + t)), EncryptionKey, EncryptionIV);
                    if (d == null) { d = @as; }
                    if (@as.Revision > d.Revision) { d = @as; }
                }
            }
            catch { }
        }
        /// <summary>
        /// x names the key and files (DefaultKeyName when empty), e locates the assembly folder,
        /// and t also writes a copy under AlternateKeyName in the registry.
        /// </summary>
        internal static void SaveState(ref LicenseStateStore.LicenseData d, Type e, bool t, string x)
        {
            string @as = DefaultKeyName;
            if (x != null && x.Length > 0) { @as = x; }
            if (t)
            {
                try
                {
                    string by = StoragePaths.PrimaryRegistryPath;
                    string @do = AlternateKeyName + StringTables.StringLookup.Get(230);
                    Microsoft.Win32.RegistryKey fb = Microsoft.Win32.Registry.CurrentUser;
                    Microsoft.Win32.RegistryKey fc = fb.OpenSubKey(by + @do, false);
                    // The read-only open only tests whether the key exists; the writable reopen
                    // below then covers both an existing key and one just created.
                    if (fc == null) { fb = Microsoft.Win32.Registry.CurrentUser; fc = fb.CreateSubKey(by + @do); }
                    fb = Microsoft.Win32.Registry.CurrentUser; fc = fb.OpenSubKey(by + @do, true);
                    if (fc != null)
                    {
                        string fd = d.SaveEncrypted(EncryptionKey, EncryptionIV);
                        fc.SetValue(StringTables.StringLookup.Get(290), (object)fd);
                        fc.Close();
                    }
                }
                catch { }
            }
            try
            {
                // Saving uses only the primary registry path, while LoadFromRegistry can also fall
                // back to the secondary path.
                string fe = StoragePaths.PrimaryRegistryPath;
                string ff = @as + StringTables.StringLookup.Get(230);
                Microsoft.Win32.RegistryKey fg = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey fh = fg.OpenSubKey(fe + ff, false);
                if (fh == null) { fg = Microsoft.Win32.Registry.CurrentUser; fh = fg.CreateSubKey(fe + ff); }
                fg = Microsoft.Win32.Registry.CurrentUser; fh = fg.OpenSubKey(fe + ff, true);
                if (fh != null)
                {
                    string fi = d.SaveEncrypted(EncryptionKey, EncryptionIV);
                    fh.SetValue(StringTables.StringLookup.Get(290), (object)fi);
                    fh.Close();
                }
            }
            catch { }
            try
            {
                if (StringTables.StringLookup.GetAssemblyLocation(e.Assembly).ToString().Length > 0 && File.Exists(StringTables.StringLookup.GetAssemblyLocation(e.Assembly).ToString()))
                {
                    // Written under the same name that LoadFromAssemblyFolder reads when it is
                    // given the same x.
                    WriteFolderFile(Path.GetDirectoryName(StringTables.StringLookup.GetAssemblyLocation(e.Assembly).ToString()), @as, d.SaveEncrypted(EncryptionKey, EncryptionIV));
                }
            }
            catch { }
            try
            {
                // FileMode.Create truncates any existing file, and this always uses
                // StoragePaths.CommonDataFolder, never a custom folder as the loader allows.
                FileStream fj = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + StoragePaths.CommonDataFolder + @as, FileMode.Create, FileAccess.ReadWrite);
                byte[] fk = System.Text.Encoding.Unicode.GetBytes(d.SaveEncrypted(EncryptionKey, EncryptionIV));
                fj.Write(fk, 0, fk.Length);
                fj.Close();
            }
            catch { }
        }
    }
}
