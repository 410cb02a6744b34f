/*
 * Plain pair of a USB test number and its result text.
 */
using GarbeRo.Base;

namespace GarbeRo.Model
{
   public class listUsbTestResult
    {
       public int IusbTNum { get; set; }
       public string SusbTResult { get; set; }
    }
}
