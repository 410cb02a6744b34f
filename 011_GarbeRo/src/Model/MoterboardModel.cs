/*
 * Backing store for the motherboard view model: a countdown label string, a boolean flag and two
 * more strings, with no change notification of its own.
 */
using GarbeRo.Base;

namespace GarbeRo.Model
{
   public class MoterboardModel
    {
        public string lblmbtSecondArea
        {
            get;
            set;
        }
        public bool IsRSPEnabled { get; set; }
        public string gifManual
        {
            get;
            set;
        }
        public string QuickFullText
        {
            get;
            set;
        }
    }
}
