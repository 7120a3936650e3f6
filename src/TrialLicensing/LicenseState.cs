/*
 * Implements the trial licence machinery. An RSA key class loads its numbers from XML or
 * RSAParameters, does raw modular exponentiation, and accepts a signature only if the decoded
 * block is 00 01, a run of FF, 00, an 18-byte prefix and a 16-byte hash. Two timer callbacks, one
 * counting usage ticks and one counting elapsed days, save the licence record and end the trial
 * when it runs out. They share a SyncRoot lock and an execution Counter whose ExpiredCount decides
 * when expiry is enforced. Also here are a minimal License object and the constructors of the
 * big-integer type.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
namespace TrialLicensing {
#pragma warning disable 1591
	internal partial class LicenseChecker : System.ComponentModel.LicenseProvider
	{
		/// <summary>
		/// RSA subclass holding every key number as a BigNumber; PrivateDecrypt uses only
		/// PrivateExponent and Modulus, while the prime and CRT fields are only stored and
		/// exported.
		/// </summary>
		internal class LicenseState : RSA
		{
			private const int BlockTypePrivate = 1;
			
			private const int BlockTypePublic = 2;
			
			/// <summary>
			/// Exact byte length required of every input to PublicEncrypt and PrivateDecrypt, and
			/// the width their outputs are padded to.
			/// </summary>
			internal int KeyByteLength;
			
			/// <summary>
			/// Prefix compared with the 18 bytes after the zero separator in VerifySignatureHash;
			/// 18 plus a 16-byte hash gives the 34 trailing bytes that method requires.
			/// </summary>
			internal static byte[] Md5DigestInfo = new byte[] {0x30, 0x20, 0x30, 0x0C, 0x06, 0x08, 0x2A, 0x86, 0x48, 0x86,
			                                                   0xF7, 0x0D, 0x02, 0x00, 0x05, 0x00, 0x04, 0x10};
			
			internal BigNumber Modulus, Exponent, PrimeP, PrimeQ;
			
			internal BigNumber PrimeExponentP, PrimeExponentQ, InverseQ, PrivateExponent;
			
			/// <summary>
			/// Defaults to 256 bytes, so KeySize reports 2048.
			/// </summary>
			public LicenseState()
			{
				
				KeyByteLength = 256;
			}
			
			/// <summary>
			/// x is in bits and integer division truncates: 1024 gives 128 bytes, 1025 also gives
			/// 128.
			/// </summary>
			public LicenseState(int x)
			{
				
				KeyByteLength = x / 8;
			}
			
			/// <summary>
			/// All numbers are reset to null first, so XML missing an element leaves that field
			/// null rather than stale. Matched elements are base64-decoded into their field.
			/// Closing tags are consumed and end of input returns. Any other node MoveToContent
			/// stops on, such as stray text, throws ArgumentException.
			/// </summary>
			public override void FromXmlString(string xml)
			{
				StringReader stringReader = new StringReader(xml);
				XmlTextReader reader = new XmlTextReader(stringReader);
				// With no resolver, external resources referenced by the XML are not fetched.
				reader.XmlResolver = null;
				Modulus = Exponent = PrimeP = PrimeQ = PrimeExponentP = PrimeExponentQ = InverseQ = PrivateExponent = null;
				while (true)
				{
					switch (reader.MoveToContent())
					{
						case XmlNodeType.None:
							return;

						case XmlNodeType.Element:
							string name = reader.Name;

							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(9016), ref Modulus))
								continue;
							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(9034), ref Exponent))
								continue;
							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(9054), ref PrimeP))
								continue;
							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(9060), ref PrimeQ))
								continue;
							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(9066), ref PrimeExponentP))
								continue;
							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(9074), ref PrimeExponentQ))
								continue;
							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(9082), ref InverseQ))
								continue;
							if (ReadBigNumberElement(reader, name, StringTable.StringLookup.GetString(3930), ref PrivateExponent))
								continue;
							// Unmatched element names store nothing; ReadString moves the reader
							// on past their text.
							reader.ReadString();

							break;

						case XmlNodeType.EndElement:
							
							reader.ReadEndElement();
							break;

						default:
							throw (new ArgumentException());
					}
				}
			}
			
			/// <summary>
			/// Modulus and Exponent must be non-null, because the byte-array BigNumber constructor
			/// reads data.Length; the private parts may be null and then stay null.
			/// </summary>
			public override void ImportParameters(RSAParameters parameters)
			{
				Modulus = new BigNumber(parameters.Modulus);
				Exponent = new BigNumber(parameters.Exponent);
				PrimeP = !object.ReferenceEquals(parameters.P, null) ? new BigNumber(parameters.P) : null;
				PrimeQ = !object.ReferenceEquals(parameters.Q, null) ? new BigNumber(parameters.Q) : null;
				PrimeExponentP = !object.ReferenceEquals(parameters.DP, null) ? new BigNumber(parameters.DP) : null;
				PrimeExponentQ = !object.ReferenceEquals(parameters.DQ, null) ? new BigNumber(parameters.DQ) : null;
				InverseQ = !object.ReferenceEquals(parameters.InverseQ, null) ? new BigNumber(parameters.InverseQ) : null;
				PrivateExponent = !object.ReferenceEquals(parameters.D, null) ? new BigNumber(parameters.D) : null;
			}
			
			/// <summary>
			/// With includePrivateParameters true, every private field must be set, since GetBytes
			/// is called on each of them.
			/// </summary>
			public override RSAParameters ExportParameters(bool includePrivateParameters)
			{
				RSAParameters parameters = new RSAParameters();
				parameters.Modulus = Modulus.GetBytes();
				parameters.Exponent = Exponent.GetBytes();
				
				if (includePrivateParameters)
				{
					parameters.P = PrimeP.GetBytes();
					parameters.Q = PrimeQ.GetBytes();
					parameters.DP = PrimeExponentP.GetBytes();
					parameters.DQ = PrimeExponentQ.GetBytes();
					parameters.InverseQ = InverseQ.GetBytes();
					parameters.D = PrivateExponent.GetBytes();
				}
				
				return parameters;
			}
			
			/// <summary>
			/// Raw public operation with no padding: value^Exponent mod Modulus. The input must be
			/// exactly KeyByteLength bytes and numerically below Modulus. The result is left-padded
			/// to KeyByteLength, so a 3-byte result {01,02,03} with a 4-byte key becomes
			/// {00,01,02,03}.
			/// </summary>
			public byte[] PublicEncrypt(byte[] data)
			{
				if (data.Length != KeyByteLength)
					throw (new System.ArgumentException(StringTable.StringLookup.GetString(9102)));
				
				if (object.ReferenceEquals(Modulus, null))
					throw (new System.ArgumentException(StringTable.StringLookup.GetString(9174)));
				
				BigNumber value = new BigNumber(data);
				
				if (value >= Modulus)
					throw (new System.ArgumentException(StringTable.StringLookup.GetString(9200)));
				
				value = value.ModPow(Exponent, Modulus);
				
				byte[] result = value.GetBytes();
				
				return PadToLength(result, KeyByteLength);
			}
			
			/// <summary>
			/// Raw private operation value^PrivateExponent mod Modulus, with the same length and
			/// range checks and the same padding as PublicEncrypt.
			/// </summary>
			public byte[] PrivateDecrypt(byte[] data)
			{
				if (data.Length != KeyByteLength)
					throw (new System.ArgumentException(StringTable.StringLookup.GetString(9102)));
				
				if (object.ReferenceEquals(PrivateExponent, null))
					throw (new System.ArgumentException(StringTable.StringLookup.GetString(9246)));
				
				BigNumber value = new BigNumber(data);
				
				if (value >= Modulus)
					throw (new System.ArgumentException(StringTable.StringLookup.GetString(9200)));
				
				value = value.ModPow(PrivateExponent, Modulus);
				
				byte[] result = value.GetBytes();
				
				return PadToLength(result, KeyByteLength);
			}
			
			/// <summary>
			/// Recovers the block with the public key, then requires 00 01 followed only by FF
			/// bytes up to a 00 separator. Any other byte ends the scan and the method returns
			/// false. With a 256-byte key the separator must sit at index 221, leaving indexes 222
			/// to 255 (34 bytes) for prefix and hash. Only the first 16 bytes of hashValue are
			/// compared.
			/// </summary>
			public bool VerifySignatureHash(byte[] hashValue, byte[] signature)
			{
				int signatureLength = signature.Length;
				if (signatureLength != KeyByteLength)
					return false;
				
				byte[] block = PublicEncrypt(signature);
				if (block[0] != 0 || block[1] != 1)
					return false;
				
				for (int i=block.Length, j=2; j < i - 1; j++)
				{
					byte current = block[j];
					if (current == 0x00)
					{
						j++;
						
						int remaining = i - j;
						
						if (remaining == 34)
						{
							if (block[j + 13] != 0x05)
								return false;
							
							// A block passes only with 0x05 at prefix offset 13; that byte is
							// overwritten with the table's 0x00 at that offset so the 18-byte
							// comparison below matches the table as stored.
							block[j + 13] = 0x00;
							
							if (!BytesEqual(block, j, Md5DigestInfo, 0, 18))
								return false;
							
							return BytesEqual(block, j + 18, hashValue, 0, 16);
						}
						return false;
					}
					if (current != 0xFF)
						break;
				}
				return false;
			}
			
			/// <summary>
			/// Hashes with StringTable.StringLookup.ComputeHash; VerifySignatureHash then checks
			/// only the first 16 bytes of that hash.
			/// </summary>
			public bool VerifyData(byte[] data, byte[] signature)
			{
				byte[] hash = StringTable.StringLookup.ComputeHash(data);
				return VerifySignatureHash(hash, signature);
			}
			
			public override byte[] EncryptValue(byte[] data)
			{
				return PublicEncrypt(data);
			}
			
			public override byte[] DecryptValue(byte[] rgb)
			{
				return PrivateDecrypt(rgb);
			}
			
			public override string KeyExchangeAlgorithm
			{
				get
				{
					return StringTable.StringLookup.GetString(9288);
				}
			}
			
			public override string SignatureAlgorithm
			{
				get
				{
					return StringTable.StringLookup.GetString(9322);
				}
			}
			
			/// <summary>
			/// Derived from KeyByteLength; the setter throws, so the size is fixed by the
			/// constructor.
			/// </summary>
			public override int KeySize
			{
				get
				{
					return KeyByteLength * 8;
				}
				set
				{
					throw (new System.ArgumentException());
				}
			}
			
			/// <summary>
			/// Drops every key number; a later PublicEncrypt then fails its Modulus null check.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				
				Modulus = Exponent = PrimeP = PrimeQ = PrimeExponentP = PrimeExponentQ = InverseQ = PrivateExponent = null;
			}
			
			/// <summary>
			/// Longer or equal input is returned as the same array, not truncated. Shorter input is
			/// copied right-aligned into a new array with leading zeros, e.g. 2 bytes padded to 4
			/// occupy indexes 2 and 3.
			/// </summary>
			internal byte[] PadToLength(byte[] data, int length)
			{
				int dataLength = data.Length;
				if (dataLength >= length)
					return data;
				byte[] padded = new byte[length];
				int padding = length - dataLength;
				for (int i = 0; i < padding; i++)
					padded[i] = 0;
				Array.Copy(data, 0, padded, padding, dataLength);
				return padded;
			}
			
			/// <summary>
			/// The caller must keep both ranges in bounds, or indexing throws.
			/// </summary>
			private bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
			{
				for (int i = 0; i < count; i++)
				{
					if (first[i + firstOffset] != second[i + secondOffset])
						return false;
				}
				return true;
			}
			
			/// <summary>
			/// Names are compared case-insensitively. On a match the element text is
			/// base64-decoded, which throws FormatException on bad text, and stored through target.
			/// Returning true tells FromXmlString to continue without reading further.
			/// </summary>
			private bool ReadBigNumberElement(XmlReader reader, string name, string elementName, ref BigNumber target)
			{
				if (string.Compare(name, elementName, true) == 0)
				{
					string text = reader.ReadString();
					byte[] bytes = System.Convert.FromBase64String(text);
					BigNumber number = new BigNumber(bytes);
					target = number;
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Names LicenseChecker as the provider for this class; LicenseManager.Validate throws
		/// LicenseException when no valid licence is granted.
		/// </summary>
		[System.ComponentModel.LicenseProvider(typeof(LicenseChecker))]
		private class LicenseValidator
		{
			private void ValidateLicense()
			{
				System.ComponentModel.LicenseManager.Validate(typeof(LicenseChecker));
			}
		}
		
		/// <summary>
		/// Timer-driven checker that counts usage ticks against settings.TimeoutSeconds; the static
		/// Instance holds the active one.
		/// </summary>
		private class UsageCounterChecker
		{
			/// <summary>
			/// Stops the timer, if any, and clears the static Instance so another checker can be
			/// set.
			/// </summary>
			public void ReleaseInstance()
			{
				if (UsageTimer != null)
				    UsageTimer.Dispose();
				Instance = null;
			}
			
			/// <summary>
			/// Stores references to the arguments; the blob arrays are shared, not copied.
			/// </summary>
			public UsageCounterChecker(LicenseChecker.LicenseSettings licenseSettings,
									  LicenseChecker.LicenseRecord licenseRecord,
									  System.Type type,
			                          byte[] firstBlob,
			                          byte[] secondBlob
			                         )
			{
				FirstBlob = new byte[0];
				SecondBlob = new byte[0];
				settings = licenseSettings;
				state = licenseRecord;
				ownerType = type;
				FirstBlob = firstBlob;
				SecondBlob = secondBlob;
			}
			
			/// <summary>
			/// Each tick, under SyncRoot, increments UsageLimit, reports it and saves the record.
			/// Once UsageLimit reaches TimeoutSeconds, this checker adds itself to
			/// Counter.ExpiredCount once. With AllowFloating, enforcement waits until ExpiredCount
			/// reaches FloatingLimit, so with limit 3 and two expired checkers nothing happens yet.
			/// Without AllowFloating, any expiry enforces.
			/// </summary>
			internal void OnUsageTick(object timerState)
			{
				lock (SyncRoot)
				{
					state.UsageLimit++;
					
					LicenseServices.LicenseHost.GetInstance().ReportUsage(state.UsageLimit);
					SaveRecord(ref state, ownerType, true, null);
					if (state.UsageLimit >= settings.TimeoutSeconds)
					{
						if (!counted)
						{
							Counter.ExpiredCount++;
							counted = true;
						}
						if (((settings.AllowFloating) && (Counter.FloatingLimit <= Counter.ExpiredCount)) ||
							((!settings.AllowFloating) && (Counter.ExpiredCount > 0)))
						{
							if ((settings != null) && (settings.AllowCloud))
							{
								LicenseServices.LicenseHost.GetInstance().SetLicenseStatus(StatusCodes.LicenseStatus.CloudTrialExpired);
							}
							else
							{
								LicenseServices.LicenseHost.GetInstance().SetLicenseStatus(StatusCodes.LicenseStatus.TrialExpired);
							}
							
							// The host handle is released by whichever mode the host reports.
							if (LicenseServices.LicenseHost.GetInstance().GetHostMode() == HostState.HostMode.Attached)
							{
								LicenseServices.LicenseHost.GetInstance().ReleaseAttached(LicenseServices.LicenseHost.GetInstance().GetHostHandle());
							}
							if (LicenseServices.LicenseHost.GetInstance().GetHostMode() == HostState.HostMode.Detached)
							{
								LicenseServices.LicenseHost.GetInstance().ReleaseDetached(LicenseServices.LicenseHost.GetInstance().GetHostHandle());
							}
							
							// Disposing the timer stops further ticks; the current callback still
							// runs to the end.
							UsageTimer.Dispose();
							if (settings.AllowThemes)
							{
								// In this branch UsageLimit is at least TimeoutSeconds, so the
								// clamp makes remaining 0.
								int remaining = settings.TimeoutSeconds - state.UsageLimit;
								if (remaining < 0)
									remaining = 0;
								string message = settings.TrialText;
								message = message.Replace(RegistryKeys.KeyName25, state.UsageLimit.ToString());
								message = message.Replace(RegistryKeys.KeyName26, settings.TimeoutSeconds.ToString());
								message = message.Replace(RegistryKeys.KeyName17, remaining.ToString());
								// The watchdog first fires after watchdogDelayMs, then every 30
								// seconds. The main window is disabled before ShowMessage, and any
								// failure doing so is ignored.
								if (settings.AllowImport)
								{
									if (enableWatchdog)
									{
										ExpiryWatcher.WatchdogTimer =
											new System.Threading.Timer(
												new System.Threading.TimerCallback(
													new ExpiryWatcher().OnWatchdog),
												null, watchdogDelayMs,
												30000);
									}
									try
									{
										LicenseChecker.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
									}
									catch
									{}
								}
								ShowMessage(message);
							}
							if (settings.AllowImport)
							{
								try
								{
									// Ends the current process with exit code 1; exceptions are
									// swallowed.
									LicenseChecker.TerminateProcess(GetCurrentProcess(), 1);
								}
								catch
								{}
							}
						}
					}
				}
			}
			
			internal static LicenseChecker.UsageCounterChecker Instance;
			
			internal System.Threading.Timer UsageTimer;
			
			private LicenseChecker.LicenseSettings settings;
			
			private LicenseChecker.LicenseRecord state;
			
			/// <summary>
			/// Shared across checkers; its ExpiredCount and FloatingLimit decide when expiry is
			/// enforced.
			/// </summary>
			internal LicenseChecker.ExecutionCounter Counter;
			
			/// <summary>
			/// Ensures each checker adds to ExpiredCount at most once.
			/// </summary>
			private bool counted;
			
			private System.Type ownerType;
			
			private byte[] FirstBlob;
			
			private byte[] SecondBlob;
		}
		
		private partial class TrialExpiryChecker
		{
			/// <summary>
			/// graceDays equals state.GraceDays, so the test holds whenever TimeSpan.Days between
			/// now and ValidUntilDate is nonzero, i.e. at least one whole day in either direction.
			/// Only forward time adds days: two days ten hours past ValidUntilDate adds 2.
			/// ValidUntilDate then resets to today at midnight, and the record is reported and
			/// saved.
			/// </summary>
			internal void CheckExpiry(object timerState)
			{
				lock (SyncRoot)
				{
					int graceDays = state.GraceDays;
    				if (graceDays != state.GraceDays + System.Math.Abs(System.DateTime.Now.Subtract(state.ValidUntilDate).Days))
    				{
						if (System.DateTime.Now.CompareTo(state.ValidUntilDate) > 0)
							state.GraceDays += System.Math.Abs(System.DateTime.Now.Subtract(state.ValidUntilDate).Days);
						
						state.ValidUntilDate =
							new System.DateTime(
								System.DateTime.Now.Year,
								System.DateTime.Now.Month, 
								System.DateTime.Now.Day);
						LicenseServices.LicenseHost.GetInstance().ReportElapsedDays(state.GraceDays);
						LicenseChecker.SaveRecord(ref state, ownerType, true, null);
					}
					// Strictly greater: with OfflineDays 30, enforcement starts at GraceDays 31.
					// The counting and floating rules match OnUsageTick.
					if (state.GraceDays > settings.OfflineDays)
					{
						if (!counted)
						{
							Counter.ExpiredCount++;
							counted = true;
						}
						if (((settings.AllowFloating) && (Counter.FloatingLimit <= Counter.ExpiredCount)) ||
							((!settings.AllowFloating) && (Counter.ExpiredCount > 0)))
						{
							// Unlike OnUsageTick, every exception during enforcement is caught and
							// ignored.
							try
							{
								if ((settings != null) && (settings.AllowCloud))
									LicenseServices.LicenseHost.GetInstance().SetLicenseStatus(StatusCodes.LicenseStatus.CloudTrialExpired);
								else
									LicenseServices.LicenseHost.GetInstance().SetLicenseStatus(StatusCodes.LicenseStatus.TrialExpired);
								
								if (LicenseServices.LicenseHost.GetInstance().GetHostMode() == HostState.HostMode.Attached)
								{
									LicenseServices.LicenseHost.GetInstance().ReleaseAttached(LicenseServices.LicenseHost.GetInstance().GetHostHandle());
								}
								if (LicenseServices.LicenseHost.GetInstance().GetHostMode() == HostState.HostMode.Detached)
								{
									LicenseServices.LicenseHost.GetInstance().ReleaseDetached(LicenseServices.LicenseHost.GetInstance().GetHostHandle());
								}
								
								CheckTimer.Dispose();
    							if (settings.AllowArchive)
								{
									// GraceDays exceeds OfflineDays here, so remaining is clamped
									// to 0.
									int remaining = settings.OfflineDays - state.GraceDays;
									if (remaining < 0)
										remaining = 0;
									string message = settings.MessageTitle;
									message = message.Replace(RegistryKeys.KeyName15, state.GraceDays.ToString());
									message = message.Replace(RegistryKeys.KeyName18, settings.OfflineDays.ToString());
									message = message.Replace(RegistryKeys.KeyName16, remaining.ToString());
									if (settings.AllowImport)
									{
										if (enableWatchdog)
											LicenseChecker.ExpiryWatcher.WatchdogTimer =
												new System.Threading.Timer(
													new System.Threading.TimerCallback(
														new ExpiryWatcher().OnWatchdog),
													null, watchdogDelayMs,
													30000);
										try
										{
											LicenseChecker.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
										}
										catch
										{}
									}
									ShowMessage(message);
								}
								if (settings.AllowImport)
								{
									try
									{
										LicenseChecker.TerminateProcess(GetCurrentProcess(), 1);
									}
									catch
									{}
								}
							}
							catch
							{}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// License whose LicenseKey returns the key given to the constructor; Dispose releases
		/// nothing.
		/// </summary>
		private class ProviderLicense : System.ComponentModel.License
		{
			public ProviderLicense(object provider, string licenseKey)
			{
				context = provider;
				key = licenseKey;
			}

			public override string LicenseKey
			{
				get { return key; }
			}

			public override void Dispose()
			{}

			private object context;

			private string key;
		}
		
		internal partial class BigNumber
		{
			/// <summary>
			/// Words are stored least significant first, as the byte-array constructor fills them;
			/// length counts the words in use.
			/// </summary>
			private uint[] words;
			
			private uint length = 1;
			
			/// <summary>
			/// Allocates len zeroed words, all counted as in use.
			/// </summary>
			public BigNumber(RandomSeed seed, uint len)
			{
				this.words = new uint[len];
				this.length = len;
			}
			/// <summary>
			/// Clone copies the uint array, so changes to either number do not affect the other.
			/// </summary>
			public BigNumber(BigNumber d)
			{
				this.words = (uint[])d.words.Clone();
				this.length = d.length;
			}
			
			/// <summary>
			/// s must be at least d.length, or the copy loop overruns the new array.
			/// </summary>
			public BigNumber(BigNumber d, uint s)
			{
				this.words = new uint[s];
				for (uint i = 0; i < d.length; i++)
					this.words[i] = d.words[i];
				this.length = d.length;
			}
			
			/// <summary>
			/// Reads big-endian bytes into little-endian words. {01,02,03,04,05} gives length 2,
			/// words[0] = 0x02030405 and words[1] = 0x01. An empty array gives length 0.
			/// </summary>
			public BigNumber(byte[] data)
			{
				length = (uint)(data.Length >> 2);
				
				int leftover = (data.Length & 0x3);
				if (leftover != 0)
					length++;
				
				words = new uint[length];
				
				for (int i = data.Length - 1, j = 0 ; i >= 3 ; i -= 4)
				{
					words[j] = (uint)
						((data[i-3] << 24) | (data[i-2] << 16)
						 | (data[i-1] << 8) | data[i]);
					j++;
				}
				
				switch (leftover)
				{
					case 1: words[length - 1] = data[0]; break;
					case 2: words[length - 1] = (uint)((data[0] << 8) | data[1]); break;
					case 3: words[length - 1] = (uint)((data[0] << 16) | (data[1] << 8) | data[2]); break;
				}
				
				Normalize();
			}
			/// <summary>
			/// length keeps its field default of 1, matching the single word.
			/// </summary>
			public BigNumber(uint value)
			{
				this.words = new uint[] { value };
			}
		}
	}
#pragma warning restore 1591
}
