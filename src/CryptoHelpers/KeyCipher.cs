/*
 * Runs raw license bytes through a LicenseStateStore validation pass while holding its shared
 * lock. The pass either gives a yes/no answer or leaves output bytes in the static CipherResult
 * field. The class also wraps a CBC symmetric cipher keyed with the store's shared key and IV, and
 * encodes a looked-up string through the lookup table's Transform.
 */
namespace CryptoHelpers
{
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	using LicenseChecks;
	using Licensing;
	using System.Reflection;

	[Obfuscation(Exclude=true, ApplyToMembers=true, StripAfterObfuscation=true)]
	internal class KeyCipher
	{
		/// <summary>
		/// ExtractData resets this to empty before its pass and returns whatever it holds
		/// afterward, so it reads empty if the pass writes nothing.
		/// </summary>
		internal static byte[] CipherResult = new byte[0];

		public static bool CheckLicenseData(byte[] data)
		{
			lock (LicenseStateStore.SyncRoot)
			{
				// Only a non-null result counts as valid; the last two flags are swapped relative
				// to ExtractData's call, which selects a different mode of the same pass.
				if (new LicenseStateStore().Validate(null, typeof(LicenseValidator), null, true, false, false, false, "", "", data, false, true, false) != null)
				{
					return true;
				}
				return false;
			}
		}

		public static byte[] ExtractData(byte[] data)
		{
			CipherResult = new byte[0];
			lock (LicenseStateStore.SyncRoot)
			{
				new LicenseStateStore().Validate(null, typeof(LicenseValidator), null, true, false, false, false, "", "", data, false, false, true);
			}
			return CipherResult;
		}

		public static byte[] EncryptAes(byte[] data)
		{
			byte[] array = data;
			byte[] array2 = array;
			SymmetricAlgorithm symmetricAlgorithm = StringTables.StringLookup.CreateAlgorithm();
			symmetricAlgorithm.Mode = CipherMode.CBC;
			ICryptoTransform transform = symmetricAlgorithm.CreateEncryptor(LicenseStateStore.EncryptionKey, LicenseStateStore.EncryptionIV);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(array2, 0, array2.Length);
			// FlushFinalBlock writes out the last block; without it the tail of the input would be
			// missing from the output.
			cryptoStream.FlushFinalBlock();
			array = memoryStream.ToArray();
			memoryStream.Close();
			return array;
		}

		public static byte[] DecryptAes(byte[] data)
		{
			// Any failure, such as bad padding from wrong input or key, returns null instead of
			// throwing, so callers must check for null.
			try
			{
				byte[] array = data;
				SymmetricAlgorithm symmetricAlgorithm = StringTables.StringLookup.CreateAlgorithm();
				symmetricAlgorithm.Mode = CipherMode.CBC;
				ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(LicenseStateStore.EncryptionKey, LicenseStateStore.EncryptionIV);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
				cryptoStream.Write(array, 0, array.Length);
				cryptoStream.FlushFinalBlock();
				byte[] result = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				return result;
			}
			catch
			{
				return null;
			}
		}

		public static byte[] GetEncodedKey()
		{
			// Transforms the UTF-16 bytes of string entry 314, the same entry
			// LicenseHost.SaveLicense uses to build the store name.
			return StringTables.StringLookup.Transform(GetUnicodeBytes());
		}

		internal static byte[] GetUnicodeBytes()
		{
			return Encoding.Unicode.GetBytes(StringTables.StringLookup.Get(314));
		}
	}
}
