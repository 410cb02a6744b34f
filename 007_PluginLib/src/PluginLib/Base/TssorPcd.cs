/*
 * Holds two process-wide strings, a full title and a short name, in static fields behind static
 * get/set properties. Every reader sees the last value set, and each value is null until it is
 * assigned.
 */
using System.Windows;

namespace PluginLib.Base
{
    /// <summary>  Tssor产品PCD公共定义 
    /// </summary>
    public class TssorPcd
    {
        private static string ids_title;
        private static string sd_shortcut_name;
		/// <summary> 产品全称
		/// </summary>
        public static string IDS_TITLE
        {
            get
            {
                return TssorPcd.ids_title;
            }
            set
            {
                TssorPcd.ids_title = value;
            }
        }
		/// <summary> 产品简称
		/// </summary>
        public static string IDS_SHORTCUT_NAME
        {
            get
            {
                return TssorPcd.sd_shortcut_name;
            }
            set
            {
                TssorPcd.sd_shortcut_name = value;
            }
        }
    }
}
