/*
 * Holds the process-wide license state and drives the first check. While neither LicenseCheckDone
 * nor LicenseCheckSkipped is set, GetState runs a Validate pass plus RunStartupChecks, then
 * returns the shared LicenseState. On its first call, RunStartupChecks scans this assembly for
 * marked types and invokes their marked public methods. Every call then raises CheckFailed, or
 * polls by timer until a handler subscribes; NotifyExpired does the same for Expired. Keys are
 * saved to the license context when one exists and to a primary file, with a fallback path tried
 * if the primary write throws.
 */
namespace LicenseCore
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Threading;

	using LicenseChecks;
	using LicenseModel;
	using Licensing;

	[Obfuscation(Exclude=true, ApplyToMembers=true, StripAfterObfuscation=true)]
	internal class LicenseHost
	{
		[Obfuscation(Exclude=true, StripAfterObfuscation=true)]
		internal delegate void LicenseChangedHandler();

		[Obfuscation(Exclude=true, StripAfterObfuscation=true)]
		public delegate void ExpiredHandler();

		/// <summary>
		/// The single instance that GetState and CurrentState both return; this class never
		/// reassigns it.
		/// </summary>
		private static LicenseState licenseState = new LicenseState();

		/// <summary>The state the core check writes its result into.</summary>
		internal static LicenseState CurrentState
		{
			get { return licenseState; }
		}
		/// <summary>
		/// Both flags are only read in this class; until one is set, every GetState call repeats
		/// the validation pass and RunStartupChecks.
		/// </summary>
		internal static bool LicenseCheckDone;
		internal static bool LicenseCheckSkipped;
		internal static Timer CheckTimer;
		internal static Timer ExpiryTimer;
		/// <summary>
		/// Makes the assembly scan run at most once; it is set before the scan, so a scan that
		/// throws is not retried.
		/// </summary>
		internal static bool IsInitialized;

		[Obfuscation(Exclude=true, StripAfterObfuscation=true)]
		internal static event LicenseChangedHandler CheckFailed;

		internal static event LicenseChangedHandler Initialized;

		[Obfuscation(Exclude=true, StripAfterObfuscation=true)]
		public static event ExpiredHandler Expired;

		internal static void NotifyExpired()
		{
			lock (LicenseStateStore.SyncRoot)
			{
				// With a handler attached, it fires at once and any pending timer stops. Otherwise
				// a timer polls every 2000 ms, and the null check keeps a second call from
				// starting another timer.
				if (Expired != null)
				{
					if (ExpiryTimer != null)
					{
						ExpiryTimer.Change(-1, -1);
						ExpiryTimer = null;
					}
					Expired();
				}
				else if (ExpiryTimer == null)
				{
					ExpiryTimer = new Timer(OnExpiryTimer, null, 2000, 2000);
				}
			}
		}

		internal static void OnExpiryTimer(object state)
		{
			lock (LicenseStateStore.SyncRoot)
			{
				// Checking ExpiryTimer as well means a tick queued before the timer was cleared
				// cannot raise Expired a second time.
				if (Expired != null && ExpiryTimer != null)
				{
					ExpiryTimer.Change(-1, -1);
					ExpiryTimer = null;
					Expired();
				}
			}
		}

		internal static void RunStartupChecks()
		{
			if (!IsInitialized)
			{
				IsInitialized = true;
				if (Initialized != null)
				{
					Initialized();
				}
				string typeName = StringTables.StringLookup.Get(9596);
				string feature = StringTables.StringLookup.Get(9676);
				Type[] types;
				try
				{
					types = typeof(LicenseStateStore).Assembly.GetTypes();
					for (int i = 0; i < types.Length; i++)
					{
						object[] customAttributes = types[i].GetCustomAttributes(false);
						bool hasFeature = false;
						for (int j = 0; j < customAttributes.Length; j++)
						{
							// Matches the attribute by its type's full name and by its Feature
							// value; only types with such an attribute have their methods
							// examined.
							if (customAttributes[j].GetType().FullName == typeName && ((ObfuscationAttribute)customAttributes[j]).Feature == feature)
							{
								hasFeature = true;
								break;
							}
						}
						if (!hasFeature)
						{
							continue;
						}
						// GetMethods returns only public methods. Each match is invoked with no
						// target and no arguments, and any exception ends the whole scan. A method
						// with two matching attributes is invoked twice, because the inner loop
						// has no break.
						MethodInfo[] methods = types[i].GetMethods();
						foreach (MethodInfo methodInfo in methods)
						{
							customAttributes = methodInfo.GetCustomAttributes(false);
							for (int l = 0; l < customAttributes.Length; l++)
							{
								if (customAttributes[l].GetType().FullName == typeName && ((ObfuscationAttribute)customAttributes[l]).Feature == feature)
								{
									methodInfo.Invoke(null, new object[0]);
								}
							}
						}
					}
				}
				catch
				{
				}
			}
			// This block runs on every call, not just the first, so each registration or repeated
			// GetState call raises CheckFailed again if a handler is subscribed.
			lock (LicenseStateStore.SyncRoot)
			{
				if (CheckFailed != null)
				{
					if (CheckTimer != null)
					{
						CheckTimer.Change(-1, -1);
						CheckTimer = null;
					}
					CheckFailed();
				}
				else if (CheckTimer == null)
				{
					CheckTimer = new Timer(OnCheckTimer, null, 2000, 2000);
				}
			}
		}

		internal static void OnCheckTimer(object state)
		{
			lock (LicenseStateStore.SyncRoot)
			{
				if (CheckFailed != null && CheckTimer != null)
				{
					CheckTimer.Change(-1, -1);
					CheckTimer = null;
					CheckFailed();
				}
			}
		}

		[SpecialName]
		public static LicenseState GetState()
		{
			lock (LicenseStateStore.SyncRoot)
			{
				if (!LicenseCheckDone && !LicenseCheckSkipped)
				{
					new LicenseStateStore().Validate(LicenseManager.CurrentContext, typeof(LicenseHost), null, true, false, false, false, "", "", null, false, false, false);
					RunStartupChecks();
				}
				return licenseState;
			}
		}

		public static void ActivateWithKey(string filename)
		{
			// Reads the key bytes from the file and passes the file name on, so SaveLicense also
			// writes the key-info file.
			SaveLicense(LicenseStateStore.ReadKey(filename), filename);
		}

		public static void ActivateFromBytes(byte[] licenseKey)
		{
			SaveLicense(licenseKey, null);
		}

		public static void SaveLicense(byte[] licenseKey, string filename)
		{
			try
			{
				// A failure to store the key in the license context is swallowed, so the file
				// saving below still runs.
				LicenseContext currentContext = LicenseManager.CurrentContext;
				if (currentContext != null)
				{
					currentContext.SetSavedLicenseKey(typeof(ILLicenseModule), Convert.ToBase64String(licenseKey));
				}
			}
			catch
			{
			}
			string storeName = LicenseStateStore.BuildStoreName(StringTables.StringLookup.Get(314));
			try
			{
				string primaryPath = LicenseStateStore.GetPrimaryPath(storeName);
				LicenseStateStore.WriteLicenseFile(primaryPath, licenseKey);
				if (filename != null)
				{
					string keyInfoPath = LicenseStateStore.GetKeyInfoPath(storeName);
					// The key-info file holds two lines: the source file name, then the Base64 of
					// the transformed key bytes.
					File.WriteAllLines(keyInfoPath, new string[2]
					{
						filename,
						Convert.ToBase64String(StringTables.StringLookup.Transform(licenseKey))
					});
				}
				// Success returns here. The fallback is tried only if the primary write or the
				// key-info write throws, so if only the key-info write fails, the key ends up in
				// both files.
				return;
			}
			catch (Exception)
			{
			}
			try
			{
				string fallbackPath = LicenseStateStore.GetFallbackPath(storeName);
				LicenseStateStore.WriteLicenseFile(fallbackPath, licenseKey);
			}
			catch
			{
			}
		}

		public static byte[] GetLicenseBytes()
		{
			return LicenseStateStore.LicenseBytes;
		}

		public static void RegisterKey(string filename)
		{
			lock (LicenseStateStore.SyncRoot)
			{
				// Unlike GetState, this passes LicenseValidator as the type and sets the fifth
				// flag; the file name goes in the second string slot.
				new LicenseStateStore().Validate(LicenseManager.CurrentContext, typeof(LicenseValidator), null, true, true, false, false, "", filename, null, false, false, false);
				RunStartupChecks();
			}
		}

		public static void RegisterLicenseData(byte[] data)
		{
			lock (LicenseStateStore.SyncRoot)
			{
				// Same as RegisterKey, but raw bytes go in the data slot instead of a file name.
				new LicenseStateStore().Validate(LicenseManager.CurrentContext, typeof(LicenseValidator), null, true, true, false, false, "", "", data, false, false, false);
				RunStartupChecks();
			}
		}
	}
}
