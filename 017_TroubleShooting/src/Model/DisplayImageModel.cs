/*
 * Declares a model with a single settable Uri property for an image source.
 */
using System;

namespace TroubleShooting.Model
{
    public class DisplayImageModel
    {
        #region Property :: MwImageSource
        public Uri MwImageSource
        {
            get;
            set;
        }
        #endregion
   
      
    }
}
