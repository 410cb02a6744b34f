/*
 * Shows a result popup for one diagnostic item, chosen by InitBoxState.Item: cooling, disk,
 * motherboard or USB. It fills the title, icon, message and list to match. Disk results come from
 * DLLWrapper.FeedbackDiskTestResult and are logged per drive as the list is built. USB results
 * build up in static counters and a static list through AddusbTestResultNum. That list exists only
 * after the string constructor has run, so that constructor must come first. Closing the window
 * writes a report entry and upload data for the "UST" or "HST" category from those shared statics,
 * then ends the process.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using GarbeRo.Base;
using libGalbeNexInfo.Helper;
using GarbeRo.Model;
using static GarbeRo.Model.Hsdfeedback;
using GarbeRo.ViewModel;

namespace GarbeRo.View
{
    /// <summary>
    /// ZalviniaPopupBox.xaml 的互動邏輯
    /// </summary>
    public partial class ZalviniaPopupBox : Window
    {
        /// <summary>
        /// These fields are static, so counts, disk totals and the disk verdict are shared by every
        /// popup in the process and survive from one window to the next.
        /// </summary>
        static int UsbSuccedNum;
        static int UsbFailNum;
        /// <summary>
        /// Set once any recorded USB result equals the localized fail string; InitLivUsb reads it
        /// to show the fail header.
        /// </summary>
        static bool IsUsbFail = false;
        /// <summary>
        /// Assigned only by the string constructor.
        /// </summary>
        public UsbModel _objCondtion { get; set; }
        /// <summary>
        /// Stays null until the string constructor creates it; AddusbTestResultNum and InitLivUsb
        /// both use it without a null check.
        /// </summary>
        static List<listUsbTestResult> TestResult = null;
        /// <summary>
        /// Disk verdict for Window_Closed: 1 (its initial value) leads to Good, 0 to Unknown, 2 to
        /// Poor; only InitLivPorts lowers it.
        /// </summary>
        static int nRes = 1;
        /// <summary>
        /// Number of disks last reported by InitLivPorts; zero makes the HST close path delete the
        /// run log instead of reporting.
        /// </summary>
        static int Idesknum = 0;
        /// <summary>
        /// Native handle of the most recently loaded popup, stored by Window_Loaded.
        /// </summary>
        public static int hwnd = 0;

        /// <summary>
        /// Every other constructor chains here, so every popup gets the centering step and the
        /// column-width guard on both list views.
        /// </summary>
        public ZalviniaPopupBox()
        {
            InitializeComponent();
            // Positioning waits for Loaded because ActualWidth and ActualHeight are only measured
            // after layout; at construction they are zero.
            this.Loaded += (e, o) => { SetPosition(); };
            // Passing true as handledEventsToo lets Thumb_DragDelta see header resize drags even
            // after the GridView has marked them handled.
            livPorts.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            livUsb.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        public ZalviniaPopupBox(string Sresult)
            : this()
        {
            InitializeComponent();
            // Starts a fresh, empty USB result list that AddusbTestResultNum appends to; the
            // counters UsbSuccedNum and UsbFailNum are not reset here.
            TestResult = new List<listUsbTestResult>();
            this._objCondtion = new UsbModel();
        }
        /// <param name="initState"></param>
        public ZalviniaPopupBox(InitBoxState initState)
            : this()
        {
            InitializeComponent();

            // The header acts as a drag handle. DragMove throws if the left button is not down,
            // which is why it checks the button state first and swallows any exception.
            borderHeader.MouseLeftButtonDown += (sender, e) =>
            {//MouseDown

                try
                {
                    if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    {
                        this.DragMove();
                        e.Handled = true;
                    }
                }
                catch
                { }
            };

            // Item codes: 1 cooling, 2 disk list, 3 motherboard pass or fail, 4 USB list, 5
            // motherboard with a fixed message. Any other value leaves the XAML defaults for the
            // title, icon and panels.
            switch (initState.Item)
            {
                case 1://Cooling

                    this.iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/IconCooling.xaml", UriKind.RelativeOrAbsolute));
                    this.txtTitleItem.Text = (String)Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE");

                    this.txtResultMessage.Visibility = Visibility.Visible;
                    this.txtResultMessage.Text = initState.Result ? (String)Application.Current.FindResource("IDS_DT_COOLING_RESULT_GOOD") : (String)Application.Current.FindResource("IDS_DT_COOLING_RESULT_POOR");
                    stpListView.Visibility = Visibility.Collapsed;

                    break;

                case 2://HDDSDD

                    this.iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/IconHddsdd.xaml", UriKind.RelativeOrAbsolute));
                    this.txtTitleItem.Text = (String)Application.Current.FindResource("IDS_DT_HDD");

                    this.txtResultMessage.Visibility = Visibility.Collapsed;
                    stpListView.Visibility = Visibility.Visible;
                    this.txtMoreMessage.Visibility = Visibility.Collapsed;
                    BtnState.Visibility = Visibility.Visible;

                    this.livPorts.Visibility = Visibility.Visible;
                    this.livUsb.Visibility = Visibility.Collapsed;
                    break;

                case 3://Motherboard

                    this.iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/IconMotherboard.xaml", UriKind.RelativeOrAbsolute));
                    this.txtTitleItem.Text = (String)Application.Current.FindResource("IDS_DT_MOTHERBOARD");

                    this.txtResultMessage.Visibility = Visibility.Visible;
                    this.txtResultMessage.Text = initState.Result == true ? (String)Application.Current.FindResource("IDS_DT_MOTHERBOARD_RESULT_PASS") : (String)Application.Current.FindResource("IDS_DT_MOTHERBOARD_RESULT_FAIL");
                    stpListView.Visibility = Visibility.Collapsed;

                    break;

                case 4://USB

                    this.iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/IconUsb.xaml", UriKind.RelativeOrAbsolute));
                    this.txtTitleItem.Text = (String)Application.Current.FindResource("IDS_DT_USB");

                    this.txtResultMessage.Visibility = Visibility.Collapsed;
                    stpListView.Visibility = Visibility.Visible;
                    this.txtMoreMessage.Visibility = Visibility.Visible;
                    this.livPorts.Visibility = Visibility.Collapsed;
                    this.livUsb.Visibility = Visibility.Visible;

                    break;

                case 5://Motherboard

                    this.iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/IconMotherboard.xaml", UriKind.RelativeOrAbsolute));
                    this.txtTitleItem.Text = (String)Application.Current.FindResource("IDS_DT_MOTHERBOARD");

                    this.txtResultMessage.Visibility = Visibility.Visible;
                    this.txtResultMessage.Text = (String)Application.Current.FindResource("IDS_DT_MOTHERBOARD_RESULT_Q_PASS_F_NONE");
                    stpListView.Visibility = Visibility.Collapsed;

                    break;

            }

            // Sets the header verdict from Result: a grey border and good icon for true, a pink
            // border and poor icon for false. Items 1 and 2 use the Good/Poor texts, all other
            // items the USB pass/fail texts. For item 2, InitLivPorts then overwrites all three
            // from the disk data; for item 4, InitLivUsb overwrites them only on a recorded
            // failure.
            if (initState.Result)
            {
                grdResult.BorderBrush = new SolidColorBrush(Color.FromRgb(128, 128, 128));
                iconResultTitle.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/ResultGood.xaml", UriKind.RelativeOrAbsolute));
                if (initState.Item == 1 || initState.Item == 2)
                {
                    this.txtResultTitle.Text = (String)Application.Current.FindResource("IDS_GOOD");
                }
                else
                    this.txtResultTitle.Text = (String)Application.Current.FindResource("IDS_DT_USB_TEST_PASS");
            }
            else
            {
                grdResult.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                iconResultTitle.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                if (initState.Item == 1 || initState.Item == 2)
                {
                    this.txtResultTitle.Text = (String)Application.Current.FindResource("IDS_POOR");
                }
                else
                    this.txtResultTitle.Text = (String)Application.Current.FindResource("IDS_DT_USB_TEST_FAIL");
            }

            if (initState.Item == 2)
            {
                InitLivPorts();
                livPorts.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            }

            if (initState.Item == 4)
            {
                InitLivUsb();
                livUsb.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            }

        }

        /// <summary>
        /// Centers the window on the point App.current_centerX/Y. If either coordinate is not
        /// positive, it centers on the desktop work area instead. Example: a center of (800, 450)
        /// and a 400×300 window give Left 600 and Top 300. A computed Left or Top that is not
        /// positive is skipped, so that edge keeps its previous value.
        /// </summary>
        void SetPosition()
        {
            try
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                if (App.current_centerX <= 0 || App.current_centerY <= 0)
                {
                    this.Left = System.Windows.SystemParameters.WorkArea.Left + (System.Windows.SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
                    this.Top = System.Windows.SystemParameters.WorkArea.Top + (System.Windows.SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
                    return;
                }

                double w_Left = App.current_centerX - (this.ActualWidth / 2);
                double w_top = App.current_centerY - (this.ActualHeight / 2);

                if (w_Left > 0)
                    this.Left = w_Left;
                if (w_top > 0)
                    this.Top = w_top;
            }
            catch { }
        }

        /// <summary>
        /// Fills the disk list and the header verdict from the native disk report. It also stores
        /// the disk count and the verdict in the statics that Window_Closed uses for the HST
        /// report.
        /// </summary>
        private void InitLivPorts()
        {
            SoltaVo runLog = new SoltaVo();
            DISK_TYPESTATUS Diskllls = default(DISK_TYPESTATUS);
            DLLWrapper.FeedbackDiskTestResult(ref Diskllls);

            // 准备好数据部分
            ObservableCollection<object> initModels = new ObservableCollection<object>();
            // When no disks are reported, the user sees the service-not-running message in a modal
            // dialog and this popup is closed.
            Idesknum = (int)Diskllls.dwNumDisk;
            if (Idesknum == 0)
            {
                ElsaTecView _objElsaTecView = new ElsaTecView((String)Application.Current.FindResource("IDS_DT_HDD"), (String)Application.Current.FindResource("IDS_SYSTEM_SERVICE_NOT_RUNNING"), VelveRa.OK);
                _objElsaTecView.ShowDialog();
                this.Close();
            }
            else
            {
                if (Idesknum != 0)
                {
                    for (int i = 0; i < Idesknum; i++)
                    {
                        // The type and status values are compared by their enum names. Names other
                        // than HDD/SSD or GOOD/POOR are shown as the localized unknown text. The
                        // log always uses fixed English words, whatever the UI language.
                        string strDiskType = Diskllls.ardisktype[i].dwType.ToString();
                        string strDiskTypeLog = string.Empty;
                        if (strDiskType == "HDD")
                        {
                            strDiskTypeLog = "HDD";
                        }
                        else if (strDiskType == "SSD")
                        {
                            strDiskTypeLog = "SSD";
                        }
                        else
                        {
                            strDiskType = (String)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN");//Unknown
                            strDiskTypeLog = "Unknown";
                        }

                        string strDiskStatus = "";
                        string strDiskStatusLog = string.Empty;
                        string tehT = Diskllls.ardisktype[i].dwStatus.ToString();
                        if (tehT == "GOOD")
                        {
                            strDiskStatusLog = "Good";
                            strDiskStatus = (String)Application.Current.FindResource("IDS_GOOD");
                        }
                        else if (tehT == "POOR")
                        {
                            strDiskStatusLog = "Poor";
                            strDiskStatus = (String)Application.Current.FindResource("IDS_POOR");
                        }
                        else
                        {
                            strDiskStatusLog = "Unknown";
                            strDiskStatus = (String)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN");
                        }
                        // 数据和模版的匹配部分
                        initModels.Add(new { PortItemName = (String)Application.Current.FindResource("IDS_DT_DRIVE") + (i + 1), PortStatus = strDiskType, PortTestResult = strDiskStatus });
                        // Writes one line per drive to the run log, with a timestamp, in the form
                        // " Drive3 SSD Good".
                        runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Drive" + (i + 1) + " " + strDiskTypeLog + " " + strDiskStatusLog);
                    }

                    // Reduces all statuses to one verdict by their numeric values: 2 sets nRes to
                    // 2 and stops the scan, 0 sets it to 0, and other values leave it unchanged.
                    // Example: statuses {1, 0, 2} give 0 then 2, so Poor. Statuses {0, 1} give 0,
                    // so Unknown.
                    for (int i = 0; i < Idesknum; i++)
                    {
                        int diskStatus = (int)Diskllls.ardisktype[i].dwStatus;
                        if (0 == diskStatus)
                        {
                            nRes = 0;
                        }
                        else if (2 == diskStatus)
                        {
                            nRes = 2;
                            break;
                        }
                    }

                    // Both the 2 and 0 outcomes use the poor colors and icon; only the title text
                    // tells Poor from Unknown.
                    if (nRes == 2)
                    {
                        grdResult.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                        iconResultTitle.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                        txtResultTitle.Text = (String)Application.Current.FindResource("IDS_POOR");
                    }
                    else if (nRes == 0)
                    {
                        grdResult.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                        iconResultTitle.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                        txtResultTitle.Text = (String)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN");
                    }
                    else
                    {
                        grdResult.BorderBrush = new SolidColorBrush(Color.FromRgb(128, 128, 128));
                        iconResultTitle.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/ResultGood.xaml", UriKind.RelativeOrAbsolute));
                        txtResultTitle.Text = (String)Application.Current.FindResource("IDS_GOOD");
                    }
                    // The list binds to the collection through DataContext, so the XAML must bind
                    // its ItemsSource to the inherited context.
                    livPorts.DataContext = initModels;
                }
            }

        }

        /// <summary>
        /// Shows the fail header if any recorded result was a failure. It then lists every stored
        /// result string, in order, as USB1, USB2, and so on.
        /// </summary>
        private void InitLivUsb()
        {
            if (IsUsbFail == true)
            {
                grdResult.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                iconResultTitle.Content = (UserControl)Application.LoadComponent(new Uri(@"UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                txtResultTitle.Text = (String)Application.Current.FindResource("IDS_DT_USB_TEST_FAIL");
            }

            ObservableCollection<UsbModel> ResultArray = new ObservableCollection<UsbModel>();

            for (int i = 0; i < TestResult.Count; i++)
            {
                ResultArray.Add(new UsbModel() { usbItemName = (String)Application.Current.FindResource("IDS_DT_USB") + (i + 1), usbResult = TestResult[i].SusbTResult });
            }

            livUsb.DataContext = ResultArray;
        }

        private void BtnMinsize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Compares the text with the localized pass and fail strings, counts a match and returns
        /// true for it. The text is added to TestResult in any case. Example: "pass", "fail",
        /// "other" give one success, one failure, three list rows and the returns true, true,
        /// false.
        /// </summary>
        public bool AddusbTestResultNum(string ReSult)
        {
            bool Isresult = false;
            if (ReSult == (String)Application.Current.FindResource("IDS_DT_USB_TEST_PASS"))
            {
                UsbSuccedNum++;
                Isresult = true;
            }
            if (ReSult == (String)Application.Current.FindResource("IDS_DT_USB_TEST_FAIL"))
            {
                UsbFailNum++;
                Isresult = true;
                IsUsbFail = true;
            }
            TestResult.Add(new listUsbTestResult() { SusbTResult = ReSult });
            return Isresult;
        }

        /// <summary>
        /// Opens a modal information dialog owned by this popup, so the dialog stays above it and
        /// blocks it until dismissed.
        /// </summary>
        private void BtnState_Click(object sender, RoutedEventArgs e)
        {
            ElsaTecView _objElsaTecView = new ElsaTecView((String)Application.Current.FindResource("IDS_DT_HDD"), (String)Application.Current.FindResource("IDS_DT_HDDSSD_TEST"), VelveRa.OK);
            _objElsaTecView.Owner = this;
            _objElsaTecView.ShowDialog();
        }

        /// <summary>
        /// Writes the final report for the active category and then ends the whole application.
        /// Categories other than "UST" and "HST" write nothing before the process is killed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            XmlHelper xmlhp = new XmlHelper();
            SoltaVo runLog = new SoltaVo();
            string reportNo = string.Empty;

            if (App.current_category_num == "UST")
            {
                runLog.AddtextDetail(App.App_LogType, App.App_LogUSTitle, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Close] button Test finished");
                //实例化XMLhelper类，添加XML数据
                reportNo = xmlhp.addXMLItem(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (String)Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (String)Application.Current.FindResource("IDS_DT_USB_TEST_PASS") + ": " + UsbSuccedNum + " ; " + (String)Application.Current.FindResource("IDS_DT_USB_TEST_FAIL") + ": " + UsbFailNum, App.App_XMLUSTID, "Pass: " + UsbSuccedNum + " ; Fail: " + UsbFailNum);
                runLog.GetPCinfoUploadData(App.App_XMLUSTID, " Pass: " + UsbSuccedNum + " ; Fail: " + UsbFailNum, reportNo);
            }
            else if (App.current_category_num == "HST")
            {
                // With no disks found there is no verdict to record, so the HST run log is deleted
                // instead.
                if (Idesknum != 0)
                {
                    if (nRes == 2)
                    {
                        runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Close] button  Test finished, the result is poor");
                        //实例化XMLhelper类，添加XML数据
                        reportNo = xmlhp.addXMLItem(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (String)Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (String)Application.Current.FindResource("IDS_POOR"), App.App_XMLHSTID, "Poor");
                        runLog.GetPCinfoUploadData(App.App_XMLHSTID, "Poor", reportNo);
                    }
                    else if (nRes == 0)
                    {
                        runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Close] button  Test finished, the result is unknown");
                        //实例化XMLhelper类，添加XML数据
                        reportNo = xmlhp.addXMLItem(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (String)Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (String)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN"), App.App_XMLHSTID, "Unknown");
                        runLog.GetPCinfoUploadData(App.App_XMLHSTID, "Unknown", reportNo);
                    }
                    else
                    {
                        runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Close] button  Test finished, the result is good");
                        //实例化XMLhelper类，添加XML数据
                        reportNo = xmlhp.addXMLItem(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (String)Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (String)Application.Current.FindResource("IDS_GOOD"), App.App_XMLHSTID, "Good");
                        runLog.GetPCinfoUploadData(App.App_XMLHSTID, "Good", reportNo);
                    }
                }
                else
                {
                    runLog.DeleFile();
                }
            }

            // Killing the process stops the application at once, so no code after this line and no
            // later window events run.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Keeps GridView columns in both lists at least 120 pixels wide while the user resizes a
        /// header. Example: dragging a column down to 90 resets its width to 120.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            //ListView主体界面拖动宽度
            #region 重设列相关函数
            try
            {
                var elm = e.OriginalSource as Thumb;
                if (!(e.OriginalSource is Thumb))
                {
                    return;
                }
                if (elm == null)
                {
                    return;
                }
                // The resize grip is a Thumb inside the header's template, so its TemplatedParent
                // leads back to the column being dragged.
                var hedader = elm.TemplatedParent as GridViewColumnHeader;
                if (hedader == null)
                {
                    return;
                }
                //设置最小宽度
                if (hedader.Column.ActualWidth < 120)
                {
                    hedader.Column.Width = 120;
                }
                // Marks the drag handled even when the width was already 120 or more.
                e.Handled = true;

            }
            catch { }
            #endregion
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
            // The native handle exists only once the window has been shown, so it is read here
            // rather than in a constructor.
            hwnd = (int)new WindowInteropHelper(this).Handle;
            setParentWnd(hwnd);
        }

        /// <summary>
        /// Looks up a top-level window by its localized title and passes that handle to
        /// SetWindowLong as this window's GWL_HWNDPARENT value. Any exception is logged and
        /// swallowed, so a lookup failure never stops the popup from loading.
        /// </summary>
        private void setParentWnd(int hWndChild)
        {
            LogHelper.WriteWithMethod("Enter setParentWnd()");
            try
            {
                System.IntPtr parentWnd = System.IntPtr.Zero;
                parentWnd = (IntPtr)Win32Type.FindWindow(null , (String)Application.Current.FindResource("IDS_TITLE_ZALVINIA"));
                Win32Type.SetWindowLong((IntPtr)hWndChild, Win32Type.GWL_HWNDPARENT, parentWnd);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }

            LogHelper.WriteWithMethod("Leave setParentWnd()");
        }
    }

    /// <summary>
    /// Carries the constructor's choice of layout: Item is the item code from 1 to 5 and Result is
    /// the initial pass/good verdict shown in the header.
    /// </summary>
    public class InitBoxState
    {
        public int Item { get; set; }
        public bool Result { get; set; }
    }
}
