/*
 * Runs a timed motherboard stress test and records its result. InitDevice must be called first: it
 * stores the UI object and creates the static instance that the countdown handlers write the label
 * through. The parameterless constructor then starts a periodic CPU and memory log and writes the
 * test state to the registry. It next starts either a 1-minute quick countdown or a 10-minute one,
 * and a 5-second delay timer that starts the CPU load. When the quick countdown ends, the user
 * chooses between a full test and finishing. Either finish path writes a pass record, uploads it,
 * sets the registry state to NOT_RUNNING and kills the process.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

using GarbeRo.Model;
using System.Diagnostics;
using System.IO.Packaging;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using libGalbeNexInfo;
using libGalbeNexInfo.Helper;
using GarbeRo.Base;
using System.Windows.Threading;
using System.Xml.XPath;
using System.Windows.Markup;
using System.Diagnostics;


using System.Windows;
using System.Windows.Controls;
using GarbeRo.View;
using GarbeRo.ViewModel;


namespace GarbeRo.ViewModel
{
    public class ViewModelMotherboard : ModelBase
    {
        /// <summary>
        /// Shared by every instance. The bindable properties read and write this model, so it must
        /// be set by InitDevice or the model constructor before any property is used.
        /// </summary>
        public static MoterboardModel moterboardModel = null;
        /// <summary>
        /// Created by InitDevice. Countdown code updates the label through this instance rather
        /// than through this, so the view's binding must target it.
        /// </summary>
        public static ViewModelMotherboard viewModelMotherboard = null;
        private System.Windows.Forms.Timer timer = null;
        private PerformanceCounter cpuPerformance = null;
        public System.Windows.Forms.Timer timer1 = null;
        /// <summary>
        /// Fires startWrite_DetailLogMb every 15 s and is disposed when a test finishes, which ends
        /// the periodic detail log.
        /// </summary>
        public static System.Threading.Timer tmrDetailLog;
        public delegate bool CountDownHandler();
        private XmlHelper xmlhelperMB = null;
        private SoltaVo logDetail = new SoltaVo();
        public event CountDownHandler CountDown;
        /// <summary>
        /// Set only by InitDevice. The countdown handlers call StopElement and PlayElement on it.
        /// </summary>
        private static IUconMotherboardTesting uiElement;

        /// <summary>
        /// Countdown clocks: only the time part is used. It is parsed from "00:01:00" or "00:10:00"
        /// and stepped down one second per tick.
        /// </summary>
        private DateTime fiveM = new DateTime();
        private DateTime fiveM1 = new DateTime();
        private DispatcherTimer timerDelayLoadStress = null;
        DispatcherTimer dtmb = new DispatcherTimer();
        private CMachInfo machInfo = new CMachInfo();
        /// <summary>
        /// Registry key under which the TMRStat and TMRCOMPStat DWORDs record test progress.
        /// </summary>
        private const string m_GardavanDiagcsRegKey = "HKCU\\SOFTWARE\\Solvimex\\TSU\\TSSV2";
        private const string Quick_TMRCOMPStat = "TMRCOMPStat";
        private const string m_TMRStat = "TMRStat"; //0: Not Running, 1: Quick Test in Progress, 2:Quick Test Result Pending, 
        //3: Full Test In Progress
        //4: Full Test Result Pending, 5: Quick Start (/Q) Test In Progress; ZALVINIA reads it back at its next start

        public ViewModelMotherboard()
        {
            xmlhelperMB = new XmlHelper();
            cpuPerformance = new PerformanceCounter();

            // First callback after 5 ms, then every 15000 ms, on a thread-pool thread rather than
            // the UI thread.
            tmrDetailLog = new System.Threading.Timer(startWrite_DetailLogMb, null, 5, 15000);

            // Equal states mean a continuing run. The registry gets QUICK_TEST_CONTINUING (5) and
            // the 10-minute countdown starts at once. Otherwise it gets QUICK_TEST_IN_PROGRESS (1)
            // and the 1-minute countdown starts.
            if (App.current_state == App.App_state)
            {
                CMachInfo.ReturnCode RetCode = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, (uint)TMRStat.QUICK_TEST_CONTINUING);
                
                SecondResSconded();
            }
            else
            {
                CMachInfo.ReturnCode RetCode = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, (uint)TMRStat.QUICK_TEST_IN_PROGRESS);                
                ResSconded();
            }
            
            // CPU load starts 5 s after construction. startLoadStress_Tick stops this timer after
            // one tick, and timer_Tick restarts it for the full test.
            timerDelayLoadStress = new DispatcherTimer();
            timerDelayLoadStress.Interval = new TimeSpan(0, 0, 5);
            timerDelayLoadStress.Tick += new EventHandler(startLoadStress_Tick);
            timerDelayLoadStress.Start();
        }

        /// <summary>
        /// Samples CPU and memory use and appends them to the detail log. Exceptions are logged and
        /// swallowed, so the timer keeps firing.
        /// </summary>
        public void startWrite_DetailLogMb(object sender)
        {   //Write Detail Log
            // CPU Usage
            LogHelper.WriteWithMethod("Enter startWrite_DetailLogMb()");
            try
            {
                cpuPerformance.CategoryName = "Processor";
                cpuPerformance.CounterName = "% Processor Time";
                cpuPerformance.InstanceName = "_Total";

                // A percentage counter needs two samples, so NextValue returns 0 on its first call
                // and the first log line shows 0%.
                Double valueCpu = cpuPerformance.NextValue();
                String cpuUsage = String.Format("{0:0}%", valueCpu);

                Microsoft.VisualBasic.Devices.ComputerInfo CI = new Microsoft.VisualBasic.Devices.ComputerInfo();
                double physicalMemory = Convert.ToDouble(CI.TotalPhysicalMemory / 1024);  //KB
                double availableMemory = Convert.ToDouble(CI.AvailablePhysicalMemory / 1024);  //KB
                // Example: 8388608 KB total and 2097152 KB available gives (8388608 - 2097152) /
                // 8388608 * 100 = 75, logged as "75%".
                double usedMemoryPct = ((physicalMemory - availableMemory) / physicalMemory) * 100;
                String memoryUsage = String.Format("{0:0}%", usedMemoryPct);

                String cpudetail = " CPU Usage = " + cpuUsage + " Memory = " + memoryUsage;
                LogHelper.WriteWithMethod("cpudetail = " + cpudetail);

                logDetail.AddtextDetail(App.App_LogType, App.App_LogMBSTitle, (System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                cpudetail);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave startWrite_DetailLogMb()");
        }


        public static ViewModelMotherboard GetViewModel()
        {
            return viewModelMotherboard;
        }


        /// <summary>
        /// Only stores the model. Unlike the parameterless constructor, it starts no timers and
        /// writes no registry values.
        /// </summary>
        public ViewModelMotherboard(MoterboardModel _deviceInfoModel)
        {
            moterboardModel = _deviceInfoModel;
        }
        /// <summary>
        /// Must run before the parameterless constructor, whose countdown code writes through
        /// viewModelMotherboard.
        /// </summary>
        public static void InitDevice(IUconMotherboardTesting uiObject)
        {
            uiElement = uiObject;
            moterboardModel = new MoterboardModel();
            viewModelMotherboard = new ViewModelMotherboard(moterboardModel);          
        }
        /// <summary>
        /// Like the other wrapper properties below, it raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public string lblmbtSecondArea
        {
            get { return moterboardModel.lblmbtSecondArea; }
            set
            {
                if (moterboardModel.lblmbtSecondArea != value)
                {

                    moterboardModel.lblmbtSecondArea = value;
                    OnPropertyChanged("lblmbtSecondArea");
                }
            }
        }
        	
        public string QuickFullText
        {
            get { return moterboardModel.QuickFullText; }
            set
            {
                if (moterboardModel.QuickFullText != value)
                {

                    moterboardModel.QuickFullText = value;
                    OnPropertyChanged("QuickFullText");
                }
            }
        }
      
        public string gifManual
        {
            get { return moterboardModel.gifManual; }
            set
            {
                if (moterboardModel.gifManual != value)
                {

                    moterboardModel.gifManual = value;
                    OnPropertyChanged("gifManual");
                }
            }
        }
        public bool IsRSPEnabled
        {
            get { return moterboardModel.IsRSPEnabled; }
            set
            {
                if (moterboardModel.IsRSPEnabled != value)
                {
                    moterboardModel.IsRSPEnabled = value;
                    OnPropertyChanged("IsRSPEnabled");
                }
            }
        }

        /// <summary>
        /// Returns false when nothing is subscribed. Otherwise it returns the last subscribed
        /// handler's result, as with any multicast delegate.
        /// </summary>
        public bool OnCountDown()
        {
            if (CountDown != null)
                return CountDown();
            return false;
        }


        /// <summary>
        /// Shows 00:01:00 at once. A Windows Forms timer then calls timer_Tick once per second on
        /// the UI thread.
        /// </summary>
        public void ResSconded()   //1分钟计时器
        {

            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(timer_Tick);

            fiveM = DateTime.Parse("00:01:00");

            viewModelMotherboard.lblmbtSecondArea = fiveM.Hour.ToString("00") + ":" + fiveM.Minute.ToString("00") + ":" + fiveM.Second.ToString("00");

            timer.Interval = 1000; //1 second
            timer.Start();


        }
        /// <summary>
        /// Used at startup for a continuing run and again after the user picks the full test. Each
        /// call creates a new timer1.
        /// </summary>
        public void SecondResSconded()   //10分钟计时器
        {
            timer1 = new System.Windows.Forms.Timer();
            timer1.Tick += new EventHandler(timer_Tick1);
            fiveM1 = DateTime.Parse("00:10:00");
            viewModelMotherboard.lblmbtSecondArea = fiveM1.Hour.ToString("00") + ":" + fiveM1.Minute.ToString("00") + ":" + fiveM1.Second.ToString("00");
            timer1.Interval = 1000;
            timer1.Start();

        }
        /// <summary>
        /// While any of hour, minute or second is non-zero, subtracts a second and refreshes the
        /// label. From 00:01:00 the clock reaches 00:00:00 after 60 ticks, and the 61st tick ends
        /// the quick test.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (fiveM.Hour != 0 || fiveM.Minute != 0 || fiveM.Second != 0)
            {
                fiveM = fiveM.AddSeconds(-1); //减1秒
                viewModelMotherboard.lblmbtSecondArea = fiveM.Hour.ToString("00") + ":" + fiveM.Minute.ToString("00") + ":" + fiveM.Second.ToString("00");
            }
            else
            {
                // Load and timer stop before the modal dialog, so the countdown cannot fire again
                // while the user decides.
                DLLWrapper.StopStressCPULoad();
                timer.Stop();

                uiElement.StopElement();
                           
                // Marks the quick result as pending while the dialog is open.
                CMachInfo.ReturnCode RetCode = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, (uint)TMRStat.QUICK_TEST_PENDING);
                ElsaTecView v1 = new ElsaTecView(Application.Current.FindResource("IDS_DT_MOTHERBOARD").ToString(),
                  Application.Current.FindResource("IDS_DT_MOTHERBOARD_QUICK_TEST_RESULT").ToString(), VelveRa.YesNo);
                v1.Owner = Application.Current.MainWindow;
                v1.ShowDialog();
                // On Yes, the quick pass is written to the report before the full test starts, so
                // it is kept even if the full run never completes.
                if (v1.DialogResult == true)
                {
                    logDetail.AddtextDetail(App.App_LogType, App.App_LogMBSTitle, (System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                         " Click [YES] button Start full test");

                    CMachInfo.ReturnCode RetCodeC = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, (uint)TMRStat.FULL_TEST_IN_PROGRESS);

                    xmlhelperMB.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), Application.Current.FindResource("IDS_TAB_DIAGNOSTIC").ToString(), App.current_category.Title + "-" + Application.Current.FindResource("IDS_DT_MOTHERBOARD_QUICKTEST").ToString(), Application.Current.FindResource("IDS_DT_USB_TEST_PASS").ToString(), App.App_XMLMBSID, "Pass");
                    timerDelayLoadStress.Start();
                    uiElement.PlayElement();
                    fiveM1 = DateTime.Parse("00:10:00");
                    SecondResSconded();
                }
                else
                {
                    // On No: stops the detail log and writes the quick pass. The returned record
                    // number, empty if writing failed, is uploaded with it. The registry state is
                    // then cleared and the end popup shown.
                    tmrDetailLog.Dispose();
                    Application.Current.MainWindow.Visibility = Visibility.Hidden;
                    string Report = xmlhelperMB.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), Application.Current.FindResource("IDS_TAB_DIAGNOSTIC").ToString(), App.current_category.Title + "-" + Application.Current.FindResource("IDS_DT_MOTHERBOARD_QUICKTEST").ToString(), Application.Current.FindResource("IDS_DT_USB_TEST_PASS").ToString(), App.App_XMLMBSID, "Pass");
                    logDetail.AddtextDetail(App.App_LogType, App.App_LogMBSTitle, (System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                        " Click [NO] button  Test finished, the result is pass.");
                    logDetail.GetPCinfoUploadData(App.App_XMLMBSID, "Pass", Report);
                    CMachInfo.ReturnCode Ret = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, (uint)TMRStat.NOT_RUNNING);

                        InitBoxState signbox = new InitBoxState();
                        //test is end,showing the picture in the box;
                        signbox.Item = 5;
                        signbox.Result = true;
                        ZalviniaPopupBox popupbox = new ZalviniaPopupBox(signbox);
                        popupbox.ShowDialog();
                    // Kill ends the process at once, so no further code or cleanup runs.
                    Process.GetCurrentProcess().Kill();
                }

            }
        }
        /// <summary>
        /// One-shot: stopping here prevents StartStressCPULoad from being called again every 5 s.
        /// </summary>
        private void startLoadStress_Tick(object sender, EventArgs e)
        {
            DLLWrapper.StartStressCPULoad();
            timerDelayLoadStress.Stop();
        }
        /// <summary>
        /// Same countdown as timer_Tick over 10 minutes: 600 decrements, then the tick that finds
        /// 00:00:00 ends the full test.
        /// </summary>
        private void timer_Tick1(object sender, EventArgs e)
        {
            if (fiveM1.Hour != 0 || fiveM1.Minute != 0 || fiveM1.Second != 0)
            {
                fiveM1 = fiveM1.AddSeconds(-1); //减1秒
                viewModelMotherboard.lblmbtSecondArea = fiveM1.Hour.ToString("00") + ":" + fiveM1.Minute.ToString("00") + ":" + fiveM1.Second.ToString("00");
            }
            else
            {
                tmrDetailLog.Dispose();

                timer1.Stop();
                DLLWrapper.StopStressCPULoad();
                
                uiElement.StopElement();
                             
                // FULL_TEST_PENDING (4) and TMRCOMPStat = 1 are written first. TMRStat is then
                // overwritten with NOT_RUNNING once the result has been recorded and uploaded.
                CMachInfo.ReturnCode iRet = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, (uint)TMRStat.FULL_TEST_PENDING);
                CMachInfo.ReturnCode ibRet = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, Quick_TMRCOMPStat, 1);

                logDetail.AddtextDetail(App.App_LogType, App.App_LogMBSTitle, (System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                                     " Test finished, the result is pass");
                string Report = xmlhelperMB.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), Application.Current.FindResource("IDS_TAB_DIAGNOSTIC").ToString(), App.current_category.Title + "-" + Application.Current.FindResource("IDS_DT_MOTHERBOARD_FULLTEST").ToString(), Application.Current.FindResource("IDS_DT_USB_TEST_PASS").ToString(), App.App_XMLMBSID, "Pass");                
                logDetail.GetPCinfoUploadData(App.App_XMLMBSID, "Pass", Report);
                CMachInfo.ReturnCode Ret = machInfo.WriteRegistryDword(m_GardavanDiagcsRegKey, m_TMRStat, (uint)TMRStat.NOT_RUNNING);

                // The end popup appears only for a run that did not start as a continuing one.
                // Both paths then kill the process.
                if (App.current_state != App.App_state)
                {
                    Application.Current.MainWindow.Visibility = Visibility.Hidden;

                    InitBoxState signbox = new InitBoxState();
                    //test is end,showing the picture in the box;
                    signbox.Item = 3;
                    signbox.Result = true;
                    ZalviniaPopupBox popupbox = new ZalviniaPopupBox(signbox);
                    popupbox.ShowDialog();
                }
                Process.GetCurrentProcess().Kill();
            }
        }
    }

    /// <summary>
    /// These numbers are stored as the TMRStat registry DWORD, so renumbering them changes the
    /// meaning of stored values.
    /// </summary>
    public enum TMRStat : uint
    {
        NOT_RUNNING = 0,
        QUICK_TEST_IN_PROGRESS = 1,
        QUICK_TEST_PENDING = 2,
        FULL_TEST_IN_PROGRESS = 3,
        FULL_TEST_PENDING = 4,
        QUICK_TEST_CONTINUING = 5
    }
}
