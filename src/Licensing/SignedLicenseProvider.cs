/*
 * Checks a license byte array. On first use it decrypts an embedded manifest resource in CBC mode
 * and fills the cached Hp4CnG0sxx with values read in turn by kxY4L6P8dB. It then splits the input
 * into a length-prefixed signature and the remaining payload, and returns what EFBhI7uQ8k reports
 * for them.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Licensing
{
	internal partial class SignedLicenseProvider : LicenseProvider
	{
		internal partial class LicenseSignatureValidator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsValidLicense(byte[] d)
			{
				// The outer catch turns any failure after setup, such as a truncated or malformed
				// input, into false.
				try
				{
					// Setup errors are swallowed, so a failed load can leave Hp4CnG0sxx null or
					// partly filled while validation still runs.
					try
					{
						// Loading runs only while Hp4CnG0sxx is null, so later calls reuse the
						// already-built object.
						if (Hp4CnG0sxx == null)
						{
							BinaryReader binaryReader = new BinaryReader(typeof(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X).Assembly.GetManifestResourceStream(A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.Bb3jwS8CZ(6534)));
							binaryReader.BaseStream.Position = 0L;
							byte[] buffer = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
							byte[] rgbKey = new byte[32];
							byte[] rgbIV = new byte[16];
							SymmetricAlgorithm symmetricAlgorithm = A6yJVNZuoAn9NC1LAS.S7EI44sMaZQ92MiG6X.coJxnYf0j();
							symmetricAlgorithm.Mode = CipherMode.CBC;
							ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(rgbKey, rgbIV);
							MemoryStream memoryStream = new MemoryStream();
							CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
							cryptoStream.Write(buffer, 0, buffer.Length);
							cryptoStream.FlushFinalBlock();
							byte[] array = memoryStream.ToArray();
							memoryStream.Close();
							cryptoStream.Close();
							binaryReader.Close();
							Hp4CnG0sxx = new Rcm6Swy8pBkRLpKVMs(1024);
							int s = 0;
							// s is a shared read offset: each kxY4L6P8dB call reads from array at
							// s and advances it, so these assignments depend on this order.
							Hp4CnG0sxx.cuMfmeKoC4 = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
							Hp4CnG0sxx.xT8fkBsfNq = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
							// The six further values are read only when at least two decrypted
							// bytes remain after the first two.
							if (s < array.Length - 1)
							{
								Hp4CnG0sxx.PqDfIduAvk = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
								Hp4CnG0sxx.HkIfUaRtdJ = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
								Hp4CnG0sxx.zmxfEkAuRM = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
								Hp4CnG0sxx.PiifYH9hMk = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
								Hp4CnG0sxx.Io2f5bHGyt = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
								Hp4CnG0sxx.QQUfbYVa1b = new t9Lg20V0qsYOW4QOyM(kxY4L6P8dB(ref s, array));
							}
						}
					}
					catch
					{
					}
					// The null check comes after setup, so the cache is built even for a null
					// input.
					if (d == null)
					{
						return false;
					}
					MemoryStream licenseStream = new MemoryStream(d);
					BinaryReader binaryReader2 = new BinaryReader(licenseStream);
					licenseStream.Position = 0L;
					// The layout is a little-endian Int32 length N, then N signature bytes, then
					// the payload. For example, 100 bytes with N = 64 leaves 100 - 4 - 64 = 32
					// payload bytes.
					byte[] signature = binaryReader2.ReadBytes(binaryReader2.ReadInt32());
					byte[] payload = binaryReader2.ReadBytes((int)(licenseStream.Length - 4L - signature.Length));
					binaryReader2.Close();
					if (EFBhI7uQ8k(Hp4CnG0sxx, payload, signature))
					{
						return true;
					}
					return false;
				}
				catch
				{
					return false;
				}
			}
		}
	}
}
