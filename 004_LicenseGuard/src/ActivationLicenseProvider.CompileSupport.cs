namespace LicenseGuard
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Only what this copy of the provider needs to compile. The add-in uses
    /// Licensing.LicenseStateStore; this copy refuses every licence request.
    /// </summary>
    internal partial class ActivationLicenseProvider
    {
        public override License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions) { throw new LicenseException(type, instance); }
            return null;
        }

        internal enum Sign { None = 0 }

        internal delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);

        internal static class LicenseTypes
        {
            internal enum LicenseStatus { None = 0 }
        }
    }
}
