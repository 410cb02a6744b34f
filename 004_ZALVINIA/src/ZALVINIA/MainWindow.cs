/*
 * Hosts a set of plugins in one window, keeps an icon in the notification area, and hides itself
 * instead of exiting unless m_bAllowQuit is set. The constructor builds the timers and tray icon,
 * and Window_Loaded_1 then runs the startup gates: audit mode, the agreement state, the
 * manufacturer check and ReadSettings. If all pass, it loads every DLL in the Plugins folder,
 * builds the left menu and shows the first page. Window_ContentRendered_1 then shows any pending
 * test-result popup, processes log files and hooks WndProc. While hidden, a one-minute timer
 * compares the clock with m_dtNextActionDate to send agreement reminders or fetch update XML,
 * which is handed to each plugin. Schedule dates and counters live in fields that ReadSettings
 * fills and SaveSettings writes back through CMachInfo registry calls.
 */
namespace ZALVINIA
{
    using Microsoft.Win32;
    using PluginLib;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Management;
    using System.Net;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Markup;
    using System.Windows.Controls;
    using System.Collections;
    using System.Linq;
    using System.Xml;
    using System.Runtime.InteropServices.WindowsRuntime;
    using Windows.Foundation;
    using Windows.Data.Xml.Dom;
    using Windows.UI.Notifications;

    public partial class MainWindow : System.Windows.Window, IPluginContainer
    {
        private static bool m_PrivacyFormDialogActive = false;

        private static System.Diagnostics.TraceSource tsTracer = new System.Diagnostics.TraceSource("ZALVINIA.ZALVINIAForm");

        /// <summary>
        /// Message ids that WndProc compares against. wm_ShowOrigInstance brings the window up.
        /// wm_ExitOrigInstance sets m_bAllowQuit and closes for good. wm_RejectAgreement also
        /// clears the accepted flag and sets the exit code that turns off run-at-startup in
        /// Window_Closing_1.
        /// </summary>
        public static uint wm_ShowOrigInstance;

        public static uint wm_ExitOrigInstance;

        public static uint wm_RejectAgreement;

        /// <summary>
        /// Drives the queue in m_qMessages. ShowUserMessage starts it when it enqueues, and
        /// TimerUserMessage_Tick stops it once ProcessUserMessage reports nothing left.
        /// DestroyFormsTimer disposes it and sets it to null, which is why every use checks for
        /// null first.
        /// </summary>
        private static System.Windows.Forms.Timer m_timerUserMessage;

        /// <summary>
        /// Milliseconds passed to ShowBalloonTip, the pre-toast path for showing a queued user
        /// message.
        /// </summary>
        private const int BUBBLE_TIMEOUT = 5000;

        /// <summary>
        /// Value names stored under m_csRegKey. SaveSettings writes the dates as text in the
        /// invariant pattern MM/dd/yyyy HH:mm:ss, and ReadSettings parses them back with the
        /// invariant culture, so the two formats must stay in step.
        /// </summary>
        private const string m_csFirstCheckForUpdates = "FirstCheckForUpdates";

        private const string m_csFirstServiceDate = "FirstServiceDate";

        private const string m_csLastCheckForUpdates = "LastCheckForUpdates";

        private const string m_csNextActionDate = "NextActionDate";

        /// <summary>
        /// Older form of the agreement flag. GetAccessAgreementStatus only reads it, migrates it
        /// into AccessAgreementAccepted and deletes it. SaveSettings never writes it.
        /// </summary>
        private const string m_csPrivacyAgreementAcceptedDate = "PrivacyAgreementAcceptedDate";

        private const string m_csAccessAgreementAccepted = "AccessAgreementAccepted";

        /// <summary>
        /// Count of consecutive failed background update fetches, stored as an integer and used as
        /// the exponent of the retry back-off in RetrieveGabaiUpdates.
        /// </summary>
        private const string m_csUpdateRetryCount = "RetryCount";

        private const string m_csRegKey = "HKCU\\SOFTWARE\\Solvimex\\TSU\\ZALVINIA";

        /// <summary>
        /// Key holding m_TMRStat. RegistryQueryValue reads the status from it, then writes 0 back
        /// so the same result is not reported twice.
        /// </summary>
        private const string m_GardavanDiagcsRegKey = "HKCU\\SOFTWARE\\Solvimex\\TSU\\TSSV2";

        private const string m_TFRStat = "TFRStat";

        private const string m_TMRStat = "TMRStat";
        /// <summary>
        /// Set by RegistryQueryValue when the status was 2 or 4, the two pass outcomes. GetFiles
        /// uses it to choose the Pass or fail text for an M log file.
        /// </summary>
        private bool ISoneTMRStat = false;
        private XmlHelper _addxml;

        /// <summary>
        /// Plugins that initialised with error 0 and supplied at least one page. ShowPluginButtons
        /// sorts them by DisplayOrder, and several handlers then use a list-box index directly as
        /// an index into this list, so both must stay in the same order.
        /// </summary>
        private ArrayList m_aPlugins = new ArrayList();

        /// <summary>
        /// Names of plugins that asked, through EnableCheckForUpdates, not to receive fresh server
        /// data. RetrieveGabaiUpdates skips them. The add path checks Contains first, so each name
        /// appears at most once.
        /// </summary>
        private System.Collections.ArrayList m_aDisableUpdatePlugins = new System.Collections.ArrayList();

        /// <summary>
        /// Bound as ItemsSource of ListBoxLeftMenu. It is rebuilt from m_aPlugins by
        /// ShowPluginButtons, and each item carries the caption, tooltip and click handlers for one
        /// plugin.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ZALVINIAPluginListItem>
            m_aPluginListItems =
                new System.Collections.ObjectModel.ObservableCollection<ZALVINIAPluginListItem>();

        /// <summary>
        /// Reason for the current shutdown, kept in m_nExitCode. Window_Closing_1 tears down
        /// without saving for ServiceNotAvailable, PreinstallIncomplete, InitializationError and
        /// NoPluginsFound. It turns off run-at-startup for AccessAgreementRejected,
        /// UnsupportedSystem or expiry.
        /// </summary>
        public enum ExitCode
        {
            NormalExit,
            ServiceNotAvailable,
            PreinstallIncomplete,
            UnsupportedSystem,
            InitializationError,
            NoPluginsFound,
            ZALVINIAIsExpired,
            AccessAgreementRejected
        }

        private MainWindow.ExitCode m_nExitCode;

        /// <summary>
        /// While false, Window_Closing_1 cancels a close and hides the window to the tray instead.
        /// It is set by tray Exit, the exit and reject messages, session end, failed startup gates,
        /// expiry and the update retry timeout.
        /// </summary>
        private bool m_bAllowQuit;

        /// <summary>
        /// Captured in the constructor. The plugin folder is its Plugins subfolder, so the process
        /// must be started with its install folder as the current directory.
        /// </summary>
        private string m_sWorkingDir;

        /// <summary>
        /// Plugin and page now shown in PluginGrid. SwitchPluginPage hides the previous page before
        /// replacing both, and SwitchPlugin only acts when its caller is this plugin.
        /// </summary>
        private Plugin m_pluginCurrent;

        private PluginLib.PluginPage m_pluginPageCurrent;

        /// <summary>
        /// Selected row of the left menu. OnPluginButton and the Report branch also use it as an
        /// index into m_aPlugins.
        /// </summary>
        private int m_pluginListSelectedIndex;

        /// <summary>
        /// Builds detail text and hands upload data over in GetFiles, for both the motherboard
        /// status and the matched report entries.
        /// </summary>
        private PluginLib.Base.SoltaVo LogDetailData = new PluginLib.Base.SoltaVo();
        private const string sLogPath = @"C:\ProgramData\SOLVIMEX\ZALVINIA\ZALVINIALog";
        /// <summary>
        /// File pattern used with sLogPath. GetFiles applies it in the folder and, recursively, in
        /// every subfolder.
        /// </summary>
        private const string sLogfilesType = @"*.ZALVINIA";
        private const string DianToolName = "Diagnostic Tools";
        private const string MothName = "Motherboard Stability";
        /// <summary>
        /// Set from _addxml.addXMLItem in RegistryQueryValue. GetFiles reads elements 0 and 1 as
        /// item name and item string. If no status 1 to 5 was found it stays null, and the M-file
        /// branch ends in its catch, which logs the exception.
        /// </summary>
        private string[] arrNomanual;
        private const string m_csTSSOOBEActivatedPath = "HKCU\\SOFTWARE\\SOLVIMEX\\OOBE_EULA";

        private const string m_csTSSOOBEActivatedValue = "ZALVINIA OOBE Activated";

        private const int WPN_E_NOTIFICATION_TYPE_DISABLED = unchecked((int)0x803E0114);

        /// <summary>
        /// HRESULT that ToastFailed compares with the failure code; a dropped toast has its message
        /// requeued.
        /// </summary>
        private const int WPN_E_TOAST_NOTIFICATION_DROPPED = unchecked((int)0x803E0207);

        private System.DateTime m_dtAppLaunchDate = System.DateTime.Now;

        /// <summary>
        /// Minutes until the next agreement reminder, used by CalcNextActionDate when the agreement
        /// is not accepted and a reminder was already scheduled.
        /// </summary>
        private int m_nNotificationMsgInterval = 120;

        /// <summary>
        /// Minutes between successful update fetches. The default, 43200, is 720 hours or 30 days.
        /// GetBgCheckIntervalFromXml replaces it with the server's tsu:update_interval, and
        /// CalcNextActionDate adds it to m_dtLastCheckForUpdates.
        /// </summary>
        private int m_nBgCheckInterval = 43200;

        private string m_sModel;

        private string m_sSerial;

        private string m_sPartNum;

        private string m_sRegion;

        private string m_sOsName;

        private string m_sOsServicePack;

        /// <summary>
        /// Start of the five-year lifetime checked by CheckExpiration. MinValue means unknown, and
        /// ReadSettings replaces it with the current time so the period starts on first run.
        /// </summary>
        private System.DateTime m_dtFirstServiceDate;

        /// <summary>
        /// Single schedule shared by agreement reminders and update fetches. timerBgCheck_Tick acts
        /// once the clock passes it, and most paths that change it call SaveSettings so it survives
        /// a restart.
        /// </summary>
        private System.DateTime m_dtNextActionDate;

        private const int m_cnCriticalItemCheckInterval = 30;

        /// <summary>
        /// Next time CheckForCriticalItems polls the plugins. StartPlugins pushes it 30 minutes
        /// ahead.
        /// </summary>
        private System.DateTime m_dtCheckForCriticalItems;

        private System.DateTime m_dtLastCheckForUpdates;

        /// <summary>
        /// Time of the first successful fetch, set once. CalcNextActionDate compares
        /// m_dtNextActionDate with it when choosing between a random delay and keeping the current
        /// date.
        /// </summary>
        private System.DateTime m_dtFirstCheckForUpdates;

        private uint m_nUpdateRetryCount;

        private bool m_bMenuToolTipEnabled;

        /// <summary>
        /// Starts true but is overwritten on load by CheckTEWActiveEULAState through
        /// GetAccessAgreementStatus. wm_RejectAgreement sets it false.
        /// </summary>
        private bool m_bAccessAgreementAccepted = true;

        public bool AccessAgreementAccepted
        {
            get { return m_bAccessAgreementAccepted; }
        }

        /// <summary>
        /// True only when the OOBE registry value read by ReadSettings equals 1. Plugins read it as
        /// text through GetProperty("TSSOOBEActivated").
        /// </summary>
        private bool m_bTSSOOBEActivated;

        /// <summary>
        /// Pending UserMessage objects. ShowUserMessage relies on UserMessage equality in Contains
        /// to avoid queueing the same message twice.
        /// </summary>
        private System.Collections.Queue m_qMessages = new System.Collections.Queue();

        /// <summary>
        /// Message now on screen. ShowUserMessage skips a new message that equals it, ToastFailed
        /// requeues it, and the closed or dismissed handlers clear it.
        /// </summary>
        private UserMessage m_umsgLastUserMessage;

        /// <summary>
        /// True while a balloon or toast is up. TimerUserMessage_Tick shows nothing more until a
        /// close, dismiss or failure handler sets it back to false.
        /// </summary>
        private bool m_bUserNotificationMsgActive;

        /// <summary>
        /// Plugin that raised the notification on screen. A click on the balloon or toast selects
        /// that plugin's menu row and calls its NotificationMessageClicked.
        /// </summary>
        private Plugin m_pluginMessage;

        /// <summary>
        /// Evaluated once when the window object is created. CheckPCHMActivateDataTransfer assigns
        /// a value on both of its paths, so .Value always has something to return.
        /// </summary>
        private bool bPCHMActivateDataTransfer = CheckPCHMActivateDataTransfer().Value;

        private Window windowPlugin;

        private System.Windows.Forms.NotifyIcon notifyIcon;

        private System.Windows.Forms.ContextMenuStrip mnuNotify;

        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

        private System.Windows.Forms.ToolStripMenuItem restoreToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process, so
        /// another program can post this message to ask for a user-started update fetch.
        /// </summary>
        private static int WM_CHECKUPDATE_CLICK = Win32Type.RegisterWindowMessage("CHECKUPDATE_CLICK");

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        public static bool m_bGUIDisplayed = false;

        /// <summary>
        /// Registered ids that switch the window to the software-updates or alerts page, in the
        /// same way as the Home page links.
        /// </summary>
        private static int WM_SHOW_SOFTWARE_UPDATES_PAGE_MSG = Win32Type.RegisterWindowMessage("SHOW_SOFTWARE_UPDATES_PAGE_MSG");
        private static int WM_SHOW_ALERTS_PAGE_MSG = Win32Type.RegisterWindowMessage("SHOW_ALERTS_PAGE_MSG");

        /// <summary>
        /// Ticks every 60 seconds, but only while EnableBgCheckTimer(true) is in force. HideUI
        /// starts it and ShowUI stops it, so background checks run only while the window is hidden.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timerBgCheck;

        /// <summary>
        /// Thread-pool timer created each time Home is selected. It calls CheckRefreshDataHome
        /// every 3000 ms and is disposed when another row is chosen.
        /// </summary>
        private static System.Threading.Timer timerHomeRefData;

        private bool m_bHide = true;
        /// <summary>
        /// Top-left coordinate for a hidden start. ShowUI recentres when right or bottom edge is
        /// below zero; with width 848 the right edge is -12345 + 848 = -11497, so the first ShowUI
        /// moves it onto the screen.
        /// </summary>
        private static int nOffSetPos = -12345;

        private Win32Type.AREA LastDisplayArea;

        /// <summary>
        /// Name and full path of the file GetFiles is processing. Being static, they are
        /// overwritten for each file, including during the recursive calls.
        /// </summary>
        private static string result = "";
        private static string resultFullPath = "";

        private Microsoft.Win32.RegistryKey Regsoftware;

        private delegate void PowerBroadcastDelegate(int nWParam);

        /// <summary>
        /// Lets ToastActivated pass ToastActivatedHandler to Dispatcher.BeginInvoke with a typed
        /// signature.
        /// </summary>
        private delegate void ToastActivatedDelegate(Windows.UI.Notifications.ToastNotification sender);

        /// <summary>
        /// Resources are loaded before InitializeComponent so the XAML can resolve them. The timers
        /// and tray icon exist before Loaded runs, and the user-message timer is created but not
        /// started. A hidden start uses manual placement at nOffSetPos so WPF does not centre the
        /// window before Window_Loaded_1 hides it.
        /// </summary>
        public MainWindow(bool bHide = false)
        {
            LogHelper.WriteWithMethod("Enter MainWindow(): bHide=" + bHide.ToString());
            App.LoadResources();

            m_bHide = bHide;
            m_sWorkingDir = System.IO.Directory.GetCurrentDirectory();
            LogHelper.WriteWithMethod("m_sWorkingDir=" + m_sWorkingDir.ToString());
            this.InitializeComponent();

            this.Title = Properties.Resources.IDS_TITLE_ZALVINIA;

            CreateDispatcherTimer();
            CreateNotifyIcon();
            EnableLeftMenuToolTip();

            m_pluginListSelectedIndex = 0;
            this.ListBoxLeftMenu.SelectedIndex = m_pluginListSelectedIndex;
            m_timerUserMessage = new System.Windows.Forms.Timer();
            m_timerUserMessage.Interval = 15000;
            m_timerUserMessage.Tick += new System.EventHandler(this.TimerUserMessage_Tick);

            if (bHide)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                this.Left = nOffSetPos;
                this.Top = nOffSetPos;
            }

            LogHelper.WriteWithMethod("Leave MainWindow()");
        }

        /// <summary>
        /// Has three outcomes. Fatal exit codes tear down and jump to the empty catch, leaving
        /// e.Cancel false so the window closes without SaveSettings. Without m_bAllowQuit or expiry
        /// the close is cancelled and the window hides. Otherwise a full shutdown saves settings
        /// and stops the dispatcher.
        /// </summary>
        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string TrName = "GarbeRo";
            string TrName2 = "TroubleShooting";
            System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcessesByName(TrName);
            System.Diagnostics.Process[] process2 = System.Diagnostics.Process.GetProcessesByName(TrName2);

            try
            {
                switch (m_nExitCode)
                {
                    case MainWindow.ExitCode.ServiceNotAvailable:
                    case MainWindow.ExitCode.PreinstallIncomplete:
                    case MainWindow.ExitCode.InitializationError:
                    case MainWindow.ExitCode.NoPluginsFound:
                        {
                            DestroyFormsTimer();
                            DestroyNotifyIcon();
                            // The throw is only a jump to the catch below. Everything after the
                            // switch is skipped, including StopPlugins and SaveSettings.
                            throw new System.Exception("Exiting without saving settings.");
                        }
                }

                bool bIsExpired = CheckExpiration(false);

                if (!m_bAllowQuit && !bIsExpired)
                {
                    // While a GarbeRo or TroubleShooting process is running, the close is still
                    // cancelled but the window stays on screen.
                    if (process.Length == 0 && process2.Length == 0)
                    {
                        HideUI();
                    }
                    e.Cancel = true;
                }
                else
                {
                    DestroyFormsTimer();
                    DestroyNotifyIcon();

                    if ((m_nExitCode == MainWindow.ExitCode.AccessAgreementRejected)
                        || (m_nExitCode == MainWindow.ExitCode.UnsupportedSystem)
                        || bIsExpired)
                    {
                        // Turns off run-at-startup only for a rejected agreement, an unsupported
                        // system or expiry. A normal tray Exit leaves it as it was.
                        EnableRunAtStartup(false);
                    }

                    EnableBgCheckTimer(false);
                    StopPlugins(ActionCode.CloseApp);

                    SaveSettings();

                    // The hook is removed before the dispatcher shuts down, so WndProc receives no
                    // further messages during teardown.
                    System.Windows.Interop.HwndSource hsrc = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
                    hsrc.RemoveHook(WndProc);
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
                    e.Cancel = false;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs the startup gates in order. A failing gate sets m_nExitCode and throws, and the
        /// catch sets m_bAllowQuit and closes. CheckTEWActiveEULAState must come before
        /// ReadSettings because it loads m_bAccessAgreementAccepted, which ReadSettings' call to
        /// CalcNextActionDate depends on.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_bHide == true)
                    this.Hide();

                if (CheckPreinstallAuditMode())
                {
                    m_nExitCode = ExitCode.PreinstallIncomplete;
                    throw new System.Exception("Machine is still in Preinstall Audit mode.");
                }

                if (CheckTEWActiveEULAState())
                {
                    m_nExitCode = ExitCode.AccessAgreementRejected;
                    throw new System.Exception("TEW is present and user has not accepted EULA.");
                }

                if (!IsSolvimexSystem())
                {
                    // The stop dialog appears only for an interactive start. A hidden start at
                    // logon exits silently.
                    if (!m_bHide)
                    {
                        PluginLib.MessageBox.Show(Properties.Resources.NotSolvimexSystem,
                        Properties.Resources.IDS_TITLE_ZALVINIA,
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Stop);
                    }
                    m_nExitCode = ExitCode.UnsupportedSystem;
                    throw new System.Exception("Unsupported computer.");
                }

                if (!this.ReadSettings())
                {
                    if (!m_bHide)
                    {
                        PluginLib.MessageBox.Show(Properties.Resources.ReadSettingsFailed,
                        Properties.Resources.IDS_TITLE_ZALVINIA,
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Warning);
                    }
                    m_nExitCode = ExitCode.InitializationError;
                    throw new System.Exception("ReadSettings() failed!");
                }

                // The startup event-log entry is written only when elevated, since creating the
                // event source in ErrorLog needs administrator rights.
                if (PluginLib.Util.IsProcessElevated())
                {
                    ErrorLog(null, SeverityLevel.Informational, Properties.Resources.IDS_TITLE_ZALVINIA + " started");
                }

                string sPluginPath = m_sWorkingDir + @"\Plugins";

                try
                {
                    // Each DLL gets a class name from its file name: a file named Foo.dll is
                    // expected to contain Foo.FooPlugin. Errors while listing the folder, such as
                    // a missing Plugins folder, are swallowed and end in the no-plugins message
                    // below.
                    string[] sPluginAssemblies = Directory.GetFiles(sPluginPath, "*.dll", SearchOption.TopDirectoryOnly);

                    foreach (string s in sPluginAssemblies)
                    {
                        string sPluginClassName = CalcPluginClassName(s);
                        AddPlugin(s, sPluginClassName);
                    }
                }
                catch
                {
                }

                if (m_aPlugins.Count == 0)
                {
                    // Unlike the earlier gates, this message also appears on a hidden start.
                    PluginLib.MessageBox.Show(Properties.Resources.PluginLoadFailed,
                            Properties.Resources.IDS_TITLE_ZALVINIA,
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Stop);
                    m_nExitCode = ExitCode.NoPluginsFound;
                    throw new System.Exception("No plugins found!");
                }

                ShowPluginButtons();
                // After ShowPluginButtons has sorted m_aPlugins, element 0 is the plugin with the
                // lowest DisplayOrder, and its page 0 is shown first.
                SwitchPluginPage((Plugin)m_aPlugins.ToArray()[0], 0);

                // Expiry stops the program here only on a hidden start. An interactive start
                // reaches Window_Closing_1, where expiry lets the close through.
                if (m_bHide && this.CheckExpiration(true))
                {
                    m_nExitCode = ExitCode.ZALVINIAIsExpired;
                    throw new System.Exception("ZALVINIA has expired.");
                }   
            }
            catch (System.Exception)
            {
                m_bAllowQuit = true;
                this.Close();
            }
            ResizingWindowsSize();            
        }

        /// <summary>
        /// Leaving the minimized state calls ZALVINIAForm_Shown again, so each restore saves
        /// settings and starts the plugins before Refresh(Resume). Minimizing only calls
        /// Refresh(Minimize).
        /// </summary>
        private void Window_StateChanged_1(object sender, System.EventArgs e)
        {
            try
            {
                if (WindowState.Minimized != ((Window)(sender)).WindowState)
                {
                    ZALVINIAForm_Shown(sender, e);
                    RefreshPlugins(ActionCode.Resume);
                }
                else if (WindowState.Minimized == ((Window)(sender)).WindowState)
                {
                    RefreshPlugins(ActionCode.Minimize);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs once the first frame is drawn. The test-result popup, the log-file pass and the
        /// TroubleShooting launch need a positioned window, and WndProc is hooked only here, so
        /// messages sent before this point are not handled.
        /// </summary>
        private void Window_ContentRendered_1(object sender, System.EventArgs e)
        {
            try
            {
                ZALVINIAForm_Shown(sender, null);
                RegistryQueryValue();
                if (Directory.Exists(sLogPath))
                {
                    GetFiles(new DirectoryInfo(sLogPath), sLogfilesType);
                }

                StartTroubleShooting();
                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
                if (helper != null && IntPtr.Zero != helper.Handle)
                {
                    System.Windows.Interop.HwndSource hsrc = System.Windows.Interop.HwndSource.FromHwnd(helper.Handle);
                    if (hsrc != null)
                    {
                        hsrc.AddHook(WndProc);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// On the first call after a hidden start it hides the window and clears m_bHide, so later
        /// calls only make the tray icon visible. Run-at-startup is turned on only when TEW is
        /// activated, the agreement is accepted and the lifetime has not expired.
        /// </summary>
        private void ZALVINIAForm_Shown(object sender, System.EventArgs e)
        {
            if (m_bHide)
            {
                HideUI();
                m_bHide = false;
            }
            else if (null != this.notifyIcon)
            {
                this.notifyIcon.Visible = true;
            }

            if (Program.TEWActivated && AccessAgreementAccepted && !CheckExpiration(false))
            {
                EnableRunAtStartup(true);
                if (m_dtNextActionDate == System.DateTime.MinValue)
                {
                    m_dtNextActionDate = CalcNextActionDate();
                }
            }

            SaveSettings();
            StartPlugins();
            Program.InitComplete();
        }
        /// <summary>
        /// Acts only when both run-once values were given. It selects left-menu row 4 and starts
        /// TroubleShooting.exe with the two values quoted, after removing their own quotes,
        /// followed by the window's centre point.
        /// </summary>
        private void StartTroubleShooting()
        {
            string RunOnceTS = ProgramArgs.RunOnceTsValue;
            string RunOnceStep = ProgramArgs.RunOnceStepValue;

            if (RunOnceTS != null && RunOnceStep != null)
            {
                ListBoxLeftMenu.SelectedIndex = 4;
                Process T1 = new Process();
                T1.StartInfo.FileName = Environment.CurrentDirectory + "\\diagtool\\TroubleShooting.exe";
                string path = T1.StartInfo.FileName;
                // With Left 100, Width 848, Top 50 and Height 480, x is 100 + 424 + 126 = 650 and
                // y is 50 + 240 = 290, giving arguments such as "NetX" "2" 650 290.
                double x = GetContentCenterX();
                double y = this.Top + (this.Height / 2);
                string arguments = "\"" + RunOnceTS.Replace("\"", "") + "\" \"" + RunOnceStep.Replace("\"", "") + "\" " + x + " " + y;
                ProcessStartInfo ProcInfo = new ProcessStartInfo(path, arguments);
                T1.StartInfo = ProcInfo;
                T1.StartInfo.UseShellExecute = false;
                T1.Start();
            }
        }
        /// <summary>
        /// Reads the TMRStat DWORD into nRs. Odd values 1, 3 and 5 record a fail and even values 2
        /// and 4 a pass. Values 1 and 2 name the quick test and 3 to 5 the full test. Each value
        /// adds an XML item and shows a modal popup.
        /// </summary>
        private void RegistryQueryValue()
        {
            _addxml = new XmlHelper();
            int nRs = 0;
            libGalbeNexInfo.CMachInfo ReadInfo = new libGalbeNexInfo.CMachInfo();
            ReadInfo.ReadRegistry(out nRs, m_GardavanDiagcsRegKey, m_TMRStat);
            string itemName = "";
            string itemString = "";
            string tsFailItemString = "";
            View.InitBoxState initState = new View.InitBoxState();
            initState.centerX = GetContentCenterX();
            initState.centerY = this.Top + (this.Height / 2);
            // Any other value, 0 included, shows nothing and leaves arrNomanual and ISoneTMRStat
            // unchanged.
            if (nRs == 1)
            {
                itemName = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                itemString = Properties.Resources.IDS_TAB_DIAGNOSTIC;
                tsFailItemString = Properties.Resources.IDS_DT_MOTHERBOARD + "-" + Properties.Resources.IDS_DT_MOTHERBOARD_QUICKTEST;
                arrNomanual = _addxml.addXMLItem(itemName, itemString, tsFailItemString, Properties.Resources.IDS_DT_USB_TEST_FAIL, "101", "Fail");

                initState.Item = 1;
                initState.Result = false;
                View.ZalviniaPopupBox popupBox = new View.ZalviniaPopupBox(initState);
                popupBox.Owner = this;
                popupBox.ShowDialog();
                popupBox.Owner = null;
            }
            if (nRs == 2)
            {
                itemName = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                itemString = Properties.Resources.IDS_TAB_DIAGNOSTIC;
                tsFailItemString = Properties.Resources.IDS_DT_MOTHERBOARD + "-" + Properties.Resources.IDS_DT_MOTHERBOARD_QUICKTEST;
                arrNomanual = _addxml.addXMLItem(itemName, itemString, tsFailItemString, Properties.Resources.IDS_DT_USB_TEST_PASS, "101", "Pass");
                initState.Item = 2;
                initState.Result = true;
                View.ZalviniaPopupBox popupBox = new View.ZalviniaPopupBox(initState);
                popupBox.Owner = this;
                popupBox.ShowDialog();
                popupBox.Owner = null;

                ISoneTMRStat = true;
            }
            if (nRs == 3)
            {
                itemName = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                itemString = Properties.Resources.IDS_TAB_DIAGNOSTIC;
                tsFailItemString = Properties.Resources.IDS_DT_MOTHERBOARD + "-" + Properties.Resources.IDS_DT_MOTHERBOARD_FULLTEST;
                arrNomanual = _addxml.addXMLItem(itemName, itemString, tsFailItemString, Properties.Resources.IDS_DT_USB_TEST_FAIL, "101", "Fail");
                initState.Item = 3;
                initState.Result = false;
                View.ZalviniaPopupBox popupBox = new View.ZalviniaPopupBox(initState);
                popupBox.Owner = this;
                popupBox.ShowDialog();
                popupBox.Owner = null;
            }
            if (nRs == 4)
            {
                itemName = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                itemString = Properties.Resources.IDS_TAB_DIAGNOSTIC;
                tsFailItemString = Properties.Resources.IDS_DT_MOTHERBOARD + "-" + Properties.Resources.IDS_DT_MOTHERBOARD_FULLTEST;
                arrNomanual = _addxml.addXMLItem(itemName, itemString, tsFailItemString, Properties.Resources.IDS_DT_USB_TEST_PASS, "101", "Pass");
                initState.Item = 4;
                initState.Result = true;
                View.ZalviniaPopupBox popupBox = new View.ZalviniaPopupBox(initState);
                popupBox.Owner = this;
                popupBox.ShowDialog();
                popupBox.Owner = null;
                ISoneTMRStat = true;
            }
            if (nRs == 5)
            {
                itemName = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                itemString = Properties.Resources.IDS_TAB_DIAGNOSTIC;
                tsFailItemString = Properties.Resources.IDS_DT_MOTHERBOARD + "-" + Properties.Resources.IDS_DT_MOTHERBOARD_FULLTEST;
                arrNomanual = _addxml.addXMLItem(itemName, itemString, tsFailItemString, Properties.Resources.IDS_DT_USB_TEST_FAIL, "101", "Fail");
                // Unlike the other cases, this one does not set Result, so the popup gets whatever
                // InitBoxState starts with.
                initState.Item = 5;
                View.ZalviniaPopupBox popupBox = new View.ZalviniaPopupBox(initState);
                popupBox.Owner = this;
                popupBox.ShowDialog();
                popupBox.Owner = null;
            }
            // Written on every call, so a status is reported once and the next start sees 0.
            ReadInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, 0);
        }

        /// <summary>
        /// Walks the folder tree depth first, handling each file by the character just before its
        /// last dot. M means the motherboard status from RegistryQueryValue. F means a report whose
        /// results are looked up in reportresult.xml. Every file without the F marker is then
        /// deleted unless it is from the current month.
        /// </summary>
        public void GetFiles(DirectoryInfo directory, string pattern)
        {
            LogHelper.WriteWithMethod("Enter GetFiles()");
            if (!directory.Exists && pattern.Trim() == string.Empty)
            {
                LogHelper.WriteWithMethod("Leave GetFiles()");
                return;
            }
            FileInfo[] files = directory.GetFiles(pattern);
            foreach (FileInfo file in files)
            {
                result = file.Name;
                resultFullPath = file.FullName;
                int index = result.LastIndexOf('.');
                // For a name ending in "_M.ZALVINIA", the last dot precedes the extension, so this
                // is the character before it, M.
                string last = result.Substring(index - 1, 1);
                // Fixed positions in the file name: after the 18-character "ZALVINIAImproveLog",
                // characters 18 to 31 are read as a 14-character timestamp, and 18 to 23 as year
                // and month.
                string Datetime = result.Substring(18, 14);
                if (last == "M")
                {
                    try
                    {
                        // Elements 0 and 1 are the name and item string that addXMLItem returned.
                        // The upload result text is chosen by ISoneTMRStat, which is set by the
                        // same RegistryQueryValue call.
                        if (arrNomanual.Length > 0)
                        {
                            string itemName = arrNomanual[0].ToString();
                            string itemString = arrNomanual[1].ToString();
                            string MothdetailXml = string.Empty;
                            if (ISoneTMRStat)
                            {
                                MothdetailXml = LogDetailData.AddtextDetail(DianToolName, itemString, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Test finished, the result is Pass", Datetime, itemName);
                                LogDetailData.GetPCinfoUploadData("101", "Pass", Datetime, MothdetailXml);
                            }
                            else
                            {
                                MothdetailXml = LogDetailData.AddtextDetail(DianToolName, itemString, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Test finished, the result is fail", Datetime, itemName);
                                LogDetailData.GetPCinfoUploadData("101", "Fail", Datetime, MothdetailXml);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex);
                    }

                }
                else if (last == "F")
                {
                    string aaa = "_";
                    string bbb = "_";
                    // The pattern takes the text between the first two underscores of the file
                    // name. For "a_b_c.ZALVINIA" it yields "b", which is matched against the first
                    // child of each report entry.
                    Regex rg = new Regex(@"(?<=(" + aaa + "))[.\\s\\S]*?(?=(" + bbb + "))",
                      RegexOptions.Multiline | RegexOptions.Singleline);

                    string str = rg.Match(result).Value;
                    try
                    {
                        string xmlLocat = @"C:\ProgramData\Solvimex\ZALVINIA\reportresult.xml";
                        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                        xmlDoc.XmlResolver = null;

                        // Each child of the root must have at least seven children. Child 0 is
                        // compared with the name part, and children 5 and 6 give the test code and
                        // conclusion to upload.
                        xmlDoc.Load(xmlLocat);
                        System.Xml.XmlNodeList nodeList = xmlDoc.DocumentElement.ChildNodes;
                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            string SubStringName = nodeList[i].ChildNodes[0].InnerText;
                            string TestCode = nodeList[i].ChildNodes[5].InnerText;
                            string Conclusion = nodeList[i].ChildNodes[6].InnerText;
                            if (SubStringName == str)
                            {
                                LogDetailData.GetPCinfoUploadData(TestCode, Conclusion, Datetime, resultFullPath);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex);
                    }
                }
                if (last != "F")
                {
                    //FT產生Detail Log只保留一個月內檔案
                    try
                    {

                        string sFileDate = string.Empty;
                        string sLocalDate = string.Empty;
                        // Characters 18 to 23 are compared as yyyyMM with the current month, so a
                        // file from the previous month is deleted even if it is a day old. M files
                        // are deleted too once they are processed.
                        sFileDate = file.Name.Substring(18, 6);
                        sLocalDate = DateTime.Now.ToString("yyyyMM");
                        LogHelper.WriteWithMethod("sFileYearMonth = " + sFileDate + " sLocalYearMonth = " + sLocalDate);
                        if (sFileDate != sLocalDate)
                        {
                            File.Delete(file.FullName);

                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex);
                    }
                }

            }
            // Subfolders go through the same rules and share the static result fields.
            DirectoryInfo[] subDirectories = directory.GetDirectories();
            foreach (DirectoryInfo d in subDirectories)
            {
                GetFiles(d, pattern);
            }
            LogHelper.WriteWithMethod("Leave GetFiles()");
        }

        /// <summary>
        /// Created stopped. Only EnableBgCheckTimer starts it, from HideUI, on resume, or after a
        /// background check while hidden.
        /// </summary>
        private void CreateDispatcherTimer()
        {
            this.timerBgCheck = new System.Windows.Threading.DispatcherTimer();
            this.timerBgCheck.Interval = new System.TimeSpan(0, 0, 60);
            this.timerBgCheck.Tick += new System.EventHandler(this.timerBgCheck_Tick);
            this.timerBgCheck.Stop();
        }

        /// <summary>
        /// Callback of timerHomeRefData. It runs on a thread-pool thread every 3 seconds, not on
        /// the UI thread.
        /// </summary>
        public void startWrite_DetailLogMb(object sender)
        {
            CheckRefreshDataHome();
        }

        /// <summary>
        /// Refreshes only the plugin named Home, and only while m_bGUIDisplayed is true, so closing
        /// or hiding the window stops the refreshes even while the timer keeps firing.
        /// </summary>
        private void CheckRefreshDataHome()
        {
            LogHelper.WriteWithDateTime("Enter CheckRefreshDataHome()");
            if (m_aPlugins != null)
            {

                foreach (Plugin pi in m_aPlugins)
                {
                    if (pi.Name.Equals("Home"))
                    {
                        LogHelper.WriteWithDateTime("pi.Name=" + pi.Name + " m_bGUIDisplayed=" + m_bGUIDisplayed);
                        if (m_bGUIDisplayed == true)
                            pi.RefresHomeDataPlugin();
                    }
                }
            }
            LogHelper.WriteWithDateTime("Leave CheckRefreshDataHome()");
        }
        /// <summary>
        /// Called when the System information row is selected, so that plugin's data is reloaded on
        /// each visit.
        /// </summary>
        private void RefreshDataBasicInfo()
        {
            if (m_aPlugins != null)
            {

                foreach (Plugin pi in m_aPlugins)
                {
                    if (pi.Name.Equals("System information"))
                        pi.RefresBasInfonDataPlugin();
                }
            }
        }
        /// <summary>
        /// Each part is created only if its field is null, so a second call adds nothing. The menu
        /// starts as separator, Restore and Exit, and ShowPluginButtons later inserts one entry per
        /// plugin above the separator. The icon starts hidden until a show or message path turns it
        /// on.
        /// </summary>
        private void CreateNotifyIcon()
        {
            if (this.toolStripSeparator1 == null)
            {
                this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
                // toolStripSeparator1
                this.toolStripSeparator1.Name = "toolStripSeparator1";
                this.toolStripSeparator1.Size = new System.Drawing.Size(85, 6);
            }

            if (this.restoreToolStripMenuItem == null)
            {
                this.restoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                // restoreToolStripMenuItem
                this.restoreToolStripMenuItem.Name = "restoreToolStripMenuItem";
                this.restoreToolStripMenuItem.Size = new System.Drawing.Size(88, 22);
                this.restoreToolStripMenuItem.Text = Properties.Resources.ZALVINIAForm_restoreToolStripMenuItem;
                this.restoreToolStripMenuItem.Click += new System.EventHandler(this.SysTrayRestore);
            }

            if (this.exitToolStripMenuItem == null)
            {
                this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                // exitToolStripMenuItem
                this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
                this.exitToolStripMenuItem.Size = new System.Drawing.Size(88, 22);
                this.exitToolStripMenuItem.Text = Properties.Resources.ZALVINIAForm_exitToolStripMenuItem;
                this.exitToolStripMenuItem.Click += new System.EventHandler(this.SysTrayExit);
            }

            if (this.mnuNotify == null)
            {
                this.mnuNotify = new System.Windows.Forms.ContextMenuStrip();
                this.mnuNotify.Name = "notifyMenu";
                this.mnuNotify.Size = new System.Drawing.Size(89, 54);
                this.mnuNotify.ShowImageMargin = false;
                this.mnuNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripSeparator1, this.restoreToolStripMenuItem, this.exitToolStripMenuItem });
            }

            if (this.notifyIcon == null)
            {
                this.notifyIcon = new System.Windows.Forms.NotifyIcon();
                this.notifyIcon.Visible = false;
                this.notifyIcon.Text = Properties.Resources.IDS_TITLE_ZALVINIA;
                this.notifyIcon.ContextMenuStrip = this.mnuNotify;

                this.notifyIcon.DoubleClick += new System.EventHandler(this.SysTrayRestore);
                this.notifyIcon.BalloonTipClosed += new System.EventHandler(this.BubbleMessageClosed);
                this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.BubbleMessageClicked);
                this.notifyIcon.BalloonTipShown += new System.EventHandler(this.BubbleMessageShown);

                System.IO.Stream info = System.Windows.Application.GetResourceStream(new System.Uri("pack://application:,,,/Resource/12_ServiceStation.ico")).Stream;
                if (info != null)
                {
                    this.notifyIcon.Icon = new System.Drawing.Icon(info);
                }
            }
        }

        /// <summary>
        /// Used only on Windows versions before 6.2; later versions go through MakeToast. Setting
        /// m_bUserNotificationMsgActive holds back the queue until BubbleMessageClosed runs.
        /// </summary>
        public void ShowBubbleMessage(Plugin sender, string sTitle, string sMessage, System.Windows.Forms.ToolTipIcon ttiIcon)
        {
            try
            {
                this.notifyIcon.Visible = true;
                m_pluginMessage = sender;
                this.notifyIcon.ShowBalloonTip(
                                    BUBBLE_TIMEOUT,
                                    sTitle,
                                    sMessage,
                                    ttiIcon);
                m_bUserNotificationMsgActive = true;
            }
            catch (System.Exception)
            {
            }
        }

        private void BubbleMessageShown(object sender, System.EventArgs e)
        {
            m_bUserNotificationMsgActive = true;
        }

        /// <summary>
        /// Uses the plugin's position in m_aPlugins as the menu row, so this relies on the list and
        /// the menu having the same order.
        /// </summary>
        private void BubbleMessageClicked(object sender, System.EventArgs e)
        {
            if (null != m_pluginMessage)
            {
                this.ListBoxLeftMenu.SelectedIndex = m_aPlugins.IndexOf(m_pluginMessage);
                m_pluginMessage.NotificationMessageClicked();
            }

            ShowUI();
            BubbleMessageClosed(sender, e);
        }

        /// <summary>
        /// Frees the queue for the next message. The icon stays visible while the agreement is
        /// accepted or the window is shown.
        /// </summary>
        private void BubbleMessageClosed(object sender, System.EventArgs e)
        {
            m_bUserNotificationMsgActive = false;
            m_umsgLastUserMessage = null;
            if (null != this.notifyIcon)
            {
                this.notifyIcon.Visible = AccessAgreementAccepted || this.IsVisible;
            }
        }

        /// <summary>
        /// The icon is hidden before Dispose so it leaves the notification area at once, and the
        /// handlers are detached so no balloon event reaches a window that is closing.
        /// </summary>
        private void DestroyNotifyIcon()
        {
            if (null != this.notifyIcon)
            {
                this.notifyIcon.Visible = false;
                this.notifyIcon.DoubleClick -= new System.EventHandler(this.SysTrayRestore);
                this.notifyIcon.BalloonTipClosed -= new System.EventHandler(this.BubbleMessageClosed);
                this.notifyIcon.BalloonTipClicked -= new System.EventHandler(this.BubbleMessageClicked);
                this.notifyIcon.BalloonTipShown -= new System.EventHandler(this.BubbleMessageShown);
                this.notifyIcon.Dispose();
                this.notifyIcon = null;
            }
        }

        private void DestroyFormsTimer()
        {
            if (null != m_timerUserMessage)
            {
                m_timerUserMessage.Stop();
                m_timerUserMessage.Tick -= new System.EventHandler(this.TimerUserMessage_Tick);
                m_timerUserMessage.Dispose();
                m_timerUserMessage = null;
            }
        }

        /// <summary>
        /// Turns menu tooltips on only for the languages in the first group, by two-letter code.
        /// Every other language, including English, leaves them off.
        /// </summary>
        private void EnableLeftMenuToolTip()
        {
            try
            {
                CultureInfo ci = Thread.CurrentThread.CurrentUICulture;

                if (!string.IsNullOrEmpty(ci.ThreeLetterISOLanguageName))
                {
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        // Languages with enough space for tooltip line.
                        case "ca":  // Catalan
                        case "cs":  // Czech
                        case "da":  // Danish
                        case "de":  // German
                        case "it":  // Italian
                        case "no":  // Norwegian
                        case "pl":  // Polish
                        case "pt":  // Portuguese (Brazil)
                        case "ru":  // Russian
                        case "sk":  // Slovak
                        case "es":  // Spanish
                            m_bMenuToolTipEnabled = true;
                            break;

                        // Languages without enough space for tooltip line.
                        case "fr":  // French
                        case "hu":  // Hungarian
                        case "nl":  // Dutch (Netherlands)
                        case "fi":  // Finnish
                        case "sv":  // Swedish
                        case "tr":  // Turkish
                        default:
                            m_bMenuToolTipEnabled = false;
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// m_bGUIDisplayed is cleared first, so Home refreshes stop even when a running helper
        /// process blocks the close. Close normally ends in Window_Closing_1 hiding the window, not
        /// exiting.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            m_bGUIDisplayed = false;
            LogHelper.WriteWithDateTime("ButtonClose_Click()->m_bGUIDisplayed=" + m_bGUIDisplayed.ToString());
            string TrName = "GarbeRo";
            string TrName2 = "TroubleShooting";
            System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcessesByName(TrName);
            System.Diagnostics.Process[] process2 = System.Diagnostics.Process.GetProcessesByName(TrName2);

            if (process.Length == 0 && process2.Length == 0)
                this.Close();
        }

        /// <summary>
        /// Like the close button, this does nothing while GarbeRo or TroubleShooting is running, so
        /// the user stays with the helper window.
        /// </summary>
        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            string TrName = "GarbeRo";
            string TrName2 = "TroubleShooting";
            System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcessesByName(TrName);
            System.Diagnostics.Process[] process2 = System.Diagnostics.Process.GetProcessesByName(TrName2);
            if (process.Length == 0 && process2.Length == 0)
                this.WindowState = WindowState.Minimized;
        }

        private void Window_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (System.Windows.Input.MouseButtonState.Pressed == e.ButtonState)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Runs once a minute while hidden. Before the agreement is accepted, only reminders are
        /// scheduled; after it, critical-item polling and update fetching run.
        /// </summary>
        private void timerBgCheck_Tick(object sender, System.EventArgs e)
        {
            System.DateTime dtNow = System.DateTime.Now;

            if (AccessAgreementAccepted)
            {
                this.CheckForCriticalItems(dtNow);
                this.CheckForUpdates(dtNow);
            }
            else
            {
                CheckForAccessAgreement(dtNow);
            }
        }

        /// <summary>
        /// Every 15 seconds it shows at most one queued message, and only when none is on screen.
        /// The timer stops once the queue is empty after a dequeue.
        /// </summary>
        private void TimerUserMessage_Tick(object sender, System.EventArgs e)
        {
            if (!m_bUserNotificationMsgActive)
            {
                if (ProcessUserMessage() == 0)
                {
                    if (null != m_timerUserMessage)
                    {
                        m_timerUserMessage.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Dequeues one message, copies its text into the tooltip of the matching menu item, and
        /// shows it as a balloon or toast. It returns the count left after the dequeue: with two
        /// queued, the first tick shows one and returns 1, and the second shows the other and
        /// returns 0, which stops the timer.
        /// </summary>
        private uint ProcessUserMessage()
        {
            int iRemaining = m_qMessages.Count;

            m_pluginMessage = null;

            if (iRemaining > 0)
            {
                m_umsgLastUserMessage = (UserMessage)m_qMessages.Dequeue();
                iRemaining = m_qMessages.Count; // Decrement count

                if (null != m_umsgLastUserMessage.Plugin
                    && m_bMenuToolTipEnabled)
                {
                    // Update menu item tool tip.
                    try
                    {
                        if (m_aPluginListItems != null)
                        {
                            ZALVINIAPluginListItem pluginListItem = null;
                            for (int i = 0; i < m_aPluginListItems.Count; i++)
                            {
                                pluginListItem = (ZALVINIAPluginListItem)m_aPluginListItems[i];
                                if (pluginListItem.Name == m_umsgLastUserMessage.Plugin.Name)
                                {
                                    break;
                                }
                            }
                            if (pluginListItem != null)
                            {
                                pluginListItem.sTipInfo = m_umsgLastUserMessage.Message;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                Version winVer = System.Environment.OSVersion.Version;
                Version win8Ver = new Version(6, 2);
                // Version 6.2 and later use toast notifications; earlier versions use the tray
                // balloon.
                if (winVer.CompareTo(win8Ver) < 0)
                {
                    ShowBubbleMessage(m_umsgLastUserMessage.Plugin,
                                        m_umsgLastUserMessage.Title,
                                        m_umsgLastUserMessage.Message,
                                        m_umsgLastUserMessage.Icon);
                }
                else
                {
                    MakeToast(m_umsgLastUserMessage.Plugin,
                                        m_umsgLastUserMessage.Title,
                                        m_umsgLastUserMessage.Message);
                }
            }
            else
            {
                m_umsgLastUserMessage = null;
            }
            return (uint)iRemaining;
        }

        /// <summary>
        /// Registered message ids are checked before the fixed ones. Only some branches set
        /// handled, so the rest, including the update and page-switch messages, are also passed to
        /// WPF's default handling.
        /// </summary>
        protected IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == wm_ShowOrigInstance)
            {
                this.ShowUI();
                handled = true;
            }
            else if (msg == wm_ExitOrigInstance)
            {
                m_bAllowQuit = true;
                this.Close();
                handled = true;
            }
            else if (msg == wm_RejectAgreement)
            {
                m_nExitCode = ExitCode.AccessAgreementRejected;
                m_bAllowQuit = true;
                m_bAccessAgreementAccepted = false;
                this.Close();
                handled = true;
            }
            else if (msg == WM_CHECKUPDATE_CLICK)
            {
                LogHelper.WriteWithMethod("msg == WM_CHECKUPDATE_CLICK");
                RetrieveGabaiUpdates(true);
            }
            else if (msg == WM_SHOW_SOFTWARE_UPDATES_PAGE_MSG)//"swUpdates"
            {
                string sName = "swupdates";
                ChangeDisplayPageFromHomePageClick(sName);
            }
            else if (msg == WM_SHOW_ALERTS_PAGE_MSG)//"alerts"
            {
                string sName = "alerts";
                ChangeDisplayPageFromHomePageClick(sName);
            }
            else
            {
                switch (msg)
                {
                    case 28: // WM_ACTIVATEAPP
                        if (wParam.ToInt32() != 0)
                        {
                            foreach (Plugin pi in m_aPlugins)
                            {
                                pi.RefreshUI();
                            }
                        }
                        break;
                    case 17: // WM_QUERYENDSESSION
                        // Allows the close that follows session end to go through instead of being
                        // cancelled into a hide.
                        m_bAllowQuit = true;
                        break;
                    case 22: // WM_ENDSESSION
                        m_bAllowQuit = true;
                        break;
                    case 126: // WM_DISPLAYCHANGE
                        // Display and setting changes post message 1025 to this process instead of
                        // relaying out straight away, so the nudge below runs after the current
                        // message returns.
                        Win32Type.PostMessage((IntPtr)Process.GetCurrentProcess().MainWindowHandle, 1025, (IntPtr)0, (IntPtr)0);
                        handled = true;
                        break;
                    case 26: // WM_SETTINGCHANGE
                        Win32Type.PostMessage((IntPtr)Process.GetCurrentProcess().MainWindowHandle, 1025, (IntPtr)0, (IntPtr)0);
                        handled = true;
                        break;
                    case 1025: // Layout refresh posted after display or setting changes.
                        // Raising MaxWidth and Width by one and then lowering them makes WPF
                        // measure and arrange the window again at its original size.
                        this.MaxWidth++;
                        this.Width++;
                        this.Width--;
                        this.MaxWidth--;
                        break;
                    case 536: // WM_POWERBROADCAST
                        PowerBroadcastHandler(wParam.ToInt32());
                        break;
                    case 274: // WM_SYSCOMMAND
                        LogHelper.WriteWithDateTime("WM_SYSCOMMAND");
                        if (wParam.ToInt32() == 61488) // SC_MAXIMIZE
                        {
                            m_bGUIDisplayed = true;
                            LogHelper.WriteWithDateTime("SC_MAXIMIZE: m_bGUIDisplayed=" + m_bGUIDisplayed.ToString());
                        }
                        else if (wParam.ToInt32() == 61728) // SC_RESTORE
                        {
                            m_bGUIDisplayed = true;
                            LogHelper.WriteWithDateTime("SC_NOMAL: m_bGUIDisplayed=" + m_bGUIDisplayed.ToString());
                        }
                        else if (wParam.ToInt32() == 61536) // SC_CLOSE
                        {
                            m_bGUIDisplayed = false;
                            LogHelper.WriteWithDateTime("SC_CLOSE: m_bGUIDisplayed=" + m_bGUIDisplayed.ToString());
                        }
                        break;
                    default:
                        break;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// On suspend, background checks stop, plugins are stopped with the Suspend code and
        /// settings are saved. On automatic resume, plugins restart, and the background timer
        /// resumes only when the window is hidden, matching HideUI and ShowUI.
        /// </summary>
        public void PowerBroadcastHandler(int nWParam)
        {
            switch (nWParam)
            {
                case 4: // PBT_APMSUSPEND
                    EnableBgCheckTimer(false);
                    StopPlugins(ActionCode.Suspend);
                    // Save study mode state
                    SaveSettings();
                    break;

                case 18: // PBT_APMRESUMEAUTOMATIC
                    StartPlugins();
                    if (!this.IsVisible)
                    {
                        EnableBgCheckTimer(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds "Name.NamePlugin" from the file name without folder and extension. For a path
        /// ending in Plugins\Foo.dll, iStart points at F and iExt at ".dll", so s is "Foo" and the
        /// result is "Foo.FooPlugin".
        /// </summary>
        private string CalcPluginClassName(string sPluginFile)
        {
            int iExt = sPluginFile.IndexOf(".dll");
            int iStart = sPluginFile.LastIndexOf(@"\") + 1;
            string s = sPluginFile.Substring(iStart, iExt - iStart);
            System.Text.StringBuilder sb = new System.Text.StringBuilder(s);
            sb.Append(".");
            sb.Append(s);
            sb.Append("Plugin");
            return sb.ToString();
        }

        /// <summary>
        /// Loads the assembly and creates the named type, then passes this window to Init as the
        /// container. Only a plugin whose Init returns 0 and that supplies pages is kept; its pages
        /// are added hidden to PluginGrid. Any exception, such as an unknown type name, drops that
        /// plugin alone.
        /// </summary>
        private void AddPlugin(string sLocation, string sControlName)
        {
            try
            {
                Assembly o = Assembly.LoadFrom(sLocation);
                Plugin plugin = (Plugin)o.CreateInstance(sControlName);

                // Initialize plugin.
                uint nErrorCode = plugin.Init(this);

                if (0 == nErrorCode)
                {
                    // If no pages addded, don't add plugin.
                    PluginLib.PluginPage[] pluginPages = plugin.GetPluginPages();
                    if (0 != pluginPages.Length)
                    {
                        // Add pages.
                        foreach (PluginLib.PluginPage p in pluginPages)
                        {
                            p.Visibility = System.Windows.Visibility.Hidden; // Hide page.

                            this.PluginGrid.Children.Add(p);
                        }

                        // User PCHM data transfer to Cloud; i.e. Activated - set display order to lowest.
                        if (sControlName.Equals("PCHealthInfo.PCHealthInfoPlugin") && bPCHMActivateDataTransfer == true)
                        {
                            // DisplayOrder 1000 moves this plugin to the end when
                            // ShowPluginButtons sorts by DisplayOrder.
                            plugin.DisplayOrder = 1000;
                        }

                        // Add plugin.
                        m_aPlugins.Add(plugin);
                    }
                    else
                    {
                        plugin = null;
                    }
                }
                else
                {
                    plugin.ErrorCodeToString(nErrorCode);
                }
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Only a DWORD value of exactly 1 gives true. A missing value gives the default 0, hence
        /// false. A missing key makes GetValue return null, and the cast then throws into the
        /// catch, so the result is false as well.
        /// </summary>
        private static System.Nullable<bool> CheckPCHMActivateDataTransfer()
        {
            System.Nullable<bool> ret;
            ret = null;
            try
            {
                int enableSet = 0;
                enableSet = (int)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\SOLVIMEX\\TSU\\Plugins\\pchealthinfo\\settings", "PCHMActivateDataTransfer", 0);
                ret = enableSet == 1;
            }
            catch (System.Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Sorts m_aPlugins, then rebuilds the menu items. A hidden plugin gets no button, and i
        /// counts only shown items, so IDs are the list positions and tray entries go in above the
        /// separator. The saved selection is reset to 0 if it now falls past the end.
        /// </summary>
        private void ShowPluginButtons()
        {
            // Show plugin buttons.
            if ((m_aPlugins != null) && (m_aPluginListItems != null))
            {
                System.Collections.IComparer PluginCompareClass = new myPluginCompareClass();
                m_aPlugins.Sort(PluginCompareClass);

                this.m_aPluginListItems.Clear();
                uint i = 0;
                foreach (Plugin pi in m_aPlugins)
                {
                    // User PCHM data transfer to Cloud; hide plugin.
                    if (!(pi.Name.Equals("pchealthinfo") && bPCHMActivateDataTransfer == true))
                    {
                        ZALVINIAPluginListItem pluginItem = CreatePluginButton(pi.Name, pi.Caption, pi.TabImage,
                            i,
                            new System.EventHandler(this.OnPluginButton),
                            new System.EventHandler(this.OnPluginButtonMouseLeave)
                        );
                        m_aPluginListItems.Add(pluginItem);
                        // Add a menu entry for each plugin.
                        // Issue: Since entries are added in sequence, if one entry is removed the remaining will move up.
                        System.Windows.Forms.ToolStripMenuItem menu = new System.Windows.Forms.ToolStripMenuItem(pi.Caption, null, new System.EventHandler(this.OnPluginMenu));

                        mnuNotify.Items.Insert((int)i, menu);

                        i++;
                    }
                }
            }
            ListBoxLeftMenu.ItemsSource = m_aPluginListItems;
            if (ListBoxLeftMenu.Items.Count - 1 < m_pluginListSelectedIndex)
            {
                m_pluginListSelectedIndex = 0;
                this.ListBoxLeftMenu.SelectedIndex = m_pluginListSelectedIndex;
            }
        }

        /// <summary>
        /// On Japanese UI cultures a line break goes before each "(", so "Tools (Beta)" shows as
        /// "Tools " over "(Beta)". The tooltip starts as the unchanged caption only when menu
        /// tooltips are on.
        /// </summary>
        private ZALVINIAPluginListItem CreatePluginButton(string sName, string sCaption, System.Windows.Media.Imaging.BitmapImage bmpImg, uint nButtonCount, System.EventHandler btnclickhandler, System.EventHandler btnleavehandler)
        {
            string buttonCaption = sCaption;
            if (Thread.CurrentThread.CurrentUICulture.ToString().Contains("ja"))
            {
                buttonCaption = buttonCaption.Replace("(", "\r\n(");
            }

            return new ZALVINIAPluginListItem(sName)
            {
                ID = nButtonCount,
                Name = sName,
                sText = buttonCaption,
                sTipInfo = m_bMenuToolTipEnabled ? sCaption : null,
                OnPluginButton = btnclickhandler,
                OnPluginButtonMouseLeave = btnleavehandler,
            };
        }

        /// <summary>
        /// While a GarbeRo or TroubleShooting process runs, the selection is forced back to row 3
        /// or 4, and 4 wins if both run. Otherwise it records the row, runs the item's click
        /// handler, and starts or stops the 3-second Home refresh. It also refreshes Report or
        /// System information when those rows are chosen.
        /// </summary>
        public void ListBoxLeftMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string TrName = "GarbeRo";
            string TrName2 = "TroubleShooting";
            System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcessesByName(TrName);
            System.Diagnostics.Process[] process2 = System.Diagnostics.Process.GetProcessesByName(TrName2);
            if (process.Length == 0 && process2.Length == 0)
            {
                try
                {
                    // A disabled list, as set by SwitchToPortraitLayout, and the -1 that follows a
                    // cleared selection both leave the page unchanged.
                    if (!ListBoxLeftMenu.IsEnabled)
                    {
                        return;
                    }

                    if (-1 == ((System.Windows.Controls.ListBox)(e.Source)).SelectedIndex)
                    {
                        return;
                    }

                    m_pluginListSelectedIndex = ((System.Windows.Controls.ListBox)(e.Source)).SelectedIndex;
                    if (m_pluginListSelectedIndex < m_aPluginListItems.Count)
                    {
                        ZALVINIAPluginListItem pli = m_aPluginListItems[m_pluginListSelectedIndex];
                        if (pli != null && pli.OnPluginButton != null)
                        {
                            pli.OnPluginButton(sender, e);
                        }

                        if (pli != null)
                        {
                            if (pli.Name == "Home")
                            {
                                timerHomeRefData = new System.Threading.Timer(startWrite_DetailLogMb, null, 0, 3000);
                            }
                            else
                            {
                                if (timerHomeRefData != null)
                                {
                                    timerHomeRefData.Dispose();
                                }
                                if (pli.Name == "Report")
                                {
                                    // The plugin at the same index is reached by reflection, so
                                    // RefreshData runs only if that type has a public method of
                                    // that name.
                                    MethodInfo DataMethod = m_aPlugins[m_pluginListSelectedIndex].GetType().GetMethod("RefreshData");
                                    if (DataMethod != null)
                                    {
                                        DataMethod.Invoke(m_aPlugins[m_pluginListSelectedIndex], null);
                                    }
                                }
                                // basic info check
                                if (pli.Name == "System information")
                                {
                                    RefreshDataBasicInfo();
                                }
                            }
                        }

                    }
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                if (process.Length != 0)
                    ListBoxLeftMenu.SelectedIndex = 3;
                if (process2.Length != 0)
                    ListBoxLeftMenu.SelectedIndex = 4;
            }

            // In the narrow layout the menu opens as an overlay, so picking a row collapses it
            // again.
            if (WindowState != WindowState.Minimized)
            {
                if (ButtonHamburger.Visibility == Visibility.Visible && LeftPageViewer.Visibility == Visibility.Visible)
                {
                    ContentsLeftViewer.Visibility = Visibility.Collapsed;
                    LeftPageViewer.Visibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// Reads the row stored just before by ListBoxLeftMenu_SelectionChanged and shows page 0 of
        /// the plugin at that index, resetting the row's tooltip to the plugin caption.
        /// </summary>
        private void OnPluginButton(object sender, System.EventArgs e)
        {
            try
            {
                if (m_pluginListSelectedIndex >= m_aPlugins.Count)
                {
                    return;
                }

                int ndx = m_pluginListSelectedIndex;

                Plugin plCurrent = (Plugin)m_aPlugins[ndx];
                if (null != plCurrent)
                {
                    SwitchPluginPage(plCurrent, 0);
                    if (m_bMenuToolTipEnabled)
                    {
                        m_aPluginListItems[m_pluginListSelectedIndex].sTipInfo = plCurrent.Caption;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// After ProcessUserMessage has put a message into the tooltip of the current plugin's row,
        /// leaving that row restores the button text.
        /// </summary>
        private void OnPluginButtonMouseLeave(object sender, System.EventArgs e)
        {
            try
            {
                if (null != sender && m_bMenuToolTipEnabled)
                {
                    string name = ((ZALVINIAPluginListItem)(sender)).Name;
                    if (null != m_pluginCurrent && name == m_pluginCurrent.Name)
                    {
                        ((ZALVINIAPluginListItem)(sender)).sTipInfo = ((ZALVINIAPluginListItem)(sender)).sText;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void ListBoxLeftMenu_ListBoxItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    // The row's content is the ZALVINIAPluginListItem itself, which carries the
                    // leave handler that CreatePluginButton set. Handled stays false so the event
                    // keeps bubbling.
                    ZALVINIAPluginListItem item = (sender as System.Windows.Controls.ListBoxItem).Content as ZALVINIAPluginListItem;
                    if (item != null && item.OnPluginButtonMouseLeave != null)
                        item.OnPluginButtonMouseLeave(item, e);
                }
            }
            catch
            {
            }
            e.Handled = false;
        }

        /// <summary>
        /// A ToolStripMenuItem's ToString returns its Text, which is the plugin caption. The same
        /// Japanese line-break change as CreatePluginButton is applied so the text matches sText
        /// before the row is selected. ShowUI is queued on the dispatcher so it runs after the menu
        /// has closed.
        /// </summary>
        private void OnPluginMenu(object sender, System.EventArgs e)
        {
            try
            {
                string name = sender.ToString();
                if (Thread.CurrentThread.CurrentUICulture.ToString().Contains("ja"))
                {
                    name = name.Replace("(", "\r\n(");
                }

                ZALVINIAPluginListItem pluginListItem = null;
                for (int i = 0; i < m_aPluginListItems.Count; i++)
                {
                    pluginListItem = (ZALVINIAPluginListItem)m_aPluginListItems[i];
                    if (pluginListItem.sText == name)
                    {
                        break;
                    }
                }
                if (pluginListItem != null)
                {
                    this.ListBoxLeftMenu.SelectedIndex = (int)pluginListItem.ID;
                }
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(this.ShowUI));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enabling removes every copy of the name; disabling adds it only if absent.
        /// RetrieveGabaiUpdates checks this list before handing new data to each plugin.
        /// </summary>
        public void EnableCheckForUpdates(Plugin sender, bool bEnable)
        {
            if (bEnable)
            {
                while (m_aDisableUpdatePlugins.Contains(sender.Name))
                {
                    m_aDisableUpdatePlugins.Remove(sender.Name);
                }
            }
            else if (!m_aDisableUpdatePlugins.Contains(sender.Name))
            {
                m_aDisableUpdatePlugins.Add(sender.Name);
            }
        }

        /// <summary>
        /// Maps the severity to an event-log entry type, unknown values counting as Information,
        /// and writes under the window title as source. Creating the source needs administrator
        /// rights, so any failure, that one included, is swallowed. The sender argument is not
        /// used.
        /// </summary>
        public void ErrorLog(Plugin sender, SeverityLevel slSeverity, string sError)
        {
            string sSource = Properties.Resources.IDS_TITLE_ZALVINIA;
            System.Diagnostics.EventLogEntryType elty;
            switch (slSeverity)
            {
                case SeverityLevel.Critical:
                    elty = System.Diagnostics.EventLogEntryType.Error;
                    break;

                case SeverityLevel.Warning:
                    elty = System.Diagnostics.EventLogEntryType.Warning;
                    break;

                case SeverityLevel.Informational:
                    elty = System.Diagnostics.EventLogEntryType.Information;
                    break;

                default:
                    elty = System.Diagnostics.EventLogEntryType.Information;
                    break;
            }

            try
            {
                if (!System.Diagnostics.EventLog.SourceExists(sSource))
                {
                    System.Diagnostics.EventLog.CreateEventSource(sSource, "Application");
                }

                System.Diagnostics.EventLog.WriteEntry(sSource, sError, elty);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only "Region" and "TSSOOBEActivated" are known. Any other name throws ArgumentException
        /// with the name as message.
        /// </summary>
        public string GetProperty(string sPropertyName)
        {
            string fnResult = "";
            switch (sPropertyName)
            {
                case "Region":
                    fnResult = m_sRegion;
                    break;
                case "TSSOOBEActivated":
                    fnResult = m_bTSSOOBEActivated.ToString();
                    break;
                default:
                    throw new System.ArgumentException(sPropertyName);
            }
            return fnResult;
        }

        /// <summary>
        /// A hidden tray icon is turned on once a plugin reports active items. A visible one is
        /// left alone.
        /// </summary>
        public void PluginReady(Plugin sender)
        {
            // Make icon visible if hidden and we have an active item.
            if (null != notifyIcon && !notifyIcon.Visible && sender.GetActiveItemCount() > 0)
            {
                notifyIcon.Visible = true;
            }
        }

        /// <summary>
        /// A date earlier than now throws ArgumentException. Otherwise it becomes the schedule that
        /// timerBgCheck_Tick uses and is saved at once.
        /// </summary>
        public void SetNextActionDate(System.DateTime dtNextAction)
        {
            if (dtNextAction < System.DateTime.Now)
            {
                throw new System.ArgumentException(
                    "[SetNextActionDate] Invalid date specified: " + dtNextAction.ToString()
                );
            }
            m_dtNextActionDate = dtNextAction;
            SaveSettings();
        }

        public void SetTabImage(Plugin sender, System.Windows.Media.Imaging.BitmapImage bmTabImage)
        {
            // Not used. 
        }

        public void ShowUserMessage(Plugin sender, string sTitle, string sMessage, UserMessageFlags nMessageFlags, SeverityLevel nSeverity)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(Properties.Resources.IDS_TITLE_ZALVINIA);
            if (!string.IsNullOrEmpty(sTitle))
            {
                sb.Append(": ");
                sb.Append(sTitle);
            }
            try
            {
                UserMessage umNew = new UserMessage(sender, sb.ToString(), sMessage, nMessageFlags, nSeverity);
                if (umNew != m_umsgLastUserMessage)
                {
                    if (!m_qMessages.Contains(umNew))
                    {
                        m_qMessages.Enqueue(umNew);

                        if (null != m_timerUserMessage)
                        {
                            if (!m_timerUserMessage.Enabled)
                            {
                                m_timerUserMessage.Start();
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Ignores requests from plugins that are not on screen. The page is found by a linear
        /// search on PageName, and an unknown name changes nothing.
        /// </summary>
        public void SwitchPlugin(Plugin sender, string sNewPluginPage)
        {
            if (sender.Name == m_pluginCurrent.Name)
            {
                PluginLib.PluginPage[] pluginPages = sender.GetPluginPages();

                uint ndx = 0;
                while ((ndx < pluginPages.Length) && sNewPluginPage != pluginPages[ndx].PageName)
                {
                    ndx++;
                }

                if ((ndx < pluginPages.Length) && sNewPluginPage == pluginPages[ndx].PageName)
                {
                    SwitchPluginPage(sender, ndx);
                }
            }
        }

        public bool Visible()
        {
            return (this.Visibility == System.Windows.Visibility.Visible);
        }

        /// <summary>
        /// nPageIndex must be within the plugin's page array. The old page is hidden first, so at
        /// most one plugin page is visible in the grid.
        /// </summary>
        private void SwitchPluginPage(Plugin pluginNew, uint nPageIndex)
        {
            if ((null != m_pluginCurrent) && (null != m_pluginPageCurrent))
            {
                m_pluginPageCurrent.Visibility = System.Windows.Visibility.Hidden;
            }

            m_pluginCurrent = pluginNew;
            m_pluginPageCurrent = m_pluginCurrent.GetPluginPages()[nPageIndex];
            m_pluginPageCurrent.Visibility = System.Windows.Visibility.Visible;

            // Display plugin page.
            this.PluginGrid.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Scans from the first plugin and stops at the last, returning null when the caption does
        /// not match. Element 0 is read before the loop, so m_aPlugins must not be empty.
        /// </summary>
        private PluginLib.Plugin FindPluginFromCaption(string sCaption)
        {
            int i = 0;

            PluginLib.Plugin plugin = (PluginLib.Plugin)(m_aPlugins[i]);

            // Search for the plugin with the desired caption.
            while (sCaption != plugin.Caption && (i < m_aPlugins.Count - 1))
            {
                ++i;
                plugin = (PluginLib.Plugin)(m_aPlugins[i]);
            }

            if (sCaption != plugin.Caption)
            {
                return null;
            }

            return plugin;
        }

        /// <summary>
        /// Same scan as FindPluginFromCaption, matching on Name instead of Caption, with the same
        /// need for at least one plugin.
        /// </summary>
        private PluginLib.Plugin FindPluginFromName(string sName)
        {
            int i = 0;

            PluginLib.Plugin plugin = (PluginLib.Plugin)(m_aPlugins[i]);

            // Find plugin based on name.
            while (sName != plugin.Name && (i < m_aPlugins.Count - 1))
            {
                ++i;
                plugin = (PluginLib.Plugin)(m_aPlugins[i]);
            }

            if (sName != plugin.Name)
            {
                return null;
            }

            return plugin;
        }

        /// <summary>
        /// Total active items across all plugins. HideUI shows the tray icon only when this is not
        /// 0.
        /// </summary>
        private uint GetPluginActiveItems()
        {
            uint nActive = 0;

            foreach (PluginLib.Plugin pi in m_aPlugins)
            {
                nActive += pi.GetActiveItemCount();
            }

            return nActive;
        }

        /// <summary>
        /// Without an accepted agreement it throws to the catch and starts nothing. With it, it
        /// fetches the update XML without the server flag, pushes the critical-item check 30
        /// minutes ahead, and gives the data to each plugin. A plugin is started only if it
        /// processed the data, and a failure is logged without stopping the others.
        /// </summary>
        private void StartPlugins()
        {
            try
            {
                if (!this.AccessAgreementAccepted)
                {
                    throw new PluginException(ReturnCode.Success, "Privacy agreement not accepted.");
                }

                // Get XML file.
                string sServerData = "";

                global::libGalbeNexInfo.CMachInfo ReadInfo = new libGalbeNexInfo.CMachInfo();
                global::libGalbeNexInfo.CMachInfo.ReturnCode nRc = ReadInfo.GetUpdateXML(out sServerData, false);
                CheckServiceRc(nRc, "[StartPlugins]");

                if (nRc == (global::libGalbeNexInfo.CMachInfo.ReturnCode.Success) && sServerData != "")
                {
                    m_dtCheckForCriticalItems = System.DateTime.Now.AddMinutes(m_cnCriticalItemCheckInterval);

                    foreach (PluginLib.Plugin pi in m_aPlugins)
                    {
                        // Send XML to plugin.
                        uint nRet = pi.ProcessServerData(sServerData);

                        if (0 == nRet)
                        {
                            // Start (only on successful data exchange)
                            nRet = pi.Start();
                        }

                        // Log any errors.
                        if (0 != nRet)
                        {
                            string sError = pi.ErrorCodeToString(nRet);
                            ErrorLog(pi, SeverityLevel.Warning, sError);
                        }
                    }
                }
            }
            catch (PluginLib.PluginException)
            {
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Stops every plugin with the given action code. A nonzero result is logged at Critical
        /// with the caption, and the loop continues.
        /// </summary>
        private void StopPlugins(PluginLib.ActionCode bSuspend)
        {
            foreach (PluginLib.Plugin pi in m_aPlugins)
            {
                uint nError = pi.Stop(bSuspend);
                if (nError != 0)
                {
                    string sError = String.Format(Properties.Resources.PluginStopFailed,
                        pi.Caption,
                        pi.ErrorCodeToString(nError));
                    ErrorLog(pi, SeverityLevel.Critical, sError);
                }
            }
        }

        private void RefreshPlugins(PluginLib.ActionCode bSuspend)
        {
            foreach (Plugin pi in m_aPlugins)
            {
                pi.Refresh(bSuspend);
            }
        }

        /// <summary>
        /// Only a Setting other than Enabled is passed up as ApplicationException. Any other
        /// exception while reading Setting is swallowed, so the toast is still tried.
        /// </summary>
        private void CheckToastSettings(ToastNotifier toastNotifier)
        {
            try
            {
                if (toastNotifier.Setting != NotificationSetting.Enabled)
                {
                    throw new System.ApplicationException("Toast notifications are not enabled.");
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() == typeof(System.ApplicationException))
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The ToastText02 template has two text elements, filled with the title and the message.
        /// The handlers are attached before Show so no event is missed, and if anything throws,
        /// m_bUserNotificationMsgActive stays false and the next tick moves on.
        /// </summary>
        private void MakeToast(Plugin sender, string sTitle, string sMessage)
        {
            try
            {
                if (this.notifyIcon != null)
                {
                    this.notifyIcon.Visible = true;
                }

                ToastNotifier toastNotifier = ToastNotificationManager.CreateToastNotifier(Program.sToastAppID);
                CheckToastSettings(toastNotifier);

                m_pluginMessage = sender;

                var toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText02);
                var stringElements = toastXml.GetElementsByTagName("text");
                stringElements[0].AppendChild(toastXml.CreateTextNode(sTitle));
                stringElements[1].AppendChild(toastXml.CreateTextNode(sMessage));

                var toast = new ToastNotification(toastXml);

                toast.Activated += ToastActivated;
                toast.Dismissed += ToastDismissed;
                toast.Failed += ToastFailed;

                toastNotifier.Show(toast);

                m_bUserNotificationMsgActive = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does on the UI thread what BubbleMessageClicked does for balloons: select the plugin's
        /// row, tell the plugin, show the window and clear the active message.
        /// </summary>
        private void ToastActivatedHandler(ToastNotification sender)
        {
            if (null != m_pluginMessage)
            {
                this.ListBoxLeftMenu.SelectedIndex = m_aPlugins.IndexOf(m_pluginMessage);
                m_pluginMessage.NotificationMessageClicked();
            }
            ShowUI();
            ToastDismissed(sender, null);
        }

        /// <summary>
        /// Passes the work to the window's Dispatcher, since the handler touches WPF controls,
        /// which only their owning thread may use.
        /// </summary>
        private void ToastActivated(ToastNotification sender, object e)
        {
            object[] args = { sender };
            this.Dispatcher.BeginInvoke(
                new ToastActivatedDelegate(ToastActivatedHandler),
                args);
        }

        private void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
            m_bUserNotificationMsgActive = false;
            m_umsgLastUserMessage = null;
            if (null != this.notifyIcon)
            {
                this.notifyIcon.Visible = AccessAgreementAccepted || this.IsVisible;
            }
        }

        /// <summary>
        /// A dropped toast puts its message back at the end of the queue, behind anything added
        /// since. Every failure then clears the active state like a dismiss.
        /// </summary>
        private void ToastFailed(ToastNotification sender, ToastFailedEventArgs args)
        {
            if (m_umsgLastUserMessage != null && args.ErrorCode.HResult == WPN_E_TOAST_NOTIFICATION_DROPPED)
            {
                m_qMessages.Enqueue(m_umsgLastUserMessage);
            }

            ToastDismissed(sender, null);
        }

        /// <summary>
        /// Fits the window into the work area before showing it, so a display that has shrunk since
        /// the last show still holds the whole window.
        /// </summary>
        private void SysTrayRestore(object sender, System.EventArgs e)
        {
            LogHelper.WriteWithMethod("Enter SysTrayRestore()");
            ResizingWindowsSize();
            this.ShowUI();
            LogHelper.WriteWithMethod("Leave SysTrayRestore()");
        }

        private void SysTrayExit(object sender, System.EventArgs e)
        {
            m_bAllowQuit = true;
            this.Close();
        }

        /// <summary>
        /// Hiding starts the background timer. The tray icon stays visible only while some plugin
        /// reports active items, and any plugin window is hidden together with this one.
        /// </summary>
        private void HideUI()
        {
            EnableBgCheckTimer(true);

            if (null != this.notifyIcon)
            {
                this.notifyIcon.Text = Properties.Resources.IDS_TITLE_ZALVINIA;
                this.notifyIcon.Visible = (GetPluginActiveItems() != 0);
            }

            if (null != this.windowPlugin)
            {
                this.windowPlugin.Hide();
            }

            this.Hide();
        }

        /// <summary>
        /// Recentres a window that lies fully off-screen to the left or above. For a 1920 by 1040
        /// work area and an 848 by 480 window, Top becomes 280 and Left 536. If hidden, it shows
        /// only when the agreement is accepted, stops background checks and restarts plugins;
        /// otherwise it hides again.
        /// </summary>
        private void ShowUI()
        {
            LogHelper.WriteWithMethod("Enter ShowUI()");
            if (((this.Left + this.ActualWidth) < 0) || ((this.Top + this.ActualHeight) < 0))
            {
                double fScreenHeight = (int)System.Windows.SystemParameters.WorkArea.Height;
                double fScreenWidth = (int)System.Windows.SystemParameters.WorkArea.Width;
                this.Top = (fScreenHeight - this.ActualHeight) / 2;
                this.Left = (fScreenWidth - this.ActualWidth) / 2;
            }

            m_bGUIDisplayed = true;
            LogHelper.WriteWithDateTime("ShowUI()->IsVisible=" + this.IsVisible);
            if (!this.IsVisible)
            {
                EnableBgCheckTimer(false);
                if (notifyIcon != null)
                {
                    notifyIcon.Visible = true;
                }
                if (this.AccessAgreementAccepted)
                {
                    this.Show();
                    if (this.WindowState == WindowState.Minimized)
                    {
                        this.WindowState = WindowState.Normal;
                    }

                    IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
                    NativeMethods.User32.SetForegroundWindow(handle);
                    StartPlugins();
                    m_bHide = false;
                }
                else
                {
                    HideUI();
                }
            }
            else
            {
                IntPtr h = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                Utility.SingletonApp.SetForegroundWindow(h);
            }
            LogHelper.WriteWithMethod("Leave ShowUI()");
        }

        /// <summary>
        /// Expires five years after m_dtFirstServiceDate; MinValue means unknown and never expires.
        /// The message box appears only when asked, so Window_Closing_1 can check quietly.
        /// </summary>
        private bool CheckExpiration(bool bShowExpiredMessage)
        {
            bool fReturn = false;
            if ((m_dtFirstServiceDate != System.DateTime.MinValue)
                && (m_dtFirstServiceDate.AddYears(5)
                    < System.DateTime.Now))
            {
                if (bShowExpiredMessage)
                {
                    PluginLib.MessageBox.Show(Properties.Resources.ExpiredNotice,
                        Properties.Resources.IDS_TITLE_ZALVINIA,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);
                }
                fReturn = true;
            }
            return fReturn;
        }

        /// <summary>
        /// Reminders go through the same queue as plugin messages. After each one the date moves
        /// 120 minutes ahead, or 60 if the schedule was not yet past the first service date, and it
        /// is saved.
        /// </summary>
        private void CheckForAccessAgreement(System.DateTime dtNow)
        {
            if (dtNow > m_dtNextActionDate)
            {
                ShowUserMessage(
                    null, "", Properties.Resources.InitialBubbleMessage,
                    UserMessageFlags.Modal, SeverityLevel.Informational);
                m_dtNextActionDate = CalcNextActionDate();
                SaveSettings();
            }
        }

        /// <summary>
        /// Polls plugins at most every 30 minutes. The else branch handles a clock set back: with a
        /// check due at 10:30 and the clock set to 9:00, the next check becomes 9:30 instead of
        /// waiting 90 minutes.
        /// </summary>
        private void CheckForCriticalItems(System.DateTime dtNow)
        {
            System.DateTime dtNextCheckTime = dtNow.AddMinutes(m_cnCriticalItemCheckInterval);

            if (dtNow >= m_dtCheckForCriticalItems)
            {
                m_dtCheckForCriticalItems = dtNextCheckTime;
                foreach (Plugin pi in this.m_aPlugins)
                {
                    pi.CheckForCriticalItems();
                }
            }
            else if (m_dtCheckForCriticalItems > dtNextCheckTime)
            {
                // Clock, or at least that which m_dtCheckForCriticalItems refers to, has moved backwards
                // in time. Reset so we'll give it some room.
                m_dtCheckForCriticalItems = dtNextCheckTime;
            }
        }

        /// <summary>
        /// The timer is paused while fetching because RetrieveGabaiUpdates can block on a dialog or
        /// close the window. It is restarted only while the window is hidden.
        /// </summary>
        private void CheckForUpdates(System.DateTime dtNow)
        {
            if (dtNow > m_dtNextActionDate)
            {
                EnableBgCheckTimer(false);
                RetrieveGabaiUpdates(false);
                if (!this.IsVisible)
                {
                    EnableBgCheckTimer(true);
                }
            }
        }

        /// <summary>
        /// Only a successful read of ImageState with a value other than IMAGE_STATE_COMPLETE counts
        /// as audit mode. A failed read is logged and counts as not in audit mode.
        /// </summary>
        private bool CheckPreinstallAuditMode()
        {
            bool nRet = false;
            string value = "";
            global::libGalbeNexInfo.CMachInfo.ReturnCode nRc =
                        (new global::libGalbeNexInfo.CMachInfo()).ReadRegistry(
                        out value,
                        "HKLM\\Software\\Microsoft\\Windows\\CurrentVersion\\Setup\\State",
                       "ImageState"
                       );

            CheckServiceRc(nRc, "[CheckAuditMode]");
            if ((nRc == (global::libGalbeNexInfo.CMachInfo.ReturnCode.Success))
                && (value != "IMAGE_STATE_COMPLETE"))
            {
                nRet = true;
            }
            return nRet;
        }

        /// <summary>
        /// Gives up background retries once the last successful fetch is more than six months old.
        /// With no success yet, MinValue, it never times out.
        /// </summary>
        private bool CheckRetryTimeout()
        {
            if ((m_dtLastCheckForUpdates != System.DateTime.MinValue)
                && m_dtLastCheckForUpdates.AddMonths(6) < System.DateTime.Now)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns a return code into readable text after the prefix. Only codes other than Success
        /// are written to the event log, as Warning.
        /// </summary>
        private void CheckServiceRc(global::libGalbeNexInfo.CMachInfo.ReturnCode nRc, string sPrefix)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(sPrefix);
            sb.Append(": ");
            switch (nRc)
            {
                case libGalbeNexInfo.CMachInfo.ReturnCode.Success:
                    sb.Append("Success");
                    break;

                case libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound:
                    sb.Append("Resource Not Found");
                    break;

                case libGalbeNexInfo.CMachInfo.ReturnCode.AccessDenied:
                    sb.Append("Access Denied");
                    break;

                case libGalbeNexInfo.CMachInfo.ReturnCode.Failure:
                    sb.Append("Failure");
                    break;

                case libGalbeNexInfo.CMachInfo.ReturnCode.CommunicationError:
                    sb.Append("Communication Error");
                    break;

                case libGalbeNexInfo.CMachInfo.ReturnCode.ServiceUnavailable:
                    sb.Append("Service Unavailable");
                    break;

                case libGalbeNexInfo.CMachInfo.ReturnCode.NetworkError:
                    sb.Append("Network Error");
                    break;

                case libGalbeNexInfo.CMachInfo.ReturnCode.UpdateFileVerificationError:
                    sb.Append("Update File Verification Error");
                    break;

                default:
                    sb.Append("Unknown return code!");
                    break;
            }

            if (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
            {
                ErrorLog(null, SeverityLevel.Warning, sb.ToString());
            }
        }

        /// <summary>
        /// Also loads m_bAccessAgreementAccepted, which later gates and CalcNextActionDate use. It
        /// blocks startup only for a hidden, unsignalled start with TEW active and the agreement
        /// not accepted.
        /// </summary>
        private bool CheckTEWActiveEULAState()
        {
            bool nRet = false;

            SolvimexEulaWizard wizard = new SolvimexEulaWizard();
            bool bTEWActive = wizard.TEWActive();
            m_bAccessAgreementAccepted = GetAccessAgreementStatus();

            if (m_bHide && !Program.Signalled && bTEWActive)
            {
                nRet = !m_bAccessAgreementAccepted;
            }

            return nRet;
        }

        /// <summary>
        /// A manufacturer that cannot be read counts as supported. A readable one must be non-empty
        /// and contain one of the two accepted names, matched without regard to case; otherwise the
        /// system is rejected.
        /// </summary>
        private bool IsSolvimexSystem()
        {
            LogHelper.WriteWithMethod("Enter IsSolvimexSystem()");
            global::libGalbeNexInfo.CMachInfo CMachInfo = new global::libGalbeNexInfo.CMachInfo();
            global::libGalbeNexInfo.CMachInfo.ReturnCode nRc;

            bool bReturn = true;
            string sManufacturer = "";
            //Read Manfacture info, if registry not found show under debug mode.
            nRc = CMachInfo.GetManufacturer(out sManufacturer);
            LogHelper.WriteWithMethod("nRc = " + nRc.ToString());
            if (nRc != global::libGalbeNexInfo.CMachInfo.ReturnCode.Success)
            {
                CheckServiceRc(nRc, "[GetManufacturer]");
                // Requirement removed to support more platforms.
                bReturn = true;
            }
            else
            {
                LogHelper.WriteWithMethod("sManufacturer = " + sManufacturer);
                int nRet1;
                int nRet2;
                nRet1 = sManufacturer.IndexOf("SOLVIMEX", System.StringComparison.InvariantCultureIgnoreCase);
                nRet2 = sManufacturer.IndexOf("Dravalia Inc.", System.StringComparison.InvariantCultureIgnoreCase);
                LogHelper.WriteWithMethod("nRet1 = " + nRet1.ToString() + ", nRet2 = " + nRet2.ToString());
                if (
                    (sManufacturer == "") || ((nRet1 < 0) && (nRet2 < 0))
                    )
                {
                    bReturn = false;
                }
            }
            LogHelper.WriteWithMethod("Leave IsSolvimexSystem() => bReturn = " + bReturn.ToString());
            return bReturn;
        }

        /// <summary>
        /// Reads machine data and the schedule. Region, model, serial and SKU must succeed, or it
        /// returns false, which Window_Loaded_1 treats as an initialisation error. OS values are
        /// read without checks. Optional registry values may be missing, but any other failure, or
        /// a date that will not parse, also returns false.
        /// </summary>
        private bool ReadSettings()
        {
            bool fReturn = false;
            try
            {
                global::libGalbeNexInfo.CMachInfo info = new global::libGalbeNexInfo.CMachInfo();
                global::libGalbeNexInfo.CMachInfo.ReturnCode nRc;

                System.DateTime dtUnsetValue = new System.DateTime(2001, 1, 1);

                nRc = info.GetRegion(out m_sRegion);
                if (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                {
                    CheckServiceRc(nRc, "[ReadSettings] GetRegion");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }
                
                nRc = info.GetValue(out m_sModel, global::libGalbeNexInfo.CMachInfo.eGetValue.MODEL);

                if (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                {
                    CheckServiceRc(nRc, "[ReadSettings] GetModel");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }

                nRc = info.GetValue(out m_sSerial, global::libGalbeNexInfo.CMachInfo.eGetValue.SN);
                if (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                {
                    CheckServiceRc(nRc, "[ReadSettings] GetSerialNum");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }

                nRc = info.GetValue(out m_sPartNum, global::libGalbeNexInfo.CMachInfo.eGetValue.SKU);
                if (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                {
                    CheckServiceRc(nRc, "[ReadSettings] GetSKU");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }

                nRc = info.GetValue(out m_sOsName, global::libGalbeNexInfo.CMachInfo.eGetValue.OSNAME);
                nRc = info.GetValue(out m_sOsServicePack, global::libGalbeNexInfo.CMachInfo.eGetValue.OSSERVICEPACK);

                string sTemp = "";

                // first try to get first service date
                nRc = info.GetFirstBootDate(out m_dtFirstServiceDate);
                // GetFirstBootDate is tried first. A failure or the dtUnsetValue sentinel falls
                // back to the stored value, and an empty value leaves MinValue, which is filled in
                // at the end.
                if ((nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                    || (m_dtFirstServiceDate == dtUnsetValue))
                {

                    nRc = info.ReadRegistry(out sTemp, m_csRegKey, m_csFirstServiceDate);
                    if ((nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                        && (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound))
                    {
                        CheckServiceRc(nRc, "[ReadSettings] FirstServiceDate");
                        throw new System.Exception("Call to service failed with " + nRc.ToString());
                    }
                    if (sTemp != "")
                    {
                        m_dtFirstServiceDate = System.DateTime.Parse(sTemp, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        m_dtFirstServiceDate = System.DateTime.MinValue;
                        ErrorLog(null, SeverityLevel.Informational, "Using default value for FirstServiceDate");
                    }
                }

                sTemp = "";
                nRc = info.ReadRegistry(out sTemp, m_csRegKey, m_csNextActionDate);
                if ((nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                    && nRc != libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound)
                {
                    CheckServiceRc(nRc, "[ReadSettings] NextActionDate");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }
                if ("" != sTemp)
                {
                    m_dtNextActionDate = System.DateTime.Parse(sTemp, System.Globalization.CultureInfo.InvariantCulture);
                }
                // m_dtLastCheckForUpdates has not been read yet, so it is still MinValue. With the
                // agreement accepted and no stored date, CalcNextActionDate takes the random
                // branch, 60 to 4379 minutes from now.
                if (m_dtNextActionDate == System.DateTime.MinValue)
                {
                    m_dtNextActionDate = CalcNextActionDate();
                    ErrorLog(null, SeverityLevel.Informational, "Using default value for NextActionDate");
                }

                sTemp = "";
                nRc = info.ReadRegistry(out sTemp, m_csRegKey, m_csLastCheckForUpdates);
                if ((nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                    && (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound))
                {
                    CheckServiceRc(nRc, "[ReadSettings] LastCheckForUpdates");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }

                if ("" != sTemp)
                {
                    m_dtLastCheckForUpdates = System.DateTime.Parse(sTemp, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    m_dtLastCheckForUpdates = System.DateTime.MinValue;
                    ErrorLog(null, SeverityLevel.Informational, "Using default value for LastCheckForUpdates");
                }

                sTemp = "";
                nRc = info.ReadRegistry(out sTemp, m_csRegKey, m_csFirstCheckForUpdates);
                if ((nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                        && (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound))
                {
                    CheckServiceRc(nRc, "[ReadSettings] FirstCheckForUpdates");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }

                if ("" != sTemp)
                {
                    m_dtFirstCheckForUpdates = System.DateTime.Parse(sTemp, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    m_dtFirstCheckForUpdates = System.DateTime.MinValue;
                    ErrorLog(null, SeverityLevel.Informational, "Using default value for FirstCheckForUpdates");
                }

                int nTemp = 0;
                nRc = info.ReadRegistry(out nTemp, m_csRegKey, m_csUpdateRetryCount);
                if ((nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                    && (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound))
                {
                    CheckServiceRc(nRc, "[ReadSettings] UpdateRetryCount");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }

                // A missing value means no failures so far. A stored count is taken as is.
                if (nRc == libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound)
                {
                    m_nUpdateRetryCount = 0;
                }
                else
                {
                    m_nUpdateRetryCount = (uint)nTemp;
                }

                nTemp = 0;
                nRc = info.ReadRegistry(out nTemp, m_csTSSOOBEActivatedPath, m_csTSSOOBEActivatedValue);
                if ((nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success) && (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.ResourceNotFound))
                {
                    CheckServiceRc(nRc, "[ReadSettings] ZALVINIA OOBE Activated");
                    throw new System.Exception("Call to service failed with " + nRc.ToString());
                }
                m_bTSSOOBEActivated = (nTemp == 1);

                // Get XML file.
                string sServerData = "";
                nRc = info.GetUpdateXML(out sServerData, false);
                if (nRc == libGalbeNexInfo.CMachInfo.ReturnCode.Success && sServerData != "")
                {
                    // The interval is taken from the update XML available at startup, so the first
                    // schedule after a successful fetch already uses the server's value.
                    m_nBgCheckInterval = GetBgCheckIntervalFromXml(sServerData);
                }

                // With no boot date and no stored date, the five-year period starts now, and
                // SaveSettings makes it permanent.
                if (m_dtFirstServiceDate == System.DateTime.MinValue)
                {
                    m_dtFirstServiceDate = System.DateTime.Now;
                }
                fReturn = true;
            }
            catch (System.Exception)
            {
            }
            return fReturn;
        }

        /// <summary>
        /// Writes the values that ReadSettings reads, the dates in the invariant MM/dd/yyyy
        /// HH:mm:ss pattern. MinValue is written and parsed back as MinValue, so unset dates stay
        /// unset after a restart. Each write is checked only for logging, and one failure does not
        /// stop the rest.
        /// </summary>
        private void SaveSettings()
        {
            global::libGalbeNexInfo.CMachInfo info = new global::libGalbeNexInfo.CMachInfo();

            CheckServiceRc(info.WriteRegistry(m_csRegKey,
                    m_csFirstServiceDate,
                    m_dtFirstServiceDate.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                    "[SaveSettings] FirstServiceDate");

            CheckServiceRc(info.WriteRegistry(m_csRegKey,
                    m_csNextActionDate,
                    m_dtNextActionDate.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                "[SaveSettings] NextActionDate");

            uint nAccepted = AccessAgreementAccepted ? (uint)1 : (uint)0;

            CheckServiceRc(info.WriteRegistryDword(m_csRegKey, m_csAccessAgreementAccepted, nAccepted),
                "[SaveSettings] " + m_csAccessAgreementAccepted);

            CheckServiceRc(info.WriteRegistry(m_csRegKey,
                m_csLastCheckForUpdates,
                m_dtLastCheckForUpdates.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                "[SaveSettings] LastCheckForUpdates");

            CheckServiceRc(info.WriteRegistry(m_csRegKey,
                m_csFirstCheckForUpdates,
                m_dtFirstCheckForUpdates.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                "[SaveSettings] FirstCheckForUpdates");

            CheckServiceRc(info.WriteRegistry(m_csRegKey, m_csUpdateRetryCount, (int)m_nUpdateRetryCount),
                "[SaveSettings] UpdateRetryCount");
        }

        /// <summary>
        /// Horizontal centre of the window shifted right by 126, used to position the popup and
        /// TroubleShooting. With Left 100 and Width 848 this gives 100 + 424 + 126 = 650.
        /// </summary>
        private double GetContentCenterX()
        {
            double nLeft = this.Left + (this.Width / 2);
            double nTemp = 126;
            return nLeft + nTemp;
        }

        /// <summary>
        /// With the agreement accepted: a success later than the first service date gives last
        /// success plus the interval, for example 30 days with the default 43200 minutes. Otherwise
        /// it picks a random 60 to 4379 minutes from now, or keeps the date when it equals the
        /// first check. Without the agreement it returns now plus 120 or 60 minutes.
        /// </summary>
        private System.DateTime CalcNextActionDate()
        {
            System.DateTime dtResult;
            if (AccessAgreementAccepted)
            {
                if (m_dtLastCheckForUpdates > m_dtFirstServiceDate)
                {
                    dtResult = m_dtLastCheckForUpdates.AddMinutes(m_nBgCheckInterval);
                }
                else if ((m_dtNextActionDate != m_dtFirstCheckForUpdates) || (m_dtNextActionDate == System.DateTime.MinValue))
                {
                    System.Random randgen = new System.Random();
                    // Generate interval between 1 hour to 3 days.
                    int nInterval = 60 + randgen.Next(4320);
                    dtResult = System.DateTime.Now.AddMinutes(nInterval);
                }
                else
                {
                    dtResult = m_dtNextActionDate;
                }
            }
            else
            {
                if (m_dtNextActionDate > m_dtFirstServiceDate)
                {
                    dtResult = System.DateTime.Now.AddMinutes(m_nNotificationMsgInterval);
                }
                else
                {
                    dtResult = System.DateTime.Now.AddMinutes(60);
                }
            }
            return dtResult;
        }

        /// <summary>
        /// Stop before Start restarts the 60-second interval, so enabling an already running timer
        /// postpones its next tick.
        /// </summary>
        private void EnableBgCheckTimer(bool bEnabled)
        {
            if (null != timerBgCheck)
            {
                timerBgCheck.Stop();
                if (bEnabled)
                {
                    timerBgCheck.Start();
                }
            }
        }

        private void EnableRunAtStartup(bool bEnable)
        {
            new global::libGalbeNexInfo.CMachInfo().EnableRunAtStartup(bEnable);
        }

        /// <summary>
        /// Reads the DWORD flag, then migrates the older date value if present. That value is
        /// deleted, and if the flag was not 1, any parsed date later than MinValue counts as
        /// accepted and is written as the new flag. If that date does not parse, the result stays
        /// false.
        /// </summary>
        private bool GetAccessAgreementStatus()
        {
            bool nRet = false;
            try
            {
                global::libGalbeNexInfo.CMachInfo info = new global::libGalbeNexInfo.CMachInfo();

                // Get 4-byte value. DWORD format converts TRUE (1) to 1 and FALSE (0) to 0.
                int nTemp = 0;
                global::libGalbeNexInfo.CMachInfo.ReturnCode nRc =
                    info.ReadRegistry(out nTemp, m_csRegKey, m_csAccessAgreementAccepted);

                nRet = (nTemp == 1);

                string sTemp = "";
                nRc = info.ReadRegistry(out sTemp, m_csRegKey, m_csPrivacyAgreementAcceptedDate);

                if (nRc == libGalbeNexInfo.CMachInfo.ReturnCode.Success && sTemp.Length > 0)
                {
                    // Clean up: Remove old value if used.
                    info.DeleteRegistry(m_csRegKey, m_csPrivacyAgreementAcceptedDate);

                    if (!nRet)
                    {
                        // Update new format if used previously.
                        nRet = (System.DateTime.Parse(
                            sTemp, System.Globalization.CultureInfo.InvariantCulture) > System.DateTime.MinValue);

                        info.WriteRegistryDword(
                            m_csRegKey, m_csAccessAgreementAccepted, nRet ? (uint)1 : (uint)0);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return nRet;
        }

        /// <summary>
        /// Starts from the current interval, so missing data, a missing element or non-integer
        /// content leave it unchanged. The name must match the qualified name with the tsu prefix.
        /// Content of 1440 means the next fetch is due one day after the last success.
        /// </summary>
        private int GetBgCheckIntervalFromXml(string sData)
        {
            int nInterval = m_nBgCheckInterval;

            if (sData != "")
            {
                try
                {
                    System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings
                    {
                        IgnoreComments = true,
                        IgnoreWhitespace = true,
                    };
                    System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(sData), settings);

                    // Moves the reader to the root element
                    reader.MoveToContent();

                    if (reader.ReadToDescendant("tsu:update_interval"))
                    {
                        nInterval = reader.ReadElementContentAsInt();
                    }
                    reader.Close();
                }
                catch (System.Exception)
                {
                }
            }
            return nInterval;
        }

        /// <summary>
        /// Saves every plugin's settings, passes the UI culture and the proxy for the update site
        /// to CMachInfo, then fetches the XML with the server flag. GetProxy returns the address
        /// itself when no proxy applies, so an empty string is sent then. A failed earlier step
        /// skips the fetch and its code is returned.
        /// </summary>
        private global::libGalbeNexInfo.CMachInfo.ReturnCode GetUpdateXmlFromServer(out string sServerData)
        {
            LogHelper.WriteWithMethod("Enter GetUpdateXmlFromServer()");
            global::libGalbeNexInfo.CMachInfo.ReturnCode nRc =
                global::libGalbeNexInfo.CMachInfo.ReturnCode.Failure;
            sServerData = "";

            // Save plugin settings
            foreach (Plugin pi in m_aPlugins)
            {
                pi.Save();
            }

            global::libGalbeNexInfo.CMachInfo info = new global::libGalbeNexInfo.CMachInfo();

            // Call the library DLL to set the CultureInfo.            
            nRc = info.SetCultureInfo(Thread.CurrentThread.CurrentUICulture.ToString());
            CheckServiceRc(nRc, "[RetrieveGabaiUpdates] SetCultureInfo");
            LogHelper.WriteWithMethod("SetCultureInfo() return value: nRc = " + nRc.ToString());

            // Getting proxy settings for the update site.
            Uri proxyURI = WebRequest.DefaultWebProxy.GetProxy(new Uri("http://www.vendor.example/"));
            if (proxyURI != null)
            {
                LogHelper.WriteWithMethod("GetProxy() return succeed!");
                String strProxyString = "";

                if ("http://www.vendor.example/" != proxyURI.ToString())
                {
                    strProxyString = proxyURI.ToString();
                }

                nRc = info.SetProxyURI(strProxyString);
                CheckServiceRc(nRc, "[RetrieveGabaiUpdates] SetProxyURI");
            }
            LogHelper.WriteWithMethod("SetProxyURI() return value: nRc = " + nRc.ToString());

            // Call the library DLL to check for updates...
            if (nRc == libGalbeNexInfo.CMachInfo.ReturnCode.Success)
            {
                LogHelper.WriteWithMethod("begin to get the latest updates XML from Gabai server!");
                nRc = info.GetUpdateXML(out sServerData, true);
                CheckServiceRc(nRc, "[GetUpdateXmlFromServer] GetUpdateXML Invoked By User");
            }

            LogHelper.WriteWithMethod("Leave GetUpdateXmlFromServer(): nRc = " + nRc.ToString());
            return nRc;
        }

        /// <summary>
        /// A user-started fetch reports any failure in a message box. A background fetch runs only
        /// with a network connection, and on failure backs off 2 to the power of the retry count
        /// hours: 2, 4, then 8 hours. Six months without success closes the program. On success the
        /// data goes to plugins, the timestamps are recorded, the count resets and the next date is
        /// computed.
        /// </summary>
        private void RetrieveGabaiUpdates(bool bInvokedByUser)
        {
            LogHelper.WriteWithMethod("Enter RetrieveGabaiUpdates(): bInvokedByUser = " + bInvokedByUser.ToString());
            LogHelper.WriteWithMethod("CurrentUICulture = " + System.Threading.Thread.CurrentThread.CurrentUICulture.ToString());
            this.Cursor = System.Windows.Input.Cursors.Wait;
            global::libGalbeNexInfo.CMachInfo.ReturnCode nRc =
                global::libGalbeNexInfo.CMachInfo.ReturnCode.Failure;
            string sServerData = "";

            if (bInvokedByUser)
            {
                LogHelper.WriteWithMethod("About to check for updates - user.");
                nRc = GetUpdateXmlFromServer(out sServerData);
                LogHelper.WriteWithMethod("GetUpdateXmlFromServer() ==> nRc = " + nRc.ToString());
                if (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                {
                    string sMessage;
                    if (nRc == global::libGalbeNexInfo.CMachInfo.ReturnCode.ServiceUnavailable)
                    {
                        sMessage = Properties.Resources.ReadSettingsFailed;
                    }
                    else
                    {
                        sMessage = Properties.Resources.CheckForUpdatesError;
                    }

                    PluginLib.MessageBox.Show(sMessage,
                        Properties.Resources.IDS_TITLE_ZALVINIA,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);
                }
            }
            else
            {
                nRc = global::libGalbeNexInfo.CMachInfo.ReturnCode.Failure;

                // Expiry closes the window through Window_Closing_1, which lets the close through
                // because the lifetime has expired.
                if (CheckExpiration(true))
                {
                    LogHelper.WriteWithMethod("Background Check detected expiration");
                    m_nExitCode = ExitCode.ZALVINIAIsExpired;
                    m_bAllowQuit = true;
                    this.Close();
                }

                if (TSensLib.Sens.NetworkIsConnected) // Only check for updates if machine has an active connection.
                {
                    LogHelper.WriteWithMethod("About to check for updates - background.");
                    nRc = GetUpdateXmlFromServer(out sServerData);
                    LogHelper.WriteWithMethod("GetUpdateXmlFromServer() ==> nRc = " + nRc.ToString());
                    if (nRc != libGalbeNexInfo.CMachInfo.ReturnCode.Success)
                    {
                        m_nUpdateRetryCount++;
                        LogHelper.WriteWithMethod("m_nUpdateRetryCount = " + m_nUpdateRetryCount);
                        if (CheckRetryTimeout())
                        {
                            LogHelper.WriteWithMethod("Detected Retry Timeout - terminating.");
                            m_bAllowQuit = true;
                            this.Close();
                        }
                        else
                        {
                            // The count was just incremented, so the first failure waits 2 hours,
                            // not 1. The new date is saved so a restart keeps the back-off.
                            double nInterval = System.Math.Pow(2, m_nUpdateRetryCount);
                            m_dtNextActionDate = System.DateTime.Now.AddHours(nInterval);
                            SaveSettings();
                        }
                    }
                }
                else
                {
                    LogHelper.WriteWithMethod("Waiting for network connection.");
                }
            }

            LogHelper.WriteWithMethod("Send data to plugins? nRc = " + nRc.ToString());
            if (nRc == libGalbeNexInfo.CMachInfo.ReturnCode.Success)
            {
                m_nBgCheckInterval = GetBgCheckIntervalFromXml(sServerData);

                foreach (Plugin pi in m_aPlugins)
                {
                    // Each plugin is suspended, given the new data and restarted. A failure at
                    // either step skips the rest for that plugin only. A plugin that turned update
                    // checks off (EnableCheckForUpdates) is left alone.
                    if (m_aDisableUpdatePlugins.Contains(pi.Name))
                    {
                        continue;
                    }

                    uint nStop = pi.Stop(ActionCode.Suspend);
                    if (nStop > 0)
                    {
                        continue;
                    }

                    uint nProcess = pi.ProcessServerData(sServerData);
                    if (nProcess > 0)
                    {
                        continue;
                    }

                    pi.Start();
                }

                // Things are going well...
                System.DateTime dtNow = System.DateTime.Now; // Record same timestamp for all plugins.
                // The first success is recorded only once, and CalcNextActionDate later compares
                // against it.
                if (m_dtFirstCheckForUpdates == System.DateTime.MinValue)
                {
                    m_dtFirstCheckForUpdates = dtNow;
                }

                m_dtLastCheckForUpdates = dtNow;

                // Reset retry count since we were successful.
                m_nUpdateRetryCount = 0;

                // Now determine the next time to check.
                m_dtNextActionDate = CalcNextActionDate();
                SaveSettings();
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            LogHelper.WriteWithMethod("Leave RetrieveGabaiUpdates()");
        }

        /// <summary>
        /// dmSize must be set before the call so Windows knows the structure size. Mode index -1
        /// (ENUM_CURRENT_SETTINGS) asks for the current mode, and its pixel width and height are
        /// copied out.
        /// </summary>
        private void GetDisplayArea(ref Win32Type.AREA displayArea)
        {
            Win32Type.DEVMODE dm = new Win32Type.DEVMODE();
            dm.dmSize = (short)Marshal.SizeOf(dm);
            Win32Type.EnumDisplaySettings(null, -1, ref dm);
            displayArea.Width = dm.dmPelsWidth;
            displayArea.Height = dm.dmPelsHeight;
        }

        private void GetDisplayAreaAndDpi(ref double dDpi, ref Win32Type.AREA displayArea)
        {
            Win32Type.DEVMODE dm = new Win32Type.DEVMODE();
            dm.dmSize = (short)Marshal.SizeOf(dm);
            Win32Type.EnumDisplaySettings(null, -1, ref dm);

            // Ratio of physical pixel width to the WPF work-area width in device-independent
            // units. A 2880-pixel display with a 1920-unit work area gives 1.5.
            dDpi = ((double)dm.dmPelsWidth / (double)(System.Windows.SystemParameters.WorkArea.Width)) * 1.0;
            displayArea.Width = dm.dmPelsWidth;
            displayArea.Height = dm.dmPelsHeight;
        }

        /// <summary>
        /// Width greater than height is landscape. A square display counts as portrait.
        /// </summary>
        private bool isPortraitLayout(Win32Type.AREA displayArea)
        {
            bool isPortrait = false;

            if (displayArea.Width > displayArea.Height)
            {
                isPortrait = false;
            }
            else
            {
                isPortrait = true;
            }

            return isPortrait;
        }

        /// <summary>
        /// Counts as changed only when both width and height differ by more than one pixel. 1920 by
        /// 1080 to 1920 by 1200 is not a change, because the width matches.
        /// </summary>
        private bool isResolutionChanged(Win32Type.AREA LastArea, Win32Type.AREA CurrArea)
        {
            bool isChanged = false;

            double w = (double)(LastArea.Width - CurrArea.Width);
            double h = (double)(LastArea.Height - CurrArea.Height);

            if (((w <= 1) && (w >= -1)) || ((h <= 1) && (h >= -1)))
            {
                isChanged = false;
            }
            else
            {
                isChanged = true;
            }

            return isChanged;
        }

        /// <summary>
        /// Compares MaxWidth scaled by Win32Type.dDpi with the display width. With MaxWidth 848,
        /// dDpi 1.5 and a 1024-pixel display, 1272 is too wide, so zoomRate is (1272 - 1024 + 40) /
        /// 1272, about 0.226.
        /// </summary>
        private bool isZoomView(Win32Type.AREA displayArea, ref double zoomRate)
        {
            bool isZoom = false;
            zoomRate = 0.0;

            if ((double)this.MaxWidth * Win32Type.dDpi > displayArea.Width)
            {
                zoomRate = ((((double)this.MaxWidth) * Win32Type.dDpi - displayArea.Width) + 40.0) / (((double)this.MaxWidth) * Win32Type.dDpi);
                isZoom = true;
            }
            else
            {
                isZoom = false;
            }
            return isZoom;
        }

        /// <summary>
        /// Fixes the window at 848 by 480 and turns the menu back on. SwitchToPortraitLayout turns
        /// it off, after which ListBoxLeftMenu_SelectionChanged ignores every selection.
        /// </summary>
        private void SwitchToLandscapeLayout()
        {
            double width = 848.0;
            double height = 480.0;
            this.MaxWidth = width;
            this.Width = width;
            this.MaxHeight = height;
            this.Height = height;
            this.ListBoxLeftMenu.IsEnabled = true;
        }

        private void SwitchToPortraitLayout()
        {
            this.ListBoxLeftMenu.IsEnabled = false;
        }

        /// <summary>
        /// Width in device-independent units of s drawn in the given typeface at the control's font
        /// size. Any failure returns -1, so callers must treat negative values as unknown.
        /// </summary>
        private double ComputeTextWidth(String s, Typeface typeface, System.Windows.Controls.Control ctrl)
        {
            try
            {
                FormattedText fmtText = new FormattedText(
                    s,
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    typeface,
                    ctrl.FontSize,
                    System.Windows.Media.Brushes.Black);
                return fmtText.Width;
            }
            catch (System.Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Brings running helper windows to the front by exact title. FindWindow gives 0 for a
        /// missing title and that call fails without effect. The calls run in order, so the last
        /// window found ends up on top.
        /// </summary>
        private void ChildWindowGetFocus()
        {
            string TrName = "GarbeRo";
            string TrName2 = "TroubleShooting";
            System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcessesByName(TrName);
            System.Diagnostics.Process[] process2 = System.Diagnostics.Process.GetProcessesByName(TrName2);
            if (process.Length != 0)
            {
                try
                {
                    int hWind;
                    int hWind2;
                    int hWind3;
                    int hWind4;
                    hWind = FindWindow(null, DianToolName);
                    hWind2 = FindWindow(null, "Introduction");
                    hWind3 = FindWindow(null, "Diagnostic Tools-Result");
                    hWind4 = FindWindow(null, "USB Port Testing");
                    SetForegroundWindow((IntPtr)hWind);
                    SetForegroundWindow((IntPtr)hWind2);
                    SetForegroundWindow((IntPtr)hWind3);
                    SetForegroundWindow((IntPtr)hWind4);
                }
                catch { }
            }
            if (process2.Length != 0)
            {
                try
                {
                    int hWind;
                    hWind = FindWindow(null, "Troubleshooting");
                    SetForegroundWindow((IntPtr)hWind);
                }
                catch { }

            }
        }

        private void Window_TouchUp(object sender, TouchEventArgs e)
        {
            ChildWindowGetFocus();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            ChildWindowGetFocus();
        }

        /// <summary>
        /// Selects the menu row whose item Name matches, such as "swupdates" or "alerts", then
        /// queues ShowUI so the page appears even when the window was hidden.
        /// </summary>
        private void ChangeDisplayPageFromHomePageClick(string sName)
        {
            LogHelper.WriteWithMethod("Enter ChangeDisplayPageFromHomePageClick()");
            try
            {
                ZALVINIAPluginListItem pluginListItem = null;
                for (int i = 0; i < m_aPluginListItems.Count; i++)
                {
                    pluginListItem = (ZALVINIAPluginListItem)m_aPluginListItems[i];
                    if (pluginListItem.Name == sName)
                    {
                        break;
                    }
                }
                if (pluginListItem != null)
                {
                    this.ListBoxLeftMenu.SelectedIndex = (int)pluginListItem.ID;
                }
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(this.ShowUI));
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }

            LogHelper.WriteWithMethod("Leave ChangeDisplayPageFromHomePageClick()");
        }

        private void ButtonHamburger_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState != WindowState.Minimized)
            {
                if (LeftPageViewer.Visibility == Visibility.Collapsed)
                {
                    LeftPageViewer.Visibility = Visibility.Visible;
                }
                else
                {
                    LeftPageViewer.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// In the narrow layout a focus change inside the content closes the overlay menu, just as
        /// a menu pick does.
        /// </summary>
        private void Grid_GotFocus(object sender, RoutedEventArgs e)
        {
            if ((WindowState != WindowState.Minimized) && ButtonHamburger.Visibility == Visibility.Visible && LeftPageViewer.Visibility == Visibility.Visible)
            {
                ContentsLeftViewer.Visibility = Visibility.Collapsed;
                LeftPageViewer.Visibility = Visibility.Collapsed;
            }
        }

        private void PluginGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PluginGrid.Focus();
        }

        /// <summary>
        /// Different thresholds for collapsing and expanding give a dead band. Shrinking from 848
        /// to 700 keeps the full menu, and growing from 600 to 700 keeps the hamburger; only 672 or
        /// less and 780 or more switch.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ActualWidth <= 672)
            {
                ContentsLeftViewer.Visibility = Visibility.Collapsed;
                LeftPageViewer.Visibility = Visibility.Collapsed;
                ButtonHamburger.Visibility = Visibility.Visible;
                Logo.Margin = new Thickness(24, 2, 0, 0);
            }
            else if (this.ActualWidth >= 780)
            {
                ContentsLeftViewer.Visibility = Visibility.Visible;
                LeftPageViewer.Visibility = Visibility.Visible;
                ButtonHamburger.Visibility = Visibility.Collapsed;
                Logo.Margin = new Thickness(32, 2, 0, 0);
            }
        }

        /// <summary>
        /// A window taller or wider than the work area is cut to 10 units less than it and moved to
        /// the work area's top or left edge. A window that fits is left alone.
        /// </summary>
        private void ResizingWindowsSize()
        {
            int fScreenHeight = (int)System.Windows.SystemParameters.WorkArea.Height;
            int fScreenWidth = (int)System.Windows.SystemParameters.WorkArea.Width;
            if (this.Height > fScreenHeight)
            {
                this.Height = fScreenHeight - 10;
                this.Top = System.Windows.SystemParameters.WorkArea.Y;
            }
            if (this.Width > fScreenWidth)
            {
                this.Width = fScreenWidth - 10;
                this.Left = System.Windows.SystemParameters.WorkArea.X;
            }
        }

        /// <summary>
        /// Orders plugins by ascending DisplayOrder and returns 0 on a tie. ArrayList.Sort does not
        /// keep the order of equal elements, so plugins with the same DisplayOrder can appear in
        /// either order.
        /// </summary>
        public class myPluginCompareClass : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                int result = 0;
                PluginLib.Plugin px = (PluginLib.Plugin)(x);
                PluginLib.Plugin py = (PluginLib.Plugin)(y);

                if (px.DisplayOrder < py.DisplayOrder)
                {
                    result = -1;
                }
                else if (px.DisplayOrder > py.DisplayOrder)
                {
                    result = 1;
                }
                return result;
            }
        }
    }
}
