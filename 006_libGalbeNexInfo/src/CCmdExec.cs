/*
 * Plain data holders that CSerializeXML turns into XML with XmlSerializer for commands and
 * responses.
 */
using System;

namespace libGalbeNexInfo
{
    public  class CCmdExec
    {
        public String sCmd;
        public String[] rgsParam;
    }

    public class  CCmdResp
    {
        public CMachInfo.ReturnCode CC;
        public String[] rgsResult;
        public String sPathResult = "";
    }
}
