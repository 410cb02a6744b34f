namespace RalroVel.Base
{
    public enum EnumWndOrientationMode
    {
        Enum_Landscape,
        Enum_Portrait
    }

    /// <summary>
    /// Design sizes of TLPWindow in device-independent units (see its MaxWinWidth and the other
    /// constants).
    /// </summary>
    public enum EnumWndSize
    {
        Landscape_MaxWidth = 836,
        Landscape_MaxHeight = 468,
        Portrait_MaxWidth = 648,
        Portrait_MaxHeight = 544
    }

    public class WindowSize
    {
        public EnumWndSize Landscape_MaxWidth { get; set; }
        public EnumWndSize Landscape_MaxHeight { get; set; }
        public EnumWndSize Portrait_MaxWidth { get; set; }
        public EnumWndSize Portrait_MaxHeight { get; set; }
    }
}
