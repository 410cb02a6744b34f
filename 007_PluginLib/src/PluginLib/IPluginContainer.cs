using System;
using System.Windows.Media.Imaging;

namespace PluginLib
{
    /// <summary>
    /// DisplayMessage maps these to message box icons in this order: information, warning, error.
    /// </summary>
    public enum SeverityLevel
    {
        SL_INFORMATION,
        SL_WARNING,
        SL_ERROR,
        // Names the other parts use
        Information = SL_INFORMATION, Informational = SL_INFORMATION, SL_INFO = SL_INFORMATION,
        INFO = SL_INFORMATION, INFO_LEVEL = SL_INFORMATION,
        Warning = SL_WARNING, WARN = SL_WARNING, WARNING = SL_WARNING,
        Error = SL_ERROR, ERR = SL_ERROR, ERROR_LEVEL = SL_ERROR, Critical = SL_ERROR,
    }; //SeverityLevel

    /// <summary> Priority flags for user messages.
    /// </summary>
    [Flags]
    public enum UserMessageFlags
    {
        UMF_IMMEDIATE = 0x0001,               // Error messages with higher priority that are immediately shown to the user.
                                              // This flag can be combined with other flags.

        UMF_TRANSIENT = 0x0002,               // Error messages with a lower priority, which the user can be left unnotified.
                                              // This flag can be combined with other flags.
        // Names the other parts use
        Modal = UMF_IMMEDIATE, MB_OK = UMF_IMMEDIATE, N_NONFATAL_ERROR = UMF_TRANSIENT
    };

    /// <summary> Plugin interface container must define.
    /// </summary>
    public interface IPluginContainer
    {
        /// <summary> Called by the Plugin when Checkforupdate enable value is changed.
        /// </summary>
        /// <param name="piSender"> [in] Plugin interface which sends data.
        /// </param>
        /// <param name="bEnable"> [in] True to enable function
        /// </param>
        void EnableCheckForUpdates(Plugin piSender, bool bEnable);

        /// <summary> Called by plugins when logging is needed.
        /// </summary>
        /// <param name="piSender"> [in] Plugin interface which sends data.
        /// </param>
        /// <param name="nSeverity"> [in] Severity of this message.
        /// </param>
        /// <param name="sError"> [in] Error message.
        /// </param>
        void ErrorLog(Plugin piSender, SeverityLevel nSeverity, string sError);

        /// <summary> Called by any plugin to retrieve various system information items.
        /// </summary>
        /// <param name="sPropertyName"> [in] Property name represents as string defined in container derived class.
        /// </param>
        /// <returns> Property value.
        /// </returns>
        string GetProperty(string sPropertyName);

        /// <summary> Called by the Plugin when it is ready to display its UI
        /// </summary>
        /// <param name="piSender"> [in] Plugin interface which sends signal.
        /// </param>
        void PluginReady(Plugin piSender);

        /// <summary> Sets date for next check for update.
        /// </summary>
        /// <param name="dtNextAction"> [in] Next action time.
        /// </param>
        void SetNextActionDate(DateTime dtNextAction);

        /// <summary> Modifies the bitmap on the tab of the plugin.
        /// </summary>
        /// <param name="piSender"> [in] Plugin interface which sends data.
        /// </param>
        /// <param name="bmTabImage"> [in] New image.
        /// </param>
        void SetTabImage(Plugin piSender, BitmapImage bmTabImage);

        /// <summary> Called by plugins when a message has to be shown to the user.
        /// </summary>
        /// <param name="piSender"> [in] Sender object.
        /// </param>
        /// <param name="sTitle"> [in] Message title.
        /// </param>
        /// <param name="sMessage"> [in] Message text.
        /// </param>
        /// <param name="nMessageFlags"> [in] Bit-flags enumeration of type UserMessageFlags. This
        ///     drives the priority of the message.
        /// </param>
        /// <param name="nSeverity"> [in] Severity of this message.
        /// </param>
        void ShowUserMessage(Plugin piSender, string sTitle, string sMessage, UserMessageFlags nMessageFlags, SeverityLevel nSeverity);

        /// <summary> Called to switch to another plugin page.
        /// </summary>
        /// <param name="piSender"> [in] Sender object.
        /// </param>
        /// <param name="sNewPluginPage"> [in] Page to switch to.
        /// </param>
        void SwitchPlugin(Plugin piSender, string sNewPluginPage);

        /// <summary> Container is visible.
        /// </summary>
        /// <returns> Returns visibility
        /// </returns>
        bool Visible();
    }//interface IPluginContainer
}
