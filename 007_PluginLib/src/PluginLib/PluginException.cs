using System;

namespace PluginLib
{
    /// <summary> 
    /// All Plugin class exceptions are passed to the system with this class.
    /// </summary>
    /// <remarks> The ErrorCode is language independent.
    /// </remarks>
    public class PluginException : Exception
    {
        private ReturnCode m_nCode;

        public ReturnCode Code
        {
            get { return m_nCode; }
        }

        /// <summary> Ctor 
        /// </summary>
        /// <param name="nCode"> [in] Error code. Some Plugin methods will translate this it UI.
        /// </param>
        /// <param name="sMessage"> [in] Custom message. Only used for support.
        /// </param>
        public PluginException(ReturnCode nCode, string sMessage) : base(sMessage)
        {
            // RC_SUCCESS is a valid code here: Stop uses it to signal a plugin that was already
            // stopped.
            m_nCode = nCode;
        }
    }
}
