/*
 * Plugin entry object for the system information page, driven by the host through Init, Start,
 * Stop and the refresh call. Init builds the one page and registers it with the base plugin. Each
 * lifecycle method turns a PluginException into its own code, and any other exception into
 * PluginError.SYS, instead of throwing. The refresh method reads the current display mode through
 * user32, rewrites the stored resolution value under HKEY_CURRENT_USER, and then asks the page's
 * view model to rebuild its list from the registry.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using PluginLib;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using DEVMODE = PluginLib.Win32Type.DEVMODE;

namespace RenroVan
{
    public delegate void BasicInfoChangedEventHandler(object sender);

    public class RenroVanPlugin : Plugin
    {
        /////////////////////////////////////////////////////////////////////
        // Resolution change when external monitor connection status changed 
        [System.Runtime.InteropServices.DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
        [System.Runtime.InteropServices.DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);
        /// <summary>
        /// Passed as modeNum to EnumDisplaySettings to ask for the mode currently in use rather
        /// than an entry from the mode list.
        /// </summary>
        public const int ENUM_CURRENT_SETTINGS = -1;
        /////////////////////////////////////////////////////////////////////
        
        #region event define
        public event BasicInfoChangedEventHandler BasicInfoChanged;
        #endregion

        //------------------------------------
		//  PUBLIC DATA
		//------------------------------------
		public String m_sModel;
		public String m_sSerial;
		public String m_sPartNum;
		public String m_sOsName;
		public String m_sOsServicePack;
        public DateTime m_dtLastCheckForUpdates;

		//------------------------------------
		//  PRIVATE DATA
		//------------------------------------
		private System.ComponentModel.BackgroundWorker m_bgwPrimaryWorker;

		//------------------------------------
		//  CONST DATA
		//------------------------------------
		private const UInt32 N_UI_PAGES = 1;
		
		
		/// <summary>
		/// Shared by every instance; each traced method writes a ==&gt; line on entry and a &lt;==
		/// line, with its return code where it has one, on exit.
		/// </summary>
		static private System.Diagnostics.TraceSource tsTracer = new System.Diagnostics.TraceSource("RenroVan.RenroVanPlugin");
        /// <summary>
        /// Valid only after Init has filled slot 0 of the page array, and the cast assumes that
        /// slot holds a BasicInformation.
        /// </summary>
        private BasicInformation BasicInformation
        {
            get
            {
                return (BasicInformation)m_apipPages[0];
            }
        }

        public RenroVanPlugin()
        {
            tsTracer.TraceInformation("[RenroVanPlugin] ==>");
            m_nDisplayOrder = 700;
            m_sCaption = "FJW";
            m_sName = "System information";
            m_bmTabImage = null;
            tsTracer.TraceInformation("[RenroVanPlugin] <==");
        }

        public override UInt32 Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);

            UInt32 nRC = (UInt32)PluginError.OK;
            try
            {
                InitStateCheck();
                // The array is sized by N_UI_PAGES, the same count GetActiveItemCount reports, and
                // the page is created before base.Init is called.
                m_apipPages = new PluginPage[N_UI_PAGES];

                m_apipPages[0] = new BasicInformation(this);
                nRC = base.Init(picContainerApp);
            }
            catch (PluginException eError)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", eError);				
                // A PluginException keeps its own error code as the result, while anything else
                // caught below is reported as PluginError.SYS.
                nRC = (UInt32)eError.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (UInt32)PluginError.SYS;
            }

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }

        public override UInt32 GetActiveItemCount()
        {
            tsTracer.TraceInformation("[GetActiveItemCount] ==>");
            // The count is the fixed page count, 1, not a count of items read.
            UInt32 nActiveItemCount = N_UI_PAGES;
            tsTracer.TraceInformation("[GetActiveItemCount] <== nActiveItemCount [{0}]", nActiveItemCount);
            return nActiveItemCount;
        }

        public override UInt32 ProcessServerData(String sServerData)
        {
            tsTracer.TraceInformation("[ProcessServerData] ==> sServerData [{0}]", sServerData);
            // Server data is only traced, and the result is always OK.
            Int32 nRC = (Int32)PluginError.OK;
            tsTracer.TraceInformation("[ProcessServerData] <==");
            return (UInt32)nRC;
        }

        public override UInt32 Start()
        {
            tsTracer.TraceInformation("[Start] ==>");
            UInt32 nRC = (UInt32)PluginError.OK;
            try
            {
                nRC = base.Start();
            }
            catch (PluginException eError)
            {
                // Unlike Init, a PluginException from the base start is traced as a warning, not
                // an error.
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", eError);
                nRC = (UInt32)eError.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (UInt32)PluginError.SYS;
            }
            tsTracer.TraceInformation("[Start] <== nRC [{0}]", nRC);
            return nRC;
        }

        public override UInt32 Stop(ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");
            UInt32 nRC = (UInt32)PluginError.OK;
            try
            {
                nRC = base.Stop(bSuspend);
            }
            catch (PluginException eError)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", eError);
                nRC = (UInt32)eError.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (UInt32)PluginError.SYS;
            }

            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Refreshes the basic info when the external monitor connection status changed
        /// </summary>
        public override void RefresBasInfonDataPlugin()
        {
            string resolutionHeight = "";
            string resolutionWidth = "";

            DEVMODE vDevMode = new DEVMODE();
            // Win32 reads dmSize to know which DEVMODE layout the caller passed, so it is set from
            // the marshalled size before the call.
            vDevMode.dmSize = (short)Marshal.SizeOf(vDevMode);
            // A null device name selects the display device of the calling thread; a zero return
            // means the mode could not be read, and nothing is changed.
            if (EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref vDevMode) != 0)
            {
                resolutionHeight = vDevMode.dmPelsHeight.ToString();
                resolutionWidth = vDevMode.dmPelsWidth.ToString();
                RegistryKey tRegKey = Registry.CurrentUser;
                RegistryKey tResolution = tRegKey.OpenSubKey("SOFTWARE\\Solvimex\\SystemInformation", true);
                // Requires the key and its Resolution value to exist, because OpenSubKey returns
                // null for a missing key and GetValue returns null for a missing value, and either
                // case throws here.
                string sTemp = tResolution.GetValue("Resolution").ToString();
                // Only the text from the last space onward is kept from the old value: with a new
                // 1920 by 1080 mode, a stored "1366 x 768 tail" becomes "1920 x 1080 tail". A
                // stored value with no space makes Substring(-1) throw.
                string sResolution = resolutionWidth + " x " + resolutionHeight + sTemp.Substring(sTemp.LastIndexOf(" "));
                tResolution.SetValue("Resolution", sResolution);
                // The handle opened above is the one that receives SetValue, so it is flushed and
                // closed together with the CurrentUser root.
                tResolution.Flush();
                tResolution.Close();
                tRegKey.Flush();
                tRegKey.Close();

                // Rebuilding the list re-reads every row from the registry, so the new resolution
                // text appears on the page.
                if (BasicInformation != null)
                {
                    ViewModel.BasicInfoViewModel viewModel = BasicInformation.DataContext as ViewModel.BasicInfoViewModel;
                    if (viewModel != null)
                        viewModel.InitItemList();
                }
            } 
        }
    }

}
