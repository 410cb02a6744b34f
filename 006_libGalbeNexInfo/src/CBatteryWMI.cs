using System.Management;

using Microsoft.Win32;

namespace libGalbeNexInfo
{
    class CBatteryWMI
    {
        private CWMIConnection m_wmiConnection = new CWMIConnection();

        public string GetBatterySerialNumber()
        {
            string sSerialNum = "";

            ManagementScope wmiScope = m_wmiConnection.GetConnectionScope;

            SelectQuery query = new SelectQuery("SELECT * FROM Win32_Battery");
            using (ManagementObjectSearcher search = new ManagementObjectSearcher(wmiScope, query))
            try
            {
                using (ManagementObjectCollection results = search.Get())
                foreach (ManagementObject mgmntObj in results)
                {
                    sSerialNum = mgmntObj["DeviceID"].ToString();
                    if (sSerialNum != "")
                        break;
                }
            }
            catch (ManagementException e)
            {
            }

            return sSerialNum;
        }

    } //class CBatteryWMI

} //namespace libGalbeNexInfo
