/*
 * Describes one entry of the plugin list: its text, tooltip, drag setting and a pair of icon
 * resource URIs. The constructor picks the normal and selected icons for a fixed set of item names
 * by exact, case-sensitive match. The XmlAttribute marks give XmlSerializer the attribute names,
 * while ID, Name and the two button handlers are excluded from serialization.
 */
using System;
using System.Xml.Serialization;

namespace ZALVINIA
{
     public class ZALVINIAPluginListItem
    {
        public ZALVINIAPluginListItem(string sItemName)
        {
            // Tooltips are on unless set otherwise later.
            IsShowToolTip = true;
            defaultIconPath = null;
            slectedIconPath = null;
			switch (sItemName)
			{
                // Pack URIs refer to images built into the application. Each pair is the normal
                // icon and its "_s" selected variant, so "Home" gives Home.png and Home_s.png.
                case "Home":
                   defaultIconPath = "pack://application:,,,/Images/Home.png";
                    slectedIconPath = "pack://application:,,,/Images/Home_s.png";
                    break;
                case "swupdates":
                    defaultIconPath ="pack://application:,,,/Images/SoftwareUpdate.png";
                    slectedIconPath = "pack://application:,,,/Images/SoftwareUpdate_s.png";
                    break;
                case "alerts":
                    defaultIconPath = "pack://application:,,,/Images/Alarts.png";
                    slectedIconPath = "pack://application:,,,/Images/Alarts_s.png";
                    break;
                case "JalvaTra":
                    defaultIconPath = "pack://application:,,,/Images/DiagnosticTools.png";
                    slectedIconPath = "pack://application:,,,/Images/DiagnosticTools_s.png";
                    break;
                case "ElbeNor":
                    defaultIconPath = "pack://application:,,,/Images/Troubleshooting.png";
                    slectedIconPath = "pack://application:,,,/Images/Troubleshooting_s.png";
                    break;
                case "Report":
                    defaultIconPath = "pack://application:,,,/Images/Report.png";
                    slectedIconPath = "pack://application:,,,/Images/Report_s.png";
                    break;
                case "System information":
                    defaultIconPath = "pack://application:,,,/Images/SystemInformation.png";
                    slectedIconPath = "pack://application:,,,/Images/SystemInformation_s.png";
                    break;
                case "Setting":
                    defaultIconPath = "pack://application:,,,/Images/Settings.png";
                    slectedIconPath = "pack://application:,,,/Images/Settings_s.png";
                    break;
                // Unlisted names, including differently cased ones such as "home", keep both icon
                // paths null.
                default:
                    break;
            }

             

        }
        [XmlAttribute("Text")]
        public string sText { get; set; }
        [XmlAttribute("ToolTip")]
        public string sTipInfo { get; set; }
        [XmlAttribute("IsShowToolTip")]
        public bool IsShowToolTip { get; set; }
        /// <summary>
        /// With no XmlAttribute mark, XmlSerializer writes these two public properties as child
        /// elements rather than attributes.
        /// </summary>
        public string defaultIconPath { get; set; }
        public string slectedIconPath { get; set; }
        [XmlAttribute("sAllowDrop")]
        public bool sAllowDrop { get; set; }
        [XmlIgnore]
        public uint ID { get; set; }
        [XmlIgnore]
        public string Name { get; set; }
        /// <summary>
        /// Plain public delegate fields, so any holder of the item can replace or invoke them.
        /// </summary>
        [XmlIgnore]
        public System.EventHandler OnPluginButton;
        [XmlIgnore]
        public System.EventHandler OnPluginButtonMouseLeave;
    }
}
