/*
 * Keeps the alerts and machine dependencies parsed from server XML, decides in background workers
 * which alerts apply to this machine, and keeps each alert's deleted, presented and viewed flags
 * across sessions in registry values. Init loads the saved flags and builds the pages and two
 * workers. ProcessServerData replaces both dictionaries, then Start runs the primary worker, which
 * filters, publishes applicable alerts to an RSS file, broadcasts a window message and reapplies
 * saved flags. Its completion raises a full refresh and tells the user of new alerts counted
 * through TrackNewAlerts. RefreshUI only refilters, Save writes flags back, and Stop cancels
 * workers and empties the dictionaries.
 */
using System;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;

using PluginLib;
using QuataTec;
using FilterLib;
using libGalbeNexInfo;

namespace Alerts
{
    public delegate void AlertsChangedEventHandler(object oSender, AlertsChangedEventArgs e);

    public class AlertsPlugin : Plugin
    {
        /// <summary>
        /// Static and shared by all instances; every method traces its entry and exit through this
        /// source.
        /// </summary>
        private static TraceSource tsTracer = new TraceSource("Alerts.AlertsPlugin");

        /// <summary>
        /// Size of m_apipPages: index 0 holds the HomePage and index 1 the SettingsPage, which the
        /// Home and Settings properties cast back to their types.
        /// </summary>
        private const uint N_UI_PAGES = 2;

        /// <summary>
        /// Registry subkey under which each alert id gets its own key holding the Deleted,
        /// Presented and Viewed values, written as 1 or 0.
        /// </summary>
        private const string S_DATA_ITEMS = "Data Items";
        private const string S_DELETED = "Deleted";
        private const string S_NOTIFICATION_LEVEL = "NotificationLevel";
        private const string S_PRESENTED = "Presented";
        /// <summary>
        /// Value name under the Publishing key that receives the full path of the RSS file after
        /// each successful publish.
        /// </summary>
        private const string S_PUBLISHED_DATA_PATH = "AlertDataPath";
        private const string S_PUBLISHING = "Publishing";
        private const string S_SETTINGS = "Settings";
        private const string S_VIEWED = "Viewed";
        private const string S_INSTALLER = "Installer";
        private const string S_UPDATES_TO_INSTALL = "UpdatesToInstall";


        // Enumerates the controls allowed to notify the user of new alerts.
        public enum NotificationLevelType
        {
            NL_ALL_ALERTS,        //!< Notify of all new alerts.
            NL_CRITICAL_ALERTS    //!< Notify of new critical alerts only.
        };

        /// <summary>
        /// m_nNotificationLevel starts as NL_ALL_ALERTS without being assigned, because that is the
        /// enum's zero value, which equals this default.
        /// </summary>
        public const NotificationLevelType N_DEF_NOTIFICATION_LEVEL = NotificationLevelType.NL_ALL_ALERTS;

        /// <summary>
        /// Static, so one value is shared by every AlertsPlugin instance and is read or set through
        /// AlertUpdateNums.
        /// </summary>
        private static int m_AlertUpdateNums;

        /// <summary>
        /// Alerts keyed by DataId. Each ProcessXmlData call rebuilds it from scratch and Stop
        /// empties it, so flags on these objects survive only through m_dictAlertPersistData.
        /// </summary>
        private Dictionary<string, Alert> m_dictAlerts = new Dictionary<string, Alert>();
        /// <summary>
        /// Dependency results keyed by DataId; FilterAlerts hands the whole dictionary to
        /// FilterDepends.CheckDepends for every alert.
        /// </summary>
        private Dictionary<string, MachDepends> m_dictMachDepends = new Dictionary<string, MachDepends>();
        /// <summary>
        /// Saved flags keyed by alert id. Init fills it from the registry, StorePersistData
        /// refreshes it from live alerts, and Save writes it back. Stop does not clear it, so
        /// entries outlive the alerts they came from.
        /// </summary>
        private Dictionary<string, AlertPersistData> m_dictAlertPersistData = new Dictionary<string, AlertPersistData>();
        /// <summary>
        /// First unviewed critical alert found by CheckForCriticalItems, held until the user clicks
        /// the resulting message.
        /// </summary>
        private Alert m_altUnviewedCritical;
        /// <summary>
        /// Message id passed to PluginLib.Util.BroadcastMessage after each successful RSS publish.
        /// </summary>
        private uint m_nAlertDataPublishedWinMsg;
        /// <summary>
        /// Reset before each N_SERVER_REFRESH event and increased by TrackNewAlerts while that
        /// event's handlers run; read afterwards to choose the user message.
        /// </summary>
        private uint m_nNewAlertCount;
        private NotificationLevelType m_nNotificationLevel;
        /// <summary>
        /// The primary worker filters, publishes and restores saved flags after new server data,
        /// while the secondary only refilters. Callers start one only when neither is busy.
        /// </summary>
        private BackgroundWorker m_bgwFilterAlertsPrimary;
        private BackgroundWorker m_bgwFilterAlertsSecondary;
        /// <summary>
        /// Publish date of the last successfully parsed XML, traced when publishing.
        /// </summary>
        private DateTime m_dtGabaiXmlPubDate;

        /// <summary>
        /// List of known alerts.
        /// </summary>
        public Dictionary<string, Alert>.ValueCollection AlertsList
        {
            get { return m_dictAlerts.Values; }
        }

        /// <summary>
        /// Convenience property to access the Alerts plugin module's home page.
        /// </summary>
        private HomePage Home
        {
            // Valid only after Init has filled m_apipPages; the cast assumes index 0 is a
            // HomePage.
            get { return (HomePage) m_apipPages[0]; }
        }

        /// <summary>
        /// This event is raised when the list of alerts has been changed.
        /// </summary>
        public event AlertsChangedEventHandler AlertsChanged;

        /// <summary>
        /// This event is raised when the alert notification level is changed.
        /// </summary>
        public event NotificationLevelChangedEventHandler NotificationLevelChanged;

        public NotificationLevelType NotificationLevel
        {
            get { return m_nNotificationLevel; }
            // Setting the level does not raise NotificationLevelChanged; in this class that event
            // is raised only through OnNotificationLevelChanged.
            set { m_nNotificationLevel = value; }
        }  

        public string NotificationLevelAsString
        {
            get {
                string sLevel = "";
                // Maps the level to its localized text, e.g. NL_CRITICAL_ALERTS gives
                // Resources.NotificationLevelCritical. Any other value, such as an integer 5 cast
                // to the enum, throws NotSupportedException.
                switch (m_nNotificationLevel)
                {
                    case NotificationLevelType.NL_ALL_ALERTS:
                        sLevel = Properties.Resources.NotificationLevelAll;
                        break;
                    case NotificationLevelType.NL_CRITICAL_ALERTS:
                        sLevel = Properties.Resources.NotificationLevelCritical;
                        break;
                    default:
                        throw new NotSupportedException("Unrecognized NotificationLevelType");
                }
                return sLevel;
            }
        }

        /// <summary>
        /// Convenience property to access the Alerts plugin module's settings page.
        /// </summary>
        private SettingsPage Settings
        {
            // Index 1 of m_apipPages, set to a SettingsPage in Init.
            get { return (SettingsPage) m_apipPages[1]; }
        }

        public static int AlertUpdateNums
        {
            get { return AlertsPlugin.m_AlertUpdateNums; }
            set { AlertsPlugin.m_AlertUpdateNums = value; }
        }

        /// <summary>
        /// Plugin constructor.
        /// </summary>
        public AlertsPlugin()
        {
            tsTracer.TraceInformation("[AlertsPlugin] ==>");

            m_nDisplayOrder = 300;
            m_sCaption = Properties.Resources.PluginCaption;
            // This name also forms the suffix of the registered window message name below.
            m_sName = "alerts";

            // The message name joins a fixed prefix and m_sName with a dot.
            string sRegMessageName = string.Format("{0}.{1}",
                                                    "Solvimex.ServiceStation",
                                                    m_sName);
            // The id is kept for the broadcast that follows each successful publish in
            // FilterAlertsPrimaryWorker.
            m_nAlertDataPublishedWinMsg = PluginLib.Util.RegisterWindowMessage(sRegMessageName);

            tsTracer.TraceInformation(
                "m_nAlertDataPublishedWinMsg [0x{0:X4}]",
                m_nAlertDataPublishedWinMsg);

            tsTracer.TraceInformation("[AlertsPlugin] <==");
        }

        /// <summary>
        /// At application startup, this method is called for each plugin to display initial notifications
        /// to the users. The plugin module is free however, to postpone display the notifications
        /// until the module becomes active.
        /// </summary>
        public override void CheckForCriticalItems()
        {
            tsTracer.TraceInformation("[CheckForCriticalItems] ==>");

            // Cleared first so that an alert from an earlier check is not offered when none
            // qualifies now.
            m_altUnviewedCritical = null;

            // Go through list of alerts, and find critical items that haven't been viewed by the user.
            foreach (Alert alt in AlertsList)
            {
                tsTracer.TraceInformation("Examining alert [{0}]", alt.Name);
                if (alt.UnviewedCritical)
                {
                    tsTracer.TraceInformation("Found unviewed critical alert [{0}]", alt.Name);
                    m_altUnviewedCritical = alt;
                    // Stops at the first unviewed critical alert in dictionary enumeration order,
                    // so at most one message is shown however many alerts qualify.
                    break;
                }
            }

            // The message text is generic; the chosen alert is used only when
            // NotificationMessageClicked runs.
            if (m_altUnviewedCritical != null)
            {
                m_picContainerApp.ShowUserMessage(this,
                                                    Properties.Resources.PluginCaption,
                                                    Properties.Resources.ThereAreUnviewedAlerts,
                                                    UserMessageFlags.MB_OK,
                                                    SeverityLevel.WARNING);
            }

            tsTracer.TraceInformation("[CheckForCriticalItems] <==");
        }

        /// <summary>
        /// If the plugin module has provided a message to be displayed by callback PluginLib.IPluginContainer::ShowUserMessage,
        /// this method is called when the message is clicked by the user. The plugin module can then use this opportunity 
        /// to take any actions it needs to take in response to the button click.
        /// </summary>
        public override void NotificationMessageClicked()
        {
            tsTracer.TraceInformation("[NotificationMessageClicked] ==> m_altUnviewedCritical [{0}]", m_altUnviewedCritical);

            // Selects the stored alert on the home page once, then forgets it so that a second
            // click does nothing.
            if (m_altUnviewedCritical != null)
            {
                Home.SelectAlert(m_altUnviewedCritical);
                m_altUnviewedCritical = null;
            }

            tsTracer.TraceInformation("[NotificationMessageClicked] <==");
        }

        /// <summary>
        /// Called by HomePage object to delete/undelete an alert object.
        /// </summary>
        /// <param name="oSender">Sender of the event.</param>
        /// <param name="alt">The alert object subject to operation.</param>
        /// <param name="bDelete">Whether alert is to be marked deleted or not.</param>
        /// <returns>true upon success, false upon failure.</returns>
        public bool DeleteAlert(object oSender, Alert alt, bool bDelete)
        {
            tsTracer.TraceInformation("[DeleteAlert] ==> sender [{0}], alert [{1}], bDelete [{2}]",
                                                        oSender, alt, bDelete);

            // Always true on return; bad input is reported by the exception instead.
            bool bRC = true;
            // Either null throws ArgumentException before the alert is touched.
            if (oSender == null || alt == null)
            {
                throw new ArgumentException("null argument!");
            }

            // Only the live alert changes here; the flag reaches the registry when Save copies
            // alerts through StorePersistData.
            alt.Deleted = bDelete;

            // true maps to N_ALERT_DELETED and false to N_ALERT_UNDELETED. The caller, not the
            // plugin, is reported as the event sender.
            AlertsChangedEventArgs.ChangeType change =
                bDelete ? AlertsChangedEventArgs.ChangeType.N_ALERT_DELETED
                :AlertsChangedEventArgs.ChangeType.N_ALERT_UNDELETED;

            AlertsChangedEventArgs ea = new AlertsChangedEventArgs(alt, change);
            OnAlertsChanged(oSender, ea);

            tsTracer.TraceInformation("[DeleteAlert] <== bRC [{0}]", bRC);
            return bRC;
        }

        /// <summary>
        /// Load persist alert data from registry operation.
        /// </summary>
        private void LoadAlertPersistData()
        {
            tsTracer.TraceInformation("[LoadAlertPersistData] ==>");

            CMachInfo miRegTool = new CMachInfo();
            ReturnCode rc;

            string[] asSubKeys = null;
            // Lists the alert id subkeys under the Data Items key; each subkey name becomes the id
            // of an AlertPersistData.
            CMachInfo.ReturnCode nRegRC = miRegTool.EnumRegSubKeys(out asSubKeys, RegPath + "\\" + S_DATA_ITEMS);
            rc = Plugin.ServiceCodeConvert(nRegRC, ReturnCode.RC_RESOURCE_NOT_FOUND);
            // If enumeration fails, nothing is loaded and the primary worker later has no saved
            // flags to restore.
            if (nRegRC == CMachInfo.ReturnCode.MIRC_SUCCESS)
            {
                foreach (string sRegPath in asSubKeys)
                {
                    AlertPersistData apd = new AlertPersistData(sRegPath);

                    int nValue;
                    // Each flag is stored as an int, where nonzero means true; a failed read, such
                    // as a missing value, falls back to false.
                    rc = ReadProperty(S_DATA_ITEMS + "\\" + sRegPath, S_DELETED, out nValue);
                    apd.Deleted = (rc == ReturnCode.RC_SUCCESS) ? (nValue != 0) : false;

                    rc = ReadProperty(S_DATA_ITEMS + "\\" + sRegPath, S_PRESENTED, out nValue);
                    apd.Presented = (rc == ReturnCode.RC_SUCCESS) ? (nValue != 0) : false;

                    rc = ReadProperty(S_DATA_ITEMS + "\\" + sRegPath, S_VIEWED, out nValue);
                    apd.Viewed = (rc == ReturnCode.RC_SUCCESS) ? (nValue != 0) : false;

                    // Indexer assignment, so a repeated id overwrites the entry rather than
                    // throwing.
                    m_dictAlertPersistData[sRegPath] = apd;
                }
            }

            tsTracer.TraceInformation("[LoadAlertPersistData] <== Item count [{0}]",
                                                                    m_dictAlertPersistData.Count);
        }

        /// <summary>
        /// Load persist data from registry operation.
        /// </summary>
        private void LoadPersistData()
        {
            tsTracer.TraceInformation("[LoadPersistData] ==>");

            LoadAlertPersistData();

            tsTracer.TraceInformation("[LoadPersistData] <==");
        }

        public override uint GetActiveItemCount()
        {
            tsTracer.TraceInformation("[GetActiveItemCount] ==>");

            // Delegates to the home page, so this needs Init to have created the pages.
            uint nActiveItemCount = Home.GetActiveAlertCount();

            tsTracer.TraceInformation("[GetActiveItemCount] <== nActiveItemCount [{0}]",
                                                                                nActiveItemCount);
            return nActiveItemCount;
        }

        /// <summary>
        /// At application startup, the Init method is called once so the plugin module can
        /// initialize itself. Plugin modules may also use this opportunity to get a hold
        /// of IPluginContainer interface to call back the ZALVINIA application.
        /// </summary>
        /// <param name="picContainerApp">Reference to the interface of the plugin's parent ZALVINIA application.</param>
        /// <returns>A PluginLib.ReturnCode value, 0 for success, and a non-zero error code otherwise.</returns>
        public override uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);

            uint nRC = 0;

            try
            {
                // Runs before anything is loaded. A PluginException from here or any later step
                // returns its own Code, and any other exception maps to
                // RC_PLUGIN_PROCESS_DATA_FAILED.
                InitStateCheck();

                // Saved flags are loaded before any server data arrives, so the primary worker can
                // reapply them on the first Start.
                LoadPersistData();

                m_apipPages = new PluginPage[N_UI_PAGES];

                // Each page gets a reference back to this plugin, and their positions must match
                // the Home and Settings properties.
                m_apipPages[0] = new HomePage(this);
                m_apipPages[1] = new SettingsPage(this);

                nRC = base.Init(picContainerApp);

                // The workers exist only after this point, so ProcessServerData, RefreshUI, Start
                // and Stop, which all test IsBusy, depend on Init having got this far.
                m_bgwFilterAlertsPrimary = new BackgroundWorker();
                // Cancellation support lets Stop call CancelAsync; FilterAlerts polls
                // CancellationPending between alerts.
                m_bgwFilterAlertsPrimary.WorkerSupportsCancellation = true;
                m_bgwFilterAlertsPrimary.DoWork +=
                    new DoWorkEventHandler(FilterAlertsPrimaryWorker);
                m_bgwFilterAlertsPrimary.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(FilteringCompletedPrimary);

                m_bgwFilterAlertsSecondary = new BackgroundWorker();
                m_bgwFilterAlertsSecondary.WorkerSupportsCancellation = true;
                m_bgwFilterAlertsSecondary.DoWork +=
                    new DoWorkEventHandler(FilterAlertsSecondaryWorker);
                m_bgwFilterAlertsSecondary.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(FilteringCompletedSecondary);
            }
            catch (PluginException e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)ReturnCode.RC_PLUGIN_PROCESS_DATA_FAILED;
            }

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }



        /// <summary>
        /// Parse the downloaded XML into Alert objects.
        /// </summary>
        /// <param name="sServerData">A string representation of the XML data.</param>
        private void ProcessXmlData(string sServerData)
        {
            tsTracer.TraceInformation("[ProcessXmlData] ==> sServerData [{0}]", sServerData);

            // A null string throws NullReferenceException here, which ProcessServerData turns into
            // RC_PLUGIN_PROCESS_DATA_FAILED; an empty string gives RC_INVALID_ARG.
            if (sServerData.Length == 0)
            {
                throw new PluginException(ReturnCode.RC_INVALID_ARG,
                                                "sServerData cannot be empty!");
            }

            Processor procXml = new Processor();
            try
            {
                // When the reader cannot be created, nothing is parsed and both dictionaries keep
                // their previous contents.
                if (procXml.CreateXmlReader(sServerData))
                {
                    // InterestedInItemCallback answers the processor's per-element queries,
                    // accepting only machine_depends and user_alert.
                    procXml.InterestedInItemCallback = InterestedInItemCallback;
                    procXml.EventLoggerCallback = base.EventLoggerCallback;
                    if (!procXml.ReadXmlData())
                    {
                        throw new PluginException(ReturnCode.RC_PLUGIN_PROCESS_DATA_FAILED,
                                                    "Invalid server XML data!");
                    }

                    m_dtGabaiXmlPubDate = procXml.PublishDate;

                    // The alert dictionary is replaced rather than merged, so alerts missing from
                    // this data disappear.
                    Dictionary<string, Alert> dictAlerts = new Dictionary<string, Alert>(procXml.AlertsList.Count);
                    foreach (Alert alt in procXml.AlertsList)
                    {
                        tsTracer.TraceInformation("Adding alert [{0}] to dictionary", alt.DataId);
                        // Add throws on a repeated DataId. The catch below then logs and rethrows
                        // it, leaving both dictionaries unchanged.
                        dictAlerts.Add(alt.DataId, alt);
                    }

                    Dictionary<string, MachDepends> dictMachDepends = new Dictionary<string, MachDepends>(procXml.MachDependsList.Count);
                    foreach (MachDepends md in procXml.MachDependsList)
                    {
                        tsTracer.TraceInformation("Adding dependency [{0}] to dictionary", md.DataId);
                        dictMachDepends.Add(md.DataId, md);
                    }

                    m_dictAlerts = dictAlerts;
                    m_dictMachDepends = dictMachDepends;
                }
            }
            catch (Exception e)
            {
                // Every parse failure, including a false ReadXmlData, ends up here. It is written
                // to the event log and rethrown, so ProcessServerData returns its error code.
                string s = string.Format("Error processing Alert XML data [{0}]", e.Message);
                EventLoggerCallback(SeverityLevel.ERROR_LEVEL, s);
                throw;
            }
            finally
            {
                // Runs on success and failure alike, including when CreateXmlReader returned
                // false.
                procXml.CloseXmlReader();
            }

            tsTracer.TraceInformation("[ProcessXmlData] <==");
        }

        /// <summary>
        /// Refresh UI for internal updates. submit requests to the service and re-filter list of alerts.
        /// </summary>
        /// <returns>A return code, 0 for success, and a non-zero error code otherwise.</returns>
        public override uint RefreshUI()
        {
            tsTracer.TraceInformation("[RefreshUI] ==>");

            uint nRC = 0;

            // Refiltering happens only when the plugin is running and both workers are idle;
            // otherwise the call does nothing and still returns 0.
            if (State == RunState.RUN && !m_bgwFilterAlertsPrimary.IsBusy && !m_bgwFilterAlertsSecondary.IsBusy)
            {
                // The secondary worker only refilters; it neither publishes nor restores saved
                // flags.
                m_bgwFilterAlertsSecondary.RunWorkerAsync();
            }

            tsTracer.TraceInformation("[RefreshUI] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Parse raw XML from ZALVINIA.Queen data and present it in a readable format to the user.
        /// </summary>
        /// <param name="sServerData">A string representation of the XML data.</param>
        /// <returns>A PluginLib.ReturnCode value, 0 for success, and a non-zero error code otherwise.</returns>
        public override uint ProcessServerData(string sServerData)
        {
            tsTracer.TraceInformation("[ProcessServerData] ==>");

            uint nRC = 0;

            try
            {
                ProcessServerDataStateCheck();

                // Parsing replaces the dictionaries the workers enumerate, so new data is refused
                // with RC_INVALID_OP while either worker is busy.
                if (m_bgwFilterAlertsPrimary.IsBusy || m_bgwFilterAlertsSecondary.IsBusy)
                {
                    tsTracer.TraceEvent(TraceEventType.Error, 0, "Background worker thread is running! Call Stop() method first.");
                    nRC = (uint)ReturnCode.RC_INVALID_OP;
                }
                else
                {
                    // Parsing only fills the dictionaries; filtering and notification wait until
                    // Start runs the primary worker.
                    ProcessXmlData(sServerData);
                }
            }
            catch (PluginException e)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)ReturnCode.RC_PLUGIN_PROCESS_DATA_FAILED;
            }

            tsTracer.TraceInformation("[ProcessServerData] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Raises the OnAlertsChanged event.
        /// </summary>
        private void OnAlertsChanged(object oSender, AlertsChangedEventArgs args)
        {
            tsTracer.TraceInformation("[OnAlertsChanged] ==> oSender [{0}]", oSender);

            // Handlers run synchronously on the calling thread, so any TrackNewAlerts calls they
            // make are counted before this returns.
            if (AlertsChanged != null)
            {
                tsTracer.TraceInformation("Raising event!");
                AlertsChanged(oSender, args);
            }
            tsTracer.TraceInformation("[OnAlertsChanged] <==");
        }

        /// <summary>
        /// Raises the OnNotificationLevelChanged event.
        /// </summary>
        public void OnNotificationLevelChanged(object oSender)
        {
            tsTracer.TraceInformation("[OnNotificationLevelChanged] ==>");

            if (NotificationLevelChanged != null)
            {
                tsTracer.TraceInformation("Raising event!");
                NotificationLevelChanged(oSender);
            }
            tsTracer.TraceInformation("[OnNotificationLevelChanged] <==");
        }

        /// <summary>
        /// Callback method called by the XML data processor.
        /// </summary>
        /// <param name="sItem">The element to query for.</param>
        /// <returns>true if interested, false otherwise.</returns>
        static private bool InterestedInItemCallback(string sItem)
        {
            tsTracer.TraceInformation("[InterestedInItemCallback] ==> sItem [{0}]", sItem);

            bool bInterested = false;
            // Exact, case-sensitive comparison: user_alert is accepted, User_Alert is not.
            if (sItem == "machine_depends" ||
                 sItem == "user_alert")
            {
                bInterested = true;
            }

            tsTracer.TraceInformation("[InterestedInItemCallback] <== bInterested [{0}]", bInterested);

            return bInterested;
        }

        /// <summary>
        /// Apply filter to list of alerts. This method may be called repetitively. 
        /// Each time newly acquired list of dependencies would apply differently.
        /// </summary>
        /// <param name="nChangeCount">Number of alerts that have changed with new filtering.</param>
        /// <param name="bgwFilter">BackgroundWorker object that is calling this method.</param>
        /// <returns>True if filtering is complete, false if thread is cancelled.</returns>
        bool FilterAlerts(out int nChangeCount, BackgroundWorker bgwFilter)
        {
            tsTracer.TraceInformation("[FilterAlerts] ==>");

            // Starts as finished; only a cancellation request turns it false.
            bool bFinished = true;
            nChangeCount = 0;
            Dictionary<string, MachDepends> dictMachDepends = m_dictMachDepends;

            // Enumerates the live dictionary, which is one reason ProcessServerData refuses new
            // data while a worker is busy.
            foreach (Alert alt in m_dictAlerts.Values)
            {
                tsTracer.TraceInformation("Filtering alert [{0}]", alt.DataId);

                // A new filter for each alert, with the plugin's event logger attached.
                FilterDepends filter = new FilterDepends();
                filter.EventLoggerCallback = new PluginLib.Plugin.EventLogger(EventLoggerCallback);

                bool bAllMet = filter.CheckDepends(alt.DependsShow, dictMachDepends);
                // Marketing alerts only record the verdict: they are not counted as changes, are
                // not marked Presented, and skip the cancellation check.
                if (alt.Marketing)
                {
                    alt.DependenciesMet = bAllMet;
                }
                else
                {
                    if (bAllMet)
                    {
                        // This method only ever sets Presented to true and never clears it.
                        alt.Presented = true;
                    }
                    // Counts flips in either direction. With three alerts of which only one moves
                    // from not met to met, nChangeCount ends at 1.
                    if (bAllMet != alt.DependenciesMet)
                    {
                        nChangeCount++;
                        alt.DependenciesMet = bAllMet;
                    }

                    // Checked after each non-marketing alert, so a cancel ends the loop and leaves
                    // the remaining alerts as they were.
                    if (bgwFilter.CancellationPending)
                    {
                        bFinished = false;
                        break;
                    }
                }            
            }

            tsTracer.TraceInformation("[FilterAlerts] <== bFinished [{0}] nChangeCount [{1}]",
                                                bFinished, nChangeCount);
            return bFinished;
        }

        /// <summary>
        /// Start filtering alert (primary) in a background thread.
        /// </summary>
        private void FilterAlertsPrimaryWorker(object oSender, DoWorkEventArgs args)
        {
            tsTracer.TraceInformation("[FilterAlertsPrimaryWorker] ==>");

            // The sender is the worker itself, needed for its CancellationPending flag.
            BackgroundWorker bgwFilter = (BackgroundWorker)oSender;
            int nChangeCount;
            if (FilterAlerts(out nChangeCount, bgwFilter))
            {
                // Publishing follows only a complete filter pass, because it writes exactly the
                // alerts whose DependenciesMet is true.
                if (PublishExtConsumerData())
                {
                    // The broadcast goes out only when the file was written and its path was
                    // stored.
                    PluginLib.Util.BroadcastMessage(m_nAlertDataPublishedWinMsg, 0 , 0);
                }

                // Saved flags are reapplied after filtering, so saved Deleted and Viewed values
                // override the parsed ones.
                foreach (AlertPersistData apd in m_dictAlertPersistData.Values)
                {
                    // Restore alert persistent data from registry's stored data.
                    try
                    {
                        // A saved id with no matching alert, e.g. one absent from the latest
                        // server data, throws KeyNotFoundException, which is only traced.
                        Alert alt = m_dictAlerts[apd.DataId];
                        alt.Deleted = apd.Deleted;

                        // The Presented flag once set will never be reset.
                        if (apd.Presented)
                        {
                            // Copying only a true value keeps a saved false from clearing a
                            // Presented that the filter pass above has just set.
                            alt.Presented = apd.Presented;
                        }

                        alt.Viewed = apd.Viewed;
                    }
                    catch (KeyNotFoundException e)
                    {
                        tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
                    }
                }

                // Tell completed event handler that background thread's work is not cancelled.
                args.Result = 0;
            }
            else
            {
                tsTracer.TraceInformation("Cancelling background worker bgwFilter.");
                // Marks the run cancelled so the completion handler skips reading Result, which
                // throws for a cancelled run.
                args.Cancel = true;
            }

            tsTracer.TraceInformation("[FilterAlertsPrimaryWorker] <==");
        }

        /// <summary>
        /// Enumerates the applicable alerts, and publish them
        /// as RSS XML file for ext-consumer plugin.
        /// </summary>
        private bool PublishExtConsumerData()
        {
            tsTracer.TraceInformation(
                "[PublishExtConsumerData] ==> m_dtGabaiXmlPubDate [{0}]",
                m_dtGabaiXmlPubDate);

            bool bPublished = false;
            try
            {
                // Fixed file name in the updates XML directory; the same path is stored in the
                // registry after publishing.
                string sXmlFilePath = PluginLib.Util.GetUpdatesXmlDir() + "\\AlertItems.xml";
                // The channel is stamped with the current time, not with the server data's publish
                // date.
                RssXmlPublisher xmlParser = new RssXmlPublisher(DateTime.Now, sXmlFilePath);

                string sMap =   "Alert message data items that apply to this system.";
                xmlParser.BeginPublishing("Gabai alert data item list generated by the ZALVINIA Alerts plugin module.",
                                            "1.0",
                                            "Gabai Alert Data Items",
                                            sMap);
                
                // Enumerate all applicable alerts.
                foreach (Alert alt in m_dictAlerts.Values)
                {
                    // Apply filter.
                    if (alt.DependenciesMet)
                    {
                        // Only the last filter verdict decides inclusion; the Deleted and Viewed
                        // flags play no part here.
                        tsTracer.TraceInformation("Applicable alert found: ID [{0}] Name [{1}] Priority [{2}]",
                                                    alt.DataId, alt.Name, alt.Priority);

                        // Each item carries only the alert's data_id in its data dictionary, with
                        // a title built from the alert's name.
                        Dictionary<string, string> dictData = new Dictionary<string, string>();
                        dictData.Add("data_id", alt.DataId);
                        string sTitle = "Alert Message Data Item: " + alt.Name;
                        xmlParser.WriteChannelItem(sTitle, dictData);
                    }
                }

                xmlParser.EndPublishing();
                // The path is recorded only after EndPublishing has returned.
                WriteProperty(S_PUBLISHING, S_PUBLISHED_DATA_PATH, sXmlFilePath);

                bPublished = true;
            }
            catch (PluginException e)
            {
                // Failures are swallowed. A PluginException is only traced, while other exceptions
                // also go to the event log, and either way the false result suppresses the
                // broadcast.
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "PluginException! [{0}]", e.Message);
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "[PublishExtConsumerData] Exception! [{0}]", e.Message);
                EventLoggerCallback(SeverityLevel.WARNING, e.ToString());
            }

            tsTracer.TraceInformation("[PublishExtConsumerData] <== bPublished [{0}]", bPublished);
            return bPublished;
        }

        /// <summary>
        /// Start secondary alert filtering in a background thread.
        /// </summary>
        private void FilterAlertsSecondaryWorker(object oSender, DoWorkEventArgs args)
        {
            tsTracer.TraceInformation("[FilterAlertsSecondaryWorker] ==>");

            BackgroundWorker bgwFilter = (BackgroundWorker)oSender;
            int nChangeCount;
            // On completion the change count becomes Result, which FilteringCompletedSecondary
            // casts back to int.
            if (FilterAlerts(out nChangeCount, bgwFilter))
            {
                // Tell FilteringCompleted handler the number of alerts that have changed filter result.
                args.Result = nChangeCount;
            }
            else
            {
                tsTracer.TraceInformation("Cancelling background worker bgwFilter.");
                args.Cancel = true;
            }

            tsTracer.TraceInformation("[FilterAlertsSecondaryWorker] <==");
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the primary alert filtering thread.
        /// </summary>
        private void FilteringCompletedPrimary(object oSender, RunWorkerCompletedEventArgs args)
        {
            tsTracer.TraceInformation("[FilteringCompletedPrimary] ==>");

            // Cancelled and Error are checked before Result, because reading Result in those cases
            // throws InvalidOperationException.
            if (args.Cancelled)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "*** Background worker was cancelled");
            }
            else if (args.Error != null)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "*** Background worker failed! error [{0}]", args.Error.ToString());
            }
            else
            {
                tsTracer.TraceInformation("args.Result [{0}]", args.Result.ToString());

                // New server data has been processed. Notify HomePage.
                m_nNewAlertCount = 0;
                // The counter is reset just before this event. Subscribers rebuild from
                // AlertsList, and any TrackNewAlerts calls they make add to it before the check
                // below.
                AlertsChangedEventArgs aea = new AlertsChangedEventArgs(null, AlertsChangedEventArgs.ChangeType.N_SERVER_REFRESH);
                OnAlertsChanged(this, aea);

                if (m_nNewAlertCount > 0)
                {
                    string s;
                    // One new alert uses the singular text, while a count such as 3 is formatted
                    // into YouHaveNewAlerts.
                    if (m_nNewAlertCount == 1)
                    {
                        s = Properties.Resources.YouHaveOneNewAlert;
                    }
                    else
                    {
                        s = string.Format(Properties.Resources.YouHaveNewAlerts, m_nNewAlertCount);
                    }
                    tsTracer.TraceInformation("Sending user message [{0}]", s);
                    m_picContainerApp.ShowUserMessage(this, Properties.Resources.PluginCaption, s, UserMessageFlags.MB_OK, SeverityLevel.INFO_LEVEL);
                }                
            }

            // Reached in every branch, so the container is told the plugin is ready even after a
            // cancelled or failed pass.
            m_picContainerApp.PluginReady(this);

            tsTracer.TraceInformation("[FilteringCompletedPrimary] <==");
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the secondary filter thread.
        /// </summary>
        private void FilteringCompletedSecondary(object oSender, RunWorkerCompletedEventArgs args)
        {
            tsTracer.TraceInformation("[FilteringCompletedSecondary] ==>");

            if (args.Cancelled)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "*** Background worker was cancelled");
            }
            else if (args.Error != null)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "*** Background worker failed! error [{0}]", args.Error.ToString());
            }
            else
            {
                // The cast relies on FilterAlertsSecondaryWorker having set an int Result, which
                // the earlier branches guarantee.
                int nChanged = (int)args.Result;
                tsTracer.TraceInformation("nChanged [{0}]", nChanged);

                // Filtering result changed. Refresh HomePage's list of alerts.
                if (nChanged > 0)
                {
                    // No event is raised when nothing flipped, so the home page is not rebuilt for
                    // a refresh that changed nothing.
                    AlertsChangedEventArgs aea = new AlertsChangedEventArgs(null, AlertsChangedEventArgs.ChangeType.N_ALERTS_MODIFIED);
                    OnAlertsChanged(this, aea);
                }
            }

            tsTracer.TraceInformation("[FilteringCompletedSecondary] <==");
        }

        /// <summary>
        /// Save state of this plugin module.
        /// </summary>
        /// <returns>A return code, 0 for success, and a non-zero error code otherwise.</returns>
        public override uint Save()
        {
            tsTracer.TraceInformation("[Save] ==>");

            uint nRC = 0;

            try
            {
                // Copies the live alerts' flags into m_dictAlertPersistData first, so the registry
                // receives current values; entries for alerts not loaded keep their saved values.
                nRC = StorePersistData();

                // Write persist data.
                foreach (AlertPersistData apd in m_dictAlertPersistData.Values)
                {
                    string sPath = S_DATA_ITEMS + "\\" + apd.DataId;
                    // Booleans are written as 1 or 0, matching the nonzero test in
                    // LoadAlertPersistData.
                    int nValue = apd.Deleted ? 1 : 0;
                    WriteProperty(sPath, S_DELETED, nValue);
                    nValue = apd.Presented ? 1 : 0;
                    WriteProperty(sPath, S_PRESENTED, nValue);
                    nValue = apd.Viewed ? 1 : 0;
                    WriteProperty(sPath, S_VIEWED, nValue);
                }

                nRC = base.Save();
            }
            catch (PluginException e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)ReturnCode.RC_PLUGIN_PROCESS_DATA_FAILED;
            }

            tsTracer.TraceInformation("[Save] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Resume operation after having called Stop(). 
        /// This method may be called only when State == PAUSED.
        /// </summary>
        /// <returns>A PluginLib.ReturnCode value, 0 for success, and a non-zero error code otherwise.</returns>
        public override uint Start()
        {
            tsTracer.TraceInformation("[Start] ==>");

            uint nRC = 0;

            try
            {
                // The base start runs before the busy check; a busy worker turns the result into
                // RC_INVALID_OP and no new pass starts.
                nRC = base.Start();

                if (m_bgwFilterAlertsPrimary.IsBusy || m_bgwFilterAlertsSecondary.IsBusy)
                {
                    tsTracer.TraceEvent(TraceEventType.Warning, 0, "Background worker thread is already running!");
                    nRC = (uint)ReturnCode.RC_INVALID_OP;
                }
                else
                {
                    tsTracer.TraceInformation("Starting background worker thread...");
                    // Filters, publishes and restores flags for whatever ProcessServerData last
                    // loaded, with completion handled by FilteringCompletedPrimary.
                    m_bgwFilterAlertsPrimary.RunWorkerAsync();
                }
            }
            catch (PluginException e)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)ReturnCode.RC_PLUGIN_PROCESS_DATA_FAILED;
            }

            tsTracer.TraceInformation("[Start] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Pause, or stop, operations. This method may be called only when State == RUN.
        /// </summary>
        /// <param name="bSuspend">Whether to suspend operation.</param>
        /// <returns>A PluginLib.ReturnCode value, 0 for success, and a non-zero error code otherwise.</returns>
        public override uint Stop(ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");

            uint nRC = 0;

            try
            {
                nRC = base.Stop(bSuspend);

                // CancelAsync only sets a request. The worker stops at its next
                // CancellationPending check, and its completion handler then sees Cancelled.
                if (m_bgwFilterAlertsPrimary.IsBusy)
                {
                    tsTracer.TraceInformation("m_bgwFilterAlertsPrimary is active, cancelling...");
                    m_bgwFilterAlertsPrimary.CancelAsync();
                }

                if (m_bgwFilterAlertsSecondary.IsBusy)
                {
                    tsTracer.TraceInformation("m_bgwFilterAlertsSecondary is active, cancelling...");
                    m_bgwFilterAlertsSecondary.CancelAsync();
                }

                // With the alerts emptied, a later Save writes only the entries already in
                // m_dictAlertPersistData. The dictionaries are replaced rather than cleared, so a
                // worker still running until its next cancellation check keeps its own.
                m_dictAlerts = new Dictionary<string, Alert>();
                m_dictMachDepends = new Dictionary<string, MachDepends>();
            }
            catch (PluginException e)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)ReturnCode.RC_PLUGIN_PROCESS_DATA_FAILED;
            }

            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Store list of Alert objects in the persist list
        /// </summary>
        /// <returns>A return code, 0 for success, and a non-zero error code otherwise.</returns>
        private uint StorePersistData()
        {
            tsTracer.TraceInformation("[StorePersistData] ==>");

            uint nRC = 0;

            foreach (Alert alt in AlertsList)
            {
                tsTracer.TraceInformation(
                    "Adding alert [{0} v:{1} d:{2}] p: [{3}] to persistent list",
                    alt.DataId,
                    alt.Viewed,
                    alt.Deleted,
                    alt.Presented);

                // A new object per alert replaces any earlier entry with the same id, so the saved
                // record mirrors the live alert.
                AlertPersistData apd = new AlertPersistData(alt.DataId);
                apd.Deleted = alt.Deleted;
                apd.Presented = alt.Presented;
                apd.Viewed = alt.Viewed;
                m_dictAlertPersistData[alt.DataId] = apd;
            }

            tsTracer.TraceInformation("[StorePersistData] <== nRC [{0}]", nRC);
            // Always 0, since this method has no failure path.
            return nRC;
        }

        /// <summary>
        /// Called by HomePage via AlertItemControl when an alert first appears.
        /// </summary>
        public void TrackNewAlerts(Alert alt)
        {
            TraceEventType tet = TraceEventType.Verbose;

            tsTracer.TraceEvent(tet, 0, "[TrackNewAlerts] ==> m_nNewAlertCount [{0}]", m_nNewAlertCount);

            // Viewed alerts never count. An unviewed alert counts at NL_ALL_ALERTS, but at
            // NL_CRITICAL_ALERTS only if it is Critical; at that level, two unviewed alerts of
            // which one is critical add 1.
            if (!alt.Viewed)
            {
                if (m_nNotificationLevel == NotificationLevelType.NL_ALL_ALERTS ||
                    alt.Critical)
                {
                    m_nNewAlertCount++;
                }
            }

            tsTracer.TraceEvent(tet, 0, "[TrackNewAlerts] <== m_nNewAlertCount [{0}]", m_nNewAlertCount);
        }

    }
}
