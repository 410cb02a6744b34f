/*
 * Plugin entry class that hosts a single home page. The constructor sets tab metadata. Init
 * creates the page, which immediately loads language resources and reads device data, and then
 * hands off to the base Init. Start and Stop wrap the base implementations. Each lifecycle call
 * returns a numeric code: a PluginException contributes its own Code, and any other exception
 * becomes 2. RefresHomeDataPlugin forwards refresh requests to the page.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
 
using PluginLib;
using PluginLib.Base;

namespace PrineNor
{
    public class PrineNorPlugin : Plugin
    {
        private static TraceSource tsTracer = new TraceSource("PrineNor.PrineNorPlugin");

        private const UInt32 N_UI_PAGES = 1;

        private BackgroundWorker m_bgwPrimaryWorker = null;
        
        /// <summary>
        /// Casts slot 0 of the page array, so it only works after Init has filled it with a
        /// HomePage.
        /// </summary>
        private HomePage PrineNorPage
        {
            get{ return (HomePage)m_apipPages[0]; }
            }

        public PrineNorPlugin()
        {
            tsTracer.TraceInformation("[PrineNorPlugin] ==>");

            m_nDisplayOrder = 100;
            m_sCaption = "tab";
            m_sName = "Home";
            m_bmTabImage = null;

            tsTracer.TraceInformation("[PrineNorPlugin] <==");
        }

        public override UInt32 Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);

            UInt32 nRetCode = 0;

            try
            {
                InitStateCheck();

                // Sized by N_UI_PAGES, which is 1, so the home page is the only entry.
                m_apipPages = new PluginPage[N_UI_PAGES];
                // Constructing the page runs every device read. A failing native DLL call
                // therefore ends up in the generic catch below, and Init returns 2 without calling
                // base.Init.
                m_apipPages[0] = new HomePage(this);

                nRetCode = base.Init(picContainerApp);
            }

            catch (PluginException e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                // The exception's own Code becomes the return value instead of the generic 2.
                nRetCode = (UInt32)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRetCode = 2;
            }

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRetCode);
            return nRetCode;
        }
        
        public override UInt32 GetActiveItemCount()
        {
            tsTracer.TraceInformation("[GetActiveItemCount] ==>");

            // Reports the fixed page count, 1, regardless of any state.
            UInt32 nActiveItemCount = N_UI_PAGES;

            tsTracer.TraceInformation("[GetActiveItemCount] <== nActiveItemCount [{0}]", nActiveItemCount);
            return nActiveItemCount;
        }

        public override UInt32 ProcessServerData(String sServerData)
        {
            tsTracer.TraceInformation("[ProcessServerData] ==> sServerData [{0}]", sServerData);

            // The server data is only traced; the method always returns 0.
            int nRetCode = 0;

            tsTracer.TraceInformation("[ProcessServerData] <==");
            return (UInt32)nRetCode;
        }

        public override UInt32 Start()
        {
            tsTracer.TraceInformation("[Start] ==>");

            UInt32 nRetCode = 0;

            try
            {
                nRetCode = base.Start();
            }

            catch (PluginException e)
            {
                // Unlike in Init, a PluginException from Start or Stop is traced as a warning
                // rather than an error.
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
                nRetCode = (UInt32)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRetCode = 2;
            }

            tsTracer.TraceInformation("[Start] <== nRC [{0}]", nRetCode);
            return nRetCode;
        }

        public override UInt32 Stop(ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");

            UInt32 nRetCode = 0;

            try
            {
                nRetCode = base.Stop(bSuspend);
            }

            catch (PluginException e)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
                nRetCode = (UInt32)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRetCode = 2;
            }

            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRetCode);
            return nRetCode;
        }

        public override void RefresHomeDataPlugin()
        {
            // Re-reads power, temperature and update counts into the shared view model. It relies
            // on Init having created the page.
            PrineNorPage.HomestartWindow();
        }


    }
}
