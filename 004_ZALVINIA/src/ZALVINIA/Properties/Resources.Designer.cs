namespace ZALVINIA.Properties
{
    #region Using Directives

    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    #endregion

    [GeneratedCode( "System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0" )]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable( EditorBrowsableState.Advanced )]
        public static ResourceManager ResourceManager
        {
            get
            {
                if ( resourceMan == null )
                {
                    resourceMan = new ResourceManager( "ZALVINIA.Properties.Resources", typeof( Resources ).Assembly );
                }
                return resourceMan;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Advanced )]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static string Get( string key )
        {
            return ResourceManager.GetString( key, resourceCulture );
        }

        public static string AccessAgreement_TAIS { get { return Get( "AccessAgreement_TAIS" ); } }
        public static string AccessAgreement_TAIS_OE { get { return Get( "AccessAgreement_TAIS_OE" ); } }
        public static string AccessAgreement_TAP { get { return Get( "AccessAgreement_TAP" ); } }
        public static string AccessAgreement_TCL { get { return Get( "AccessAgreement_TCL" ); } }
        public static string AccessAgreement_TDMK { get { return Get( "AccessAgreement_TDMK" ); } }
        public static string AccessAgreement_TIPL { get { return Get( "AccessAgreement_TIPL" ); } }
        public static string AccessAgreement_TJPN { get { return Get( "AccessAgreement_TJPN" ); } }
        public static string AccessAgreement_TPCS { get { return Get( "AccessAgreement_TPCS" ); } }
        public static string AccessAgreement_TRO { get { return Get( "AccessAgreement_TRO" ); } }
        public static string AccessAgreement_TRO_OE { get { return Get( "AccessAgreement_TRO_OE" ); } }
        public static string AccessAgreement_TSP { get { return Get( "AccessAgreement_TSP" ); } }
        public static string CheckForUpdatesError { get { return Get( "CheckForUpdatesError" ); } }
        public static string CheckForUpdatesToolTip { get { return Get( "CheckForUpdatesToolTip" ); } }
        public static string Common_FlieType { get { return Get( "Common_FlieType" ); } }
        public static string Common_SaveResult { get { return Get( "Common_SaveResult" ); } }
        public static string ConfirmDenyPrivacy { get { return Get( "ConfirmDenyPrivacy" ); } }
        public static string ConfirmDenyPrivacy_OE { get { return Get( "ConfirmDenyPrivacy_OE" ); } }
        public static string ExpiredNotice { get { return Get( "ExpiredNotice" ); } }
        public static string IDS_BUTTON_CLOSE { get { return Get( "IDS_BUTTON_CLOSE" ); } }
        public static string IDS_BUTTON_SAVE { get { return Get( "IDS_BUTTON_SAVE" ); } }
        public static string IDS_DT_FINISH { get { return Get( "IDS_DT_FINISH" ); } }
        public static string IDS_DT_MOTHERBOARD { get { return Get( "IDS_DT_MOTHERBOARD" ); } }
        public static string IDS_DT_MOTHERBOARD_FULLTEST { get { return Get( "IDS_DT_MOTHERBOARD_FULLTEST" ); } }
        public static string IDS_DT_MOTHERBOARD_QUICKTEST { get { return Get( "IDS_DT_MOTHERBOARD_QUICKTEST" ); } }
        public static string IDS_DT_MOTHERBOARD_RESULT_FAIL { get { return Get( "IDS_DT_MOTHERBOARD_RESULT_FAIL" ); } }
        public static string IDS_DT_MOTHERBOARD_RESULT_PASS { get { return Get( "IDS_DT_MOTHERBOARD_RESULT_PASS" ); } }
        public static string IDS_DT_MOTHERBOARD_RESULT_Q_PASS_F_FAIL { get { return Get( "IDS_DT_MOTHERBOARD_RESULT_Q_PASS_F_FAIL" ); } }
        public static string IDS_DT_MOTHERBOARD_RESULT_Q_PASS_F_NONE { get { return Get( "IDS_DT_MOTHERBOARD_RESULT_Q_PASS_F_NONE" ); } }
        public static string IDS_DT_NO { get { return Get( "IDS_DT_NO" ); } }
        public static string IDS_DT_RESULT { get { return Get( "IDS_DT_RESULT" ); } }
        public static string IDS_DT_USB_TEST_FAIL { get { return Get( "IDS_DT_USB_TEST_FAIL" ); } }
        public static string IDS_DT_USB_TEST_PASS { get { return Get( "IDS_DT_USB_TEST_PASS" ); } }
        public static string IDS_EC_VERSION { get { return Get( "IDS_EC_VERSION" ); } }
        public static string IDS_LINK_SETTINGS { get { return Get( "IDS_LINK_SETTINGS" ); } }
        public static string IDS_MODEL_CODE { get { return Get( "IDS_MODEL_CODE" ); } }
        public static string IDS_MODEL_NUM { get { return Get( "IDS_MODEL_NUM" ); } }
        public static string IDS_REPORT_DATE { get { return Get( "IDS_REPORT_DATE" ); } }
        public static string IDS_REPORT_EXPORT_NO_DATA { get { return Get( "IDS_REPORT_EXPORT_NO_DATA" ); } }
        public static string IDS_REPORT_PRINT { get { return Get( "IDS_REPORT_PRINT" ); } }
        public static string IDS_REPORT_PRINT_HARDWAREOVER { get { return Get( "IDS_REPORT_PRINT_HARDWAREOVER" ); } }
        public static string IDS_REPORT_PRINT_ITEMINFO { get { return Get( "IDS_REPORT_PRINT_ITEMINFO" ); } }
        public static string IDS_REPORT_PRINT_MODELINFO { get { return Get( "IDS_REPORT_PRINT_MODELINFO" ); } }
        public static string IDS_REPORT_PRINT_NO_DATA { get { return Get( "IDS_REPORT_PRINT_NO_DATA" ); } }
        public static string IDS_REPORT_PRINT_PCD { get { return Get( "IDS_REPORT_PRINT_PCD" ); } }
        public static string IDS_REPORT_PRINT_ZALVINIA { get { return Get( "IDS_REPORT_PRINT_ZALVINIA" ); } }
        public static string IDS_REPORT_RESULT { get { return Get( "IDS_REPORT_RESULT" ); } }
        public static string IDS_REPORT_TEST_CATEGORY { get { return Get( "IDS_REPORT_TEST_CATEGORY" ); } }
        public static string IDS_REPORT_TEST_ITME { get { return Get( "IDS_REPORT_TEST_ITME" ); } }
        public static string IDS_SHORTCUT_NAME_PCD { get { return Get( "IDS_SHORTCUT_NAME_PCD" ); } }
        public static string IDS_SHORTCUT_NAME_ZALVINIA { get { return Get( "IDS_SHORTCUT_NAME_ZALVINIA" ); } }
        public static string IDS_TAB_DIAGNOSTIC { get { return Get( "IDS_TAB_DIAGNOSTIC" ); } }
        public static string IDS_TITLE_PCD { get { return Get( "IDS_TITLE_PCD" ); } }
        public static string IDS_TITLE_ZALVINIA { get { return Get( "IDS_TITLE_ZALVINIA" ); } }
        public static string InitialBubbleMessage { get { return Get( "InitialBubbleMessage" ); } }
        public static string ListItem_Item { get { return Get( "ListItem_Item" ); } }
        public static string ListItem_Result { get { return Get( "ListItem_Result" ); } }
        public static string ListItemName_BIOSVersion { get { return Get( "ListItemName_BIOSVersion" ); } }
        public static string ListItemName_CPU { get { return Get( "ListItemName_CPU" ); } }
        public static string ListItemName_Graphical { get { return Get( "ListItemName_Graphical" ); } }
        public static string ListItemName_HDDCapacity { get { return Get( "ListItemName_HDDCapacity" ); } }
        public static string ListItemName_Model { get { return Get( "ListItemName_Model" ); } }
        public static string ListItemName_OSVersion { get { return Get( "ListItemName_OSVersion" ); } }
        public static string ListItemName_PartNumber { get { return Get( "ListItemName_PartNumber" ); } }
        public static string ListItemName_PhysicalMemory { get { return Get( "ListItemName_PhysicalMemory" ); } }
        public static string ListItemName_SerialNumber { get { return Get( "ListItemName_SerialNumber" ); } }
        public static string NoLastCheckForUpdates { get { return Get( "NoLastCheckForUpdates" ); } }
        public static string NotSolvimexSystem { get { return Get( "NotSolvimexSystem" ); } }
        public static string NotSolvimexSystem_PCD { get { return Get( "NotSolvimexSystem_PCD" ); } }
        public static string OK { get { return Get( "OK" ); } }
        public static string PluginLoadFailed { get { return Get( "PluginLoadFailed" ); } }
        public static string PluginStopFailed { get { return Get( "PluginStopFailed" ); } }
        public static string PrevInstanceInDiffSession { get { return Get( "PrevInstanceInDiffSession" ); } }
        public static string PrevInstanceInDiffSession_PCD { get { return Get( "PrevInstanceInDiffSession_PCD" ); } }
        public static string PrivacyForm_btnAccept_OE { get { return Get( "PrivacyForm_btnAccept_OE" ); } }
        public static string PrivacyForm_btnDecline_OE { get { return Get( "PrivacyForm_btnDecline_OE" ); } }
        public static string PrivacyForm_labelHeader_OE { get { return Get( "PrivacyForm_labelHeader_OE" ); } }
        public static string ReadSettingsFailed { get { return Get( "ReadSettingsFailed" ); } }
        public static string ReadSettingsFailed_PCD { get { return Get( "ReadSettingsFailed_PCD" ); } }
        public static string ZALVINIAForm_btnAccessAgreement { get { return Get( "ZALVINIAForm_btnAccessAgreement" ); } }
        public static string ZALVINIAForm_btnUpdate { get { return Get( "ZALVINIAForm_btnUpdate" ); } }
        public static string ZALVINIAForm_ButtonCancel { get { return Get( "ZALVINIAForm_ButtonCancel" ); } }
        public static string ZALVINIAForm_exitToolStripMenuItem { get { return Get( "ZALVINIAForm_exitToolStripMenuItem" ); } }
        public static string ZALVINIAForm_lblBasicInformation { get { return Get( "ZALVINIAForm_lblBasicInformation" ); } }
        public static string ZALVINIAForm_lblLastUpdate { get { return Get( "ZALVINIAForm_lblLastUpdate" ); } }
        public static string ZALVINIAForm_lbllPartNum { get { return Get( "ZALVINIAForm_lbllPartNum" ); } }
        public static string ZALVINIAForm_lblModel { get { return Get( "ZALVINIAForm_lblModel" ); } }
        public static string ZALVINIAForm_lblOsVer { get { return Get( "ZALVINIAForm_lblOsVer" ); } }
        public static string ZALVINIAForm_lblSerial { get { return Get( "ZALVINIAForm_lblSerial" ); } }
        public static string ZALVINIAForm_linkAccessAgreement { get { return Get( "ZALVINIAForm_linkAccessAgreement" ); } }
        public static string ZALVINIAForm_linkAccessAgreement_OE { get { return Get( "ZALVINIAForm_linkAccessAgreement_OE" ); } }
        public static string ZALVINIAForm_notifyIcon { get { return Get( "ZALVINIAForm_notifyIcon" ); } }
        public static string ZALVINIAForm_restoreToolStripMenuItem { get { return Get( "ZALVINIAForm_restoreToolStripMenuItem" ); } }
    }
}
