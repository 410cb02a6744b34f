/*
 * Checks that a string was signed by one of the RSA public keys stored for a region. getPubKeysXML
 * reads every value under the region's PubKeys registry key as key XML. CUpdatesXML tries
 * VerifyData with each key in turn until one succeeds. Any failure along the way yields false
 * rather than an exception.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace libGalbeNexInfo
{
    public class CVerify
    {
        #region Constructor

        public CVerify(string sRegion)
        {
            m_sRegion = sRegion;
        } 
        #endregion

        #region Member
        string m_sRegion;
        String sHashAlgOID = CryptoConfig.MapNameToOID("MD5");
        #endregion
        public string[] getPubKeysXML()
        {
            string sRegPath;
            RegistryKey oRegKey;

            // regional base key
            sRegPath = "SOFTWARE\\Solvimex\\TSU\\Updates\\" + m_sRegion;
    
            // OpenSubKey returns null when Updates\<region>\PubKeys is missing under
            // HKEY_CURRENT_USER, which gives an empty array, so no key can verify.
            oRegKey = Registry.CurrentUser.OpenSubKey(sRegPath + "\\" + "PubKeys");

            ArrayList pubKeyList = new ArrayList();
            if (oRegKey != null)
            {
                using (oRegKey)
                {
                    foreach (string valueName in oRegKey.GetValueNames())
                    {
                        // Every value is taken, whatever its name, in the order the registry lists
                        // them; ToString also turns a non-string value into text.
                        string value = oRegKey.GetValue(valueName).ToString();
                        pubKeyList.Add(value);            
                    }
                }
            }

            return (string[])pubKeyList.ToArray(typeof(string));
        }

        private bool GetDigest(out Byte[] rgbDigest, Byte[] rgbText)
        {
            HashAlgorithm md5 = HashAlgorithm.Create("MD5");
            rgbDigest = md5.ComputeHash(rgbText);
            return true;
        }
    
        public bool VerifyData(String sData, String sDigSigBase64, String sPubKeyXML)
        {
            bool fRetVal = false;
        
            //------------------------------------------
            // Decode Base64 encoded signature
            //------------------------------------------


            try
            {
                // covert the string(utf-16) to string(utf-8)
                Byte []rgbDigest = null;
                // The digest is the MD5 of the UTF-8 bytes of the data, so the same text with a
                // changed character or whitespace gives a different digest.
                GetDigest( out rgbDigest, System.Text.Encoding.UTF8.GetBytes(sData));
                
                // convert base64 digest signtures to bytes
                Byte[] rgbDigSig = System.Convert.FromBase64String(sDigSigBase64);

                RSACryptoServiceProvider rsaCryproProvider = new RSACryptoServiceProvider();
		
                //------------------------------------------
                // Initialize the key from XmlString.
                //------------------------------------------
                try
                {
                    rsaCryproProvider.FromXmlString(sPubKeyXML);

                    //------------------------------------------
                    // Verify the signed hash.
                    //------------------------------------------

                    fRetVal = rsaCryproProvider.VerifyData(rgbDigest, sHashAlgOID, rgbDigSig);
                }
                catch (Exception)
                {
                    fRetVal = false;
                }


            }
                
            catch (Exception)
            {
                // Also reached for a signature that is not valid Base64.
                fRetVal = false;
            }


            return fRetVal;
        }
    }
    
    
}
