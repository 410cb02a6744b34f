/*
 * Plain property holder for two strings, a second-area label text and a timer text, with no change
 * notification.
 */
using GarbeRo.Base;

namespace GarbeRo.Model
{
   public class ColingPrformModel
    {
       public string lblConPSecondArea
       {
           get;
           set;
       }

       public string timer
       {
           get;
           set;
       }

    }
}
