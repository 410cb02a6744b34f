/*
 * Declares a view model class whose only member is a parameterless constructor that does nothing,
 * so instances carry no state.
 */
using TroubleShooting.Model;

namespace TroubleShooting.ViewMode
{
    public class DisplayImageViewModel
    {
        //------------------------------------------------------------
        // Constructor
        //------------------------------------------------------------
        #region Constructor :: DisplayImageViewModel()
        public DisplayImageViewModel()
        {
        }
        #endregion
    }
}
