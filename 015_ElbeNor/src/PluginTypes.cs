namespace ElbeNor
{
    /// <summary>
    /// The plugin's result codes, with the values of PluginLib.ReturnCode.
    /// </summary>
    internal enum ReturnCode : uint
    {
        OK = PluginLib.ReturnCode.RC_SUCCESS,
        INIT_FAIL = PluginLib.ReturnCode.RC_FAILURE,
        START_FAIL = PluginLib.ReturnCode.RC_FAILURE,
        STOP_FAIL = PluginLib.ReturnCode.RC_FAILURE
    }

    /// <summary>
    /// Indexes of the plugin's pages.
    /// </summary>
    internal enum Pages
    {
        HOMEPAGE = 0
    }
}
