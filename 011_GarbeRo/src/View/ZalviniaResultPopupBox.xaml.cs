/*
 * Shows a result window for up to three hardware checks (motherboard, cooling, disk), colouring
 * each card and choosing a good or poor icon and localized text from the flags in
 * InitResultBoxState. For the disk card, InitLivPorts reads per-disk type and status through
 * DLLWrapper.FeedbackDiskTestResult, fills the list view with one row per drive, logs each drive,
 * and folds the statuses into the static nRes. Window_Closing later reads nRes and Idesknum to log
 * the outcome, add an XML report entry and pass its number to GetPCinfoUploadData, then ends the
 * process. So InitLivPorts has to run before closing for a report to be written.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using GarbeRo.Base;
using libGalbeNexInfo.Helper;
using GarbeRo.Model;
using static GarbeRo.Model.Hsdfeedback;
using GarbeRo.ViewModel;

namespace GarbeRo.View
{
    /// <summary>
    /// ZalviniaResultPopupBox.xaml 的交互逻辑
    /// </summary>
    public partial class ZalviniaResultPopupBox : System.Windows.Window
    {
        private static int nRes = 1;//0不知道，1优良，2不佳
        /// <summary>
        /// Disk count from the last InitLivPorts call. Zero, which is also its starting value,
        /// makes Window_Closing delete the log file instead of writing a report. It is static, like
        /// nRes, so both keep their values across instances of this window.
        /// </summary>
        private static int Idesknum = 0;
        /// <summary>
        /// Loads the three section icons, enforces a minimum column width in the drive list,
        /// positions the window once it is loaded, and lets the header act as a drag handle for the
        /// borderless window.
        /// </summary>
        public ZalviniaResultPopupBox()
        {
            InitializeComponent();
            iconMotherboardResult.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconMotherboard.xaml", UriKind.RelativeOrAbsolute));
            iconHddsddResult.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconHddsdd.xaml", UriKind.RelativeOrAbsolute));
            iconCoolingResult.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconCooling.xaml", UriKind.RelativeOrAbsolute));

            // Passing true means the handler still runs after the column header has already marked
            // DragDelta as handled; without it the width clamp would never fire.
            livPorts.AddHandler(Thumb.DragDeltaEvent,
                        new DragDeltaEventHandler(Thumb_DragDelta), true);

            // Positioning waits for Loaded because ActualWidth and ActualHeight are still zero
            // before the first layout pass.
            Loaded += (e, o) =>
              {
                  SetPosition();
              };

            borderHeader.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                // DragMove throws when the left button is no longer down by the time it runs, so
                // the empty catch keeps a quick click from crashing the window.
                try
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        this.DragMove();
                        e.Handled = true;
                    }
                }
                catch { }
            };
        }

        /// <summary>
        /// Index 0 of state is the motherboard, 1 is cooling and 2 is the disk; Item decides
        /// whether a section shows and Result whether it passed. For example, Item
        /// {true,false,true} with Result {false,false,true} shows a failed motherboard card, hides
        /// cooling, and leaves the disk card to the two extra flags.
        /// </summary>
        public ZalviniaResultPopupBox(InitResultBoxState state, bool bDiskInfoRegExist, bool bSupportHST)
            : this()
        {
            InitializeComponent();
            iconMotherboardResult.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconMotherboard.xaml", UriKind.RelativeOrAbsolute));
            iconCoolingResult.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconCooling.xaml", UriKind.RelativeOrAbsolute));
            iconHddsddResult.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconHddsdd.xaml", UriKind.RelativeOrAbsolute));

            livPorts.AddHandler(Thumb.DragDeltaEvent,
                        new DragDeltaEventHandler(Thumb_DragDelta), true);

            if (state.Item[0])
            {
                this.grdMotherboardResult.Visibility = Visibility.Visible;
                if (state.Result[0])
                {
                    // A grey border marks a pass and the pink border in the else branch marks a
                    // fail; the cooling and disk cards use the same two colours.
                    this.grdMotherboardResult.BorderBrush = new SolidColorBrush(Color.FromRgb(128, 128, 128));
                    this.iconMotherboardResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultGood.xaml", UriKind.RelativeOrAbsolute));
                    this.txtMotherboardResultTitle.Text = (string)Application.Current.FindResource("IDS_DT_USB_TEST_PASS");
                    this.txtMotherboardResultMessage.Text = (string)Application.Current.FindResource("IDS_DT_MOTHERBOARD_QUICKRESULT_PASS");

                }
                else
                {
                    this.grdMotherboardResult.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                    this.iconMotherboardResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                    this.txtMotherboardResultTitle.Text = (string)Application.Current.FindResource("IDS_DT_USB_TEST_FAIL");
                    this.txtMotherboardResultMessage.Text = (string)Application.Current.FindResource("IDS_DT_MOTHERBOARD_RESULT_FAIL");
                }
            }
            else
            {
                this.grdMotherboardResult.Visibility = Visibility.Collapsed;
            }

            if (state.Item[1])
            {
                this.grdCoolingResult.Visibility = Visibility.Visible;
                if (state.Result[1])
                {
                    this.grdCoolingResult.BorderBrush = new SolidColorBrush(Color.FromRgb(128, 128, 128));
                    this.iconCoolingResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultGood.xaml", UriKind.RelativeOrAbsolute));
                    this.txtCoolingResultTitle.Text = (string)Application.Current.FindResource("IDS_GOOD");
                    this.txtCoolingResultMessage.Text = (string)Application.Current.FindResource("IDS_DT_COOLING_RESULT_GOOD");

                }
                else
                {
                    this.grdCoolingResult.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                    this.iconCoolingResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                    this.txtCoolingResultTitle.Text = (string)Application.Current.FindResource("IDS_POOR");
                    this.txtCoolingResultMessage.Text = (string)Application.Current.FindResource("IDS_DT_COOLING_RESULT_POOR");
                }
            }
            else
            {
                this.grdCoolingResult.Visibility = Visibility.Collapsed;
            }
            // Without HST support the whole disk section is hidden. With it, both Item[2] and
            // bDiskInfoRegExist must hold, and otherwise a "service not running" panel takes the
            // card's place. The non-short-circuit & gives the same result as && here.
            if (bSupportHST)
            {
                if (state.Item[2] & bDiskInfoRegExist)
                {
                    this.grdHddsddResult.Visibility = Visibility.Visible;
                    this.hddssdResultServiceNotRunning.Visibility = Visibility.Collapsed;
                    // This title is only provisional, because InitLivPorts below recomputes it
                    // from the per-disk statuses and overwrites it.
                    if (state.Result[2])
                    {
                        this.grdHddsddResultTitle.BorderBrush = new SolidColorBrush(Color.FromRgb(128, 128, 128));
                        this.iconHddsddResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultGood.xaml", UriKind.RelativeOrAbsolute));
                        this.txtHddsddResultTitle.Text = (string)Application.Current.FindResource("IDS_GOOD");
                    }
                    else
                    {
                        this.grdHddsddResultTitle.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                        this.iconHddsddResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                        this.txtHddsddResultTitle.Text = (string)Application.Current.FindResource("IDS_POOR");
                    }
                    InitLivPorts();
                }
                else
                {
                    this.grdHddsddResult.Visibility = Visibility.Collapsed;
                    this.hddssdResultServiceNotRunning.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Hiding the icon and label as well as both panels removes every trace of the disk
                // section.
                this.iconHddsddResult.Visibility = Visibility.Collapsed;
                this.txtHddsddResult.Visibility = Visibility.Collapsed;
                this.grdHddsddResult.Visibility = Visibility.Collapsed;
                this.hddssdResultServiceNotRunning.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Centres the window on App.current_centerX/Y when both are positive, and otherwise in the
        /// screen work area. For example, a centre of (800,450) and a 400x300 window give Left 600
        /// and Top 300. A computed Left or Top of zero or less is not applied, so that coordinate
        /// keeps its current value.
        /// </summary>
        private void SetPosition()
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
                double Left = App.current_centerX - this.ActualWidth / 2;
                double Top = App.current_centerY - this.ActualHeight / 2;
                if (Left > 0) this.Left = Left;
                if (Top > 0) this.Top = Top;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Queries disk results from the native wrapper, builds one list row and one log line per
        /// drive, then sets the disk card from the combined status and binds the rows to livPorts.
        /// </summary>
        private void InitLivPorts()
        {

            SoltaVo runLog = new SoltaVo();
            DISK_TYPESTATUS udisktype = new DISK_TYPESTATUS();
            DLLWrapper.FeedbackDiskTestResult(ref udisktype);
            ObservableCollection<Object> data = new ObservableCollection<object>();
            Idesknum = udisktype.dwNumDisk;
            // With no disks it shows a modal message, hides the list and card, and shows the
            // not-running panel. It returns before nRes is changed and before any DataContext is
            // set, and Window_Closing then takes the delete-log path.
            if (Idesknum == 0)
            {
                ElsaTecView msgBoxView = new ElsaTecView((string)Application.Current.FindResource("IDS_DT_HDD"), (string)Application.Current.FindResource("IDS_SYSTEM_SERVICE_NOT_RUNNING"), VelveRa.OK);
                msgBoxView.ShowDialog();
                hddsp.Visibility = Visibility.Collapsed;
                grdHddsddResult.Visibility = Visibility.Collapsed;
                hddssdResultServiceNotRunning.Visibility = Visibility.Visible;
                return;
            }
            for (int i = 0; i < Idesknum; i++)
            {
                // The type is matched by its ToString name, so only HDD and SSD pass through.
                // Anything else shows the localized unknown text, while SM_ keeps an English label
                // for the log.
                string K = udisktype.ardisktype[i].dwType.ToString();
                string SM_ = "";
                if (K == "HDD")
                {
                    SM_ = "HDD";
                }
                else if (K == "SSD")
                {
                    SM_ = "SSD";
                }
                else
                {
                    K = (string)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN");
                    SM_ = "Unknown";
                }

                // KStatus is the localized text shown in the list; KStatus_ is the fixed English
                // word written to the run log.
                string KStatus = "";
                string KStatus_ = string.Empty;
                if (udisktype.ardisktype[i].dwStatus.ToString() == "GOOD")
                {
                    KStatus = (string)Application.Current.FindResource("IDS_GOOD");
                    KStatus_ = "Good";
                }
                else if (udisktype.ardisktype[i].dwStatus.ToString() == "POOR")
                {
                    KStatus = (string)Application.Current.FindResource("IDS_POOR");
                    KStatus_ = "Poor";
                }
                else
                {
                    KStatus = (string)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN");
                    KStatus_ = "Unknown";
                }

                // Rows are anonymous objects, so any binding in the list has to use the property
                // names a, b and c. Drive numbers start at 1, giving "Drive1", "Drive2" and so on.
                data.Add(new { a = ((string)Application.Current.FindResource("IDS_DT_DRIVE") + (i + 1)), b = K, c = KStatus });
                runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Drive" + (i + 1) + " " + SM_ + " " + KStatus_);
            }
            // Status 0 sets nRes to 0 but keeps scanning, while status 2 sets it to 2 and stops,
            // so a poor disk outranks an unknown one. For example, statuses {1,0,2} end with nRes
            // 2, while statuses that are all 1 leave nRes at whatever value it already held.
            for (int j = 0; j < Idesknum; j++)
            {
                int kk = (int)udisktype.ardisktype[j].dwStatus;
                if (kk == 0)
                {
                    nRes = 0;
                }
                else if (kk == 2)
                {
                    nRes = 2;
                    break;
                }
            }
            // Unknown shares the pink border and poor icon with a poor result and differs only in
            // its title text.
            if (nRes == 2)
            {
                this.grdHddsddResultTitle.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                this.iconHddsddResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                this.txtHddsddResultTitle.Text = (string)Application.Current.FindResource("IDS_POOR");
            }
            else if (nRes == 0)
            {
                this.grdHddsddResultTitle.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 193, 200));
                this.iconHddsddResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultPoor.xaml", UriKind.RelativeOrAbsolute));
                this.txtHddsddResultTitle.Text = (string)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN");
            }
            else
            {
                this.grdHddsddResultTitle.BorderBrush = new SolidColorBrush(Color.FromRgb(128, 128, 128));
                this.iconHddsddResultTitle.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/ResultGood.xaml", UriKind.RelativeOrAbsolute));
                this.txtHddsddResultTitle.Text = (string)Application.Current.FindResource("IDS_GOOD");
            }
            livPorts.DataContext = data;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMinsize_Click(object sender, RoutedEventArgs e)
        {
            Window thisWin = this;
            thisWin.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Setting Owner keeps the help box modal over this window and centred relative to it.
        /// </summary>
        private void BtnMeanings_Click(object sender, RoutedEventArgs e)
        {
            ElsaTecView WarnBoxView = new ElsaTecView((string)Application.Current.FindResource("IDS_DT_HDD")
        , (string)Application.Current.FindResource("IDS_DT_HDDSSD_TEST"), VelveRa.OK);
            WarnBoxView.Owner = this;
            WarnBoxView.ShowDialog();
        }

        /// <summary>
        /// Native handle of this window, stored as an int; Window_Loaded sets it because the handle
        /// only exists once the window has been shown.
        /// </summary>
        public static int hwnd = 0;
        /// <summary>
        /// Writes the disk outcome to the run log and the XML history, then passes the returned
        /// report number with the same result word to GetPCinfoUploadData. The process kill at the
        /// end means closing this window ends the whole application, so the close is never
        /// cancelled and nothing after it runs.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            XmlHelper xmlhelp = new XmlHelper();
            SoltaVo runLog = new SoltaVo();
            string reportNo = string.Empty;
            if (Idesknum != 0)
            {
                if (nRes == 2)
                {
                    runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Close] button  Test finished, the result is poor");
                    reportNo = xmlhelp.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (string)Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (string)Application.Current.FindResource("IDS_POOR"), App.App_XMLHSTID, "Poor");
                    runLog.GetPCinfoUploadData(App.App_XMLHSTID, "Poor", reportNo);
                }
                else if (nRes == 0)
                {
                    runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Close] button  Test finished, the result is unknown");
                    reportNo = xmlhelp.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (string)Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (string)Application.Current.FindResource("IDS_SSDSTATUS_UNKNOWN"), App.App_XMLHSTID, "Unknown");
                    runLog.GetPCinfoUploadData(App.App_XMLHSTID, "Unknown", reportNo);
                }
                else
                {
                    runLog.AddtextDetail(App.App_LogType, App.App_LogHSTitle, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Click [Close] button  Test finished, the result is good");
                    reportNo = xmlhelp.addXMLItem(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (string)Application.Current.FindResource("IDS_TAB_DIAGNOSTIC"), App.current_category.Title, (string)Application.Current.FindResource("IDS_GOOD"), App.App_XMLHSTID, "Good");
                    runLog.GetPCinfoUploadData(App.App_XMLHSTID, "Good", reportNo);
                }
            }
            else
            {
                    // No disk data was gathered, so no report is written and the run log file is
                    // removed.
                    runLog.DeleFile();
            }
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Keeps every drive-list column at least 120 wide. If a drag shrinks a column to 90, its
        /// Width is set back to 120. The event is marked handled so the header does not process the
        /// drag further.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                // Only drags from a column header's resize Thumb, whose TemplatedParent is the
                // GridViewColumnHeader, are clamped; other thumbs are ignored.
                if (!(e.OriginalSource is Thumb)) { return; }
                Thumb t = e.OriginalSource as Thumb;
                if (t == null) { return; }
                GridViewColumnHeader g = t.TemplatedParent as GridViewColumnHeader;
                if (g == null) { return; }
                if (g.Column.ActualWidth < 120)
                {
                    g.Column.Width = 120;
                }
                e.Handled = true;
            }
            catch
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            hwnd = (int)new System.Windows.Interop.WindowInteropHelper(this).Handle;
            setParentWnd(hwnd);
        }

        /// <summary>
        /// Finds the top-level window whose title matches the localized IDS_TITLE_ZALVINIA string
        /// and makes it this window's owner through GWL_HWNDPARENT, which keeps this popup above
        /// that window. If no such window exists, FindWindow returns zero and the owner is cleared.
        /// Errors are only logged.
        /// </summary>
        private void setParentWnd(int hWndChild)
        {
            LogHelper.WriteWithMethod("Enter setParentWnd()");
            try
            {
                IntPtr hWndParent = IntPtr.Zero;
                hWndParent = ((IntPtr)Win32Type.FindWindow(null, (string)Application.Current.FindResource("IDS_TITLE_ZALVINIA")));
                Win32Type.SetWindowLong((IntPtr)hWndChild, (int)Win32Type.GWL_HWNDPARENT, hWndParent);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave setParentWnd()");
        }

    }

    /// <summary>
    /// Holds three show flags and three pass flags, indexed 0 motherboard, 1 cooling, 2 disk. All
    /// default to false, so a section stays hidden unless its Item flag is set.
    /// </summary>
    public class InitResultBoxState
    {
        public bool[] Item { get; set; }
        public bool[] Result { get; set; }
        public string NowTime { get; set; }

        public InitResultBoxState()
        {
            this.Item = new bool[3] { false, false, false };
            this.Result = new bool[3] { false, false, false };
        }
    }
}
