/*
 * Registers a plugin with a single HomePage and forwards lifecycle calls to the plugin base class,
 * turning exceptions into uint result codes. Init builds the page array before calling base.Init.
 * The page constructor casts its parent back to this class, and the page subscribes to
 * JalvaTraChanged during its own Init. A PluginException yields its Code, any other exception
 * yields 2, and success returns the base result.
 */
using System;
using System.Diagnostics;
using PluginLib;

namespace JalvaTra
{
    public delegate void JalvaTraChangedEventHandler();

    internal class JalvaTraPlugin : Plugin
    {
        #region Definitions
        /// <summary>
        /// Init sizes the page array with this value and GetActiveItemCount reports it.
        /// </summary>
        private const uint N_UI_PAGES = 1;

        // Logging TraceSource
        private static TraceSource tsTracer = new TraceSource("JalvaTra.JalvaTraPlugin");
        #endregion

        #region Field Definitions
        private System.ComponentModel.BackgroundWorker m_bgwPrimaryWorker;
        #endregion

        public event JalvaTraChangedEventHandler JalvaTraChanged;
        #region Properties
        private HomePage Home
        {
            // Reads the page that Init stores at index 0.
            get { return (HomePage)m_apipPages[0]; }
        }
        #endregion


        #region Constructor
        public JalvaTraPlugin()
        {
            tsTracer.TraceInformation("[JalvaTraPlugin] ==>");
            // Basic plugin settings.
            m_nDisplayOrder = 400;
            // HomePage's constructor later reassigns Caption from the IDS_TAB_DIAGNOSTIC resource.
            m_sCaption = "lsh";
            m_sName = "JalvaTra";
            m_bmTabImage = null;
            tsTracer.TraceInformation("[JalvaTraPlugin] <==");
        }
        #endregion

        #region Methods Definitions
        /// <summary>
        /// 初始化Plugin先介接窗口;
        /// </summary>
        /// <param name="picContainerApp"></param>
        /// <returns></returns>
        public override uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);
            uint nRC = 0;

            try
            {
                //Initialization state test
                InitStateCheck();


                // Create UI Pages.
                m_apipPages = new PluginPage[N_UI_PAGES];
                // The page constructor loads the language dictionary and casts this plugin to
                // JalvaTraPlugin; the page must be in the array before base.Init runs over the
                // pages.
                m_apipPages[0] = new HomePage(this);


                // Base will iterate over the pages performing some initialization.
                nRC = base.Init(picContainerApp);
            }
            catch (PluginException plgnExcp)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", plgnExcp);
                nRC = (uint)plgnExcp.Code;
            }
            catch (Exception excpCaught)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", excpCaught);
                // Exceptions other than PluginException map to the fixed code 2, the same value
                // Start and Stop use.
                nRC = 2;
            }
            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }

        public override uint GetActiveItemCount()
        {
            tsTracer.TraceInformation("[GetActiveItemCount] ==>");
            uint nActiveItemCount = N_UI_PAGES;
            tsTracer.TraceInformation("[GetActiveItemCount] <== nActiveItemCount [{0}]", nActiveItemCount);
            return nActiveItemCount;
        }

        /// <summary>
        /// Server data is only traced; the method returns 0 for any input.
        /// </summary>
        public override uint ProcessServerData(string sServerData)
        {
            tsTracer.TraceInformation("[ProcessServerData] ==> sServerData [{0}]", sServerData);
            int nRC = 0;
            tsTracer.TraceInformation("[ProcessServerData] <==");
            return (uint)nRC;
        }

        public override uint Start()
        {
            tsTracer.TraceInformation("[Start] ==>");
            uint nRC = 0;

            try
            {
                nRC = base.Start();
            }
            catch (PluginException plgnExcp)
            {
                // Start and Stop trace a PluginException as a warning, while Init traces it as an
                // error.
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", plgnExcp);
                nRC = (uint)plgnExcp.Code;
            }
            catch (Exception excpCaught)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", excpCaught);
                nRC = 2;
            }
            tsTracer.TraceInformation("[Start] <== nRC [{0}]", nRC);
            return nRC;
        }

        public override uint Stop(ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");
            uint nRC = 0;

            try
            {
                nRC = base.Stop(bSuspend);

            }
            catch (PluginException plgnExcp)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", plgnExcp);
                nRC = (uint)plgnExcp.Code;
            }
            catch (Exception excpCaught)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", excpCaught);
                nRC = 2;
            }
            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRC);

            return nRC;
        }
        #endregion
    }
}
