/*
 * Runs one diagnostic test, chosen by App.current_category_num ("MBS", "CPF", "HST" or "UST"). The
 * constructor first checks the registry for disk support, then UpdateStep shows the intro dialogs
 * and either adds the matching test control or hides the window for tests that only use popups. A
 * hook installed in OnSourceInitialized routes Win32 messages to the test controls, the XML and
 * log writers, and the registry result flags: power broadcasts, WM_COPYDATA readings and
 * registered cooling-check messages. Results carry between runs as DWORD values under a
 * current-user registry key: the cooling result writes COPCOMPStat, and the HST quick-start
 * summary reads it with TMRCOMPStat and then resets both. Closing asks for confirmation, and
 * ClosedWindows then cleans up for the category and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using GarbeRo.ViewModel;
using GarbeRo.View;
using GarbeRo.Model;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using libGalbeNexInfo.Helper;
using GarbeRo.Base;
using GarbeRo;
using MessageBox = System.Windows.MessageBox;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

using libGalbeNexInfo;

using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using Window = System.Windows.Window;
using static GarbeRo.Base.Win32Type;
using static GarbeRo.ViewModel.DLLWrapper;
using System.Windows.Threading;

namespace GarbeRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// InitializeComponent must come first because UpdateStep writes to item_title,
        /// iconTitleItem and stackPanel1. bSupportHST must be set before UpdateStep because the HST
        /// quick-start branch passes it to ZalviniaResultPopupBox.
        /// </summary>
        public MainWindow()
        {
            LogHelper.WriteWithMethod("Enter MainWindow()");
            InitializeComponent();
            DataContext = this;
            bSupportHST = IsSupportHST();
            LogHelper.WriteWithMethod("bSupportHST = " + bSupportHST.ToString());
            UpdateStep();
            LogHelper.WriteWithMethod("Leave MainWindow()");
        }

        /// <summary>
        /// Centres the window on App.current_centerX/Y. For example, a centre of (800, 450) with an
        /// actual size of 400x300 gives Left 600 and Top 300. Any exception is swallowed, so a
        /// failed placement leaves the window where WPF put it.
        /// </summary>
        private void SetPosition()
        {
            try
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                // If either centre coordinate is zero or negative, no usable centre was given, so
                // the window is centred in the work area instead.
                if (App.current_centerX <= 0 || App.current_centerY <= 0)
                {
                    Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - ActualWidth) / 2;
                    Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - ActualHeight) / 2;
                    return;
                }
                double dLeft = App.current_centerX - ActualWidth / 2;
                double dTop = App.current_centerY - ActualHeight / 2;
                // Only positive results are applied. An edge that would land at or left of zero
                // (or above zero) keeps its current value rather than going off screen.
                if (dLeft > 0) Left = dLeft;
                if (dTop > 0) Top = dTop;
            }
            catch { }
        }

        public static MainWindow instance = null;
        public static int hwnd = 0;
        public static int returnValue = -1;
        public int iwParam1 = 0;
        public int ilParam1 = 0;
        private XmlHelper xmlhelperMB = new XmlHelper();
        private SoltaVo logdetail = new SoltaVo();
        internal const int WM_QUIT = 0x0012;
        public int usbsumNum = 0;
        public int usbsuccNum = 0;
        public int usbFailNum = 0;
        public int usbFailNum1 = 0;
        public bool ISreResult = false;
        bool isCheckComplete = false;
        private List<listusbNum> people = new List<listusbNum>();
        /// <summary>
        /// RegisterWindowMessage gives the same ID to every process that registers the same string.
        /// That is how the external cooling checker and the main application reach this window.
        /// These IDs fall in the 0xC000–0xFFFF range, so they cannot clash with the fixed message
        /// numbers handled in WndProc's switch.
        /// </summary>
        int WM_COOLCHK_REMAINING_TIME = DLLWrapper.RegisterWindowMessage("COOLCHK_REMAINING_TIME");
        int WM_COOLCHK_COMPLETE = DLLWrapper.RegisterWindowMessage("WM_COOLCHK_COMPLETE");
        int WM_ZALVINIA_COOLING_RESULT_MSG = DLLWrapper.RegisterWindowMessage("COOLING_PERFORMANCE_RESULT");
        int WM_COOLCHK_ERROR = DLLWrapper.RegisterWindowMessage("WM_COOLCHK_ERROR");
        int WM_EXIST_ZALVINIA_MAIN_WINDOW_MSG = DLLWrapper.RegisterWindowMessage("EXIST_ZALVINIA_MAIN_WINDOW_MSG");
        CMachInfo machInfo = new CMachInfo();
        public int errorCode = 0;
        private UconColingPrformTesting ColingTest = null;
        private ZalviniaUsbTestingMsg usbtest = null;
        private UconMotherboardTesting uconMother = null;
        public string usbTitle = "";
        public string sdtnowtimer = "";
        public TimeSpan timespan;
        TCCSetpsLib.DIAGNOSTIC_RESULT diagnostic_result;
        public DateTime dtnowtimer;
        internal const int WM_POWERBROADCAST = 0x0218;
        internal const int PBT_APMRESUMEAUTOMATIC = 0x0012;
        internal const int PBT_APMSUSPEND = 0x0004;
        internal const int WM_COPYDATA = 0x004A;
        private const string sDiskInfoRegKeyPath = @"SOFTWARE\SOLVIMEX\System Modules\ZALVINIA";
        private const string sDiskInfoRegKeyName = "dwDiskInfo";
        private XmlHelper _xmlhelper = new XmlHelper();
        public bool bDiskInfoRegExist = false;
        public bool bSupportHST = true;

        /// <summary>
        /// Sequential layout matching Win32 COPYDATASTRUCT, so lParam of WM_COPYDATA can be read
        /// with Marshal.PtrToStructure. lpData is marshalled as a null-terminated UTF-16 string, so
        /// the sender must send wide characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }
        /// <summary>
        /// Status values sent as wParam of the WM_COOLCHK_COMPLETE message. Only 0–2 end the
        /// cooling animation in WndProc.
        /// </summary>
        private enum STATUSCode : int
        {
            STATUS_OK = 0,
            STATUS_NG = 1,
            STATUS_EVENT = 2,
            STATUS_CANCEL = 3,
            STATUS_SUSPEND = 4,
            STATUS_ACREMOVE = 5,
            STATUS_BATTREMOVE = 6,
            STATUS_FANWARNING = 7,
            STATUS_ERROR = 8
        }
        private const string m_parentKeyName = "HKEY_CURRENT_USER";
        private const string m_GardavanSetRegKey = @"SOFTWARE\Solvimex\TSU\TSSV2";
        /// <summary>
        /// The same key as m_parentKeyName plus m_GardavanSetRegKey, written with the hive as a
        /// prefix for CMachInfo.WriteRegistryDword. Reads use the split form with RegistryBase,
        /// writes use this one.
        /// </summary>
        private const string m_GardavanDiagcsRegKey = @"HKCU\SOFTWARE\Solvimex\TSU\TSSV2";
        private const string Quick_TMRCOMPStat = "TMRCOMPStat";
        private const string m_TMRStat = "TMRStat";
        private const string Quick_COPCOMPStat = "COPCOMPStat";

        /// <summary>
        /// Each category is tested with a separate if, not else-if. A change to
        /// App.current_category_num inside one block therefore decides whether the blocks below
        /// run. Several paths end by killing the process, so nothing after them runs.
        /// </summary>
        private void UpdateStep()
        {
            LogHelper.WriteWithMethod("Enter UpdateStep()");
            bDiskInfoRegExist = DLLWrapper.IsDiskInfoRegExist();
            LogHelper.WriteWithMethod("HDD/SSD Manual Test: bDiskInfoRegExist = " + bDiskInfoRegExist.ToString());
            if (App.current_category_num== "MBS")
            {
                LogHelper.WriteWithMethod("Enter MBS");
                uconMother = new UconMotherboardTesting();
                iconTitleItem.Content = (UserControl)System.Windows.Application.LoadComponent(new Uri("UserControlXaml/IconMotherboard.xaml", UriKind.RelativeOrAbsolute));
                App.current_category.Title = (string)System.Windows.Application.Current.FindResource("IDS_DT_MOTHERBOARD");
                this.item_title.Text = App.current_category.Title;
                // The motherboard introduction is shown only outside the quick-start state. In
                // quick start, the CPF block shows one dialog for the whole sequence. Declining
                // ends the process before the control is added.
                if (App.current_state != App.App_state)
                {
                    ZalviniaFirstMessageBoxView shell = new ZalviniaFirstMessageBoxView((string)System.Windows.Application.Current.FindResource("IDS_DT_MOTHERBOARD"), (string)System.Windows.Application.Current.FindResource("IDS_DT_MOTHERBOARD_INTRODUCE"), true, true);
                    shell.ShowDialog();
                    if (shell.DialogResult == false)
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
                logdetail.AddtextDetail(App.App_LogType, App.App_LogMBSTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Start test");
                LogHelper.WriteWithMethod("Start stackPanel1_Add_uconMother");
                stackPanel1.Children.Add(uconMother);
                LogHelper.WriteWithMethod("End stackPanel1_Add_uconMother");
                LogHelper.WriteWithMethod("MBS");
                
            }
            if (App.current_category_num == "CPF")
            {
                // In the quick-start flow the motherboard check shows no introduction of its own,
                // so this is the entry dialog for the whole sequence. Declining it also kills the
                // FenriLix process.
                if (App.current_state == App.App_state)
                {
                    LogHelper.WriteWithMethod("Start show MBS ZalviniaFirstMessageBoxView");
                    ZalviniaFirstMessageBoxView first = new ZalviniaFirstMessageBoxView((string)System.Windows.Application.Current.FindResource("IDS_DT_QUICK_START"), (string)System.Windows.Application.Current.FindResource("IDS_DT_QUICK_START_INTRODUCE"), true, true);
                    first.ShowDialog();
                    LogHelper.WriteWithMethod("End show MBS ZalviniaFirstMessageBoxView");
                    if (first.DialogResult == false)
                    {
                        string name = "FenriLix";
                        Process[] processes = Process.GetProcessesByName(name);
                        if (processes.Length > 0)
                        {
                            processes[0].Kill();
                        }
                        Process.GetCurrentProcess().Kill();
                    }
                    else if (first.DialogResult == true)
                    {
                        // When the disk-info registry value is missing, the user is told the
                        // service is not running. The category number is blanked during that
                        // dialog and then left at "MBS", so the HST and UST checks below do not
                        // match on this pass.
                        if (!bDiskInfoRegExist)
                        {
                            App.current_category_num = "";
                            ElsaTecView shell = new ElsaTecView((string)System.Windows.Application.Current.FindResource("IDS_DT_QUICK_START"), (string)System.Windows.Application.Current.FindResource("IDS_SYSTEM_SERVICE_NOT_RUNNING"), VelveRa.OK);
                            shell.ShowDialog();
                            App.current_category_num = "MBS";
                        }
                    }
                }
                // The cooling control is created and added in both quick-start and normal runs.
                // Init.InitData runs before it goes into the panel.
                ColingTest = new UconColingPrformTesting();
                App.current_category.Title = (string)System.Windows.Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE");
                this.item_title.Text = App.current_category.Title;
                iconTitleItem.Content = (UserControl)System.Windows.Application.LoadComponent(new Uri("UserControlXaml/IconCooling.xaml", UriKind.RelativeOrAbsolute));
                Init.InitData();
                stackPanel1.Children.Add(ColingTest);
                

            }
            if (App.current_category_num == "HST")
            {
                App.current_category.Title = (string)System.Windows.Application.Current.FindResource("IDS_DT_HDD");
                this.item_title.Text = App.current_category.Title;
                
                logdetail.AddtextDetail(App.App_LogType, App.App_LogHSTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " start test");
                // HST uses only modal popups. The main window is shrunk to zero size and hidden so
                // that only the dialogs appear.
                Width = 0;
                Height = 0;
                Visibility = Visibility.Hidden;
                if (App.current_state == App.App_state)
                {
                    bool bMBTestStop = false;
                    bool bCPFTestStop = false;
                    bool bCPFResult = false;
                    // Reads the quick-start completion flags left by earlier steps. COPCOMPStat is
                    // written by the cooling result handler: "0" means not finished, "1" means
                    // good, any other non-zero value means poor. The flags are used only when both
                    // values exist; otherwise both tests count as not stopped.
                    string strIsMBPassed = RegistryBase.Get64BitRegistryKey(
                        m_parentKeyName, m_GardavanSetRegKey, Quick_TMRCOMPStat);
                    string strIsCPFPassed = RegistryBase.Get64BitRegistryKey(
                        m_parentKeyName, m_GardavanSetRegKey, Quick_COPCOMPStat);
                    if (strIsMBPassed != null && strIsCPFPassed != null)
                    {
                        if (strIsMBPassed != "0") { bMBTestStop = true; } else { bMBTestStop = false; }
                        if (strIsCPFPassed != "0")
                        {
                            bCPFTestStop = true;
                            if (strIsCPFPassed == "1") { bCPFResult = true; } else { bCPFResult = false; }
                        }
                        else
                        {
                            bCPFTestStop = false;
                        }
                    }
                    // Both flags are reset to 0 after they are read, so the next quick-start run
                    // begins with no completed steps.
                    CMachInfo.ReturnCode ret1 = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, Quick_TMRCOMPStat, 0);
                    CMachInfo.ReturnCode ret2 = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, Quick_COPCOMPStat, 0);
                    InitResultBoxState result = new InitResultBoxState();
                    // Index 0 is the motherboard step, 1 is cooling and 2 is this disk step. The
                    // disk step is always marked done. Only the cooling entry carries a real
                    // pass/fail value; the motherboard result is always true.
                    result.Item = new bool[] { bMBTestStop, bCPFTestStop, true };
                    result.Result = new bool[] { true, bCPFResult, true };
                    ZalviniaResultPopupBox shell = new ZalviniaResultPopupBox(result, bDiskInfoRegExist, bSupportHST);
                    shell.ShowDialog();
                }
                else
                {
                    // Outside quick start, the disk test popup (Item 2) opens only if the
                    // disk-info registry value exists. Otherwise a service warning is shown and
                    // the process is killed.
                    if (bDiskInfoRegExist)
                    {
                        InitBoxState box = new InitBoxState();
                        box.Item = 2;
                        box.Result = true;
                        ZalviniaPopupBox shell = new ZalviniaPopupBox(box);
                        shell.ShowDialog();
                    }
                    else
                    {
                        ElsaTecView shell = new ElsaTecView((string)System.Windows.Application.Current.FindResource("IDS_DT_HDD"), (string)System.Windows.Application.Current.FindResource("IDS_SYSTEM_SERVICE_NOT_RUNNING"), VelveRa.OK);
                        shell.ShowDialog();
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
            if(App.current_category_num == "UST")
            { 
                usbtest = new ZalviniaUsbTestingMsg();
                App.current_category.Title = (string)System.Windows.Application.Current.FindResource("IDS_DT_USB");
                this.item_title.Text = App.current_category.Title;
                ZalviniaFirstMessageBoxView first = new ZalviniaFirstMessageBoxView((string)System.Windows.Application.Current.FindResource("IDS_DT_USB"), (string)System.Windows.Application.Current.FindResource("IDS_DT_USB_INTROUDUCE"), true, true);
                first.ShowDialog();
                // The dialog result is checked before the USB test is started. On a decline, the
                // process is killed straight away.
                if (first.DialogResult == false)
                {
                    Process.GetCurrentProcess().Kill();
                }
                // The USB test starts only after the introduction is accepted. The window is then
                // hidden and the separate ZalviniaUsbTestingMsg window shown, so that window is
                // what the user sees.
                DLLWrapper.StartUSBTest();
                Width = 0;
                Height = 0;
                Visibility = Visibility.Hidden;
                usbtest.Show();
            }
        }
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is the first point where both a window handle and the laid-out
            // ActualWidth/ActualHeight exist, which setParentWnd and SetPosition need.
            hwnd = (int)new WindowInteropHelper(this).Handle;
            setParentWnd(hwnd);
            this.SetPosition();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HwndSource exists only once the native window has been created. That is why the
            // message hook is attached here and not in the constructor.
            HwndSource hWndSource = PresentationSource.FromVisual(this) as HwndSource;
            hWndSource.AddHook(new HwndSourceHook(WndProc));
            
        }
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_POWERBROADCAST:
                    // WM_QUIT has the value 0x0012, the same number as PBT_APMRESUMEAUTOMATIC. So
                    // on automatic resume from sleep, uconMother.PlayElement is called, and on
                    // suspend StopElement is called. Both are skipped when no motherboard control
                    // exists.
                    if (WM_QUIT == (int)wParam)
                    {
                        if (uconMother != null)
                        {
                            uconMother.PlayElement();
                        }
                    }
                    if (PBT_APMSUSPEND == (int)wParam)
                    {
                        if (uconMother != null)
                        {
                            uconMother.StopElement();
                        }
                    }
                    break;
                case WM_COPYDATA:
                    // The sender's string is split on commas. Exactly three parts are logged as
                    // voltage, current and CPU temperature, in that order; any other count is
                    // ignored. handled is never set, so WPF still processes every message after
                    // this hook.
                    MainWindow.CopyDataStruct myStruct = (MainWindow.CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(MainWindow.CopyDataStruct));
                    var strValue = myStruct.lpData;
                    string[] strList = strValue.Split(',');
                    if (strList.Length == 3)
                    {
                        logdetail.AddtextDetail(App.App_LogType, App.App_LogCPFTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Voltage = " + strList[0] + " Current = " + strList[1] + " CPUTemperature = " + strList[2]);
                    }      
                    break;
            }
            if (msg == WM_COOLCHK_REMAINING_TIME)
            {
                // wParam holds the remaining seconds, clamped at 0. For example, 3725 gives h=1,
                // hsub=2 and m=5, shown as "01:02:05". The second % 60 on m has no effect, since
                // iRemain % 60 is already below 60.
                int iRemain = (int)wParam;
                if (iRemain < 0)
                {
                    iRemain = 0;
                }
                int h = iRemain / 60 / 60;
                int hsub = iRemain / 60 % 60;
                int m = iRemain % 60 % 60;
                timespan = new TimeSpan(h, hsub, m);
                ViewModelConlingPrform.viewModelConlingPrform.lblConPSecondArea = (string)System.Windows.Application.Current.FindResource("IDS_DT_MOTHERBOARD_TIME_REMAINING") + " " + timespan.ToString();
            }
            else if (msg == WM_COOLCHK_COMPLETE)
            {
                LogHelper.WriteWithMethod("wParam = " + wParam);
                // Statuses OK, NG and EVENT stop the cooling animation and set isCheckComplete.
                // Cancel, suspend, AC or battery removal, fan warning and error are only logged
                // above.
                switch ((int)wParam)
                {
                    case (int)STATUSCode.STATUS_OK: //0
                        ColingTest.StopElement();
                        isCheckComplete = true;
                        break;
                    case (int)STATUSCode.STATUS_NG: //1
                        ColingTest.StopElement();
                        isCheckComplete = true;
                        break;
                    case (int)STATUSCode.STATUS_EVENT:  //2
                        ColingTest.StopElement();
                        isCheckComplete = true;
                        break;
                    case (int)STATUSCode.STATUS_CANCEL: //3
                        break;
                    case (int)STATUSCode.STATUS_SUSPEND: //4
                        break;
                    case (int)STATUSCode.STATUS_ACREMOVE:  //5
                        break;
                    case (int)STATUSCode.STATUS_BATTREMOVE:    //6
                        break;
                    case (int)STATUSCode.STATUS_FANWARNING:    //7
                        break;
                    case (int)STATUSCode.STATUS_ERROR:     //8
                        break;
                }
            }
            else if (msg == WM_COOLCHK_ERROR)
            {
                // On a checker error, the check is cancelled, the window hidden and the detail log
                // file deleted before Init.ErrorCheck reports the wParam code. The process is then
                // killed.
                ColingTest.StopElement();
                Init.coolingChkProcess.CancelChecking(true);
                Visibility = Visibility.Hidden;
                logdetail.DeleFile();
                Init.ErrorCheck((int)wParam);
                Process.GetCurrentProcess().Kill();
            }
            else if (msg == WM_EXIST_ZALVINIA_MAIN_WINDOW_MSG)
            {
                // Sent when the main application wants this window gone. A running cooling check
                // is cancelled first so the external checker does not keep running after the
                // process is killed.
                if (App.current_category.Title == (string)System.Windows.Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"))
                {
                    Init.coolingChkProcess.CancelChecking(true);

                }
                Process.GetCurrentProcess().Kill();
            }
            else if (msg == WM_ZALVINIA_COOLING_RESULT_MSG)
            {
                Init.coolingChkProcess.CancelChecking(true);
                ColingTest.StopElement();
                int intResult = -1;
                intResult = (int)wParam;
                LogHelper.WriteWithMethod("result = " + intResult.ToString());
                // A wParam of 0 means good, and the outcome is saved as COPCOMPStat 1. Any other
                // value is poor, saved as 2. The HST quick-start summary reads these same values.
                // In both cases the XML history item is added first, and its return value is
                // passed to GetPCinfoUploadData.
                if (intResult == 0)
                {
                    Visibility = Visibility.Hidden;
                    string add = _xmlhelper.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (string)System.Windows.Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (string)System.Windows.Application.Current.FindResource("IDS_GOOD"), App.App_XMLCPFID, "Good");
                    logdetail.AddtextDetail(App.App_LogType, App.App_LogCPFTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Test finished, the result is good.");
                    logdetail.GetPCinfoUploadData(App.App_XMLCPFID, "Good",add);
                    CMachInfo.ReturnCode ret = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, Quick_COPCOMPStat, 1);
                    // The cooling result popup (Item 1) is shown only outside quick start. In
                    // quick start, the result is carried onward only through the registry flag.
                    if(App.current_state != App.App_state)
                    { 
                        InitBoxState box = new InitBoxState();
                        box.Item = 1;
                        box.Result = true;
                        ZalviniaPopupBox shell = new ZalviniaPopupBox(box);
                        shell.ShowDialog();
                    }
                }
                else
                {
                    Visibility = Visibility.Hidden;
                    string add = _xmlhelper.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (string)System.Windows.Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (string)System.Windows.Application.Current.FindResource("IDS_POOR"), App.App_XMLCPFID, "Poor");
                    logdetail.AddtextDetail(App.App_LogType, App.App_LogCPFTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Test finished, the result is poor.");
                    logdetail.GetPCinfoUploadData(App.App_XMLCPFID, "Poor",add);
                    CMachInfo.ReturnCode ret = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, Quick_COPCOMPStat, 2);
                    if (App.current_state != App.App_state)
                    {
                        InitBoxState box = new InitBoxState();
                        box.Item = 1;
                        box.Result = false;
                        ZalviniaPopupBox shell = new ZalviniaPopupBox(box);
                        shell.ShowDialog();
                    }
                    
                }
                intResult = -1;
                Process.GetCurrentProcess().Kill();
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// （自定义代码）关闭窗体
        /// </summary>
        private void btncolse_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Runs only after the user confirms closing, and always ends by killing this process.
        /// Cleanup depends on the state and on the current test, found by comparing the title with
        /// the localized resource strings.
        /// </summary>
        private void ClosedWindows()
        {
            logdetail.DeleFile();
            // Quick-start flow: cancel the cooling check, clear TMRStat for the motherboard check,
            // and kill the FenriLix process.
            if (App.current_state == App.App_state)
            {
                if (App.current_category.Title == (string)System.Windows.Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"))
                {
                    try
                    {
                        Init.coolingChkProcess.CancelChecking(true);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteException(e);
                    }
                }
                if (App.current_category.Title == (string)System.Windows.Application.Current.FindResource("IDS_DT_MOTHERBOARD"))
                {
                    // This reset happens only for the motherboard test in quick start. The
                    // normal-mode branch below resets the same value as well.
                    CMachInfo.ReturnCode ret = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, 0);
                }
                logdetail.DeleFile();
                string name = "FenriLix";
                Process[] processes = Process.GetProcessesByName(name);
                if (processes.Length > 0)
                {
                    processes[0].Kill();
                }
            }
            else
            {
                if (App.current_category.Title == (string)System.Windows.Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"))
                {
                    try
                    {
                        Init.coolingChkProcess.CancelChecking(true);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteException(e);
                    }
                }
                if (App.current_category.Title == (string)System.Windows.Application.Current.FindResource("IDS_DT_MOTHERBOARD"))
                {
                    // The CPU stress load is stopped before TMRStat is read, so the load ends
                    // whatever state is found.
                    DLLWrapper.StopStressCPULoad();
                    string ret_tmrstat = RegistryBase.Get64BitRegistryKey(
                        m_parentKeyName, m_GardavanSetRegKey, m_TMRStat);
                    // A TMRStat value of "3" makes this path stop the motherboard timer, dispose
                    // the detail-log timer, hide the window and show popup Item 5 before the flag
                    // is reset. Any other value skips the popup.
                    if (ret_tmrstat == "3")
                    {
                        uconMother.viewbs.timer1.Stop();
                        ViewModelMotherboard.tmrDetailLog.Dispose();
                        Visibility = Visibility.Hidden;
                        CMachInfo.ReturnCode ret_tmrstatad = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, 0);
                        InitBoxState box = new InitBoxState();
                        box.Item = 5;
                        box.Result = true;
                        ZalviniaPopupBox shell = new ZalviniaPopupBox(box);
                        shell.ShowDialog();
                    }
                    // TMRStat is set to 0 on every normal-mode motherboard exit, even if the block
                    // above already did so.
                    CMachInfo.ReturnCode ret1 = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, 0);
                }
                
            }
            Process.GetCurrentProcess().Kill();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Both branches show a Yes/No exit confirmation. Only the title differs: the
            // quick-start title, or the current test's title. Any result other than Yes, including
            // closing the dialog, cancels the close.
            if (App.current_state == App.App_state)
            {
                ElsaTecView shell = new ElsaTecView((string)System.Windows.Application.Current.FindResource("IDS_DT_QUICK_START"), (string)System.Windows.Application.Current.FindResource("IDS_DT_EXIT"), VelveRa.YesNo);
                shell.Owner = this;
                shell.ShowDialog();
                if (shell.DialogResult == true)
                {
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }

            }
            else
            {

                ElsaTecView shell = new ElsaTecView(App.current_category.Title, (string)System.Windows.Application.Current.FindResource("IDS_DT_EXIT"), VelveRa.YesNo);
                shell.Owner = this;
                shell.ShowDialog();
                if (shell.DialogResult == true)
                {
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
            // Once the close is accepted, ClosedWindows kills the process, so Window_Closed never
            // gets to do any work.
            if (!e.Cancel) ClosedWindows();
            return;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// （自定义代码）设置父窗体
        /// </summary>
        /// <param name="hWndChild">子窗口</param>
        private void setParentWnd(int hWndChild)
        {
            LogHelper.WriteWithMethod("Enter setParentWnd()");
            try
            {
                IntPtr hWndParent = IntPtr.Zero;
                // Finds the main application window by its localized title and sets it as this
                // window's owner through GWL_HWNDPARENT. If no window is found, the owner is set
                // to a zero handle.
                hWndParent = (IntPtr)FindWindow(null, (string)System.Windows.Application.Current.FindResource("IDS_TITLE_ZALVINIA"));
                SetWindowLong((IntPtr)hWndChild, GWL_HWNDPARENT, hWndParent);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
            LogHelper.WriteWithMethod("Leave setParentWnd()");
        }
        /// <summary>
        /// Is support HST
        /// </summary>
        private bool IsSupportHST()
        {
            LogHelper.WriteWithMethod("Enter IsSupportHST()");
            // The default is true: if the registry key or value is missing or has the wrong type,
            // the exception is logged and HST stays supported. Only a successful read that counts
            // no disks returns false.
            bool IsSupport = true;
            int iRegDevInfo = 0;
            RegistryKey rk = null;
            try
            {
                rk =
                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                using (RegistryKey subKey = rk.OpenSubKey(@sDiskInfoRegKeyPath))
                {
                    // A missing value returns the "" default, which cannot be cast to int. That
                    // throws into the catch below, leaving IsSupport true.
                    iRegDevInfo = (int)subKey.GetValue(sDiskInfoRegKeyName, "");
                }
                LogHelper.WriteWithMethod("dwDiskInf = " + iRegDevInfo.ToString());
                string strRegDevInfo = "";
                strRegDevInfo = string.Format("0x{0:X00000000}", iRegDevInfo);
                LogHelper.WriteWithMethod("sDiskInf = " + strRegDevInfo);

                int dwNumDisk = 0;
                // Each of four nibble positions in the value counts as one disk when its value is
                // 1 to 5. Other values add nothing. For example, 0x10100000 has 1 in the top
                // position and 1 in the 0x00F00000 position, giving dwNumDisk 2.
                if (((iRegDevInfo) & 0x0FFFFFFFF0000000) == 0x0000000010000000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0FFFFFFFF0000000) == 0x0000000020000000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0FFFFFFFF0000000) == 0x0000000030000000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0FFFFFFFF0000000) == 0x0000000040000000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0FFFFFFFF0000000) == 0x0000000050000000) dwNumDisk += 1;

                if (((iRegDevInfo) & 0x0000000000F00000) == 0x0000000000100000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0000000000F00000) == 0x0000000000200000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0000000000F00000) == 0x0000000000300000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0000000000F00000) == 0x0000000000400000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x0000000000F00000) == 0x0000000000500000) dwNumDisk += 1;

                if (((iRegDevInfo) & 0x000000000000F000) == 0x0000000000001000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x000000000000F000) == 0x0000000000002000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x000000000000F000) == 0x0000000000003000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x000000000000F000) == 0x0000000000004000) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x000000000000F000) == 0x0000000000005000) dwNumDisk += 1;

                if (((iRegDevInfo) & 0x00000000000000F0) == 0x0000000000000010) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x00000000000000F0) == 0x0000000000000020) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x00000000000000F0) == 0x0000000000000030) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x00000000000000F0) == 0x0000000000000040) dwNumDisk += 1;
                else if (((iRegDevInfo) & 0x00000000000000F0) == 0x0000000000000050) dwNumDisk += 1;
                LogHelper.WriteWithMethod("dwNumDisk = " + dwNumDisk.ToString());
                // Only a value with no qualifying nibble, such as 0, turns HST support off.
                if (dwNumDisk == 0)
                {
                    IsSupport = false;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
            finally
            {
                if (rk != null) rk.Dispose();
            }
            LogHelper.WriteWithMethod("Leave IsSupportHST() => bSupport = " + IsSupport.ToString());
            return IsSupport;
        }

    }
}
