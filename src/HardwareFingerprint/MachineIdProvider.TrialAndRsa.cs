/*
 * Implements trial enforcement and RSA signature checking for a license provider. The two
 * timer-callback types, TrialTimerHandler and TrialRenewTask, share their work under the SyncRoot
 * monitor: each updates persisted usage (days or runs), reports it through
 * ServiceRegistry.Connection, and once the limit is passed bumps a shared expiry counter, closes
 * the current session, shows a message and can end the process. PaddedRsa loads an RSA key from
 * XML or RSAParameters into BigNumber fields and checks signatures by raw modular exponentiation
 * followed by a byte-level padding check. BigNumber stores its value as little-endian 32-bit words
 * built from big-endian bytes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Management;
using System.Xml;
using Microsoft.Win32;
using System.IO;
using System.Security.Cryptography;


namespace HardwareFingerprint
{
	internal partial class MachineIdProvider : LicenseProvider
	{
		/// <summary>
		/// The attribute makes LicenseManager.Validate use MachineIdProvider when this nested type
		/// is validated.
		/// </summary>
		[LicenseProvider(typeof(MachineIdProvider))]
		class LicenseValidator
		{
			private void ValidateLicense()
			{
				// LicenseManager.Validate throws a LicenseException when the provider grants no
				// valid license for the type.
				LicenseManager.Validate(typeof(MachineIdProvider));
			}
		}

		/// <summary>
		/// Minimal License that only carries the key string; Dispose has nothing to release.
		/// </summary>
		class ProviderLicense : License
		{
			private object owner;
			private string licenseKey;
			public ProviderLicense(object instance, string key)
			{
				owner = instance;
				licenseKey = key;
			}
			public override string LicenseKey
			{
				get
				{
					return licenseKey;
				}
			}
			public override void Dispose()
			{
			}
		}
		partial class TrialTimerHandler
		{
			/// <summary>
			/// Runs under the SyncRoot monitor so it does not interleave with the other usage
			/// updaters; the signature matches TimerCallback. Expiry is reached when DaysUsed
			/// exceeds MaxDays.
			/// </summary>
			internal void CheckTrial(object state)
			{
                bool lockTaken = false;
                object syncObject = null;
                try
                {
                    // Passing lockTaken by ref lets the finally block exit the monitor only if
                    // Enter actually acquired it.
                    System.Threading.Monitor.Enter(syncObject = SyncRoot, ref lockTaken);
                    int
						daysUsed = usage.DaysUsed;
					// The test is true whenever at least one whole day separates now from
					// LastRunDate, in either direction; same-day ticks skip the update and the
					// save.
					if (
						daysUsed !=
						usage.DaysUsed + Math.Abs(DateTime.Now.Subtract(usage.LastRunDate).Days)
					)
					{
						// Days are added only when the clock is ahead of LastRunDate. Example:
						// DaysUsed 5, LastRunDate three days ago gives 8. If the clock went back,
						// DaysUsed stays the same but LastRunDate is still reset below.
						if (DateTime.Now.CompareTo(usage.LastRunDate) > 0)
						{
							usage.DaysUsed += Math.Abs(DateTime.Now.Subtract(usage.LastRunDate).Days);
						}
						// Truncated to midnight so the next day difference is measured from the
						// start of today.
						DateTime
							today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
						usage.LastRunDate = today;
						ServiceRegistry.Connection.GetInstance().ReportDaysUsed(
							usage.DaysUsed);
						SaveUsage(ref usage, licensedType, true, null);
					}
					if (usage.DaysUsed > settings.MaxDays)
					{
						// The counted flag makes this instance add to the shared ExpiredCount only
						// once, however many further ticks find it expired.
						if (!counted)
						{
							Counter.ExpiredCount++;
							counted = true;
						}
						// With UseAllowedCount, action waits until ExpiredCount reaches
						// AllowedCount. For example, AllowedCount 2 needs two expired instances.
						// Without it, the first expiry is enough.
						if (
							(settings.UseAllowedCount &&
							Counter.AllowedCount <= Counter.ExpiredCount) ||
							(!settings.UseAllowedCount &&
							Counter.ExpiredCount > 0)
						)
						{
							// Every failure in the shutdown path is swallowed, so the timer
							// callback does not throw.
							try
							{
								if (settings != null && settings.UseAlternateMessage)
								{
									ServiceRegistry.Connection.GetInstance().ReportMessage
										(LicenseMessage.Kind.AlternateExpired);
								}
								else
								{
									ServiceRegistry.Connection.GetInstance().ReportMessage
										(LicenseMessage.Kind.Expired);
								}
								if (ServiceRegistry.Connection.GetInstance().GetState() ==
									ServiceState.Mode.Server)
								{
									ServiceRegistry.Connection.GetInstance().CloseServerSession
										(ServiceRegistry.Connection.GetInstance().GetSessionId());
								}
								if (ServiceRegistry.Connection.GetInstance().GetState() ==
									ServiceState.Mode.Client)
								{
									ServiceRegistry.Connection.GetInstance().CloseClientSession
										(ServiceRegistry.Connection.GetInstance().GetSessionId());
								}
								// Stops further ticks, so this expiry path runs at most once per
								// timer.
								CheckTimer.Dispose();
								if (settings.ShowDaysMessage)
								{
									// Clamped at zero so the message never shows a negative count.
									// Example: MaxDays 30 and DaysUsed 33 give 0.
									int remaining = settings.MaxDays - usage.DaysUsed;
									if (remaining < 0)
									{
										remaining = 0;
									}
									string message = settings.DaysMessage;
									message = message.Replace(MessagePlaceholders.StoredText15,
										usage.DaysUsed.ToString());
									message = message.Replace(MessagePlaceholders.StoredText18,
										settings.MaxDays.ToString());
									message = message.Replace(MessagePlaceholders.StoredText16, remaining.ToString());
									// Before the blocking message, a 30000 ms periodic callback
									// timer may be started and the main window is disabled so the
									// user cannot keep working behind the message.
									if (settings.TerminateOnExpiry)
									{
										if (UseCallbackTimer)
										{
											TimerCallbackHost.CallbackTimer =
												new System.Threading.Timer(new TimerCallback
												(new TimerCallbackHost().OnTimer), null, CallbackDelay, 30000);
										}
										try
										{
											EnableWindow(System.Diagnostics.Process.GetCurrentProcess()
												.MainWindowHandle, false);
										}
										catch
										{ }
									}
									ShowMessage(message);
								}
								if (settings.TerminateOnExpiry)
								{
									try
									{
										// Ends the process with exit code 1. The return still
										// leaves through the finally block, so the monitor is
										// released.
										TerminateProcess(GetCurrentProcessHandle(), 1);
									}
									catch
									{ }
									return;
								}
							}
							catch
							{ }
						}
					}
				}
                finally
                {
                    if(lockTaken) { System.Threading.Monitor.Exit(syncObject); }
                }
            }
		}
		/// <summary>
		/// Provides methods to decrypt data using the RSA algorithm.
		/// </summary><filterpriority>2</filterpriority>
		internal class PaddedRsa : RSA
		{
			// Constants
			private const int
				PrivateBlockType = 1,
				PublicBlockType = 2;
			// Variables
			internal static byte[] Md5DigestInfoPrefix;
			/// <summary>
			/// Key length in bytes. Every raw input and output must be exactly this long, and it is
			/// fixed at construction.
			/// </summary>
			internal int KeySizeBytes;
			/// <summary>
			/// Key parts as BigNumbers. Only Modulus and Exponent are needed for the public
			/// operations; the others stay null unless private material is loaded.
			/// </summary>
			internal BigNumber Modulus,
				Exponent,
				PrimeP,
				PrimeQ,
				ExponentP,
				ExponentQ,
				Coefficient,
				PrivateExponent;
			public PaddedRsa()
			{
				// Default is a 2048-bit key, so blocks are 256 bytes.
				KeySizeBytes = 2048 / 8;
			}
			public PaddedRsa(int keySize)
			{
				KeySizeBytes = keySize / 8;
			}
			public override void FromXmlString(string xml)
			{
				StringReader
					stringReader = new StringReader(xml);
				XmlTextReader
					reader = new XmlTextReader(stringReader);
				reader.DtdProcessing = DtdProcessing.Prohibit;
				// Cleared first so a key without private elements does not keep parts from an
				// earlier load.
				Modulus = Exponent = PrimeP = PrimeQ = ExponentP = ExponentQ = Coefficient = PrivateExponent = null;
				while (true)
				{
					XmlNodeType
						nodeType = reader.MoveToContent();
					switch (nodeType)
					{
						case XmlNodeType.None:
							return;
						case XmlNodeType.Element:
							string
								name = reader.Name;
							// Element names are the StringLookup entries, matched without regard
							// to case; the first match reads and decodes that element's content.
							if (ReadBigIntegerElement(reader, name, StringLookup.Get(9016), ref Modulus))
							{
							}
							else if (ReadBigIntegerElement(reader, name, StringLookup.Get(9034), ref Exponent))
							{
							}
							else if (ReadBigIntegerElement(reader, name, StringLookup.Get(9054), ref PrimeP))
							{
							}
							else if (ReadBigIntegerElement(reader, name, StringLookup.Get(9060), ref PrimeQ))
							{
							}
							else if (ReadBigIntegerElement(reader, name, StringLookup.Get(9066), ref ExponentP))
							{
							}
							else if (ReadBigIntegerElement(reader, name, StringLookup.Get(9074), ref ExponentQ))
							{
							}
							else if (ReadBigIntegerElement(reader, name, StringLookup.Get(9082), ref Coefficient))
							{
							}
							else if (ReadBigIntegerElement(reader, name, StringLookup.Get(3930), ref PrivateExponent))
							{
							}
							else
							{
								// For an unmatched wrapper element, ReadString stops at the first
								// child's markup, so the reader moves into the element and its
								// children are then matched.
								reader.ReadString();
							}
							break;
						case XmlNodeType.EndElement:
							reader.ReadEndElement();
							break;
						default:
							// Any other node kind, such as text outside a known element, rejects
							// the whole XML.
							throw new ArgumentException();
					}
				}
			}
			public override void ImportParameters(RSAParameters parameters)
			{
				Modulus = new BigNumber(parameters.Modulus);
				Exponent = new BigNumber(parameters.Exponent);
				// Private parts are optional in RSAParameters; missing ones stay null, which
				// RawPrivateDecrypt later rejects.
				PrimeP = !object.ReferenceEquals(parameters.P, null) ? new BigNumber(parameters.P) : null;
				PrimeQ = !object.ReferenceEquals(parameters.Q, null) ? new BigNumber(parameters.Q) : null;
				ExponentP = !object.ReferenceEquals(parameters.DP, null) ? new BigNumber(parameters.DP) : null;
				ExponentQ = !object.ReferenceEquals(parameters.DQ, null) ? new BigNumber(parameters.DQ) : null;
				Coefficient = !object.ReferenceEquals(parameters.InverseQ, null) ? new BigNumber(parameters.InverseQ) : null;
				PrivateExponent = !object.ReferenceEquals(parameters.D, null) ? new BigNumber(parameters.D) : null;
			}
			public override RSAParameters ExportParameters(bool includePrivateParameters)
			{
				RSAParameters
					result = new RSAParameters();
				result.Modulus = Modulus.ToByteArray();
				result.Exponent = Exponent.ToByteArray();
				// Requires every private part to be loaded, otherwise the ToByteArray calls fail
				// on null.
				if (includePrivateParameters)
				{
					result.P = PrimeP.ToByteArray();
					result.Q = PrimeQ.ToByteArray();
					result.DP = ExponentP.ToByteArray();
					result.DQ = ExponentQ.ToByteArray();
					result.InverseQ = Coefficient.ToByteArray();
					result.D = PrivateExponent.ToByteArray();
				}
				return result;
			}
			/// <summary>
			/// Encrypt the data using the RSA algorithm.
			/// </summary>
			public byte[] RawPublicEncrypt(byte[] data)
			{
				// Inputs must be exactly one key length and, when read as a big-endian number,
				// smaller than the modulus.
				if (data.Length != KeySizeBytes)
				{
					throw new ArgumentException(StringLookup.Get(9102));
				}
				if (object.ReferenceEquals(Modulus, null))
				{
					throw new ArgumentException(StringLookup.Get(9174));
				}
				BigNumber
					value = new BigNumber(data);
				if (value >= Modulus)
				{
					throw new ArgumentException(StringLookup.Get(9200));
				}
				value = value.ModPow(Exponent, Modulus);
				byte[] result = value.ToByteArray();
				// The exponentiation result can have fewer bytes than the key, so it is
				// left-padded back to KeySizeBytes.
				return PadToLength(result, KeySizeBytes);
			}
			public byte[] RawPrivateDecrypt(byte[] data)
			{
				if (data.Length != KeySizeBytes)
				{
					throw new ArgumentException(StringLookup.Get(9102));
				}
				// Only needs the private exponent and Modulus; the CRT parts are not used here.
				if (object.ReferenceEquals(PrivateExponent, null))
				{
					throw new ArgumentException(StringLookup.Get(9246));
				}
				BigNumber
					value = new BigNumber(data);
				if (value >= Modulus)
				{
					throw new ArgumentException(StringLookup.Get(9200));
				}
				value = value.ModPow(PrivateExponent, Modulus);
				byte[] result = value.ToByteArray();
				return PadToLength(result, KeySizeBytes);
			}
			/// <summary>
			/// Checks the decoded block byte by byte: 0, 1, a run of 255 bytes, a 0 separator, then
			/// exactly 34 bytes, namely an 18-byte prefix and a 16-byte hash. Any other layout
			/// returns false.
			/// </summary>
			public bool VerifySignature(byte[] hash, byte[] signature)
			{
				int
					length = signature.Length;
				if (length != KeySizeBytes)
				{
					return false;
				}
				byte[]
					block = RawPublicEncrypt(signature);
				if (block[0] != 0 || block[1] != 1)
				{
					return false;
				}
				// Scans the run after the first two bytes; the first byte that is neither 255 nor
				// 0 ends the scan with false, and so does a block with no separator.
				for (int blockLength = block.Length, index = 2;
					index < blockLength - 1;
					index++)
				{
					byte current = block[index];
					if (current == 0)
					{
						index++;
						// For a 256-byte block, 34 bytes remain only if the separator sits at
						// index 221, which means 219 bytes of 255 before it.
						int remaining = blockLength - index;
						if (remaining == 34)
						{
							// The byte at offset 13 must be 5 and is then zeroed before the
							// 18-byte comparison, so that position is checked only by this test.
							if (block[index + 13] != 5)
							{
								return false;
							}
							block[index + 13] = 0;
							if (!BytesEqual(block, index, Md5DigestInfoPrefix, 0, 18))
							{
								return false;
							}
							// Only the first 16 bytes of hash are compared, so hash must be at
							// least that long.
							return BytesEqual(block, index + 18, hash, 0, 16);
						}
						else
						{
							return false;
						}
					}
					else if (current != 255)
					{
						break;
					}
				}
				return false;
			}
			public bool VerifyData(byte[] data, byte[] signature)
			{
				byte[]
					hash = StringLookup.HashData(data);
				return VerifySignature(hash, signature);
			}
			public override byte[] EncryptValue(byte[] data)
			{
				return RawPublicEncrypt(data);
			}
			public override byte[] DecryptValue(byte[] data)
			{
				return RawPrivateDecrypt(data);
			}
			public override string KeyExchangeAlgorithm
			{
				get
				{
					return StringLookup.Get(9288);
				}
			}
			public override string SignatureAlgorithm
			{
				get
				{
					return StringLookup.Get(9322);
				}
			}
			/// <summary>
			/// Fixed at construction; setting it always throws.
			/// </summary>
			public override int KeySize
			{
				get
				{
					return KeySizeBytes * 8;
				}
				set
				{
					throw new ArgumentException();
				}
			}
			/// <summary>
			/// Drops every key part so the BigNumbers can be collected; later operations then fail
			/// their null checks.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				ExponentQ = null;
				ExponentP = null;
				PrimeP = null;
				PrivateExponent = null;
				Exponent = null;
				Modulus = null;
				PrimeQ = null;
				Coefficient = null;
			}
			static PaddedRsa()
			{
				// Expected 18-byte prefix that VerifySignature compares against.
				Md5DigestInfoPrefix = new byte[18] {
					48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 0, 5, 0, 4, 16
				}
				;
			}
			/// <summary>
			/// Compares count bytes starting at each offset; both arrays must hold that many bytes
			/// past their offsets.
			/// </summary>
			private bool BytesEqual(byte[] left, int leftOffset, byte[] right, int rightOffset, int count)
			{
				for (int
					index = 0;
					index < count;
					index++)
				{
					if (left[index + leftOffset] != right[index + rightOffset])
					{
						return false;
					}
				}
				return true;
			}
			internal byte[] PadToLength(byte[] data, int length)
			{
				int
					dataLength = data.Length;
				// Longer or equal input is returned as the same array, not copied.
				if (dataLength >= length)
				{
					return data;
				}
				byte[]
					result = new byte[length];
				// Example: 255 bytes padded to 256 puts one zero byte first and copies the data
				// from index 1.
				int
					padding = length - dataLength;
				for (int
					index = 0;
					index < padding;
					index++)
				{
					result[index] = 0;
				}
				Array.Copy(data,
					0,
					result,
					padding,
					dataLength);
				return result;
			}
			private bool ReadBigIntegerElement(System.Xml.XmlReader reader, string name, string expectedName, ref BigNumber target)
			{
				if (string.Compare(name, expectedName, true) != 0)
				{
					return false;
				}
				string
					text = reader.ReadString();
				// Element text is Base64; bad text throws FormatException out of FromXmlString.
				byte[]
					bytes = Convert.FromBase64String(text);
				BigNumber
					value = new BigNumber(bytes);
				target = value;
				return true;
			}
		}
		internal partial class BigNumber
		{
			/// <summary>
			/// Number of words in use, which may be fewer than words.Length; it defaults to 1 for
			/// the single-word constructor.
			/// </summary>
			private uint wordCount = 1;
			private uint[] words;
			public BigNumber(Capacity marker, uint size)
			{
				words = new uint[size];
				wordCount = size;
			}
			public BigNumber(BigNumber other)
			{
				words = (uint[])other.words.Clone();
				wordCount = other.wordCount;
			}
			/// <summary>
			/// size must be at least other.wordCount, otherwise the copy runs past the new array.
			/// </summary>
			public BigNumber(BigNumber other, uint size)
			{
				words = new uint[size];
				for (uint index = 0; index < other.wordCount; index++)
				{
					words[index] = other.words[index];
				}
				wordCount = other.wordCount;
			}
			public BigNumber(byte[] data)
			{
				// One word per four bytes, plus one for any leftover. Example: 5 bytes give 2
				// words.
				wordCount = (uint)(data.Length >> 2);
				int remainder = data.Length & 3;
				if (remainder != 0)
				{
					wordCount++;
				}
				words = new uint[wordCount];
				int position = data.Length - 1;
				int wordIndex = 0;
				// Bytes are big-endian, so words fill from the end of the array. With bytes
				// 1,2,3,4,5, words[0] takes 2,3,4,5 and the leftover 1 goes to words[1] below.
				while (position >= 3)
				{
					words[wordIndex] = (uint)data[position - 3] << 24 | (uint)data[position - 2] << 16 | (uint)data[position - 1] << 8 | data[position];
					position -= 4;
					wordIndex++;
				}
				switch (remainder)
				{
					case 1:
						words[wordCount - 1] = data[0];
						break;
					case 2:
						words[wordCount - 1] = (uint)data[0] << 8 | data[1];
						break;
					case 3:
						words[wordCount - 1] = (uint)data[0] << 16 | (uint)data[1] << 8 | data[2];
						break;
				}
				// Normalize runs after the words are filled.
				Normalize();
			}
			public BigNumber(uint value)
			{
				words = new uint[] { value };
			}
		}
		class TrialRenewTask
		{
			/// <summary>
			/// Set elsewhere; Stop clears it.
			/// </summary>
			internal static TrialRenewTask Instance;
			internal System.Threading.Timer RenewTimer;
			private LicenseSettings
				settings;
			private LicenseUsage
				usage;
			internal TrialCounter
				Counter;
			/// <summary>
			/// Makes sure this task adds to Counter.ExpiredCount at most once.
			/// </summary>
			private bool counted;
			private Type
				licensedType;
			private byte[]
				HeaderBytes,
				BodyBytes;
			public void Stop()
			{
				// RenewTimer may never have been created, so Stop is safe to call before it
				// exists.
				if (RenewTimer != null)
				{
					RenewTimer.Dispose();
				}
				Instance = null;
			}
			public TrialRenewTask(LicenseSettings licenseSettings, LicenseUsage licenseUsage, Type type, byte[] header, byte[] body)
			{
				// The empty arrays are replaced right away by the header and body arguments.
				HeaderBytes = new byte[0];
				BodyBytes = new byte[0];
				settings = licenseSettings;
				usage = licenseUsage;
				licensedType = type;
				HeaderBytes = header;
				BodyBytes = body;
			}
			/// <summary>
			/// Each tick counts one run and reports and saves it under the SyncRoot monitor. Unlike
			/// the day check, the limit is hit at equality: with MaxRuns 10, the tenth tick
			/// expires.
			/// </summary>
			internal void OnRenewTick(object state)
			{
                bool lockTaken = false;
                object syncObject = null;
                try
                {
                    System.Threading.Monitor.Enter(syncObject = SyncRoot, ref lockTaken);
                    usage.RunCount++;
					ServiceRegistry.Connection.GetInstance().ReportRunCount(
						usage.RunCount);
					SaveUsage(ref usage, licensedType, true, null);
					if (usage.RunCount >= settings.MaxRuns)
					{
						if (!counted)
						{
							Counter.ExpiredCount++;
							counted = true;
						}
                        // Same gate as the day check: either AllowedCount expired instances are
                        // required, or any single one is enough.
                        if ((settings.UseAllowedCount && Counter.AllowedCount <= Counter.ExpiredCount) ||
                            (!settings.UseAllowedCount && Counter.ExpiredCount > 0))
                        {
                            if (settings != null && settings.UseAlternateMessage)
							{
								ServiceRegistry.Connection.GetInstance().ReportMessage(
									LicenseMessage.Kind.AlternateExpired);
							}
							else
							{
								ServiceRegistry.Connection.GetInstance().ReportMessage(
									LicenseMessage.Kind.Expired);
							}
							if (ServiceRegistry.Connection.GetInstance().GetState() ==
								ServiceState.Mode.Server)
							{
								ServiceRegistry.Connection.GetInstance().CloseServerSession(
									ServiceRegistry.Connection.GetInstance().GetSessionId());
							}
							if (ServiceRegistry.Connection.GetInstance().GetState() ==
								ServiceState.Mode.Client)
							{
								ServiceRegistry.Connection.GetInstance().CloseClientSession(
									ServiceRegistry.Connection.GetInstance().GetSessionId());
							}
							// Stops further ticks, so the shutdown below runs at most once.
							RenewTimer.Dispose();
							if (settings.ShowRunsMessage)
							{
								// Clamped at zero for display, since RunCount can reach or pass
								// MaxRuns.
								int remaining = settings.MaxRuns - usage.RunCount;
								if (remaining < 0)
								{
									remaining = 0;
								}
								string message = settings.RunsMessage;
								message = message.Replace(MessagePlaceholders.StoredText25,
										usage.RunCount.ToString());
								message = message.Replace(MessagePlaceholders.StoredText26,
										settings.MaxRuns.ToString());
								message = message.Replace(MessagePlaceholders.StoredText17, remaining.ToString());
								if (settings.TerminateOnExpiry)
								{
									if (UseCallbackTimer)
									{
										TimerCallbackHost.CallbackTimer = new System.Threading.Timer
											(new TimerCallback
											(new TimerCallbackHost().OnTimer), null, CallbackDelay, 30000);
									}
									try
									{
										EnableWindow(System.Diagnostics.Process.GetCurrentProcess()
											.MainWindowHandle, false);
									}
									catch
									{ }
								}
								ShowMessage(message);
							}
							if (settings.TerminateOnExpiry)
							{
								try
								{
									// Ends the process with exit code 1. Failures are swallowed
									// and the tick then returns normally, releasing the monitor.
									TerminateProcess(GetCurrentProcessHandle(), 1);
								}
								catch
								{ }
							}
						}
					}
				}
                finally
                {
                    if(lockTaken) { System.Threading.Monitor.Exit(syncObject); }
                }
            }
		}
	}
	
}
