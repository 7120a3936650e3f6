using System;

using Microsoft.Win32;

using System.Security.AccessControl;

namespace Ixvovia.Registry
{
    /// <summary>
    /// Reads and writes values under one key in the current user's registry hive.
    /// </summary>
    public class RegistryEntry
    {
        private RegistryKey key;
        private RegistrySecurity rs;
        public RegistryEntry()
        {
            //Create RegistrySecurity to administers access control lists (ACL) entries for the registry key. 
            rs = new RegistrySecurity();

            //Concatenate the domain and user name. 
            String account = Environment.UserDomainName + @"\" + Environment.UserName;

            // The ACL grants the current domain user read, write, subkey and delete rights on keys
            // made by Create.
            rs.AddAccessRule(new RegistryAccessRule(account,
                                                    RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.Delete | RegistryRights.ReadPermissions,
                                                    InheritanceFlags.None,
                                                    PropagationFlags.None,
                                                    AccessControlType.Allow));
        }

        public Boolean Create(string keyPath)
        {
            // The created key is kept in a local variable, not the field, so Open must still be
            // called before reading or writing, and the return value is always true.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, rs); 
            return true;
        }

        public Boolean Open(string keyPath, bool isWritable)
        {
            // Returns false when the key does not exist; the key stays read-only unless isWritable
            // is true.
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath, isWritable);
            if (key != null)
            {
                return true;
            }
            return false;
        }

        public void Close()
        {
            if (key != null)
            {
                key.Close();
            }
        }

        /// <summary>
        /// Returns defaultValue when the key is not open or the value name is absent; otherwise
        /// returns the stored object as is.
        /// </summary>
        public object GetValue(string name, string defaultValue)
        {
            object value = -1;
            if (key != null)
            {
                value = key.GetValue(name);
                if (value != null)
                {
                    return value;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns false without writing if no key is open; writing to a key opened read-only
        /// throws.
        /// </summary>
        public Boolean SetValue(string name, object value)
        {
            if (key != null)
            {
                key.SetValue(name, value);
                return true;
            }
            return false;
        }

        public Boolean IsOpen
        {
            get
            {
                if (key == null)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
