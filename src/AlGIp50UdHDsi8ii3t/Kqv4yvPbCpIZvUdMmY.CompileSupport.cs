namespace AlGIp50UdHDsi8ii3t
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Only what this copy of the provider needs to compile: its core check is the one
    /// Licensing.LicenseStateStore holds, which the add-in uses.
    /// </summary>
    internal partial class Kqv4yvPbCpIZvUdMmY
    {
        internal License Havh9yoTYy(LicenseContext context, Type type, object instance, bool allowExceptions,
            bool register, bool messageOnly, bool queryKey, string options, string filename, byte[] data,
            bool checkDataOnly, bool extractOnly, bool flag13)
        {
            return new Licensing.LicenseStateStore().Validate(context, type, instance, allowExceptions, register, messageOnly,
                queryKey, options, filename, data, checkDataOnly, extractOnly, flag13);
        }

        private class GtKIZHFaYVeWftAaj8 : License
        {
            private string key;

            public GtKIZHFaYVeWftAaj8(object provider, string licenseKey)
            {
                key = licenseKey;
            }

            public override string LicenseKey
            {
                get { return key; }
            }

            public override void Dispose()
            {
            }
        }
    }
}

namespace amCAsrKWgTw5HfW37s
{
    /// <summary>The licence host under this copy's names; it hands on to LicenseCore.LicenseHost.</summary>
    internal static class v58M1GTJrIO3XbW9Mu
    {
        internal static bool KCSm8DtXQZ;

        internal static void fHdmkstVIm()
        {
            LicenseCore.LicenseHost.RunStartupChecks();
        }
    }
}
