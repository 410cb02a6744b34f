/*
 * Plain holder of two integers, INhubNO and InportNO, with no notification.
 */
using GarbeRo.Base;

namespace GarbeRo.Model
{
   public class listusbNum
    {
       public int INhubNO { get; set; }
       public int InportNO { get; set; }
    }
}
