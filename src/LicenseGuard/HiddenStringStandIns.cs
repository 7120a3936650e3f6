// Stand-ins for the hidden string tables used by this copy. They decode nothing: each id yields
// a stable placeholder made from the id itself ("s" + id). Checks that need the real string fail
// closed.
namespace CryptoHelper
{
    using System.Security.Cryptography;

    internal static class StringDecoder
    {
        internal static string GetString(int id) { return "s" + id.ToString(); }
        internal static string Decode(int id) { return "s" + id.ToString(); }
        internal static SymmetricAlgorithm CreateCipher() { return Aes.Create(); }
        internal static byte[] ComputeHash(byte[] data) { using (SHA256 h = SHA256.Create()) { return h.ComputeHash(data ?? new byte[0]); } }
    }
}

namespace StringResources
{
    using System.Security.Cryptography;

    internal static class StringLookup
    {
        internal static string Get(int id) { return "s" + id.ToString(); }
        internal static SymmetricAlgorithm CreateCipher() { return Aes.Create(); }
    }
}
