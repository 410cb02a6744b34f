using System.Windows;
using TroubleShooting.Base;

namespace TroubleShooting.View
{
    /// <summary>
    /// MessageBox displayed by this system .
    /// </summary>
    public enum VelveRa
    {
        /// <summary>
        /// Display the OK button on the MessageBox .
        /// </summary>
        OK,

        /// <summary>
        /// Display the OK and Cancel button on the MessageBox .
        /// </summary>
        OkCancel,

        /// <summary>
        /// Display the Yes button on the MessageBox .
        /// </summary>
        Yes,

        /// <summary>
        /// Display the Yes and No button on the MessageBox .
        /// </summary>
        YesNo,
    }
}
