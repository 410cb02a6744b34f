namespace TuKeyData
{
	public class CTuKeyData
	{
		// Placeholder: DER-encoded public keys (140 bytes each) of the trusted signing certificates.
		public static byte[,] ValidPublicKeys = new byte[3, 140];
	}
}
