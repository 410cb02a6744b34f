/*
 * Reads a registry value from the 64-bit view, so a 32-bit process sees what 64-bit programs
 * wrote.
 */
using Microsoft.Win32;

namespace GarbeRo.Base
{
    public class RegistryBase
    {
        /// <summary>
        /// Returns the value as a string (a DWORD 1 gives "1"), or null when the key or the value
        /// is missing.
        /// </summary>
        public static string Get64BitRegistryKey(string parentKeyName, string subKeyName, string valueName)
        {
            RegistryHive hive = parentKeyName == "HKEY_LOCAL_MACHINE" ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            using (RegistryKey key = baseKey.OpenSubKey(subKeyName))
            {
                object value = key == null ? null : key.GetValue(valueName);
                return value == null ? null : value.ToString();
            }
        }
    }
}
