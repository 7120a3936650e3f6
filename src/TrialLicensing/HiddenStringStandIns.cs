// Stand-ins for the hidden string tables used by the licensing copies in TrialLicensing,
// Licensing, HardwareFingerprint and AlGIp50UdHDsi8ii3t. They decode nothing: each id yields a
// stable placeholder made from the id itself ("s" + id). Checks that need the real string fail
// closed.
namespace StringTable
{
    using System.Security.Cryptography;

    internal static class StringLookup
    {
        internal static string GetString(int id) { return "s" + id.ToString(); }
        internal static SymmetricAlgorithm CreateAlgorithm() { return Aes.Create(); }
        internal static byte[] ComputeHash(byte[] data) { using (SHA256 h = SHA256.Create()) { return h.ComputeHash(data ?? new byte[0]); } }
    }
}

namespace A6yJVNZuoAn9NC1LAS
{
    using System.Security.Cryptography;

    internal static class S7EI44sMaZQ92MiG6X
    {
        internal static string Bb3jwS8CZ(int id) { return "s" + id.ToString(); }
        internal static byte[] RZbGNHXuK(byte[] data) { using (SHA256 h = SHA256.Create()) { return h.ComputeHash(data ?? new byte[0]); } }
        internal static SymmetricAlgorithm coJxnYf0j() { return Aes.Create(); }
    }

    internal static class StringLookup
    {
        internal static string Bb3jwS8CZ(int id) { return "s" + id.ToString(); }
    }
}
