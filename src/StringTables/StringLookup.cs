namespace StringTables
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;

    /// <summary>
    /// Stand-in for the hidden string table. It decodes nothing: every id gives a stable
    /// placeholder made from the id itself ("s" + id). Checks that need the real string
    /// therefore fail closed.
    /// </summary>
    internal static class StringLookup
    {
        internal static string Get(int id)
        {
            return "s" + id.ToString();
        }

        internal static string GetAssemblyLocation(Assembly assembly)
        {
            try { return assembly.Location ?? ""; } catch { return ""; }
        }

        /// <summary>Identity copy: no hidden transform is reproduced.</summary>
        internal static byte[] Transform(byte[] data)
        {
            return data == null ? new byte[0] : (byte[])data.Clone();
        }

        internal static SymmetricAlgorithm CreateAlgorithm()
        {
            return Aes.Create();
        }
    }
}
