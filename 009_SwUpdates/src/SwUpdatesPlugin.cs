/*
 * Manages the software updates offered to the plugin's host: it parses server XML into update and
 * machine-dependency dictionaries, filters each update against those dependencies on background
 * workers, and keeps per-update user flags in plugin properties. Init loads persisted flags,
 * builds the two UI pages and creates the workers. ProcessServerData replaces the dictionaries
 * while both workers are idle. Start runs the primary worker, which filters, publishes the
 * applicable updates to an XML file and merges the persisted flags; its completion handler raises
 * the refresh event, purges packages and may resume an interrupted download or install. RefreshUI
 * reruns only the filter on the secondary worker. Save copies the in-memory flags back to
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

using FilterLib;
using QuataTec;
using libGalbeNexInfo;
using PluginLib;
using SwUpdates.Properties;

namespace SwUpdates
{
  // ===========================================================================
  public class SwUpdatesPlugin: Plugin
  {
    /// <summary>
    /// Public length limits for callers; nothing in this class reads them.
    /// </summary>
    public const int N_MAX_NAME_LENGTH  = 65;
    public const int N_MAX_ERROR_LENGTH = 100;
    /// <summary>
    /// Default download timeout, 3 * 3600 = 10800. It is replaced by the DownloadTimeout setting
    /// when LoadPersistData finds one.
    /// </summary>
    private const int N_DOWNLOAD_TIMEOUT = (3 * 3600);
    /// <summary>
    /// Sizes m_apipPages. Index 0 holds the HomePage and index 1 the SettingsPage, which is what
    /// the Home and Settings casts depend on.
    /// </summary>
    private const uint N_UI_PAGES = 2;
    /// <summary>
    /// Property subkey holding one child key per update DataId. LoadSwUpdatePersistData enumerates
    /// these children, Save writes the five flags into them, and the installer exit code is stored
    /// in the same child key.
    /// </summary>
    private const string S_DATA_ITEMS = @"Data Items";
    private const string S_DOWNLOAD_TIMEOUT = @"DownloadTimeout";
    private const string S_DOWNLOADED = @"Downloaded";
    private const string S_IGNORE = @"Ignore";
    private const string S_INSTALLED = @"Installed";
    private const string S_INSTALLER = @"Installer";
    private const string S_INSTALLER_EXIT_CODE = @"InstallerExitCode";
    private const string S_MANUAL_INSTALL_REQ = @"ManualInstallRequired";
    private const string S_NOTIFICATION_LEVEL = @"NotificationLevel";
    private const string S_PRESENTED = @"Presented";
    private const string S_PUBLISHED_DATA_PATH = @"SwUpdateDataPath";
    private const string S_PUBLISHING = @"Publishing";
    private const string S_SETTINGS = @"Settings";
    private const string S_SOFTWARE_DOWNLOAD_ID = @"SoftwareDownloadID";
    private const string S_UPDATE_INDEX = @"UpdateIndex";
    private const string S_UPDATES_TO_INSTALL = @"UpdatesToInstall";
    private const string S_VIEWED = @"Viewed";
    /// <summary>
    /// Path relative to the plugin data directory. The static constructor appends it to form
    /// m_sDownloadDir.
    /// </summary>
    private const string S_DOWNLOAD_DIR = @"SwUpdates\Packages";

// ---------------------------------------------------------------------------
// Notification Level.
    public enum NotificationLevelType
    {
      /// <summary>
      /// Every unviewed update counts as new in TrackNewSwUpdates at this level.
      /// </summary>
      NL_ALL_SWUPDATES    = 0,
      /// <summary>
      /// Only unviewed updates whose Critical flag is set count as new at this level.
      /// </summary>
      NL_CRITICAL_SWUPDATES = 1
    }

// ---------------------------------------------------------------------------
// Notification level setting constants.
    public const NotificationLevelType N_DEF_NOTIFICATION_LEVEL = NotificationLevelType.NL_ALL_SWUPDATES;

// ---------------------------------------------------------------------------
// ZALVINIA V2 Registry Key
    private const string m_csRegKeyTSSV2 = "HKCU\\SOFTWARE\\Solvimex\\TSU\\TSSV2";

// Trace-source object for logging/tracing control
    static TraceSource  tsTracer = new TraceSource("SwUpdates.SwUpdatesPlugin");

  // .........................................................................
  // Tagged software update data from the SPS.
    private Dictionary<string, SwUpdate>   m_dictSwUpdates = new Dictionary<string, SwUpdate>();

  // .........................................................................
  // Tagged machine dependency information from the SPS.
    private Dictionary<string, MachDepends> m_dictMachDepends = new Dictionary<string, MachDepends>();

  // .........................................................................
  // SwUpdates persist data.
    private Dictionary<string, SwUpdatePersistData> m_dictSwUpdatePersistData = new Dictionary<string, SwUpdatePersistData>();

  // .........................................................................
  // Publicly accessible list of current software updates.
    public Dictionary<string, SwUpdate>.ValueCollection SwUpdatesList
    {
      // A live view over whichever dictionary is current when the getter runs. ProcessXmlData and
      // Stop assign new dictionaries, so a collection fetched earlier keeps showing the old set.
      get { return m_dictSwUpdates.Values; }
    }

  // .........................................................................
  // Package download directory and background worker threads.
    private static string     m_sDownloadDir;
    /// <summary>
    /// Created in Init. The primary worker filters, publishes and merges persisted flags. The
    /// secondary worker only refilters. Start, RefreshUI and ProcessServerData check IsBusy on
    /// both, so neither worker runs while the dictionaries are being replaced.
    /// </summary>
    private BackgroundWorker  m_bgwFilterSwUpdatesPrimary = null;
    private BackgroundWorker  m_bgwFilterSwUpdatesSecondary = null;

  // .........................................................................
  // UAC enabled on system?
    private bool  m_bUACEnabled = false;
    /// <summary>
    /// Set once in Init from the EnableLUA registry value read by GetUACEnabled.
    /// </summary>
    public bool UACEnabled
    {
      get { return m_bUACEnabled; }
    }

  // .........................................................................
  // Gabai XML publication date.
    private DateTime  m_dtGabaiXmlPubDate;

  // .........................................................................
  // Download Timeout
    private uint  m_nDownloadTimeout = N_DOWNLOAD_TIMEOUT;
    /// <summary>
    /// Either the 10800 default or a stored setting of at least 60, as clamped in LoadPersistData.
    /// </summary>
    public uint DownloadTimeout
    {
      get { return m_nDownloadTimeout; }
    }

    /// <summary>
    /// Only valid after Init has filled m_apipPages. Before that, m_apipPages is not yet filled in
    /// by this class.
    /// </summary>
    private HomePage Home
    {
        get { return (HomePage)m_apipPages[0]; }
    }

  // .........................................................................
  // New subscribed software updates count. Used to control update
  // available user message at the end of server refresh time.
    private uint  m_nNewSwUpdateCount = 0;

  // .........................................................................
  // Window message broadcast when the software update data has been published.
    private uint  m_nSwUpdateDataPublishedWinMsg;

  // .........................................................................
  // Identifier of the pending package download job.
    private string  m_sBitsJobGuid;
    /// <summary>
    /// Makes the resume check in FilteringCompletedPrimary run on the first successful primary run
    /// only.
    /// </summary>
    private bool    m_bResumeChecked = false;

  // .........................................................................
  // First uninstalled critical software update found.
    private SwUpdate  m_swuUninstalledCritical;

  // .........................................................................
  // Software updates changed notification support.
    public event SwUpdatesChangedEventHandler SwUpdatesChanged;
    /// <summary>
    /// Raised only through OnNotificationLevelChanged. Setting NotificationLevel does not raise it
    /// by itself.
    /// </summary>
    public event NotificationLevelChangedEventHandler NotificationLevelChanged;

  // .........................................................................
  // The user's notification level setting, controlling when this plugin
  // communicates with the user about available updates.
    private NotificationLevelType m_nNotificationLevel;
    /// <summary>
    /// The field starts at enum value 0, which is NL_ALL_SWUPDATES.
    /// </summary>
    public NotificationLevelType NotificationLevel
    {
      get { return m_nNotificationLevel; }
      set { m_nNotificationLevel = value; }
    }

  // .........................................................................
    public string NotificationLevelAsString
    {
      get
      {
        string sNotificationLevel = "";

        // An enum field can hold any int, so a value other than the two members reaches the
        // default case and throws.
        switch(m_nNotificationLevel)
        {
          case NotificationLevelType.NL_ALL_SWUPDATES:
            sNotificationLevel = Resources.NotificationLevelAll;
            break;

          case NotificationLevelType.NL_CRITICAL_SWUPDATES:
            sNotificationLevel = Resources.NotificationLevelCritical;
            break;

          default:
            throw new NotSupportedException("Unrecognized NotificationLevelType");
        }  // switch(...

        return sNotificationLevel;
      }
    }

    /// <summary>
    /// Stored as an int under the Installer subkey: 1 for true, 0 for false. Any non-zero stored
    /// value reads back as true.
    /// </summary>
    public bool ManualInstallRequred
    {
      get
      {
        int nManualInstall = 0;

        ReadProperty(S_INSTALLER, S_MANUAL_INSTALL_REQ, out nManualInstall);
        return (nManualInstall != 0);
      }
      set { WriteProperty(S_INSTALLER, S_MANUAL_INSTALL_REQ, (value) ? 1 : 0); }
    }

    /// <summary>
    /// White-space separated list of update DataIds. CheckInstallInProgress splits it and looks up
    /// each ID in the current update dictionary.
    /// </summary>
    public string UpdatesToInstall
    {
      get
      {
        string sUpdatesToInstall = null;

        ReadProperty(S_INSTALLER, S_UPDATES_TO_INSTALL, out sUpdatesToInstall);
        return sUpdatesToInstall;
      }
      set { WriteProperty(S_INSTALLER, S_UPDATES_TO_INSTALL, value); }
    }

    /// <summary>
    /// An install is treated as interrupted only when this index is greater than 0.
    /// CheckInstallInProgress passes the index to Home.RejoinInstall along with the listed updates.
    /// </summary>
    public int UpdateIndex
    {
      get
      {
        int updateIndex = 0;

        ReadProperty(S_INSTALLER, S_UPDATE_INDEX, out updateIndex);
        return (updateIndex);
      }
      set { WriteProperty(S_INSTALLER, S_UPDATE_INDEX, value); }
    }

// ---------------------------------------------------------------------------
// Package download directory.
    public string PackageDir
    {
        // Shares the static m_sDownloadDir, so every instance reports the same directory.
        get { return m_sDownloadDir; }
    }
    
// ---------------------------------------------------------------------------
// SW Update Loop Sequence Number
    private static int m_SwUpdateNums = 0;

    /// <summary>
    /// Static, so the value is shared by every instance in the process. No method in this class
    /// reads or writes it.
    /// </summary>
    public static int SwUpdateNums
    {
        get { return m_SwUpdateNums; }
        set { m_SwUpdateNums = value; }
    }

    private SettingsPage Settings
    {
        get { return (SettingsPage)m_apipPages[1]; }
    }

    /// <summary>
    /// Identifier of the pending download. LoadPersistData restores it from a user-scoped property,
    /// Save writes it back, and CheckDownloadInProgress clears it before rejoining.
    /// </summary>
    public string BitsJobGuid
    {
        get { return m_sBitsJobGuid; }
        set { m_sBitsJobGuid = value; }
    }

    static SwUpdatesPlugin()
    {
      tsTracer.TraceInformation("[static SwUpdatesPlugin] ==>");

      // Computed once per process. GetPackageFilePath and PrepareDownloadArea both build on this
      // base, e.g. the data path followed by SwUpdates\Packages.
      m_sDownloadDir = PluginLib.Util.GetZALVINIAPluginDataPath() + "\\" + S_DOWNLOAD_DIR;
      tsTracer.TraceInformation("m_sDownloadDir [{0}]", m_sDownloadDir);

      tsTracer.TraceInformation("[static SwUpdatesPlugin] <==");
    }  // static SwUpdatesPlugin(...

// ---------------------------------------------------------------------------
    public SwUpdatesPlugin()
    {
      tsTracer.TraceInformation("[SwUpdatesPlugin] ==>");

      m_nDisplayOrder = 200;
      m_sCaption      = Resources.PluginCaption;
      m_sName         = "swupdates";

      // The message name is a fixed prefix joined to m_sName with a dot.
      string sWinMessage = string.Format("{0}.{1}", "Solvimex.ServiceStation", m_sName);
      // The returned id is broadcast from the primary worker after publishing succeeds.
      m_nSwUpdateDataPublishedWinMsg = PluginLib.Util.RegisterWindowMessage(sWinMessage);
      tsTracer.TraceInformation("m_nSwUpdateDataPublishedWinMsg [0x{0:X4}]",
                                m_nSwUpdateDataPublishedWinMsg);

      tsTracer.TraceInformation("[SwUpdatesPlugin] <==");
    }  // SwUpdatesPlugin(...

// ---------------------------------------------------------------------------
    public override void CheckForCriticalItems()
    {
      tsTracer.TraceInformation("[CheckForCriticalItems] ==>");

      // Cleared first so that a run finding no critical item leaves nothing for
      // NotificationMessageClicked to select.
      m_swuUninstalledCritical = null;
      // Stops at the first match in dictionary enumeration order, so at most one update is
      // remembered and only one message is shown per call.
      foreach(SwUpdate swu in SwUpdatesList)
      {
        tsTracer.TraceInformation("Examining software update [{0}]", swu.Name);

        if(swu.UninstalledCritical)
        {
          tsTracer.TraceInformation("Found uninstalled critical software update [{0}]", swu.Name);
          m_swuUninstalledCritical = swu;
          break;
        }  // if(swu.UninstalledCritical)
      }  // foreach(SwUpdate swu in SwUpdatesList)

      if(m_swuUninstalledCritical != null)
      {
        m_picContainerApp.ShowUserMessage((Plugin)this,
                            Resources.PluginCaption,
                            Resources.ThereAreUninstalledCriticalUpdates,
                            UserMessageFlags.N_NONFATAL_ERROR,
                            SeverityLevel.WARN);
      }  // if(m_swuUninstalledCritical != null)

      tsTracer.TraceInformation("[CheckForCriticalItems] <==");
    }  // CheckForCriticalItems()

// ---------------------------------------------------------------------------
    public override void NotificationMessageClicked()
    {
      tsTracer.TraceInformation("[NotificationMessageClicked] ==> m_swuCriticalUnseen [{0}]",
                                m_swuUninstalledCritical);

      // The remembered update is consumed on the first click. A second click falls back to the
      // current selection.
      if(m_swuUninstalledCritical != null)
      {
        Home.SelectSwUpdate(m_swuUninstalledCritical);
        m_swuUninstalledCritical = null;
      }  // if(m_swuCriticalUnseen != null)
      else
      {
        // The returned selection is not used here.
        Home.GetSelectedSwUpdate();
      }  // else ...

      tsTracer.TraceInformation("[NotificationMessageClicked] <==");
    }  // NotificationMessageClicked()

// ---------------------------------------------------------------------------
    public bool DeletePackage(string  sPackageFilePath, bool bFailSilently)
    {
      tsTracer.TraceInformation("[DeletePackage] ==> sPackageFilePath [{0}] bFailSilently [{1}]",
                                sPackageFilePath, bFailSilently);

      // Starts as success. Only an exception from the delete call, or from converting its return
      // code, turns the result false.
      bool bRC = true;
      try
      {
        // ServiceCodeConvert is given the delete's return code together with SC_SUCCESS. Any
        // exception raised on this path is caught below, so callers never see it.
        ServiceCodeConvert(new CMachInfo().DeleteFile(sPackageFilePath), ReturnCode.SC_SUCCESS);
      }  // try ...
      catch(Exception e)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);

        bRC = false;
        // PurgeObsoletePackages passes true here, so deletions made during a refresh never show a
        // message box.
        if(!bFailSilently)
        {
          string sMsg = Resources.UnableToDeletePackageMsg + "\n" + sPackageFilePath;
          DisplayMessage(Resources.PluginCaption, sMsg, SeverityLevel.WARN);
        }  // if(!bFailSilently...
      }  // catch(...

      tsTracer.TraceInformation("[DeletePackage] <== bRC [{0}]", bRC);
      return bRC;
    }  // DeletePackage(...

// ---------------------------------------------------------------------------
// Checks whether the package file of a software update has been downloaded.
    public static bool DoesPackageFileExist(SwUpdate swu)
    {
      tsTracer.TraceInformation("[DoesPackageFileExist] ==>");

      bool bRC = false;
      bRC = File.Exists(GetPackageFilePath(swu)[2]);

      tsTracer.TraceInformation("[DoesPackageFileExist] <== bRC [{0}]", bRC);
      return bRC;
    }  // DoesPackageFileExist(...

// ---------------------------------------------------------------------------
    public override uint GetActiveItemCount()
    {
      tsTracer.TraceInformation("[GetActiveItemCount] ==>");

      // The count comes from the Home page rather than from m_dictSwUpdates, so it reflects
      // whatever the page treats as active.
      uint nActiveItemCount = Home.GetActiveSwUpdateCount();

      tsTracer.TraceInformation("[GetActiveItemCount] <== nActiveItemCount [{0}]",
                                nActiveItemCount);
      return nActiveItemCount;
    }  // GetActiveItemCount()

// ---------------------------------------------------------------------------
    private bool GetUACEnabled()
    {
      tsTracer.TraceInformation("[GetUACEnabled] ==>");

      CMachInfo machInfo = new CMachInfo();

      int nEnabled = 0;
      string sKeyPath = "HKLM\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\System";
      // A failed read is only logged, and the result is then whatever ReadRegistry left in
      // nEnabled.
      CMachInfo.ReturnCode nSC = machInfo.ReadRegistry(out nEnabled, sKeyPath, "EnableLUA");
      if(nSC != CMachInfo.ReturnCode.SC_SUCCESS)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0,
                            "Couldn't read EnableLUA registry entry, nSC [{0}]", nSC);
      }  // if(nSC != CMachInfo.ReturnCode.SC_SUCCESS)

      // Any non-zero EnableLUA value means enabled.
      bool bEnabled = (nEnabled != 0);
      tsTracer.TraceInformation("[GetUACEnabled] <== bRC [{0}]", bEnabled);
      return bEnabled;
    }  // GetUACEnabled(...

// ---------------------------------------------------------------------------
    public bool IgnoreSwUpdate(object oSender, SwUpdate swu, bool bIgnore)
    {
      tsTracer.TraceInformation("[IgnoreSwUpdate] ==> sender [{0}], swupdate [{1}], bIgnore [{2}]",
                                oSender,
                                swu,
                                bIgnore);

      bool bRC = true;

      // The null check throws ArgumentException before any state changes. With valid arguments the
      // method always returns true.
      if(oSender == null || swu == null) throw new ArgumentException("null argument!");

      ((SwUpdatePersistentMembers)swu).Ignore = bIgnore;
      // The flag changes only on the in-memory update. It reaches storage when Save runs
      // StorePersistData, which copies it into m_dictSwUpdatePersistData.
      SwUpdatesChangedEventArgs.ChangeType ctChange = bIgnore
                                                      ? SwUpdatesChangedEventArgs.ChangeType.N_UPDATE_IGNORED
                                                      : SwUpdatesChangedEventArgs.ChangeType.N_UPDATE_ACTIVATED;

      // Handlers receive the caller's sender rather than this plugin, together with the update and
      // its change kind.
      SwUpdatesChangedEventArgs args = new SwUpdatesChangedEventArgs(swu, ctChange);
      OnSwUpdatesChanged(oSender, args);

      tsTracer.TraceInformation("[IgnoreSwUpdate] <== bRC [{0}]", bRC);
      return bRC;
    }  // IgnoreSwUpdate(...

// ---------------------------------------------------------------------------
// Returns a string array containing the following information...
//  [0] = local package directory
//  [1] = local package file name (not fully qualified)
//  [2] = fully qualified local package file path
    public static string[] GetPackageFilePath(SwUpdate swu)
    {
      tsTracer.TraceInformation("[GetPackageFilePath] ==> swu [{0}]", swu);

      // Each update gets its own subdirectory named after its DataId under the shared download
      // directory.
      string sPackageDir = m_sDownloadDir + "\\" + swu.DataId;
      tsTracer.TraceInformation("sPackageDir [{0}]", sPackageDir);

      // The file name is the text after the last '/'. For PackageUrl "a/b/setup.exe" the split
      // gives {"a","b","setup.exe"}, so the name is "setup.exe" and element 2 is <download
      // dir>\<DataId>\setup.exe. A URL ending in '/' gives an empty name. A URL with no '/' is
      // used whole.
      string[] asDnldUrlElements = swu.PackageUrl.Split('/');
      string sPackageFileName = asDnldUrlElements[asDnldUrlElements.Length - 1];
      tsTracer.TraceInformation("sPackageFileName [{0}]", sPackageFileName);

      string sFilePath = sPackageDir + "\\" + sPackageFileName;

      string[] asFilePathInfo = new string[3];
      asFilePathInfo[0] = sPackageDir;
      asFilePathInfo[1] = sPackageFileName;
      asFilePathInfo[2] = sFilePath;

      tsTracer.TraceInformation("[GetPackageFilePath] <== asFilePathInfo [{0}]", asFilePathInfo);
      return asFilePathInfo;
    }  // GetPackageFilePath(...

// ---------------------------------------------------------------------------
    public override uint Init(IPluginContainer picContainerApp)
    {
      tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);

      uint nRC = 0;
      try
      {
        // Runs before any setup, so a PluginException from the state check becomes the returned
        // code through the first catch.
        base.InitStateCheck();

        // The download directory and persisted flags are set up before the pages are built, so the
        // pages can read them during construction.
        PrepareDownloadArea();
        LoadPersistData();

        m_bUACEnabled = GetUACEnabled();

        // The pages are created before base.Init receives the container, and the Home and Settings
        // casts rely on this index order.
        m_apipPages = new PluginPage[N_UI_PAGES];

        m_apipPages[0] = new HomePage(this);
        m_apipPages[1] = new SettingsPage(this);

        // The workers are created after base.Init. If anything earlier throws, they stay null, and
        // Start then fails on the IsBusy check, which its general catch turns into RC_FAILURE.
        nRC = base.Init(picContainerApp);

        // Cancellation support lets Stop call CancelAsync. FilterSwUpdates polls
        // CancellationPending once per update.
        m_bgwFilterSwUpdatesPrimary = new BackgroundWorker();
        m_bgwFilterSwUpdatesPrimary.WorkerSupportsCancellation = true;
        m_bgwFilterSwUpdatesPrimary.DoWork += FilterSwUpdatesPrimaryWorker;
        m_bgwFilterSwUpdatesPrimary.RunWorkerCompleted += FilteringCompletedPrimary;

        m_bgwFilterSwUpdatesSecondary = new BackgroundWorker();
        m_bgwFilterSwUpdatesSecondary.WorkerSupportsCancellation = true;
        m_bgwFilterSwUpdatesSecondary.DoWork += FilterSwUpdatesSecondaryWorker;
        m_bgwFilterSwUpdatesSecondary.RunWorkerCompleted += FilteringCompletedSecondary;
      }  // try ...
      catch(PluginException e)
      {
        tsTracer.TraceEvent(TraceEventType.Critical, 0, "{0}", e);
        nRC = (uint)e.Code;
      }  // catch(...
      catch(Exception e)
      {
        tsTracer.TraceEvent(TraceEventType.Critical, 0, "{0}", e);
        nRC = (uint)ReturnCode.RC_FAILURE;
      }  // catch(...

      tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
      return nRC;
    }  // Init(...

// ---------------------------------------------------------------------------
// Called by the QuataTec processor while it's reading SPS data, to find
// out whether we are interested in an item.
    private static bool InterestedInItemCallback(string sItem)
    {
      tsTracer.TraceInformation("[InterestedInItemCallback] ==> sItem [{0}]", sItem);

      bool bInterested = false;
      // Only these two item names are accepted. The processor's SwUpdatesList and MachDependsList
      // are then filled from them in ProcessXmlData.
      if((sItem == "machine_depends") || (sItem == "swupdate")) { bInterested = true; }

      tsTracer.TraceInformation("[InterestedInItemCallback] <== bInterested [{0}]", bInterested);
      return bInterested;
    }  // InterestedInItemCallback(...

// ---------------------------------------------------------------------------
    private bool FilterSwUpdates(out int nChangeCount, BackgroundWorker bgwFilter)
    {
      tsTracer.TraceInformation("[FilterSwUpdates] ==>");

      // Stays true unless cancellation is seen. An empty update dictionary therefore returns true
      // with a change count of 0.
      bool  bRC = true;

      nChangeCount = 0;
      // The local reference keeps one dependency dictionary for the whole pass, even if Stop
      // assigns a new field value meanwhile. The foreach below likewise enumerates the update
      // dictionary it started with.
      Dictionary<string, MachDepends> dictMachDepends = m_dictMachDepends;
      foreach(SwUpdate swu in m_dictSwUpdates.Values)
      {
        tsTracer.TraceInformation("Filtering software update [{0}]", swu.DataId);

        // A new filter object is built per update, each wired to the base event logger.
        FilterDepends  dependsFilter = new FilterDepends();
        dependsFilter.EventLoggerCallback = new EventLogger(base.EventLoggerCallback);

        // DependsShow is checked against the machine dependency data. The result decides both the
        // Presented flag and the change count.
        bool bDependenciesMet = dependsFilter.CheckDepends(swu.DependsShow, dictMachDepends);

        // Presented is only ever set to true here, never cleared. An update that once met its
        // dependencies keeps Presented even after they stop being met.
        if(bDependenciesMet)
        {
          ((SwUpdatePersistentMembers)swu).Presented = true;
        }  // if(bDependenciesMet)

        // Counts flips in either direction. For example, if three updates were all unmet and one
        // now passes, nChangeCount is 1.
        if(bDependenciesMet != swu.DependenciesMet)
        {
          nChangeCount++;
          swu.DependenciesMet = bDependenciesMet;
        }  // if(bDependenciesMet != swu.DependenciesMet)

        // Checked after each update is processed, so at least one update is handled before a
        // cancel takes effect. A cancelled pass returns false with a partial count.
        if(bgwFilter.CancellationPending)
        {
          bRC = false;
          break;
        }  // if(bgwFilter.CancellationPending)
      }  // foreach(SwUpdate swu in m_dictSwUpdates.Values)

      tsTracer.TraceInformation("[FilterSwUpdates] <== bFinished [{0}] nChangeCount [{1}]",
                                bRC,
                                nChangeCount);
      return bRC;
    }  // FilterSwUpdates(...

// ---------------------------------------------------------------------------
    private void FilterSwUpdatesPrimaryWorker(object oSender, DoWorkEventArgs args)
    {
      tsTracer.TraceInformation("[FilterSwUpdatesPrimaryWorker] ==>");

      BackgroundWorker bgwFilter = (BackgroundWorker)oSender;

      int nChangeCount;
      bool bFinished;
      // The change count is ignored here. The primary path always ends in a full refresh event
      // instead.
      bFinished = FilterSwUpdates(out nChangeCount, bgwFilter);

      if(bFinished)
      {
        tsTracer.TraceInformation("m_dictSwUpdatePersistData.Count [{0}]",
                                  m_dictSwUpdatePersistData.Count);

        // Publishing uses the freshly filtered DependenciesMet flags. The broadcast is sent only
        // if the XML file was written and its path recorded.
        if(PublishExtConsumerData()) { PluginLib.Util.BroadcastMessage(m_nSwUpdateDataPublishedWinMsg, 0, 0); }

        // Persisted flags are applied after filtering, so stored Ignore, Downloaded, Installed and
        // Viewed values override whatever the new server objects carried.
        foreach(SwUpdatePersistData swPersistData in m_dictSwUpdatePersistData.Values)
        {
          try
          {
            // A persisted entry for an ID missing from the current server data makes the indexer
            // throw KeyNotFoundException. The catch below logs it and moves on to the next entry.
            SwUpdate swu = m_dictSwUpdates[swPersistData.DataId];
            ((SwUpdatePersistentMembers)swu).Ignore = swPersistData.Ignore;
            ((SwUpdatePersistentMembers)swu).Downloaded = swPersistData.Downloaded;
            ((SwUpdatePersistentMembers)swu).Installed = swPersistData.Installed;

            // Presented is only OR-ed in, so a stored false never clears a Presented flag set
            // during filtering.
            if(swPersistData.Presented)
            {
              ((SwUpdatePersistentMembers)swu).Presented = true;
            }  // if(swPersistData.Presented)

            ((SwUpdatePersistentMembers)swu).Viewed = swPersistData.Viewed;
            
            tsTracer.TraceEvent(TraceEventType.Verbose, 0,
                                "[{0}] Ignore [{1}] Viewed [{2}]",
                                swu.DataId,
                                ((SwUpdatePersistentMembers)swu).Ignore,
                                ((SwUpdatePersistentMembers)swu).Viewed);
          }  // try ...
          catch(KeyNotFoundException e)
          {
            tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
          }  // catch(...
        }  // foreach(SwUpdatePersistData swPersistData in m_dictSwUpdatePersistData.Values)

        // The value 0 is only logged by FilteringCompletedPrimary. Setting Cancel instead makes
        // its completion handler take the cancelled branch.
        args.Result = 0;
      }  // if(bFinished)
      else
      {
        tsTracer.TraceInformation("Cancelling background worker bgwFilter.");
        args.Cancel = true;
      }  // else ...

      tsTracer.TraceInformation("[FilterSwUpdatesPrimaryWorker] <==");
    }  // FilterSwUpdatesPrimaryWorker(...

// ---------------------------------------------------------------------------
    private bool PublishExtConsumerData()
    {
      tsTracer.TraceInformation("[PublishExtConsumerData] ==> m_dtGabaiXmlPubDate [{0}]",
                                m_dtGabaiXmlPubDate);

      bool bPublished = false;

      try
      {
        // The file always has the same name in the updates XML directory, so each successful run
        // overwrites the previous list.
        string sXmlPath = PluginLib.Util.GetUpdatesXmlDir() + "\\" + "SwUpdateItems.xml";
        // The feed is stamped with the current time. m_dtGabaiXmlPubDate is only logged, not
        // written.
        RssXmlPublisher publisher = new RssXmlPublisher(DateTime.Now, sXmlPath);

        string sItemDescription = "Gabai software update data item list generated by the ZALVINIA SwUpdates plugin module.";
        string sVersion = "1.0";
        string sItemTitle = "Gabai Software Update Data Items";
        string sChannelDescription = "Software update data items that apply to this system.";
        // BeginPublishing must come before the WriteChannelItem calls and EndPublishing after
        // them.
        publisher.BeginPublishing(sItemDescription, sVersion, sItemTitle, sChannelDescription);

        foreach(SwUpdate swu in m_dictSwUpdates.Values)
        {
          // Only updates that passed FilterSwUpdates are listed, each as one channel item with a
          // single data_id element.
          if(swu.DependenciesMet)
          {
            tsTracer.TraceInformation("Applicable update found: ID [{0}] Name [{1}]",
                                      swu.DataId,
                                      swu.Name);

            // dependencies are met for this swupdate, so publish it
            Dictionary<string, string> dictElements = new Dictionary<string, string>();
            dictElements.Add("data_id", swu.DataId);

            string sItemName = "Software Update Data Item: " + swu.Name;
            publisher.WriteChannelItem(sItemName, dictElements);
          }  // if(swu.DependenciesMet)
        }  // foreach(SwUpdate swu in m_dictSwUpdates.Values)

        publisher.EndPublishing();

        // The file path is recorded only after EndPublishing returns. A failure anywhere earlier
        // leaves the previously recorded path unchanged.
        WriteProperty(S_PUBLISHING, S_PUBLISHED_DATA_PATH, sXmlPath);
        bPublished = true;
      }  // try ...
      catch(PluginException e)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0, "PluginException! [{0}]", e.Message);
      }  // catch(PluginException)
      catch(Exception e)
      {
        // Errors encountered publishing the data should not interfere
        // with our own operation. Keep trying...
        tsTracer.TraceEvent(TraceEventType.Error, 0, "[PublishExtConsumerData] Exception! [{0}]", e.Message);
        // Only general exceptions are also sent to the event log. A PluginException is just
        // traced, and both cases make the method return false.
        base.EventLoggerCallback(SeverityLevel.WARN, e.ToString());
      }  // catch(...

      tsTracer.TraceInformation("[PublishExtConsumerData] <== bPublished [{0}]", bPublished);
      return bPublished;
    }  // PublishExtConsumerData(...

// ---------------------------------------------------------------------------
    private void FilterSwUpdatesSecondaryWorker(object oSender, DoWorkEventArgs args)
    {
      tsTracer.TraceInformation("[FilterSwUpdatesSecondaryWorker] ==>");

      BackgroundWorker bgwFilter = (BackgroundWorker)oSender;

      int nChangeCount;
      bool bFinished;
      bFinished = FilterSwUpdates(out nChangeCount, bgwFilter);

      if(bFinished)
      {
        // The change count becomes the result, which FilteringCompletedSecondary casts back to
        // int.
        args.Result = nChangeCount;
      }  // if(bFinished)
      else
      {
        tsTracer.TraceInformation("Cancelling background worker bgwFilter.");
        args.Cancel = true;
      }  // else ...

      tsTracer.TraceInformation("[FilterSwUpdatesSecondaryWorker] <==");
    }  // FilterSwUpdatesSecondaryWorker(...

// ---------------------------------------------------------------------------
    private bool CheckDownloadInProgress()
    {
      tsTracer.TraceInformation("[CheckDownloadInProgress] ==>");

      bool bDownloadInProgress = false;

      // An empty ID means there is no download to resume.
      string sSoftwareDownloadID = this.BitsJobGuid;
      tsTracer.TraceInformation("sSoftwareDownloadID [{0}]", sSoftwareDownloadID);

      if(sSoftwareDownloadID != "")
      {
        // The field is cleared before rejoining. Save then stores an empty ID unless BitsJobGuid
        // is set again during or after the rejoin.
        m_sBitsJobGuid = "";
        // The return value of RejoinDownload decides whether an install resume is still attempted
        // in FilteringCompletedPrimary.
        bDownloadInProgress = Home.RejoinDownload(sSoftwareDownloadID);
      }  // if(sSoftwareDownloadID != "")

      tsTracer.TraceInformation("[CheckDownloadInProgress] <== bDownloadInProgress [{0}]",
                                bDownloadInProgress);

      return bDownloadInProgress;
    }  // CheckDownloadInProgress()

// ---------------------------------------------------------------------------
    private bool CheckInstallInProgress()
    {
      tsTracer.TraceInformation("[CheckInstallInProgress] ==>");

      bool bInstallInProgress = false;

      try
      {
        // Any exception in this block, such as an unknown ID or a failed read, leads to
        // ResetInstaller. This removes the stored install list, index and manual-install flag, so
        // a broken resume is not retried on the next start.
        int iUpdateIndex = this.UpdateIndex;
        tsTracer.TraceInformation("nUpdateIndex [{0}]", iUpdateIndex);

        if(iUpdateIndex > 0)
        {
          string sUpdateGuids = this.UpdatesToInstall;
          tsTracer.TraceInformation("sUpdateGuids [{0}]", sUpdateGuids);

          // Split() with no arguments splits on white space. For "idA idB" it gives {"idA","idB"},
          // and an empty string gives {""}.
          string[] asUpdateGuids = sUpdateGuids.Split();

          if(asUpdateGuids.Length > 0)
          {
            List<SwUpdate> swupdateList = new List<SwUpdate>(asUpdateGuids.Length);
            foreach(string sSoftwareUpdateID in asUpdateGuids)
            {
              // GetUpdateFromID uses the dictionary indexer, so an ID that is not in the current
              // server data throws KeyNotFoundException into the catch.
              SwUpdate swu = this.GetUpdateFromID(sSoftwareUpdateID);
              swupdateList.Add(swu);
            }

            // The list keeps the stored order, and the stored index is handed over unchanged.
            Home.RejoinInstall(swupdateList, iUpdateIndex);

            bInstallInProgress = true;
          }  // if(asUpdateGuids.Length > 0)
        }  // if(iUpdateIndex > 0)
      }  // try ...
      catch(Exception e)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0,
                            "[CheckInstallerInProgress] Exception! [{0}]", e.Message);
        ResetInstaller();
      }  // catch(Exception e)

      tsTracer.TraceInformation("[CheckInstallerInProgress] <== bInstallInProgress [{0}]",
                                bInstallInProgress);
      return bInstallInProgress;
    }  // CheckInstallInProgress()

// ---------------------------------------------------------------------------
    public SwUpdate GetUpdateFromID(string sSoftwareUpdateID)
    {
      tsTracer.TraceInformation("[GetUpdateFromID] ==> sSoftwareUpdateID [{0}]", sSoftwareUpdateID);

      // This indexer throws KeyNotFoundException for an unknown ID rather than returning null.
      SwUpdate swu = m_dictSwUpdates[sSoftwareUpdateID];

      tsTracer.TraceInformation("[GetUpdateFromID] <== ");
      return swu;
    }  // GetUpdateFromID(...

// ---------------------------------------------------------------------------
    private void PurgeObsoletePackages()
    {
      tsTracer.TraceInformation("[PurgeObsoletePackages] ==>");

      foreach(SwUpdate swu in SwUpdatesList)
      {
        // A package is removed when its update no longer meets its dependencies or is ignored.
        // Updates that meet their dependencies and are not ignored keep their files.
        if(!swu.DependenciesMet || ((SwUpdatePersistentMembers)swu).Ignore)
        {
          tsTracer.TraceInformation("Checking package for software update {0}",
                                    swu.DataId);

          string sFilePath = GetPackageFilePath(swu)[2];

          if(File.Exists(sFilePath))
          {
              // The existence check avoids a delete call for packages never downloaded. Failures
              // stay silent and do not stop the loop.
              DeletePackage(sFilePath, /*bFailSilently*/true);
          }  // if(File.Exists(sFilePath))
        }  // if(!swu.DependenciesMet || ...
      }  // foreach(SwUpdate swu in SwUpdatesList)

      tsTracer.TraceInformation("[PurgeObsoletePackages] <==");
    }  // PurgeObsoletePackages()

// ---------------------------------------------------------------------------
// This method is called when the Primary background worker task has
// completed, after all updates have been filtered and published in
// FilterSwUpdatesPrimaryWorker.
// ---------------------------------------------------------------------------
    private void FilteringCompletedPrimary(
      object oSender,
      RunWorkerCompletedEventArgs args)
    {
      tsTracer.TraceInformation("[FilteringCompletedPrimary] ==>");

      // Cancelled, failed and successful runs all fall through to PluginReady at the end, so the
      // container is told the plugin is ready whatever happened.
      if(args.Cancelled)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0, "*** Background worker was cancelled");
      }  // if(args.Cancelled)
      else
      if(args.Error != null)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "*** Background worker failed! error [{0}]",
                            args.Error.ToString());
      }  // else if(args.Error != null)
      else
      {
        tsTracer.TraceInformation("args.Result [{0}]", args.Result.ToString());

        // The count is reset before the refresh event is raised. Any TrackNewSwUpdates calls made
        // while handlers run therefore count from zero, and the message below reflects only this
        // refresh.
        m_nNewSwUpdateCount = 0;
        SwUpdatesChangedEventArgs eventArgs = new SwUpdatesChangedEventArgs(null, SwUpdatesChangedEventArgs.ChangeType.N_SERVER_REFRESH);
        OnSwUpdatesChanged(this, eventArgs);
        // Runs after the refresh event, using the DependenciesMet and Ignore values set by the
        // worker.
        PurgeObsoletePackages();

        // A download or install that a restart interrupted is resumed once, on the first refresh.
        if(!m_bResumeChecked)
        {
          m_bResumeChecked = true;
          // An install resume is tried only when no download was rejoined.
          if(!CheckDownloadInProgress()) { CheckInstallInProgress(); }
        }  // if(!m_bResumeChecked)

        // Example: three unviewed updates at the critical-only level, one of them critical, give a
        // count of 1 and the single-update message. Two or more counts use the formatted plural
        // message.
        if(m_nNewSwUpdateCount > 0)
        {
          // New update user message.
          string sMessage;

          if(m_nNewSwUpdateCount == 1)
          {
            sMessage = Resources.YouHaveOneNewSwUpdateMsg;
          }  // if(m_nNewSwUpdateCount == 1)
          else
          {
            sMessage = String.Format(Resources.YouHaveNewSwUpdatesMsg, m_nNewSwUpdateCount);
          }  // else ...

          tsTracer.TraceInformation("Sending user message [{0}]", sMessage);
          // The message is raised as INFO severity. CheckForCriticalItems uses WARN for its
          // message.
          m_picContainerApp.ShowUserMessage(this,
                                            Resources.PluginCaption,
                                            sMessage,
                                            UserMessageFlags.N_NONFATAL_ERROR,
                                            SeverityLevel.INFO);
        }  // if(m_nNewSwUpdateCount > 0...
      }  // else ...

      // Notify the container app we're ready.
      m_picContainerApp.PluginReady(this);

      tsTracer.TraceInformation("[FilteringCompletedPrimary] <==");
    }  // FilteringCompletedPrimary(...

// ---------------------------------------------------------------------------
    private void FilteringCompletedSecondary(
      object oSender,
      RunWorkerCompletedEventArgs args)
    {
      tsTracer.TraceInformation("[FilteringCompletedSecondary] ==>");

      if(args.Cancelled)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0, "*** Background worker was cancelled");
      }  // if(args.Cancelled)
      else
      if(args.Error != null)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "*** Background worker failed! error [{0}]",
                            args.Error.ToString());
      }  // else if(args.Error != null)
      else
      {
        // Safe to cast only on the success branch, because Result cannot be read after a cancel or
        // error.
        int nChangeCount = (int)args.Result;
        tsTracer.TraceInformation("nChangeCount [{0}]", nChangeCount);

        // Handlers are told only when at least one update's DependenciesMet flag changed during
        // this pass.
        if(nChangeCount > 0)
        {
          SwUpdatesChangedEventArgs eventArgs = new SwUpdatesChangedEventArgs(null, SwUpdatesChangedEventArgs.ChangeType.N_UPDATES_MODIFIED);
          OnSwUpdatesChanged(this, eventArgs);
        }  // if(nChangeCount > 0)
      }  // else ...

      tsTracer.TraceInformation("[FilteringCompletedSecondary] <==");
    }  // FilteringCompletedSecondary(...

// ---------------------------------------------------------------------------
    private void LoadSwUpdatePersistData()
    {
      tsTracer.TraceInformation("[LoadSwUpdatePersistData] ==>");

      PluginLib.ReturnCode    nSC;
      string[]                asSubKeys = null;
      CMachInfo               machInfo = new CMachInfo();
      // Each subkey name under the Data Items key is taken as an update DataId. Subkeys created
      // only by SaveInstallerExitCode are therefore loaded as entries as well.
      CMachInfo.ReturnCode    nMachInfoSC = machInfo.EnumRegSubKeys(out asSubKeys, RegPath + "\\" + S_DATA_ITEMS);
      nSC = ServiceCodeConvert(nMachInfoSC, PluginLib.ReturnCode.RC_RESOURCE_NOT_FOUND);

      if(nMachInfoSC == CMachInfo.ReturnCode.SC_SUCCESS)
      {
        int nValue = 0;
        // Each flag whose read fails defaults to false. A subkey that holds only an exit code thus
        // yields an entry with all five flags false.
        foreach(string sSubKeyName in asSubKeys)
        {
          SwUpdatePersistData swData = new SwUpdatePersistData(sSubKeyName);

          nSC = ReadProperty(S_DATA_ITEMS + "\\" + sSubKeyName, S_DOWNLOADED, out nValue);
          swData.Downloaded = (nSC == ReturnCode.SC_SUCCESS) ? (nValue != 0) : false;

          nSC = ReadProperty(S_DATA_ITEMS + "\\" + sSubKeyName, S_IGNORE, out nValue);
          swData.Ignore = (nSC == ReturnCode.SC_SUCCESS) ? (nValue != 0) : false;

          nSC = ReadProperty(S_DATA_ITEMS + "\\" + sSubKeyName, S_INSTALLED, out nValue);
          swData.Installed = (nSC == ReturnCode.SC_SUCCESS) ? (nValue != 0) : false;

          nSC = ReadProperty(S_DATA_ITEMS + "\\" + sSubKeyName, S_PRESENTED, out nValue);
          swData.Presented = (nSC == ReturnCode.SC_SUCCESS) ? (nValue != 0) : false;

          nSC = ReadProperty(S_DATA_ITEMS + "\\" + sSubKeyName, S_VIEWED, out nValue);
          swData.Viewed = (nSC == ReturnCode.SC_SUCCESS) ? (nValue != 0) : false;

          tsTracer.TraceEvent(TraceEventType.Verbose, 0,
                              "[{0}] Ignore [{1}] Viewed [{2}]",
                              swData.DataId, swData.Ignore, swData.Viewed);

          // The indexer assignment means a repeated key replaces the earlier entry instead of
          // throwing.
          m_dictSwUpdatePersistData[sSubKeyName] = swData;
        }  // foreach(string sSubKeyName in asSubKeys)
      }  // if(nMachInfoSC == CMachInfo.ReturnCode.SC_SUCCESS)

      tsTracer.TraceInformation("[LoadSwUpdatePersistData] <== Item count [{0}]",
                                m_dictSwUpdatePersistData.Count);
    }  // LoadSwUpdatePersistData()

// ---------------------------------------------------------------------------
    private void LoadPersistData()
    {
      tsTracer.TraceInformation("[LoadPersistData] ==>");

      // Persisted per-update flags are loaded here but applied to update objects only later, in
      // the primary worker.
      LoadSwUpdatePersistData();

      m_sBitsJobGuid = LoadBitsJobGuid();
      tsTracer.TraceInformation("m_sBitsJobGuid [{0}]", m_sBitsJobGuid);

      // A missing value reads back as "" (as an int it would read as 0), so it is read as text.
      string sValue;
      if(ReadProperty(S_SETTINGS, S_DOWNLOAD_TIMEOUT, out sValue) == ReturnCode.SC_SUCCESS && sValue != "")
      {
        // The stored value is clamped to at least 60: "30" or "-5" gives 60, and "7200" stays
        // 7200. A non-numeric value makes int.Parse throw, which Init's general catch reports as
        // RC_FAILURE.
        int nValue = Math.Max(int.Parse(sValue), 60);
        m_nDownloadTimeout = (uint)nValue;
      }  // if(ReadProperty(S_SETTINGS, S_DOWNLOAD_TIMEOUT,  ref nValue)

      tsTracer.TraceInformation("m_nDownloadTimeout = [{0}]", m_nDownloadTimeout);

      tsTracer.TraceInformation("[LoadPersistData] <==");
    }  // LoadPersistData(...

// ---------------------------------------------------------------------------
    private string LoadBitsJobGuid()
    {
      string sSoftwareDownloadID = "";
      // The download ID is read from user-scoped storage, matching the WriteUserProperty call in
      // Save.
      ReadUserProperty(S_SETTINGS, S_SOFTWARE_DOWNLOAD_ID, out sSoftwareDownloadID);
      return sSoftwareDownloadID;
    }  // LoadBitsJobGuid(...

// ---------------------------------------------------------------------------
    private void OnSwUpdatesChanged(object oSender, SwUpdatesChangedEventArgs args)
    {
      tsTracer.TraceInformation("[OnSwUpdatesChanged] ==> oSender [{0}]", oSender);

      // With no subscribers the event is skipped silently.
      if(SwUpdatesChanged != null)
      {
        tsTracer.TraceInformation("Raising event!");
        SwUpdatesChanged(oSender, args);
      }  // if(SwUpdatesChanged != null)

      tsTracer.TraceInformation("[OnSwUpdatesChanged] <==");
    }  // OnSwUpdatesChanged(...

// ---------------------------------------------------------------------------
    public void OnNotificationLevelChanged(object oSender)
    {
      tsTracer.TraceInformation("[OnNotificationLevelChanged] ==>");

      if(NotificationLevelChanged != null)
      {
        tsTracer.TraceInformation("Raising event!");
        NotificationLevelChanged(oSender);
      }  // if(NotificationLevelChanged != null)

      tsTracer.TraceInformation("[OnNotificationLevelChanged] <==");
    }  // OnNotificationLevelChanged(...

// ---------------------------------------------------------------------------
    private void PrepareDownloadArea()
    {
      tsTracer.TraceInformation("[PrepareDownloadArea] ==>");

      // CreateDirectory also creates any missing parent directories.
      if(!Directory.Exists(m_sDownloadDir))
      {
        Directory.CreateDirectory(m_sDownloadDir);
        tsTracer.TraceInformation("Created directory [{0}]", m_sDownloadDir);
      }  // if(!Directory.Exists(m_sDownloadDir))

      tsTracer.TraceInformation("[PrepareDownloadArea] <==");
    }  // PrepareDownloadArea(...

// ---------------------------------------------------------------------------
    public override uint ProcessServerData(string sServerData)
    {
      tsTracer.TraceInformation("[ProcessServerData] ==>");

      uint nRC = 0;
      try
      {
        // A PluginException from this state check becomes the return code through the first catch.
        base.ProcessServerDataStateCheck();

        // Loading new data replaces m_dictSwUpdates and m_dictMachDepends while a worker may be
        // iterating them, so this call is refused with RC_INVALID_OP until both workers are idle.
        if(m_bgwFilterSwUpdatesPrimary.IsBusy || m_bgwFilterSwUpdatesSecondary.IsBusy)
        {
          tsTracer.TraceEvent(TraceEventType.Error, 0, "Background worker thread is running! Call Stop() method first.");
          nRC = (uint)ReturnCode.RC_INVALID_OP;
        }  // if(m_bgwFilterSwUpdates.IsBusy...
        else
        {
          ProcessXmlData(sServerData);
        }  // else ...
      }  // try ...
      catch(PluginException e)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
        nRC = (uint)e.Code;
      }  // catch(PluginException e)
      catch(Exception e)
      {
        // Normal catch all exception.
        tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
        nRC = (uint)ReturnCode.RC_FAILURE;
      }  // catch(...

      tsTracer.TraceInformation("[ProcessServerData] <== nRC [{0}]", nRC);
      return nRC;
   }  // ProcessServerData(...

// ---------------------------------------------------------------------------
    private void ProcessXmlData(string sServerData)
    {
      tsTracer.TraceInformation("[ProcessXmlData] ==> sServerData [{0}]", sServerData);

      // The empty check sits outside the try below, so an empty string is not sent to the event
      // log and reaches ProcessServerData's PluginException handler as RC_INVALID_ARG. A null
      // string fails on Length and comes back as RC_FAILURE.
      if(sServerData.Length == 0)
      {
        throw new PluginException(ReturnCode.RC_INVALID_ARG,
                                  "sServerData cannot be empty!");
      }  // if(sServerData.Length == 0)

      Processor  processor = new Processor();

      try
      {
        // If the reader cannot be created, nothing is replaced and the method returns normally.
        // ProcessServerData then reports 0.
        if(processor.CreateXmlReader(sServerData))
        {
          processor.InterestedInItemCallback = InterestedInItemCallback;
          processor.EventLoggerCallback = new EventLogger(EventLoggerCallback);
  
          // This check lies inside the try, so the PluginException thrown here is caught by the
          // general catch below, logged and rethrown. It then reaches ProcessServerData's
          // PluginException handler.
          if(!processor.ReadXmlData())
          {
            throw new PluginException(ReturnCode.XmlStructureError,
                                      "Invalid server XML data!");
          }  // if(!processor.ReadXmlData())

          // The publish date is kept for the log line in PublishExtConsumerData.
          m_dtGabaiXmlPubDate = processor.PublishDate;

          // Add to our map of software updates.
          Dictionary<string, SwUpdate> dictSwUpdates = new Dictionary<string, SwUpdate>(processor.SwUpdatesList.Count);
          // Add throws ArgumentException on a duplicate DataId. The exception is logged and
          // rethrown, becoming RC_FAILURE, and the current dictionaries remain untouched.
          foreach(SwUpdate swu in processor.SwUpdatesList)
          {
            tsTracer.TraceInformation("Adding software update [{0}] to map", swu.DataId);
            dictSwUpdates.Add(swu.DataId, swu);
          }  // foreach(SwUpdate swu in processor.SwUpdatesList)

          // Add to our map of dependency data.
          Dictionary<string, MachDepends> dictMachDepends = new Dictionary<string, MachDepends>(processor.MachDependsList.Count);
          foreach(MachDepends obj in processor.MachDependsList)
          {
            tsTracer.TraceInformation("Adding dependency [{0}] to dictionary", obj.DataId);
            dictMachDepends.Add(obj.DataId, obj);
          }  // foreach(MachDepends obj in processor.MachDependsList)

          // Both fields are assigned only after both new dictionaries are fully built, so a parse
          // failure leaves the previous data in place.
          m_dictSwUpdates = dictSwUpdates;
          m_dictMachDepends = dictMachDepends;
        }  // if(processor.CreateXmlReader(sServerData))
      }  // try ...
      catch (Exception e)
      {
        // Every exception from the reading steps is sent to the event log before it is rethrown
        // unchanged.
        string sMsg = string.Format("Error processing Software Update XML data [{0}]", e.Message);
        base.EventLoggerCallback(SeverityLevel.ERR, sMsg);
        throw;
      }  // catch(Exception e)
      finally
      {
        // The reader is closed on success, on failure and when CreateXmlReader returned false.
        processor.CloseXmlReader();
      }  // finally ...

      tsTracer.TraceInformation("[ProcessXmlData] <==");
    }  // ProcessXmlData(...

// ---------------------------------------------------------------------------
    public override uint RefreshUI()
    {
      tsTracer.TraceInformation("[RefreshUI] ==>");

      uint nRC = 0;

      // Outside RUN, or while either worker is busy, the call does nothing and still returns 0.
      if(State == RunState.RUN &&
         !m_bgwFilterSwUpdatesPrimary.IsBusy &&
         !m_bgwFilterSwUpdatesSecondary.IsBusy)
      {
        // Only the secondary worker runs here. It refilters without publishing or merging stored
        // flags, and raises N_UPDATES_MODIFIED if anything changed.
        m_bgwFilterSwUpdatesSecondary.RunWorkerAsync();
      }  // if(State == RunState.RUN && ...

      tsTracer.TraceInformation("[RefreshUI] <== nRC [{0}]", nRC);
      return nRC;
    }  // RefreshUI(...

// ---------------------------------------------------------------------------
    public override uint Save()
    {
      tsTracer.TraceInformation("[Save] ==>");
      uint nRC = 0;

      try
      {
        // The current updates are copied into m_dictSwUpdatePersistData first, so their in-memory
        // flags overwrite any loaded entry with the same ID. Entries for IDs no longer served are
        // kept and rewritten unchanged.
        nRC = StorePersistData();

        // The flags are written as ints, 1 for true and 0 for false, matching the non-zero test in
        // LoadSwUpdatePersistData.
        foreach(SwUpdatePersistData swData in m_dictSwUpdatePersistData.Values)
        {
          string sSubKeyName = S_DATA_ITEMS + "\\" + swData.DataId;

          int nSwValue = (swData.Downloaded) ? 1 : 0;
          WriteProperty(sSubKeyName, S_DOWNLOADED, nSwValue);

          nSwValue = (swData.Ignore) ? 1 : 0;
          WriteProperty(sSubKeyName, S_IGNORE, nSwValue);

          nSwValue = (swData.Installed) ? 1 : 0;
          WriteProperty(sSubKeyName, S_INSTALLED, nSwValue);

          nSwValue = (swData.Presented) ? 1 : 0;
          WriteProperty(sSubKeyName, S_PRESENTED, nSwValue);

          nSwValue = (swData.Viewed) ? 1 : 0;
          WriteProperty(sSubKeyName, S_VIEWED, nSwValue);
        }  // foreach(SwUpdatePersistData swData in m_dictSwUpdatePersistData.Values)

        // After CheckDownloadInProgress runs, this writes an empty ID unless BitsJobGuid was set
        // again.
        WriteUserProperty(S_SETTINGS, S_SOFTWARE_DOWNLOAD_ID, m_sBitsJobGuid);
        // Overwrites the code from StorePersistData, which is always 0.
        nRC = base.Save();
      }  // try ...
      catch(PluginException e)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
        nRC = (uint)e.Code;
      }  // if(PluginException e ...
      catch(Exception e)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
        nRC = (uint)ReturnCode.RC_FAILURE;
      }  // catch(...

      tsTracer.TraceInformation("[Save] <== nRC [{0}]", nRC);
      return nRC;
    }  // Save()

// ---------------------------------------------------------------------------
    public override uint Start()
    {
      tsTracer.TraceInformation("[Start] ==>");
      uint nRC = 0;

      try
      {
        // base.Start runs first. If a worker is busy its return code is replaced by RC_INVALID_OP,
        // but the base call has already taken effect.
        nRC = base.Start();

        // Both workers share the same dictionaries, so the primary run starts only when neither is
        // busy. Otherwise Start returns RC_INVALID_OP.
        if(m_bgwFilterSwUpdatesPrimary.IsBusy || m_bgwFilterSwUpdatesSecondary.IsBusy)
        {
          tsTracer.TraceEvent(TraceEventType.Warning, 0, "A background worker thread is already running!");
          nRC = (uint)ReturnCode.RC_INVALID_OP;
        }  // if(m_bgwFilterSwUpdates.IsBusy...
        else
        {
          tsTracer.TraceInformation("Starting background worker thread...");
          // Runs FilterSwUpdatesPrimaryWorker, which ends in FilteringCompletedPrimary and
          // PluginReady.
          m_bgwFilterSwUpdatesPrimary.RunWorkerAsync();
        }  // else ...
      }  // try ...
      catch(PluginException e)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
        nRC = (uint)e.Code;
      }  // if(PluginException e ...
      catch(Exception e)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
        nRC = (uint)ReturnCode.RC_FAILURE;
      }  // catch(...

      tsTracer.TraceInformation("[Start] <== nRC [{0}]", nRC);
      return nRC;
    }  // Start()

// ---------------------------------------------------------------------------
    public override uint Stop(ActionCode bSuspend)
    {
      tsTracer.TraceInformation("[Stop] ==>");

      uint nRC = 0;
      try
      {
        // base.Stop runs before the workers are cancelled, and a PluginException or other
        // exception from it skips the cancel and clear steps.
        nRC = base.Stop(bSuspend);

        // CancelAsync only requests cancellation. The dictionaries are replaced rather than
        // cleared, so a worker still running until its next cancellation check keeps the
        // instances it started with.
        if(m_bgwFilterSwUpdatesPrimary.IsBusy)
        {
          tsTracer.TraceInformation("m_bgwFilterSwUpdatesPrimary is active, cancelling...");
          m_bgwFilterSwUpdatesPrimary.CancelAsync();
        }  // if(m_bgwFilterSwUpdates.IsBusy)

        if(m_bgwFilterSwUpdatesSecondary.IsBusy)
        {
          tsTracer.TraceInformation("m_bgwFilterSwUpdatesSecondary is active, cancelling...");
          m_bgwFilterSwUpdatesSecondary.CancelAsync();
        }  // if(m_bgwFilterSwUpdates.IsBusy)

        // Afterwards SwUpdatesList is empty. A Save after Stop therefore adds no new persist
        // entries, though earlier entries in m_dictSwUpdatePersistData are still written.
        m_dictSwUpdates = new Dictionary<string, SwUpdate>();
        m_dictMachDepends = new Dictionary<string, MachDepends>();
      }  // try ...
      catch(PluginException e)
      {
        tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", e);
        nRC = (uint)e.Code;
      }  // if(PluginException e ...
      catch(Exception e)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);
        nRC = (uint)ReturnCode.RC_FAILURE;
      }  // catch(...

      tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRC);
      return nRC;
    }  // Stop()

// ---------------------------------------------------------------------------
    private uint StorePersistData()
    {
      tsTracer.TraceInformation("[StorePersistData] ==>");
      uint nRC = 0;

      // Create software updates persist list.
      foreach(SwUpdate swu in SwUpdatesList)
      { 
        // The trace shows v as Viewed and d as Ignore.
        tsTracer.TraceInformation("Adding software update [{0} v:{1} d:{2}] to persistent list",
                                  swu.DataId,
                                  ((SwUpdatePersistentMembers)swu).Viewed,
                                  ((SwUpdatePersistentMembers)swu).Ignore);

        // A new entry is built for each current update, so stale values from an earlier load never
        // mix into it.
        SwUpdatePersistData swdata = new SwUpdatePersistData(swu.DataId);
        swdata.Downloaded = ((SwUpdatePersistentMembers)swu).Downloaded;
        swdata.Ignore = ((SwUpdatePersistentMembers)swu).Ignore;
        swdata.Installed = ((SwUpdatePersistentMembers)swu).Installed;
        swdata.Presented = ((SwUpdatePersistentMembers)swu).Presented;
        swdata.Viewed = ((SwUpdatePersistentMembers)swu).Viewed;
        // The entry is keyed by DataId, so it replaces any loaded or previously stored entry for
        // the same update.
        m_dictSwUpdatePersistData[swu.DataId] = swdata;
      }  // foreach(SwUpdate swu in SwUpdatesList)

      tsTracer.TraceInformation("[StorePersistData] <== nRC [{0}]", nRC);
      return nRC;
    }  // StorePersistData(...

// ---------------------------------------------------------------------------
    public void TrackNewSwUpdates(SwUpdate swu)
    {
      tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[TrackNewSwUpdates] ==> m_nNewSwUpdateCount [{0}]", m_nNewSwUpdateCount);

      // Viewed updates are never counted. Unviewed ones count at the all-updates level, or at the
      // critical-only level only when Critical is set.
      if(!((SwUpdatePersistentMembers)swu).Viewed)
      {
        if((m_nNotificationLevel == NotificationLevelType.NL_ALL_SWUPDATES)
           || (swu.Critical))
        {
          m_nNewSwUpdateCount++;
        }
      }

      tsTracer.TraceEvent(TraceEventType.Verbose, 0,
                          "[TrackNewSwUpdates] <== m_nNewSwUpdateCount [{0}]",
                          m_nNewSwUpdateCount);
    }  // TrackNewSwUpdates(...

// ---------------------------------------------------------------------------
    public void ResetInstaller()
    {
      tsTracer.TraceInformation("[ResetInstaller] ==>");

      // Removing all three values returns CheckInstallInProgress to its no-install path and clears
      // the manual-install flag.
      DeleteProperty(S_INSTALLER, S_MANUAL_INSTALL_REQ);
      DeleteProperty(S_INSTALLER, S_UPDATES_TO_INSTALL);
      DeleteProperty(S_INSTALLER, S_UPDATE_INDEX);

      tsTracer.TraceInformation("[ResetInstaller] <==");
    }  // ResetInstaller()

// ---------------------------------------------------------------------------
    public int GetInstallerExitCode(string sUpdateID)
    {
      tsTracer.TraceInformation("[GetInstallerExitCode] ==> sUpdateID [{0}] ", sUpdateID);
      int nInstallerExitCode = 0;

      // The exit code is stored in the same per-update subkey as the persisted flags, under the
      // update's DataId.
      ReadProperty(S_DATA_ITEMS + "\\" + sUpdateID, S_INSTALLER_EXIT_CODE, out nInstallerExitCode);

      tsTracer.TraceInformation("[GetInstallerExitCode] <== nExitCode [{0}]",
                                nInstallerExitCode);
      return nInstallerExitCode;
    }  // GetInstallerExitCode(...

// ---------------------------------------------------------------------------
    public void SaveInstallerExitCode(string sUpdateID, int nExitCode)
    {
      tsTracer.TraceInformation("[SaveInstallerExitCode] ==> sUpdateID [{0}] nExitCode [{1}]",
                                sUpdateID, nExitCode);

      // Writing here creates the update's Data Items subkey if it is new, and
      // LoadSwUpdatePersistData then lists that subkey as a persisted entry.
      WriteProperty(S_DATA_ITEMS + "\\" + sUpdateID, S_INSTALLER_EXIT_CODE, nExitCode);

      tsTracer.TraceInformation("[SaveInstallerExitCode] <==");
    }  // SaveInstallerExitCode(...

  }  // SwUpdatesPlugin
}  // SwUpdates
