/*
 * Declares the native WinVerifyTrust entry point with the status codes and WINTRUST_DATA flag
 * values that TWinTrust uses, plus a helper that fills the action GUID passed to it.
 */
using System.Runtime.InteropServices;
using System.Security;
namespace TuSecurity
{
	[SuppressUnmanagedCodeSecurity]
	internal class WinTrustNative
	{
		public const int INVALID_HANDLE_VALUE = -1;
		public const string WINTRUST_ACTION_GENERIC_VERIFY_V2 = "{0xaac56b,0xcd44,0x11d0,{0x8c,0xc2,0x0,0xc0,0x4f,0xc2,0x95,0xee}}";
		/// <summary>
		/// Compared against WinVerifyTrust's result after it is cast to uint; in TWinTrust only
		/// TRUST_E_OK, zero, counts as success.
		/// </summary>
		public const uint TRUST_E_OK = 0u;
		public const uint TRUST_E_NOSIGNATURE = 2148204800u;
		public const uint TRUST_E_PROVIDER_UNKNOWN = 2148204545u;
		public const uint TRUST_E_ACTION_UNKNOWN = 2148204546u;
		public const uint TRUST_E_SUBJECT_FORM_UNKNOWN = 2148204547u;
		public const uint TRUST_E_SUBJECT_NOT_TRUSTED = 2148204548u;
		public const uint WTD_UI_ALL = 1u;
		public const uint WTD_UI_NONE = 2u;
		public const uint WTD_UI_NOBAD = 3u;
		public const uint WTD_UI_NOGOOD = 4u;
		public const uint WTD_REVOKE_NONE = 0u;
		public const uint WTD_REVOKE_WHOLECHAIN = 1u;
		public const uint WTD_CHOICE_FILE = 1u;
		public const uint WTD_CHOICE_CATALOG = 2u;
		public const uint WTD_CHOICE_BLOB = 3u;
		public const uint WTD_CHOICE_SIGNER = 4u;
		public const uint WTD_CHOICE_CERT = 5u;
		/// <summary>
		/// Bit flags for dwProvFlags, combined with bitwise OR; TWinTrust always adds
		/// WTD_REVOCATION_CHECK_NONE to the caller's flags.
		/// </summary>
		public const uint WTD_USE_IE4_TRUST_FLAG = 1u;
		public const uint WTD_NO_IE4_CHAIN_FLAG = 2u;
		public const uint WTD_NO_POLICY_USAGE_FLAG = 4u;
		public const uint WTD_REVOCATION_CHECK_NONE = 16u;
		public const uint WTD_REVOCATION_CHECK_END_CERT = 32u;
		public const uint WTD_REVOCATION_CHECK_CHAIN = 64u;
		public const uint WTD_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT = 128u;
		public const uint WTD_SAFER_FLAG = 256u;
		public const uint WTD_HASH_ONLY_FLAG = 512u;
		public const uint WTD_USE_DEFAULT_OSVER_CHECK = 1024u;
		public const uint WTD_LIFETIME_SIGNING_FLAG = 2048u;
		[DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust")]
		internal static extern int WinVerifyTrust(int hwnd, ref GUID_Native pgActionID, ref WINTRUST_DATA pWinTrustData);
		/// <summary>
		/// Overwrites every field of the GUID with fixed values, so whatever the caller set
		/// beforehand has no effect on the call.
		/// </summary>
		internal static void SetActionVerifyV2(ref GUID_Native guid)
		{
			guid.Data1 = 11191659u;
			guid.Data2 = 52548;
			guid.Data3 = 4560;
			guid.b1 = 140;
			guid.b2 = 194;
			guid.b3 = 0;
			guid.b4 = 192;
			guid.b5 = 79;
			guid.b6 = 194;
			guid.b7 = 149;
			guid.b8 = 238;
		}
	}
}
