/*
 * Registers the ElbeNor plugin with the plugin host. The constructor fixes its name and display
 * order. Init builds the one HomePage into the page array and then hands off to the base Plugin,
 * and Start and Stop pass straight through to the base class. Each of these lifecycle calls
 * catches every exception, logs it through a shared TraceSource and turns it into a numeric return
 * code, so nothing escapes to the host.
 */
using System;
using System.Diagnostics;
using libGalbeNexInfo.Helper;
using PluginLib;
using PluginLib.Base;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;


namespace ElbeNor
{
    public delegate void GardavanTroubleShootChangedEventHandler();

    internal class ElbeNorPlugin : PluginLib.Plugin
    {
        /// <summary>
        /// One TraceSource shared by all instances; the ==&gt; and &lt;== messages mark entry to
        /// and exit from each method, so a trace log shows the call path.
        /// </summary>
        private static System.Diagnostics.TraceSource tsTracer = new System.Diagnostics.TraceSource("ElbeNor.ElbeNorPlugin");

        /// <summary>
        /// Raised with no arguments; HomePage.Init subscribes to it.
        /// </summary>
        public event GardavanTroubleShootChangedEventHandler GardavanTroubleShootChanged;
        private BackgroundWorker m_bgwPrimaryWorker;

        private const uint N_UI_PAGES = 1;
        /// <summary>
        /// Casts the page slot filled by Init back to HomePage.
        /// </summary>
        private HomePage Home { get { return ((HomePage)m_apipPages[(int)Pages.HOMEPAGE]); } }

        public ElbeNorPlugin()
        {
            tsTracer.TraceInformation("[ElbeNorPlugin] ==>");
            // Set before Init is called; the tab image stays null.
            m_nDisplayOrder = 500;
            m_sName = "ElbeNor";
            m_bmTabImage = null;

            tsTracer.TraceInformation("[ElbeNorPlugin] <==");
        }

        public override uint Init(PluginLib.IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);
            uint nRC = 0;
            try
            {
                // Runs before any page is built, so if it throws, no HomePage is created and the
                // catches below turn the exception into the return code.
                InitStateCheck();

                // One slot per UI page, so Pages.HOMEPAGE must fall inside N_UI_PAGES (1). The
                // HomePage constructor already loads the language dictionary and reads a string
                // resource.
                m_apipPages = new PluginPage[(int)N_UI_PAGES];
                m_apipPages[(int)Pages.HOMEPAGE] = new HomePage(this);
                nRC = base.Init(picContainerApp);
            }
            catch (PluginException oException)
            {
                // A PluginException carries its own return code, which is passed on unchanged; any
                // other exception becomes INIT_FAIL.
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", oException);
                nRC = (uint)oException.Code;
            }
            catch (Exception oException)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", oException);
                nRC = (uint)ReturnCode.INIT_FAIL;
            }
            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return (nRC);
        }

        public override uint GetActiveItemCount()
        {
            tsTracer.TraceInformation("[GetActiveItemCount] ==>");
            // Fixed at 1 whatever the plugin's state.
            uint nActiveItemCount = 1;

            tsTracer.TraceInformation("[GetActiveItemCount] <== nActiveItemCount [{0}]", nActiveItemCount);
            return (nActiveItemCount);
        }

        public override uint ProcessServerData(string sServerData)
        {
            // The server data is only traced; the method always reports OK.
            tsTracer.TraceInformation("[ProcessServerData] ==> sServerData [{0}]", sServerData);
            int nRC = (int)ReturnCode.OK;

            tsTracer.TraceInformation("[ProcessServerData] <==");
            return ((uint)nRC);
        }

        public override uint Start()
        {
            tsTracer.TraceInformation("[Start] ==>");
            uint nRC = (uint)ReturnCode.OK;
            try
            {
                nRC = base.Start();
            }
            catch (PluginException oException)
            {
                // Same mapping as Init, but plugin exceptions are logged as warnings here, and
                // other failures return START_FAIL.
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", oException);
                nRC = (uint)oException.Code;
            }
            catch (Exception oException)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", oException);
                nRC = (uint)ReturnCode.START_FAIL;
            }
            tsTracer.TraceInformation("[Start] <== nRC [{0}]", nRC);
            return (nRC);
        }

        public override uint Stop(ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");
            uint nRC = (uint)ReturnCode.OK;
            try
            {
                // bSuspend is passed on unchanged; failures map to the exception's code or
                // STOP_FAIL, as in Start.
                nRC = base.Stop(bSuspend);
            }
            catch (PluginException oException)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", oException);
                nRC = (uint)oException.Code;
            }
            catch (Exception oException)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", oException);
                nRC = (uint)ReturnCode.STOP_FAIL;
            }
            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRC);
            return (nRC);
        }
    }
}
