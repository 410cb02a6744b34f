using System.Runtime.InteropServices;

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

    /// <summary>
    /// Win32 DEVMODE (ANSI, as EnumDisplaySettings is declared).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }
}
