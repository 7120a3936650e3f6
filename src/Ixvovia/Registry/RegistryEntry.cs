using System;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Ixvovia.Registry
{
    public class RegistryEntry
    {
        private RegistryKey key;
        private RegistrySecurity rs;

        /// <summary>
        /// Class used to manage registry entries within Ixvovia / Dorlario.
        /// This class does not allow to delete (at all) any registry key.
        /// It only provides simple access to create / open / get value / set value / close entries.
        /// To this day, the Ixvovia registry only manages user-registry. It could be extended in the future if needed.
        /// </summary>
        public RegistryEntry()
        {
            // This security descriptor is applied only when Create makes a new key; keys that
            // already exist keep their current ACL.
            rs = new RegistrySecurity();
            string username = Environment.UserDomainName + @"\" + Environment.UserName;
            // Mono cannot map account names; the key then keeps the default access.
            try {
            rs.AddAccessRule(new RegistryAccessRule(username, RegistryRights.QueryValues | 
                RegistryRights.SetValue | 
                RegistryRights.CreateSubKey | 
                RegistryRights.EnumerateSubKeys | 
                RegistryRights.Notify | 
                RegistryRights.Delete |
                RegistryRights.ReadPermissions,
                InheritanceFlags.None,
                PropagationFlags.None,
                AccessControlType.Allow));
            }
            catch (System.Security.Principal.IdentityNotMappedException) { }
        }

        /// <summary>
        /// Create the given user path.
        /// If already exists, it does not apply any change.
        /// </summary>
        /// <param name="keyPath">The key path to create under HKEY_CURRENT_USER</param>
        public bool Create(string keyPath)
        {
            // The returned key is closed here; callers must call Open afterwards to read or write
            // values. The method reports true unconditionally, even though CreateSubKey can throw.
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, rs).Close();
            return true;
        }

        /// <summary>
        /// Open a new registry entry, allowing to read/write the given key
        /// </summary>
        /// <param name="keyPath">The key path to open under HKEY_CURRENT_USER</param>
        /// <param name="isWritable">True if the key must have write rights, false to simply read the key</param>
        public bool Open(string keyPath, bool isWritable)
        {
            // Any key already held is closed first.
            Close();
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath, isWritable);
            return (key != null) ? true : false;
        }

        /// <summary>
        /// Close the current registry entry.
        /// Had no effect if had been previously closed.
        /// </summary>
        public void Close()
        {
            // The field is cleared, so IsOpen is false and later writes return false.
            if (key != null)
            {
                key.Close();
                key = null;
            }
        }

        /// <summary>
        /// Read the given value from registry
        /// </summary>
        /// <param name="name">The name of the entry</param>
        /// <param name="defaultValue">The default value to use if the entry has never been initialized</param>
        public object GetValue(string name, string defaultValue)
        {
            // The initial -1 is never returned; a missing key or missing name yields defaultValue.
            object value = -1;
            if (key != null)
            {
                value = key.GetValue(name);
                if (value != null)
                    return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Set the given value into registry system
        /// </summary>
        /// <param name="name">The key name</param>
        /// <param name="value">The new value to write into the registry</param>
        public bool SetValue(string name, object value)
        {
            // Without a successful writable Open, nothing is written and false is returned.
            if (key != null)
            {
                key.SetValue(name, value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Is the registry already opened ?
        /// </summary>
        public bool IsOpen
        {
            get { return (key == null) ? false : true; }
        }
    };
}
