using System;
using System.IO;


namespace libGalbeNexInfo
{
    public class CFirstBoot
    {
        private const string S_FBD_SOURCE_BIOS   = "BIOS";
        private const string S_FBD_SOURCE_FBDSYS = "FBD.sys";
        private const string S_FBD_SOURCE_NONE   = "None";
        private string m_sSource = "";    // from FBD.sys, from BIOS or none
        
        public string Source {
            get
            {
                return m_sSource; 
            }
        }  
        private string GetFBDFromBIOS()
        {
            TBIOSCall C = new TBIOSCall();
            return C.GetFirstBootDate(); ;
        }
       private string GetFBDFromFbdSys()
        {
            string sFBD = "";
            string[] sFolders = { Environment.SystemDirectory, Environment.GetEnvironmentVariable("windir") + "\\SysWOW64" };
            foreach ( string sFolder in sFolders)
            {
                try
                {
                    string sFile = $"{sFolder}\\Drivers\\fbd.sys";
                    using (StreamReader stream = File.OpenText(sFile))
                    {
                        sFBD = stream.ReadLine().Split('#')[0];
                        break;
                    }
                }
                catch (Exception) { };
            }
            return sFBD;
        }

        public string getDateFirstBoot()
        {
            m_sSource = S_FBD_SOURCE_FBDSYS;
            string sFBD = GetFBDFromFbdSys();               // --> first get from FBD.SYS file
            if (sFBD == "")
            {
                m_sSource = S_FBD_SOURCE_BIOS;
                sFBD = GetFBDFromBIOS();                    // --> then from BIOS call
                if (sFBD == "")
                {
                    m_sSource = S_FBD_SOURCE_NONE;
                    sFBD = "2001-01-01";                    // --> then set default date
                }
            }
            return sFBD;
        }
    }
}
