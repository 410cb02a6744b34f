/*
 * Reports whether the battery manager's eco-charge mode is on by reading two mode values under a
 * local-machine key.
 */
using Microsoft.Win32;

namespace TroubleShooting.Base
{
    class TGetRegistry
    {
          public const string REGKEY_BATMANAGER_PATH = @"SOFTWARE\SOLVIMEX\eco Utility\BatteryManager";
          public const string sValueName = "CurrentMode";
          public const string sValueName2 = "CurrentMode2";
        public bool IsEcoChargeModeEnabled()
        {
            bool bEnabled = false;
            RegistryKey RegKeyBatMan;

            // The key is opened for reading only. A missing key leaves RegKeyBatMan null, and the
            // method returns false.
            RegKeyBatMan = Registry.LocalMachine.OpenSubKey(REGKEY_BATMANAGER_PATH,
                RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.ExecuteKey);


            if (RegKeyBatMan != null)
            {
                object oVal1 = RegKeyBatMan.GetValue(sValueName);
                object oVal2 = RegKeyBatMan.GetValue(sValueName2);
                // Comparing ToString results lets both a DWORD 1 and a string "1" count. A missing
                // value counts as off.
                if ((oVal1 != null && oVal1.ToString() == "1") || (oVal2 != null && oVal2.ToString() == "1"))
                {
                    bEnabled = true;
                }
                RegKeyBatMan.Close();
            }
            return bEnabled;
        }
    }
}
