/*
 * Runs an interactive USB port test in a draggable window owned by the main window. Pressing the
 * start button arms a 30-second countdown on a UI-thread timer. A registered window message
 * carrying a hub number in wParam and a port number in lParam sets a detection flag, and the next
 * tick acts on it: a new pair passes, a pair that already passed prompts about the same port, and
 * reaching zero records a failure. Each outcome logs the user's choice and then either re-enables
 * the button or opens the result popup. Closing asks for confirmation, then shows the result popup
 * or deletes the log and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using GarbeRo.ViewModel;
using System.Windows.Forms;
using GarbeRo.Model;
using System.Threading;
using GarbeRo.Base;
using libGalbeNexInfo.Helper;
namespace GarbeRo.View
{
    /// <summary>
    /// ZalviniaUsbTestingMsg.xaml 的交互逻辑
    /// </summary>
    public partial class ZalviniaUsbTestingMsg : Window
    {
        /// <summary>
        /// Result returned by the last AddusbTestResultNum call; Window_Closed uses it to choose
        /// between showing the result popup and ending the process.
        /// </summary>
        public static bool usbResult_Num;
        System.Windows.Forms.Timer timer;
        /// <summary>
        /// Countdown value; only its hour, minute and second are read, counting down from 00:00:30.
        /// </summary>
        DateTime fiveM = new DateTime();
        ViewModel.ProcessCount processCount;
        /// <summary>
        /// Hub/port pairs that passed and were confirmed with YES; a later report of any of them
        /// counts as the same port.
        /// </summary>
        List<listusbNum> people = new List<listusbNum>();
        XmlHelper AddXMLDetail = new XmlHelper();
        /// <summary>
        /// Last hub and port reported by the message hook, added to the list when a pass is
        /// confirmed.
        /// </summary>
        int Iw_Param;
        int Il_Param;
        public int ReSultFailNum = 0;
        public int ReSultPassNum = 0;
        private int bRet;
        SoltaVo usblog = new SoltaVo();
        public delegate bool CountDownHandler();
        public event CountDownHandler CountDown;

        public ZalviniaUsbTestingMsg()
        {
            InitializeComponent();
            // Dragging the header moves the window; DragMove throws when the left button is not
            // down, and the empty catch drops that.
            borderHeader.MouseLeftButtonDown += (sender, e) =>
            {
                try
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        DragMove();
                        e.Handled = true;
                    }
                }
                catch
                {
                }
            };
            // Shared state object handed to every result popup this window opens.
            initstate = new InitBoxState();
        }

        /// <summary>
        /// Returns false with no subscribers; with several, the multicast delegate yields the last
        /// handler's return value.
        /// </summary>
        public bool OnCountDown()
        {
            if (CountDown != null)
                return CountDown();
            return false;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle exists once the window is loaded; it is stored in the static field and
            // used to set the owner window.
            hwnd = (int)new WindowInteropHelper(this).Handle;
            setParentWnd(hwnd);
            usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle,
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [OK] button");
            iconTitleItem.Content = (System.Windows.Controls.UserControl)System.Windows.Application.LoadComponent(
                            new Uri("UserControlXaml/IconUsb.xaml", UriKind.RelativeOrAbsolute));
            OK.Content = System.Windows.Application.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST");
            // Used to record pass and fail results through AddusbTestResultNum.
            zalvinia_usbResult = new ZalviniaPopupBox("ss");
            // Runs here because positioning needs ActualWidth and ActualHeight, which layout has
            // set by the time Loaded fires.
            SetPosition();
        }
        private void SetPosition()
        {
            try
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

                // Without a stored center point the window is centered in the work area; a
                // 1920-wide area at Left 0 with a 400-wide window gives Left 760.
                if (App.current_centerX <= 0 || App.current_centerY <= 0)
                {
                    this.Left = System.Windows.SystemParameters.WorkArea.Left + (System.Windows.SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
                    this.Top = System.Windows.SystemParameters.WorkArea.Top + (System.Windows.SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
                    return;
                }

                // Centers on the stored point: centerX 800 with a 400-wide window gives Left 600;
                // a result of zero or less leaves that coordinate unchanged.
                double current_left = App.current_centerX - this.ActualWidth / 2;
                double current_top = App.current_centerY - this.ActualHeight / 2;

                if (current_left > 0) this.Left = current_left;
                if (current_top > 0) this.Top = current_top;
            }
            catch
            {
            }
        }
               
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while a countdown runs, so repeated clicks cannot start a second timer.
            if (!Isok)
            {
                OK.IsEnabled = false;
                usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle,
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Start Test] button start test");
                Isok = true;
                // Resets detection to 3 (nothing detected), so a port report that arrived before
                // the start is not counted.
                bInserted = 3;
                ResSconded();
            }
        }
        #region "USB Test Function"

        private InitBoxState initstate = null;
        ZalviniaPopupBox popup11 = null;
        ZalviniaPopupBox zalvinia_usbResult = null;
        /// <summary>
        /// Called from the message hook; it only sets the flag, and the timer tick does the work.
        /// </summary>
        public void DetectUsb(int IwParam, int IlParam)
        {
            Iw_Param = IwParam;
            Il_Param = IlParam;            
            bInserted = IsInsertedPort(IwParam, IlParam);
        }
        /// <summary>
        /// Linear search of the passed pairs; returns 1 when both hub and port match, otherwise 0,
        /// including when the list is empty.
        /// </summary>
        private int IsInsertedPort(int HubNO, int PortNO)
        {   
            bRet = 0;
            foreach (listusbNum job in people)
            {
                if ((job.INhubNO == HubNO) && (job.InportNO == PortNO))
                {
                    bRet = 1;
                    break;
                }
                else
                    continue;
            }
            return bRet;
        }       
        
        /// <summary>
        /// Detection state: 3 means no report yet, 0 a new port, 1 a port that already passed.
        /// </summary>
        private int bInserted = 3;
        /// <summary>
        /// True from the start click until an outcome is handled; it gates the start button and
        /// whether closing pauses and resumes the timer.
        /// </summary>
        private bool Isok = false;
        public void ResSconded()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new System.EventHandler(timer_Tick);
            // DateTime.Parse gives today's date at 00:00:30; only the time parts are used, so the
            // button first shows (30s).
            fiveM = DateTime.Parse("00:00:30");
            
            this.OK.Content = (string)App.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST")
                      + " (" + this.fiveM.Second.ToString("00") + "s)";
            // A Windows Forms timer ticks on the UI thread, so the handler can show dialogs and
            // touch controls directly.
            timer.Interval = 1000;
            timer.Start();
        }
        private void timer_Tick(object sender, EventArgs e)
        {
            // The zero check comes before the decrement: the tick that reaches 00:00:00 shows
            // (00s), and the failure fires on the next tick, about 31 seconds after the start.
            if ((this.fiveM.Hour == 0) && (this.fiveM.Minute == 0) && (this.fiveM.Second == 0))
            {
                timer.Stop();
                this.ReSultFailNum++;
                usbResult_Num = zalvinia_usbResult.AddusbTestResultNum((string)App.Current.FindResource("IDS_DT_USB_TEST_FAIL"));

                this.Visibility = Visibility.Hidden;
                    ElsaTecView tssmes = new ElsaTecView((string)App.Current.FindResource("IDS_DT_USB"),
                    (string)App.Current.FindResource("IDS_DT_USB_TEST_NOT_DETECTED"), VelveRa.YesNo);
                    tssmes.Owner = this;
                    tssmes.ShowDialog();
                    
                    // YES brings the window back for another try; NO asks whether to test more,
                    // and declining that opens the result popup.
                    if (tssmes.DialogResult == true)
                    {
                        this.Show();
                        OK.IsEnabled = true;
                        OK.Content = (string)App.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST");
                        usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle, 
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [YES] button Fail 1");
                    }
                    else
                    {
                        usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle,
                      DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [NO] button Fail 1");
                        ElsaTecView tssmes1 = new ElsaTecView((string)App.Current.FindResource("IDS_DT_USB"),
                        (string)App.Current.FindResource("IDS_DT_USB_TEST_MORE_TEST"), VelveRa.YesNo);
                        tssmes1.Owner = this;
                        tssmes1.ShowDialog();
                        if (tssmes1.DialogResult == true)
                        {
                            this.Show();
                            OK.IsEnabled = true;
                            OK.Content = (string)App.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST");
                        }
                        else
                        {
                            this.Visibility = Visibility.Hidden;
                            initstate.Item = 4;
                            initstate.Result = true;
                            popup11 = new ZalviniaPopupBox(initstate);
                            popup11.ShowDialog();
                        }
                    }
                // Cleared after the dialogs so the start button can arm a new countdown.
                Isok = false;
            }
            else
            {
                // The second is taken off before the flag is checked, so a pass on the first tick
                // shows (29s).
                fiveM = fiveM.AddSeconds(-1);
                OK.Content = (string)App.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST")
                       + " (" + this.fiveM.Second.ToString("00") + "s)";
                // A new pair passes; it is added to the list only on YES, so declining leaves that
                // port eligible next time.
                if (bInserted == 0)
                {
                    timer.Stop();
                    this.ReSultPassNum++;
                    usbResult_Num = zalvinia_usbResult.AddusbTestResultNum((string)App.Current.FindResource("IDS_DT_USB_TEST_PASS"));
                    this.Visibility = Visibility.Collapsed;
                    ElsaTecView tssmes = new ElsaTecView((string)App.Current.FindResource("IDS_DT_USB"),
                        (string)App.Current.FindResource("IDS_DT_USB_TEST_DETECTED"), VelveRa.YesNo);
                    tssmes.Owner = this;
                    tssmes.ShowDialog();
                    this.Show();
                    if (tssmes.DialogResult == true)
                    {
                        OK.IsEnabled = true;
                        OK.Content = (string)App.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST");
                        usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle, 
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [YES] button Pass 1");
                        people.Add(new listusbNum
                        {
                            INhubNO = Iw_Param,
                            InportNO = Il_Param
                        }
           );
                    }
                    else
                    {
                        usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle,
                      DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [NO] button Pass 1");
                        this.Visibility = Visibility.Hidden;
                        initstate.Item = 4;
                        initstate.Result = true;
                        popup11 = new ZalviniaPopupBox(initstate);
                        popup11.ShowDialog(); 
                    }
                    // Back to the no-report state so the same report is not acted on again by a
                    // later countdown.
                    bInserted = 3;
                    Isok = false;
                }
                // A port that already passed: NO opens the result popup, and YES re-enables the
                // button for trying another port.
                if(bInserted==1)
                {
                    timer.Stop();
                    this.Visibility = Visibility.Collapsed;
                    ElsaTecView tssmes = new ElsaTecView((string)App.Current.FindResource("IDS_DT_USB"),
                    (string)App.Current.FindResource("IDS_DT_USB_TEST_SAME_PORT"), VelveRa.YesNo);
                    tssmes.Owner = this;
                    tssmes.ShowDialog();
                    this.Show();
                    if (tssmes.DialogResult == false)
                    {
                        OK.IsEnabled = true;
                        OK.Content = (string)App.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST");
                        usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle,
                                       DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [NO] button");
                        this.Visibility = Visibility.Hidden;
                        initstate.Item = 4;
                        initstate.Result = true;
                        popup11 = new ZalviniaPopupBox(initstate);
                        popup11.ShowDialog();
                    }
                    else
                    {
                        OK.IsEnabled = true;
                        OK.Content = (string)App.Current.FindResource("IDS_DT_USB_BUTTON_START_TEST");
                        usblog.AddtextDetail(App.App_LogType, App.App_LogUSTitle,
                       DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [YES] button");
                    }
                    bInserted = 3;
                    Isok = false;
                }
            }
        }        
        #endregion

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        /// <summary>
        /// The timer is paused while the exit confirmation is open so the countdown cannot expire
        /// behind it; cancelling the close resumes it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            if (Isok)
            {
                timer.Stop();
            }
            ElsaTecView tssmes = new ElsaTecView((string)App.Current.FindResource("IDS_DT_USB"),
                    (string)App.Current.FindResource("IDS_DT_EXIT"), VelveRa.YesNo);
            tssmes.Owner = this;
            tssmes.ShowDialog();
            if (tssmes.DialogResult == true)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
                if (Isok)
                {
                    timer.Start();
                }
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // A true last result leads to the result popup; otherwise the log file is deleted and
            // the process is ended at once.
            if (usbResult_Num == true)
            {
                initstate.Item = 4;
                initstate.Result = true;
                popup11 = new ZalviniaPopupBox(initstate);
                popup11.ShowDialog();
            }
            else
            {
                usblog.DeleFile();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        #region Interactive members
       
        public static int hwnd = 0;
        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string across processes, so a
        /// sender registering this name reaches the hook below.
        /// </summary>
        private int WM_ZALVINIA_USB_TESTING_MSG = DLLWrapper.RegisterWindowMessage("WM_USB_TESTING_MSG");

        /// <summary>
        /// The hook needs the HWND, which exists from this point on.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }
        /// <summary>
        /// Reads the hub from wParam and the port from lParam; handled stays false, so every
        /// message still goes on to normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_ZALVINIA_USB_TESTING_MSG)
            {
                LogHelper.WriteWithMethod("Received WM_ZALVINIA_USB_TESTING_MSG message!");
                int iwParam = (int)wParam;
                int ilParam = (int)lParam;
                DetectUsb(iwParam, ilParam);

            }

            return IntPtr.Zero;
        }

        private void setParentWnd(int hWndChild)
        {
            LogHelper.WriteWithMethod("Enter setParentWnd()");
            try
            {
                IntPtr hWndParent = IntPtr.Zero;
                // Finds the window titled by the IDS_TITLE_ZALVINIA resource and makes it this
                // window's owner through GWL_HWNDPARENT; any exception is only logged.
                hWndParent = (IntPtr)Win32Type.FindWindow(null, (string)System.Windows.Application.Current.FindResource("IDS_TITLE_ZALVINIA"));
                Win32Type.SetWindowLong((IntPtr)hWndChild, Win32Type.GWL_HWNDPARENT, hWndParent);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave setParentWnd()");
        }
        #endregion
    }
}
