/*
 * Checks a signed file in two stages: the public key of its embedded signing certificate must
 * equal one row of the accepted-key table, and only then does WinVerifyTrust check the file.
 * AuthenticateFile drives both stages, ReadPublicKey supplies the key, and VerifyTrust builds the
 * native structures and maps the status onto ERR_ codes. Failures, including exceptions, come back
 * as codes, not throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
namespace TuSecurity
{
	public class TWinTrust
	{
		/// <summary>
		/// Result codes; the literal returns 6, 8 and 9 in AuthenticateFile are ERR_NOSIGN,
		/// ERR_NOTOURS and ERR_FAIL.
		/// </summary>
		public const int ERR_SUCCESS = 0;
		public const int ERR_MISSING = 1;
		public const int ERR_ACCESS = 2;
		public const int ERR_SIZE = 3;
		public const int ERR_FORMAT = 4;
		public const int ERR_TRUST = 5;
		public const int ERR_NOSIGN = 6;
		public const int ERR_SIGN = 7;
		public const int ERR_NOTOURS = 8;
		public const int ERR_FAIL = 9;
		public static int AuthenticateFile(string pwszfilename)
		{
			return TWinTrust.AuthenticateFile(ref pwszfilename, ref TuKeyData.CTuKeyData.ValidPublicKeys);
		}
		public static int AuthenticateFile(ref string pwszfilename, ref byte[,] validkeys)
		{
			try
			{
				byte[] publickey = TWinTrust.ReadPublicKey(ref pwszfilename);
				if (publickey == null)
				{
					return 6;
				}
				int publickeylen = publickey.GetLength(0);
				int validkeylen = validkeys.GetLength(1);
				// A key whose length differs from the row width is never compared; with 140-byte
				// rows, a 270-byte key returns 8 at once.
				if (publickeylen == validkeylen)
				{
					int num = validkeys.GetLength(0);
					for (int i = 0; i < num; i++)
					{
						bool keymatch = true;
						// Stops at the first differing byte and moves to the next row, so the
						// first fully matching row wins.
						for (int j = 0; j < validkeylen; j++)
						{
							if (publickey[j] != validkeys[i, j])
							{
								keymatch = false;
								break;
							}
						}
						if (keymatch)
						{
							return TWinTrust.VerifyTrust(ref pwszfilename, 0u);
						}
					}
				}
				return 8;
			}
			catch (Exception)
			{
			}
			// Any exception in either stage, VerifyTrust included, ends here as ERR_FAIL.
			return 9;
		}
		public static byte[] ReadPublicKey(ref string pwszfilename)
		{
			try
			{
				// Failure to extract a certificate throws here; the catch turns it into null.
				X509Certificate x509cert = X509Certificate.CreateFromSignedFile(pwszfilename);
				return x509cert.GetPublicKey();
			}
			catch (Exception)
			{
			}
			return null;
		}
		public static string ReadPublicKeyString(ref string pwszfilename)
		{
			try
			{
				X509Certificate x509cert = X509Certificate.CreateFromSignedFile(pwszfilename);
				return x509cert.GetPublicKeyString();
			}
			catch (Exception)
			{
			}
			return null;
		}
		public static bool HasTimeStamp(ref string pwszfilename)
		{
			return true;
		}
		public static int VerifyTrust(ref string pwszfilename, uint ProvFlags)
		{
			WINTRUST_DATA Wdata = default(WINTRUST_DATA);
			Wdata.cbStruct = 0u;
			Wdata.pPolicyCallbackData = IntPtr.Zero;
			Wdata.pSIPClientData = IntPtr.Zero;
			Wdata.dwUIChoice = WinTrustNative.WTD_UI_NONE;
			Wdata.fdwRevocationChecks = WinTrustNative.WTD_REVOKE_NONE;
			Wdata.dwUnionChoice = WinTrustNative.WTD_CHOICE_FILE;
			Wdata.pWinTrustInfo = IntPtr.Zero;
			Wdata.dwStateAction = 0u;
			Wdata.hWVTStateData = IntPtr.Zero;
			Wdata.pwszURLReference = null;
			Wdata.dwProvFlags = ProvFlags | WinTrustNative.WTD_REVOCATION_CHECK_NONE;
			Wdata.dwUIContext = 0u;
			// Set last, from the marshaled size of the filled structure, which the native API
			// reads.
			Wdata.cbStruct = (uint)Marshal.SizeOf(Wdata);

			WINTRUST_FILE_INFO trustFile = default(WINTRUST_FILE_INFO);
			trustFile.cbStruct = 0u;
			trustFile.pcwszFilePath = pwszfilename;
			trustFile.hFile = IntPtr.Zero;
			trustFile.pgKnownSubject = IntPtr.Zero;
			trustFile.cbStruct = (uint)Marshal.SizeOf(trustFile);

			// WINTRUST_DATA carries the file info only as a pointer, so this block must stay
			// allocated until WinVerifyTrust returns.
			IntPtr pFile = Marshal.AllocCoTaskMem(Marshal.SizeOf(trustFile));
			Marshal.StructureToPtr(trustFile, pFile, false);
			uint err;
			try
			{
				Wdata.pWinTrustInfo = pFile;

				GUID_Native my_act = default(GUID_Native);
				my_act.Data1 = 0u;
				my_act.Data2 = 0;
				my_act.Data3 = 0;
				my_act.b1 = my_act.b2 = my_act.b3 = my_act.b4 = my_act.b5 = my_act.b6 = my_act.b7 = my_act.b8 = 0;
				WinTrustNative.SetActionVerifyV2(ref my_act);

				err = (uint)WinTrustNative.WinVerifyTrust(0, ref my_act, ref Wdata);
			}
			finally
			{
				// Releases the unmanaged copy of the path string before freeing the block, on
				// success or exception.
				Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
				Marshal.FreeCoTaskMem(pFile);
			}
			if (err != WinTrustNative.TRUST_E_OK)
			{
				// Any nonzero status not listed becomes ERR_FAIL.
				switch (err)
				{
					case WinTrustNative.TRUST_E_PROVIDER_UNKNOWN:
					case WinTrustNative.TRUST_E_ACTION_UNKNOWN:
					case WinTrustNative.TRUST_E_SUBJECT_FORM_UNKNOWN:
						return ERR_TRUST;
					case WinTrustNative.TRUST_E_SUBJECT_NOT_TRUSTED:
						return ERR_NOTOURS;
					case WinTrustNative.TRUST_E_NOSIGNATURE:
						return ERR_NOSIGN;
					default:
						return ERR_FAIL;
				}
			}
			return ERR_SUCCESS;
		}
	}
}
