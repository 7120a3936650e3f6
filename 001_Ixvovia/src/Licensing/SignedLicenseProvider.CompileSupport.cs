namespace Licensing
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Only what this copy of the provider needs to compile. The add-in uses
    /// Licensing.LicenseStateStore; this copy refuses every licence request.
    /// </summary>
    internal partial class SignedLicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions) { throw new LicenseException(type, instance); }
            return null;
        }
    }
}
