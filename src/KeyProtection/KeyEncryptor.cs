/*
 * Encrypts a byte array with a cipher keyed by a caller-supplied string, using LicenseStateStore's
 * nested KeyedCipher type.
 */
using Licensing;
using System.Reflection;

namespace KeyProtection
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    internal class KeyEncryptor
    {
        public static byte[] EncryptWithKey(string key, byte[] data)
        {
            return new LicenseStateStore.KeyedCipher(key).Encrypt(data);
        }
    }
}
