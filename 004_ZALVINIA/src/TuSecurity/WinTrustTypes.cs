/*
 * The wintrust.dll structures that WinVerifyTrust takes: the action GUID, the trust data and the
 * file to check.
 */
using System;
using System.Runtime.InteropServices;
namespace TuSecurity
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct GUID_Native
	{
		public uint Data1;
		public ushort Data2;
		public ushort Data3;
		public byte b1, b2, b3, b4, b5, b6, b7, b8;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct WINTRUST_DATA
	{
		public uint cbStruct;
		public IntPtr pPolicyCallbackData;
		public IntPtr pSIPClientData;
		public uint dwUIChoice;
		public uint fdwRevocationChecks;
		public uint dwUnionChoice;
		public IntPtr pWinTrustInfo;
		public uint dwStateAction;
		public IntPtr hWVTStateData;
		public string pwszURLReference;
		public uint dwProvFlags;
		public uint dwUIContext;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct WINTRUST_FILE_INFO
	{
		public uint cbStruct;
		public string pcwszFilePath;
		public IntPtr hFile;
		public IntPtr pgKnownSubject;
	}
}
