/*
 * Gives callers entry points into the license check. Each public method takes
 * LicenseStateStore.SyncRoot and runs a Validate pass, with flags choosing the mode. The message
 * methods and an accepted key then push one step through the shared LicenseState by calling
 * ApplyStep, UpdateStatus and NotifyStep, in that order. The message methods clear the static
 * LicenseMessage first and return whatever the pass left in it.
 */
namespace LicenseChecks
{
	using LicenseCore;
	using Licensing;
	using System.Reflection;

	[Obfuscation(Exclude=true, ApplyToMembers=true, StripAfterObfuscation=true)]
	internal class LicenseValidator
	{
		internal static string LicenseMessage = "";

		/// <summary>
		/// Shows a looked-up message and always returns false, so a caller can return its result
		/// directly as a denial.
		/// </summary>
		public static bool ShowBlockedMessage()
		{
			LicenseStateStore.ShowMessage(StringTables.StringLookup.Get(9718));
			return false;
		}

		public static bool ShowAlternateBlock()
		{
			LicenseStateStore.ShowMessage(StringTables.StringLookup.Get(9850));
			return false;
		}

		public static string GetLicenseMessage()
		{
			lock (LicenseStateStore.SyncRoot)
			{
				LicenseMessage = "";
				new LicenseStateStore().Validate(null, typeof(LicenseValidator), null, true, false, true, false, "", "", null, false, false, false);
				// GetState locks SyncRoot again, which Monitor allows on the thread that already
				// holds it.
				LicenseHost.GetState().ApplyStep(LicenseStatusCode.LicenseStep.Refresh);
				LicenseHost.GetState().UpdateStatus(LicenseStatusCode.LicenseStep.Refresh);
				LicenseHost.GetState().NotifyStep(LicenseStatusCode.LicenseStep.Refresh);
				return LicenseMessage;
			}
		}

		/// <summary>
		/// Works like GetLicenseMessage, but the six display switches go through BuildOptions into
		/// the option string instead of an empty one.
		/// </summary>
		public static string BuildMessageWithOptions(bool showTestButton, bool showOpenLog, bool allowActivation, bool showRefreshButton, bool showLicenseMeter, bool showResetButton)
		{
			lock (LicenseStateStore.SyncRoot)
			{
				LicenseMessage = "";
				new LicenseStateStore().Validate(null, typeof(LicenseValidator), null, true, false, true, false, LicenseStateStore.BuildOptions(showTestButton, showOpenLog, allowActivation, showRefreshButton, showLicenseMeter, showResetButton), "", null, false, false, false);
				LicenseHost.GetState().ApplyStep(LicenseStatusCode.LicenseStep.Refresh);
				LicenseHost.GetState().UpdateStatus(LicenseStatusCode.LicenseStep.Refresh);
				LicenseHost.GetState().NotifyStep(LicenseStatusCode.LicenseStep.Refresh);
				return LicenseMessage;
			}
		}

		public static bool TryValidateKey(string queryXml)
		{
			lock (LicenseStateStore.SyncRoot)
			{
				// A non-null result means the query was accepted, and only then is the
				// KeyValidated step pushed; otherwise the state is left untouched.
				if (new LicenseStateStore().Validate(null, typeof(LicenseValidator), null, true, false, false, true, queryXml, "", null, false, false, false) != null)
				{
					LicenseHost.GetState().ApplyStep(LicenseStatusCode.LicenseStep.KeyValidated);
					LicenseHost.GetState().UpdateStatus(LicenseStatusCode.LicenseStep.KeyValidated);
					LicenseHost.GetState().NotifyStep(LicenseStatusCode.LicenseStep.KeyValidated);
					return true;
				}
				return false;
			}
		}
	}
}
