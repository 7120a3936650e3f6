// Stand-in for the hidden string table used by this copy. It decodes nothing: each id yields a
// stable placeholder made from the id itself ("s" + id). Checks that need the real string fail
// closed.
namespace HardwareFingerprint
{
    using System.Security.Cryptography;

    internal static class StringLookup
    {
        internal static string Get(int id) { return "s" + id.ToString(); }
        internal static byte[] HashData(byte[] data) { using (SHA256 h = SHA256.Create()) { return h.ComputeHash(data ?? new byte[0]); } }
    }
}
