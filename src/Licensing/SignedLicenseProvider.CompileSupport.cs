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

        internal partial class LicenseSignatureValidator
        {
            /// <summary>The public key, read once from the key resource.</summary>
            internal static Rcm6Swy8pBkRLpKVMs Hp4CnG0sxx;

            /// <summary>Reads a field of one length byte and that many bytes, and moves the cursor past it.</summary>
            internal static byte[] kxY4L6P8dB(ref int offset, byte[] buffer)
            {
                byte[] result = new byte[buffer[offset]];
                Array.Copy(buffer, offset + 1, result, 0, result.Length);
                offset += 1 + result.Length;
                return result;
            }

            /// <summary>Checks the signature of the payload with the key; no key means no licence.</summary>
            internal static bool EFBhI7uQ8k(Rcm6Swy8pBkRLpKVMs key, byte[] payload, byte[] signature)
            {
                return key != null && key.VerifyData(payload, signature);
            }
        }

        /// <summary>This copy's name for the RSA key that TrialLicensing holds.</summary>
        internal class Rcm6Swy8pBkRLpKVMs : TrialLicensing.LicenseChecker.LicenseState
        {
            public Rcm6Swy8pBkRLpKVMs(int bits) : base(bits) { }

            internal t9Lg20V0qsYOW4QOyM cuMfmeKoC4 { set { Modulus = value; } }
            internal t9Lg20V0qsYOW4QOyM xT8fkBsfNq { set { Exponent = value; } }
            internal t9Lg20V0qsYOW4QOyM PqDfIduAvk { set { PrimeP = value; } }
            internal t9Lg20V0qsYOW4QOyM HkIfUaRtdJ { set { PrimeQ = value; } }
            internal t9Lg20V0qsYOW4QOyM zmxfEkAuRM { set { PrimeExponentP = value; } }
            internal t9Lg20V0qsYOW4QOyM PiifYH9hMk { set { PrimeExponentQ = value; } }
            internal t9Lg20V0qsYOW4QOyM Io2f5bHGyt { set { InverseQ = value; } }
            internal t9Lg20V0qsYOW4QOyM QQUfbYVa1b { set { PrivateExponent = value; } }
        }

        /// <summary>This copy's name for the big number that TrialLicensing holds.</summary>
        internal class t9Lg20V0qsYOW4QOyM : TrialLicensing.LicenseChecker.BigNumber
        {
            public t9Lg20V0qsYOW4QOyM(byte[] data) : base(data) { }
        }
    }
}
