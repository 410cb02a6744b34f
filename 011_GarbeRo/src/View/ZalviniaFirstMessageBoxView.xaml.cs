/*
 * Builds a modal message dialog like ElsaTecView, but the caller sets OK and Cancel visibility
 * with two flags, and the button labels stay as declared in XAML. The parameterless constructor
 * wires the Enter and Escape keys, mouse and touch dragging, and a Loaded handler that matches the
 * button widths, focuses OK and positions the window. Window_Loaded stores the native window
 * handle in the static hwnd and passes it to setParentWnd. setParentWnd looks up a window by the
 * resource title and makes it this dialog's native owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using GarbeRo.Base;
using libGalbeNexInfo.Helper;

namespace GarbeRo.View
{
    /// <summary>
    /// ZalviniaFirstMessageBoxView.xaml 的互動邏輯
    /// </summary>
    public partial class ZalviniaFirstMessageBoxView : Window
    {
        /// <summary>
        /// Static, so one value is shared by all instances and holds the handle of the most
        /// recently loaded one; it stays 0 until Window_Loaded runs.
        /// </summary>
        public static int  hwnd = 0; //畫面hwnd
        public ZalviniaFirstMessageBoxView()
        {
            InitializeComponent();
            //設置預設的回車按鈕為確定
            this.PreviewKeyDown += (sendre, e) =>
            {
                if (e.Key == Key.Return)
                {
                    if (OK.IsFocused)
                    {
                        ButtonOK_Click(this, e);
                    }

                    if (Cancel.IsFocused)
                    {
                        ButtonCancel_Click(this, e);
                    }

                    e.Handled = true;
                }

                if (e.Key == Key.Escape)
                {
                    // DialogResult may only be set on a window opened with ShowDialog.
                    this.DialogResult = false;
                    e.Handled = true;
                    this.Close();
                }
            };

            // Width matching waits for Loaded because ActualWidth is measured only after layout;
            // if both buttons are collapsed, both widths become 0.
            this.Loaded += (e, o) =>
            {
                //讓ok和cancel這兩個按鈕一樣寬度
                if (OK.ActualWidth > Cancel.ActualWidth)
                {
                    Cancel.Width = OK.Width = OK.ActualWidth;
                }
                else
                {
                    OK.Width = Cancel.Width = Cancel.ActualWidth;
                }
                OK.Focus();

                //設置畫面的位置
                SetPosition();
            };


            //窗體隨滑鼠拖動
            borderHeader.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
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
                { }
            };

            //比較多Touch指令, 所以用AddHandler
            borderHeader.AddHandler(Border.TouchDownEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(Border.TouchEnterEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(Border.TouchMoveEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
        }

        /// <summary>
        /// A failed DragMove is swallowed and the touch event is left unhandled.
        /// </summary>
        private void MainWindow_TouchDown(object sender, TouchEventArgs e)
        {
            try
            {
                DragMove();
                e.Handled = true;
            }
            catch
            { }
        }

        /// <summary>
        /// WPF Message Box 实现
        /// </summary>
        /// <param name="module">标题文字</param>
        /// <param name="msg">提示信息</param>
        public ZalviniaFirstMessageBoxView(string module, string msg, bool isShowOk, bool isShowCancle) : this()
        {
            // Unlike ElsaTecView, an unrecognised category leaves the icon slot as declared in
            // XAML instead of collapsing it.
            if (App.current_category_num == "MBS")
            {
				// For "MBS" the slot is hidden when App.current_state equals App.App_state, yet
				// the motherboard icon is still loaded into it.
				if (App.current_state == App.App_state)
				{
					iconTitleItem.Visibility = Visibility.Collapsed;
				}
                iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconMotherboard.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (App.current_category_num == "CPF")
            {
                iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconCooling.xaml", UriKind.RelativeOrAbsolute));
            }
             else if (App.current_category_num == "HST")
            {
                iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconHddsdd.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (App.current_category_num == "UST")
            {
                iconTitleItem.Content = (UserControl)Application.LoadComponent(new Uri("UserControlXaml/IconUsb.xaml", UriKind.RelativeOrAbsolute));
            }
              
            lblcaption.Text = module;
            txtMsg.Text = msg;

            // With both flags false no button is visible, and Escape still closes the dialog with
            // a false result.
            OK.Visibility = isShowOk ? Visibility.Visible : Visibility.Collapsed;
            Cancel.Visibility = isShowCancle ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 设置窗体的位置
        /// </summary>
        private void SetPosition()
        {
            try
            {
                // A non-positive center means no stored point, so the window is centered in the
                // work area. Otherwise it centers on the point, skipping any axis whose result is
                // 0 or less.
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                if (App.current_centerX <= 0 || App.current_centerY <= 0)
                {
                    this.Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
                    this.Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
                    return;
                }
                double left = App.current_centerX - this.ActualWidth / 2;
                double top = App.current_centerY - this.ActualHeight / 2;

                if (left > 0) this.Left = left;
                if (top > 0) this.Top = top;
            }
            catch { }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Gives the same false result as Cancel.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();           
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle exists only once the window has a native window, which is why this runs
            // on load; it is cast to Int32 before being stored.
            hwnd = (Int32)(new WindowInteropHelper(this).Handle);
            setParentWnd(hwnd);
        }

        private void setParentWnd(int hWndChild)
        {
            // Entry and exit are logged on every call; a failure in the lookup or the owner change
            // is logged and swallowed, so loading continues.
            LogHelper.WriteWithMethod("Enter setParentWnd()");
            try
            {
                IntPtr parent = IntPtr.Zero;
                // Finds the top-level window whose title matches the IDS_TITLE_ZALVINIA resource; if
                // none is found the parent handle stays zero.
                parent = (IntPtr)Win32Type.FindWindow(null, (string)(GarbeRo.App.Current.FindResource("IDS_TITLE_ZALVINIA")));
                // Passes the found handle, or zero, to SetWindowLong with GWL_HWNDPARENT, which
                // changes the owner of a top-level window.
                Win32Type.SetWindowLong((IntPtr)hWndChild, Win32Type.GWL_HWNDPARENT, parent);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave setParentWnd()");
        }
    }
}
