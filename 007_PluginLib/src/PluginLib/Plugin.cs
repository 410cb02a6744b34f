using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using libGalbeNexInfo;
using PluginLib.Properties;
using Microsoft.Win32;
namespace PluginLib
{
    /// <summary>
    /// Values are passed as uint-backed codes, so reordering members changes the numbers every
    /// caller and page sees.
    /// </summary>
    public enum ActionCode : uint
    {
        AC_STOP,                // stop execution and save information to storage
        AC_START,               // start execution
        AC_PAUSE,               // pause execution  - do not save to storage
        AC_RESUME,              // resume execution from pause
        AC_MINIMIZE,            // currently minimized - if plugin is using resources. do not process
        AC_RESTORE,             // currently maximized - resume processing
        AC_REFRESH,             // currently visible - Refresh data
        /// <summary>
        /// Marks the end of the range, so new codes must be inserted before it.
        /// </summary>
        AC_LAST,                // this should always be the last code - do not use as argument
        // Names the host uses
        CloseApp = AC_STOP, Suspend = AC_PAUSE, Minimize = AC_MINIMIZE, Resume = AC_RESTORE
    }

    /// <summary> 
    /// Plugin base class. 
    /// </summary>
    /// <remarks> All plugin classes should be derived from this base class. </remarks>
    public class Plugin
    {
        /// <summary>
        /// Matches EventLoggerCallback, so that method can be handed out wherever this delegate is
        /// expected.
        /// </summary>
        public delegate void EventLogger(SeverityLevel nSeverity, string sError);

        public const string S_PRODUCT_NAME_ID = "Solvimex.ServiceStation";

        /// <summary>
        /// Moves from uninitialized to stopped in Init, then between stopped and started in Start
        /// and Stop. Nothing here returns a plugin to uninitialized.
        /// </summary>
        public enum RunState
        {
            ST_UNINITIALIZED,       // plugin is not initialized
            ST_STOPPED,             // plugin is initialized but operation is stopped
            ST_STARTED,             // plugin is started
            RUN = ST_STARTED
        }

        private static TraceSource tsTracer = new TraceSource("PluginLib.Plugin");

        // Create service code mapping table.
        private static Dictionary<CMachInfo.ReturnCode, PluginLib.ReturnCode> m_dictServiceCodeConvertor =
            new Dictionary<CMachInfo.ReturnCode, PluginLib.ReturnCode>();
        /// <summary>
        /// Any code missing here is rendered by ErrorCodeToString as the unknown text followed by
        /// the number.
        /// </summary>
        private static Dictionary<PluginLib.ReturnCode, string> m_dictRetCodeToString =
            new Dictionary<PluginLib.ReturnCode, string>();

        /// <summary>
        /// Stays null until Init runs, so DisplayMessage and EventLoggerCallback must not be called
        /// before Init.
        /// </summary>
        protected IPluginContainer m_picContainerApp;
        protected string m_sCaption;
        protected uint m_nDisplayOrder;
        protected string m_sName;
        private RunState m_nState;
        protected BitmapImage m_bmTabImage;
        /// <summary>
        /// A derived class must fill this before Init, Start, Stop, Save or Refresh, because each
        /// of them loops over it directly.
        /// </summary>
        protected PluginPage[] m_apipPages;

        /// <summary>
        /// Both tables are filled once per AppDomain, before any plugin instance exists, and are
        /// only read afterwards.
        /// </summary>
        static Plugin()
        {
            tsTracer.TraceInformation("[static Plugin] ==>");

            m_dictServiceCodeConvertor.Add(CMachInfo.ReturnCode.RC_SUCCESS, PluginLib.ReturnCode.RC_SUCCESS);
            m_dictServiceCodeConvertor.Add(CMachInfo.ReturnCode.RC_ACCESS_DENIED, PluginLib.ReturnCode.RC_ACCESS_DENIED);
            m_dictServiceCodeConvertor.Add(CMachInfo.ReturnCode.RC_FAILURE, PluginLib.ReturnCode.RC_FAILURE);
            // A missing key or value from the service is reported as a missing resource, which lets the
            // registry readers treat it as acceptable rather than throwing.
            m_dictServiceCodeConvertor.Add(CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND, PluginLib.ReturnCode.RC_RESOURCE_NOT_FOUND);

            m_dictRetCodeToString.Add(ReturnCode.RC_ACCESS_DENIED, PluginLib.Properties.Resources.RC_AccessDenied);
            m_dictRetCodeToString.Add(ReturnCode.RC_FAILURE, PluginLib.Properties.Resources.RC_Failure);
            m_dictRetCodeToString.Add(ReturnCode.RC_INVALID_ARG, PluginLib.Properties.Resources.RC_InvalidArg);
            m_dictRetCodeToString.Add(ReturnCode.RC_INVALID_OP, PluginLib.Properties.Resources.RC_InvalidOp);
            m_dictRetCodeToString.Add(ReturnCode.RC_RESOURCE_NOT_FOUND, PluginLib.Properties.Resources.RC_ResourceNotFound);
            m_dictRetCodeToString.Add(ReturnCode.RC_SUCCESS, PluginLib.Properties.Resources.RC_Success);
            m_dictRetCodeToString.Add(ReturnCode.XmlStructureError, PluginLib.Properties.Resources.RC_XmlStructureError);
            m_dictRetCodeToString.Add(ReturnCode.OptionalTargetMissing, PluginLib.Properties.Resources.RC_OptionalTargetMissing);
            m_dictRetCodeToString.Add(ReturnCode.MachDependError, PluginLib.Properties.Resources.RC_MachDependError);
            
            tsTracer.TraceInformation("[static Plugin] <==");
        }
        
        public string Caption
        {
            get { return m_sCaption; }
            set { m_sCaption = value; }
        }

        public string Name
        {
            get { return m_sName; }
        }

        public uint DisplayOrder
        {
            get { return m_nDisplayOrder; }
            set { m_nDisplayOrder = value; }
        }

        /// <summary> This is the default root node path for plugin properties in Registry.
        /// </summary>
        protected string RegPath
        {
            // Uses the HKCU abbreviation that the CMachInfo registry calls take. For plugin "X"
            // and partial path "Cfg" the full key is HKCU\SOFTWARE\Solvimex\TSU\Plugins\X\Cfg.
            get { return @"HKCU\SOFTWARE\Solvimex\TSU\Plugins\" + m_sName; }
        }

        /// <summary> This is the default root node path for plugin user specific properties in Registry.
        /// </summary>
        protected string RegUserPath
        {
            // Registry.GetValue and SetValue need the full hive name, so the user paths are
            // spelled out as HKEY_CURRENT_USER.
            get { return @"HKEY_CURRENT_USER\Software\Solvimex\TSU\Plugins\" + m_sName; }
        }
        
        public RunState State
        {
            get { return m_nState; }
        }

        public BitmapImage TabImage
        {
            get { return m_bmTabImage; }
        }

        //**************************************************************************
        // Ctor
        //**************************************************************************
        protected Plugin()
        {
            tsTracer.TraceInformation("[Plugin] ==>");

            m_sCaption = "Plugin";

            tsTracer.TraceInformation("[Plugin] <==");
        }

        /// <summary> Function to translate return code to user friendly string.
        /// </summary>
        /// <param name="nCode"> [in] Return Code to translate.
        /// </param>
        /// <returns> Translated string.
        /// </returns>
        public virtual string ErrorCodeToString(uint nCode)
        {
            tsTracer.TraceInformation("[ErrorCodeToString] ==> nCode [{0}]", nCode);

            string sError;
            try
            {
                // A cast never fails, so an unmapped code reaches the catch as a
                // KeyNotFoundException. For example, 99 becomes the unknown text plus " 99".
                sError = m_dictRetCodeToString[(ReturnCode)nCode];
            }
            catch (System.Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex);
                sError = Resources.RC_Unknown + " " + nCode;
            }

            tsTracer.TraceInformation("[ErrorCodeToString] <== sError [{0}]", sError);
            return sError;
        }//ErrorCodeToString( uint nCode )

        /// <summary> A helper method that calls the container application error log method.
        /// </summary>
        /// <param name="nSeverity"> [in] Severity level.
        /// </param>
        /// <param name="sError"> [in] Error message.
        /// </param>
        protected void EventLoggerCallback(SeverityLevel nSeverity, string sError)
        {
            m_picContainerApp.ErrorLog(this, nSeverity, sError);
        }

        /// <summary>
        /// Returns RC_SUCCESS or nAcceptable. Any other mapped result, including an unmapped code
        /// that became RC_FAILURE, throws a PluginException carrying that code.
        /// </summary>
        protected static ReturnCode ServiceCodeConvert(CMachInfo.ReturnCode nSC, ReturnCode nAcceptable)
        {
            tsTracer.TraceInformation("[ServiceCodeConvert] ==> nSC [{0}] nAcceptable [{1}]", nSC, nAcceptable);

            PluginLib.ReturnCode nRC = PluginLib.ReturnCode.RC_SUCCESS;

            // Map Service return codes to the Plugin return codes.
            try
            {
                nRC = m_dictServiceCodeConvertor[nSC];
            }
            catch (System.Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex);
                nRC = PluginLib.ReturnCode.RC_FAILURE;
            }

            // Passing RC_SUCCESS as nAcceptable means every non-success code throws.
            if (nRC != PluginLib.ReturnCode.RC_SUCCESS && nRC != nAcceptable)
            {
                throw new PluginException(nRC, "Service error!");
            }

            tsTracer.TraceInformation("[ServiceCodeConvert] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary> Retrieves the number of active plugin items.
        /// </summary>
        /// <returns> Number of active plugin items.
        /// </returns>
        public virtual uint GetActiveItemCount()
        {
            tsTracer.TraceInformation("[GetActiveItemCount] ==>");
            return 0;
        }

        /// <summary>
        /// Returns the live array, not a copy, so changes made by callers affect the plugin.
        /// </summary>
        public PluginPage[] GetPluginPages()
        {
            tsTracer.TraceInformation("[GetPluginPages] m_apipPages [{0}]", m_apipPages);
            return m_apipPages;
        }

        /// <summary> This function initializes the Plugin and all children.
        /// </summary>
        /// <param name="picContainerApp"> [in] Container that supplies helper methods and information items.
        /// </param>
        public virtual uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);

            if (picContainerApp == null)
            {
                throw new System.ArgumentException("picContainerApp cannot be null!");
            }
            m_picContainerApp = picContainerApp;

            uint nRC = 0;

            // Every page is initialized even after one fails. Only the first non-zero page code is
            // returned.
            foreach (PluginPage ppPage in m_apipPages)
            {
                uint nPageRC;

                nPageRC = ppPage.Init(m_picContainerApp);
                if (nRC == 0)
                {
                    nRC = nPageRC;
                }
            }

            // The plugin becomes stopped even when a page returned an error, so Start is allowed
            // afterwards.
            m_nState = RunState.ST_STOPPED;

            tsTracer.TraceInformation("[Init] <== m_nState [{0}] nRC [{1}]", m_nState, nRC);
            return nRC;
        }

        /// <summary>
        /// Throws unless Init has never completed. Use it to stop a second initialization.
        /// </summary>
        protected void InitStateCheck()
        {
            tsTracer.TraceInformation("[InitStateCheck] ==>");

            if (State != RunState.ST_UNINITIALIZED)
            {
                throw new PluginException(ReturnCode.RC_INVALID_OP, "Plugin not uninitialized!");
            }

            tsTracer.TraceInformation("[InitStateCheck] <==");
        }//InitStateCheck()
                
        /// <summary> Checks for critical items.
        /// </summary>
        public virtual void CheckForCriticalItems()
        {
            tsTracer.TraceInformation("[CheckForCriticalItems] ==>");

            tsTracer.TraceInformation("[CheckForCriticalItems] <==");
        }

        public virtual void NotificationMessageClicked()
        {
            tsTracer.TraceInformation("[NotificationMessageClicked] ==>");

            tsTracer.TraceInformation("[NotificationMessageClicked] <==");
        }

        /// <summary> Receives data from the server to process.
        /// </summary>
        /// <param name="sServerData"> [in] Data received from the server.
        /// </param>
        public virtual uint ProcessServerData(string sServerData)
        {
            // Derived plugins that receive server data must override this, because calling the
            // base method always throws.
            throw new System.NotImplementedException("ProcessServerData must be implemented in derived class.");
         }
       
        public virtual void RefresHomeDataPlugin()
        {
            tsTracer.TraceInformation("[RefresHomeDataPlugin] ==>");
            tsTracer.TraceInformation("[RefresHomeDataPlugin] <==");
        }
        
        public virtual void RefresBasInfonDataPlugin()
        {
            tsTracer.TraceInformation("[RefresBasInfonDataPlugin] ==>");

            tsTracer.TraceInformation("[RefresBasInfonDataPlugin] <==");
        }

        /// <summary> Checks that the plugin is stopped.
        /// </summary>
        protected void ProcessServerDataStateCheck()
        {
            tsTracer.TraceInformation("[ProcessServerDataStateCheck] ==>");

            if (State != RunState.ST_STOPPED)
            {
                throw new PluginException(ReturnCode.RC_INVALID_OP, "Plugin not stopped!");
            }

            tsTracer.TraceInformation("[ProcessServerDataStateCheck] <==");
        }//ProcessServerDataStateCheck()


        //**************************************************************************

        /// <summary> Helper method to retrieve Plugin properties from Registry.
        /// </summary>
        /// <param name="sPartialPath"> [in] Partial path to the property.
        /// </param>
        /// <param name="sName"> [in] Name of the property we are attempting to read.
        /// </param>
        /// <param name="nValue"> [out] Read value.
        /// </param>
        /// <returns> Returns operation success code.
        /// </returns>
        public ReturnCode ReadProperty(string sPartialPath, string sName, out int nValue)
        {
            tsTracer.TraceInformation("[ReadProperty] ==> sPartialPath [{0}] sName [{1}]", sPartialPath, sName);

            PluginLib.ReturnCode nRC = PluginLib.ReturnCode.RC_SUCCESS;

            // Assemble full path.
            string sFullPath = ConstructPropertyPath(sPartialPath);

            // Check reading status.
            nRC = ServiceCodeConvert(
                new CMachInfo().ReadRegistry(out nValue,
                    sFullPath, sName),
                    ReturnCode.RC_RESOURCE_NOT_FOUND);

            tsTracer.TraceInformation("[ReadProperty] <== nRC [{0}] nValue [{1}]", nRC, nValue);
            return nRC;
        }//ReadProperty( string sPartialPath, string sName, out int nValue )

        //**************************************************************************

        /// <summary> Helper method to retrieve Plugin properties from Registry.
        /// </summary>
        /// <param name="sPartialPath"> [in] Partial path to the property.
        /// </param>
        /// <param name="sName"> [in] Name of the property we are attempting to read.
        /// </param>
        /// <param name="sValue"> [out] Read value.
        /// </param>
        /// <returns> Returns operation success code.
        /// </returns>
        public ReturnCode ReadProperty(string sPartialPath, string sName, out string sValue)
        {
            tsTracer.TraceInformation("[ReadProperty] ==> sPartialPath [{0}] sName [{1}]", sPartialPath, sName);

            PluginLib.ReturnCode nRC = PluginLib.ReturnCode.RC_SUCCESS;
            // Starts empty so that a missing value reads back as "" along with
            // RC_RESOURCE_NOT_FOUND.
            sValue = "";

            // Assemble full path.
            string sFullPath = ConstructPropertyPath(sPartialPath);

            // Check reading status.
            nRC = ServiceCodeConvert(
                new CMachInfo().ReadRegistry(out sValue,
                    sFullPath, sName),
                    ReturnCode.RC_RESOURCE_NOT_FOUND);

            tsTracer.TraceInformation("[ReadProperty] <== nRC [{0}] sValue [{1}]", nRC, sValue);
            return nRC;
        }

        /// <summary>
        /// Reads through Registry directly and never throws for registry errors: a missing value
        /// gives RC_RESOURCE_NOT_FOUND and an exception gives RC_FAILURE. An empty partial path
        /// still throws from ConstructUserPropertyPath.
        /// </summary>
        public ReturnCode ReadUserProperty(string sPartialPath, string sName, out string sValue)
        {
            tsTracer.TraceInformation("[ReadUserProperty] ==> sPartialPath [{0}] sName [{1}]",
                sPartialPath, sName);

            var nRC = ReturnCode.RC_SUCCESS;
            sValue = "";

            var sFullPath = ConstructUserPropertyPath(sPartialPath);
            try
            {
                var o = Registry.GetValue(sFullPath, sName, null);
                if (o != null)
                    sValue = o.ToString();
                else
                    nRC = ReturnCode.RC_RESOURCE_NOT_FOUND;
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[ReadUserProperty] exception [{0}]",
                    ex.Message);
                nRC = ReturnCode.RC_FAILURE;
            }

            tsTracer.TraceInformation("[ReadUserProperty] <== nRC [{0}] sValue [{1}]", nRC, sValue);
            return nRC;
        }

        /// <summary> This function updates the UI of the plugin.
        /// </summary>
        /// <returns> Returns operation success code.
        /// </returns>
        public virtual uint RefreshUI()
        {
            tsTracer.TraceInformation("[RefreshUI] ==>");

            uint nRC = 0;

            tsTracer.TraceInformation("[RefreshUI] <== nRC [{0}]", nRC);
            return nRC;
        }

        public virtual uint Save()
        {
            tsTracer.TraceInformation("[Save] ==>");

            uint nRC = 0;

            // Unlike Init, Start and Stop, the last non-zero page code wins here, and every page
            // is still saved.
            foreach (PluginPage ppPage in m_apipPages)
            {
                uint nPageRC;

                nPageRC = ppPage.Save();
                if (nPageRC != 0)
                {
                    nRC = nPageRC;
                }
            }

            tsTracer.TraceInformation("[Save] <== nRC [{0}]", nRC);
            return nRC;
        }


        /// <summary> This function starts processing of the plugin.
        /// </summary>
        public virtual uint Start()
        {
            tsTracer.TraceInformation("[Start] ==> m_nState [{0}]", m_nState);
            uint nRC = 0;

            // Start is only allowed from stopped, so a plugin that has not been initialized or is
            // already started throws RC_INVALID_OP.
            if (m_nState != RunState.ST_STOPPED)
            {
                throw new PluginException(ReturnCode.RC_INVALID_OP, "Plugin not stopped!");
            }

            foreach (PluginPage ppPage in m_apipPages)
            {
                uint nPageRC;

                nPageRC = ppPage.Start();
                if (nRC == 0)
                {
                    nRC = nPageRC;
                }
            }

            m_nState = RunState.ST_STARTED;

            tsTracer.TraceInformation("[Start] <== m_nState [{0}] nRC [{1}]", m_nState, nRC);
            return nRC;
        }

        /// <summary> This function stops processing of the plugin and stores the data.
        /// </summary>
        /// <param name="bSuspend"> [in] AC_STOP for normal operation AC_PAUSE if storing this
        /// for resuming it later.
        /// </param>
        /// <remarks> Saves all data before the pages are stopped.
        /// </remarks>
        public virtual uint Stop( ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==> m_nState [{0}] bSuspend [{1}]", m_nState, bSuspend);
            uint nRC = 0;

            if (m_nState != RunState.ST_STARTED)
            {
                // Stopping an already stopped plugin throws with RC_SUCCESS, so callers can tell a
                // redundant stop from a stop before Init.
                throw new PluginException(m_nState == RunState.ST_STOPPED ? ReturnCode.RC_SUCCESS : ReturnCode.RC_INVALID_OP,
                    "Plugin not started!");
            }

            // Save state.
            nRC = Save();

            foreach (PluginPage ppPage in m_apipPages)
            {
                uint nPageRC;

                // bSuspend is passed through unchanged so each page can tell AC_STOP from
                // AC_PAUSE.
                nPageRC = ppPage.Stop(bSuspend);
                if (nRC == 0)
                {
                    nRC = nPageRC;
                }
            }

            // The state becomes stopped regardless of the codes returned by Save or the pages.
            m_nState = RunState.ST_STOPPED;

            tsTracer.TraceInformation("[Stop] <== m_nState [{0}] nRC [{1}]", m_nState, nRC);
            return nRC;
        }

        /// <summary> Called by the container to refresh all plugin pages.
        /// </summary>
        public virtual void Refresh( ActionCode bRefresh )
        {
            tsTracer.TraceInformation("[Refresh] ==> m_nState [{0}] bRefresh [{1}]", m_nState, bRefresh);

            foreach (PluginPage ppPage in m_apipPages)
            {
                ppPage.Refresh(bRefresh);
            }

            tsTracer.TraceInformation("[Stop] <==");
        }//Refresh( ActionCode bRefresh );

        /// <summary> Shows specified message.
        /// </summary>
        /// <param name="sCaption"> [in] Message caption (title).
        /// </param>
        /// <param name="sMessage"> [in] Message body.
        /// </param>
        /// <param name="nMsgSeverity"> Severity level of the message.
        /// </param>
        /// <param name="bShowMsgBox"> [in] True to show message box, false to show it through the container, null to use container's visibility.
        /// </param>
        public void DisplayMessage(string sCaption, string sMessage, SeverityLevel nMsgSeverity, bool? bShowMsgBox = null)
        {
            tsTracer.TraceInformation("[DisplayMessage] ==> sCaption [{0}] sMessage [{1}]" +
                " bShowMsgBox [{2}] nMsgSeverity [{3}]", sCaption, sMessage, bShowMsgBox, nMsgSeverity);

            // When null, a message box is shown only if the container is visible. Otherwise the
            // message goes to the container as a transient, low-priority notice.
            if (bShowMsgBox == null ? m_picContainerApp.Visible() : (bool)bShowMsgBox)
            {
                MessageBoxImage nMessageIcon = MessageBoxImage.None; ;

                // A severity outside these three values shows the box without an icon.
                switch (nMsgSeverity)
                {
                    case SeverityLevel.SL_INFORMATION:
                        {
                            nMessageIcon = MessageBoxImage.Asterisk;
                            break;
                        }
                    case SeverityLevel.SL_WARNING:
                        {
                            nMessageIcon = MessageBoxImage.Exclamation;
                            break;
                        }
                    case SeverityLevel.SL_ERROR:
                        {
                            nMessageIcon = MessageBoxImage.Hand;
                            break;
                        }
                }
                MessageBox.Show(sMessage, sCaption, MessageBoxButton.OK, nMessageIcon);  
            }
            else
            {
                m_picContainerApp.ShowUserMessage(this, sCaption, sMessage, UserMessageFlags.UMF_TRANSIENT, nMsgSeverity);
            }

            tsTracer.TraceInformation("[DisplayMessage] <==");
        }

        //**************************************************************************

        /// <summary> Helper method to write a DWORD value to System Registry.
        /// </summary>
        /// <param name="sPartialPath"> [in] Partial path to the property.
        /// </param>
        /// <param name="sName"> [in] Name of the property we are attempting to write.
        /// </param>
        /// <param name="nValue"> [in] Value to write.
        /// </param>
        /// <returns> Returns operation success code.
        /// </returns>
        public ReturnCode WriteProperty(string sPartialPath, string sName, int nValue)
        {
            tsTracer.TraceInformation("[WriteProperty] ==> sPartialPath [{0}] sName [{1}] sValue [{2}]",
                sPartialPath, sName, nValue);

            PluginLib.ReturnCode nRC = PluginLib.ReturnCode.RC_SUCCESS;

            // Assemble full path.
            string sFullPath = ConstructPropertyPath(sPartialPath);

            // Check writing status.
            nRC = ServiceCodeConvert(new CMachInfo().WriteRegistry(sFullPath, sName, nValue),
                ReturnCode.RC_RESOURCE_NOT_FOUND);

            tsTracer.TraceInformation("[WriteProperty] <== nRC [{0}]", nRC);
            return nRC;
        }//WriteProperty( string sPartialPath, string sName, int nValue )

        //**************************************************************************

        /// <summary> Helper method to write a String value to System Registry.
        /// </summary>
        /// <param name="sPartialPath"> [in] Partial path to the property.
        /// </param>
        /// <param name="sName"> [in] Name of the property we are attempting to write.
        /// </param>
        /// <param name="sValue"> [in] Value to write.
        /// </param>
        /// <returns> Returns operation success code.
        /// </returns>
        public ReturnCode WriteProperty(string sPartialPath, string sName, string sValue)
        {
            tsTracer.TraceInformation("[WriteProperty] ==> sPartialPath [{0}] sName [{1}] sValue [{2}]",
                sPartialPath, sName, sValue);

            PluginLib.ReturnCode nRC = PluginLib.ReturnCode.RC_SUCCESS;

            // Assemble full path.
            string sFullPath = ConstructPropertyPath(sPartialPath);

            // Check writing status.
            nRC = ServiceCodeConvert(new CMachInfo().WriteRegistry(sFullPath, sName, sValue),
                ReturnCode.RC_RESOURCE_NOT_FOUND);

            tsTracer.TraceInformation("[WriteProperty] <== nRC [{0}]", nRC);
            return nRC;
        }//WriteProperty( string sPartialPath, string sName, string sValue )

        //**************************************************************************

        /// <summary> Helper method to delete a value from System Registry.
        /// </summary>
        /// <param name="sPartialPath"> [in] Partial path to the property.
        /// </param>
        /// <param name="sName"> [in] Name of the property we are attempting to delete.
        /// </param>
        /// <returns> Returns operation success code.
        /// </returns>
        /// <remarks> sPartialPath must be valid key path. sName must represent key value.
        /// </remarks>
        public ReturnCode DeleteProperty(string sPartialPath, string sName)
        {
            tsTracer.TraceInformation("[DeleteProperty] ==> sPartialPath [{0}] sName [{1}]",
                sPartialPath, sName);
            
            PluginLib.ReturnCode nRC = PluginLib.ReturnCode.RC_SUCCESS;

            // Assemble full path.
            string sFullPath = ConstructPropertyPath(sPartialPath);

            // Check deleting status.
            nRC = ServiceCodeConvert(new CMachInfo().DeleteRegistry(sFullPath, sName),
                ReturnCode.RC_FAILURE);

            tsTracer.TraceInformation("[DeleteProperty] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Errors are logged and returned as RC_FAILURE, never thrown. The value is always written
        /// as REG_SZ.
        /// </summary>
        public ReturnCode WriteUserProperty(string sPartialPath, string sName, string sValue)
        {
            tsTracer.TraceInformation("[WriteProperty] ==> sPartialPath [{0}] sName [{1}] sValue [{2}]",
                sPartialPath, sName, sValue);

            var nRC = ReturnCode.RC_SUCCESS;
            var sFullPath = ConstructUserPropertyPath(sPartialPath);
            try
            {
                Registry.SetValue(sFullPath, sName, sValue, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "[ReadUserProperty] exception [{0}]",
                    ex.Message);
                nRC = ReturnCode.RC_FAILURE;
            }

            tsTracer.TraceInformation("[WriteProperty] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary> This method constructs full path to the plugin value stored in System Registry.
        /// </summary>
        /// <param name="sPartialPath"> [in] Partial path to the property.
        /// </param>
        /// <returns> Full path to the system registry for current user.
        /// </returns>
        private string ConstructPropertyPath(string sPartialPath)
        {
            tsTracer.TraceInformation("[ConstructPropertyPath] ==> sPartialPath [{0}]", sPartialPath);

            if (sPartialPath.Length == 0)
            {
                throw new ArgumentException("sPartialPath cannot be empty!");
            }

            // Assemble full path.
            string sFullPath = RegPath + "\\" + sPartialPath;

            tsTracer.TraceInformation("[ConstructPropertyPath] <== sFullPath [{0}]", sFullPath);
            return sFullPath;
        }//ConstructPropertyPath( string sPartialPath )

        /// <summary>
        /// Same rule as ConstructPropertyPath, but the result is built on the full hive name for
        /// the Registry class.
        /// </summary>
        private string ConstructUserPropertyPath(string sPartialPath)
        {
            tsTracer.TraceInformation("[ConstructUserPropertyPath] ==> sPartialPath [{0}]", sPartialPath);

            if (sPartialPath.Length == 0)
            {
                throw new ArgumentException("sPartialPath cannot be empty!");
            }

            // Assemble full path.
            string sFullPath = RegUserPath + "\\" + sPartialPath;

            tsTracer.TraceInformation("[ConstructUserPropertyPath] <== sFullPath [{0}]", sFullPath);
            return sFullPath;
        }
    }//class Plugin
}
