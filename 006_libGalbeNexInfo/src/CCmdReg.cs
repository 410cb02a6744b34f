using System;
using Microsoft.Win32;
using System.Collections;

namespace libGalbeNexInfo
{
    public class CCmdReg
    {
        string m_sRegKeyRoot = "HKEY_CURRENT_USER\\SOFTWARE\\Solvimex\\TSU";

        private bool MapHKEY(ref string sRegKey)
        {
            if (sRegKey.StartsWith("HKLM"))
            {
                sRegKey = sRegKey.Replace("HKLM", "HKEY_LOCAL_MACHINE");
            }
            else if (sRegKey.StartsWith("HKCR"))
            {
                sRegKey = sRegKey.Replace("HKCR", "HKEY_CLASSES_ROOT");
            }
            else if (sRegKey.StartsWith("HKCC"))
            {
                sRegKey = sRegKey.Replace("HKCC", "HKEY_CURRENT_CONFIG");
            }
            else if (sRegKey.StartsWith("HKCU"))
            {
                sRegKey = sRegKey.Replace("HKCU", "HKEY_CURRENT_USER");
            }
            return true;
        }


        public CMachInfo.ReturnCode ReadReg(ref string sValue, string sRegKey, string sName)
        {
            MapHKEY(ref sRegKey);

            sValue = "";
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;
            try
            {
                object val = Registry.GetValue(sRegKey, sName, null);
                if (val != null)
                {
                    retCode = CMachInfo.ReturnCode.RC_SUCCESS;
                    sValue = val.ToString();
                }

            }
            catch (System.Exception ) 
            {
                retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;
            }
            return retCode;
        }

        public CMachInfo.ReturnCode WriteReg(string sRegKey, string sName, string sValue, RegistryValueKind nRegType)
        {
            MapHKEY(ref sRegKey);
            string[] rgsString = { 
                                 "HKEY_CURRENT_USER\\Software\\Solvimex\\TSU\\ZALVINIA", 
                                 "HKEY_CURRENT_USER\\Software\\Solvimex\\TSU\\TSSV2",
                                 "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run",
                                 "HKEY_CURRENT_USER\\Software\\Solvimex\\TSU\\Plugins"
                                 };
            
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_ACCESS_DENIED;
            bool bIsPathOk = false;

            foreach (string sStr in rgsString)
            {
                if (sRegKey.StartsWith(sStr, StringComparison.OrdinalIgnoreCase))
                {
                    bIsPathOk = true;
                    break;
                }
            }

            if(bIsPathOk == true)
            {
                //use microsoft registry object
                try
                {
                    Registry.SetValue(sRegKey, sName, sValue, nRegType);
                    retCode = CMachInfo.ReturnCode.RC_SUCCESS;

                }
                catch (System.Exception) 
                {
                    retCode = CMachInfo.ReturnCode.RC_FAILURE;
                }
            }
            return retCode;
        }

        public CMachInfo.ReturnCode DelReg(string sRegKey, string sName)
        {
            MapHKEY(ref sRegKey);
            string[] rgsString = { "HKEY_CURRENT_USER\\SOFTWARE\\Solvimex\\TSU\\ZALVINIA", 
                                 "HKEY_CURRENT_USER\\SOFTWARE\\Solvimex\\TSU\\Plugins", 
                                 "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"
                                 };


         
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_ACCESS_DENIED;

            bool bIsPathOk = false;
            foreach (string sStr in rgsString)
            {
                if (sRegKey.StartsWith(sStr, StringComparison.OrdinalIgnoreCase))
                {
                    bIsPathOk = true;
                    break;
                }
            }

            if (bIsPathOk == true)
            {
                //Truncate the path, Microsoft registry classes do not work with
                //full path including HKEY
                string sSubKeyName = sRegKey.Replace("HKEY_CURRENT_USER\\", "");

                //use microsoft registry object
                try
                {
                    RegistryKey rkTemp = Registry.CurrentUser.OpenSubKey(sSubKeyName, true);

                    rkTemp.DeleteValue(sName);
                    retCode = CMachInfo.ReturnCode.RC_SUCCESS;
                }               
                catch (System.Exception) 
                {
                    retCode = CMachInfo.ReturnCode.RC_FAILURE;
                }
            }
            return retCode;
        }

        CMachInfo.ReturnCode EnumElements(ref string[] rgsElements, string sRegKey, bool fSubKeys)
        {
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_ACCESS_DENIED;

            if (sRegKey.StartsWith(m_sRegKeyRoot, StringComparison.OrdinalIgnoreCase))
            {
                string sSubKeyName = sRegKey.Replace("HKEY_CURRENT_USER\\", "");

                try
                {
                    RegistryKey rkTmp = Registry.CurrentUser.OpenSubKey(sSubKeyName);
                    ArrayList arrlst = new ArrayList();
                    foreach (string s in (fSubKeys == true) ? rkTmp.GetSubKeyNames() : rkTmp.GetValueNames())
                    {
                        arrlst.Add(s);

                    }
                    rgsElements = (string[])arrlst.ToArray(typeof(string));
                    retCode = CMachInfo.ReturnCode.RC_SUCCESS;
                }
                catch (NullReferenceException)
                {
                    retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;

                }catch (System.Exception)
                {
                    retCode = CMachInfo.ReturnCode.RC_FAILURE;
                }
            }

            return retCode;
        }

        public CMachInfo.ReturnCode EnumRegSubKeys(ref string[] rgsSubKeys, string sRegKey)
        {
            MapHKEY(ref sRegKey);
            return EnumElements(ref rgsSubKeys, sRegKey, true);
        }

        public CMachInfo.ReturnCode EnumRegNames(ref string[] rgsNames, string sRegKey)
        {
            MapHKEY(ref sRegKey);
            return EnumElements(ref rgsNames, sRegKey, false);
        }
       
    }
}
