namespace RenroVan
{
    /// <summary>
    /// The plugin's result codes, with the values of PluginLib.ReturnCode.
    /// </summary>
    public enum PluginError : uint
    {
        OK = PluginLib.ReturnCode.RC_SUCCESS,
        SYS = PluginLib.ReturnCode.RC_FAILURE
    }

    /// <summary>
    /// The values under HKCU\SOFTWARE\Solvimex\SystemInformation, in the order the page lists
    /// them; each name is also the registry value name and the suffix of its ListItemName_ label.
    /// </summary>
    public enum ListItemName
    {
        Model,
        ModelNumber,
        ModelCode,
        PartNumber,
        SerialNumber,
        OSVersion,
        CPU,
        PhysicalMemory,
        HDDCapacity,
        IDE,
        Graphical,
        Resolution,
        BIOSVersion,
        ECVersion,
        Sound,
        LAN,
        WirelessLAN,
        Bluetooth,
        Camera,
        Battery,
        TPM
    }
}
