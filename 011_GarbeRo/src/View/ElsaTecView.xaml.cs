/*
 * Builds a modal message dialog with a caption, a message text, a category icon and up to two
 * buttons whose labels come from application resources. The parameterless constructor wires the
 * keyboard, mouse-drag, touch-drag and load handlers. The parameterised constructor chains to it
 * before it fills in the content and picks the buttons. On Loaded the two buttons get a common
 * width, OK takes focus, and SetPosition places the window over the point in
 * App.current_centerX/current_centerY or centers it in the work area. Each close path sets
 * DialogResult first: OK gives true, and Cancel, the close button and Escape give false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarbeRo.Base;

namespace GarbeRo.View
{
    /// <summary>
    /// ElsaTecView.xaml 的互動邏輯
    /// </summary>
    public partial class ElsaTecView : Window
    {
        private VelveRa button;
        public ElsaTecView()
        {
            InitializeComponent();
            // Placement over the owner applies only until Loaded, where SetPosition switches to
            // manual placement.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            //設置預設的回車按鈕為確定
            this.PreviewKeyDown += (sendre, e) =>
            {
                // Enter acts on whichever button has focus; if neither is focused, the key is
                // still swallowed and nothing happens.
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
                    // DialogResult may only be set on a window opened with ShowDialog, so this
                    // dialog must be shown modally.
                    this.DialogResult = false;
                    e.Handled = true;
                    this.Close();
                }
            };

            // Widths are set here, not in the constructor, because ActualWidth is measured only
            // after layout. For example, OK at 60 and Cancel at 80 both become 80, and with Cancel
            // collapsed (ActualWidth 0) both take OK's width.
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
                // Focusing OK makes Enter confirm by default.
                OK.Focus();

                //設置畫面的位置
                SetPosition();
            };


            //窗體隨滑鼠拖動
            borderHeader.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                // DragMove throws if the left mouse button is not down, so any exception here is
                // swallowed instead of propagating.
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
            // Down, enter and move events all go to the same handler, so any touch on the header
            // tries to start a drag.
            borderHeader.AddHandler(Border.TouchEnterEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(Border.TouchMoveEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));

            //如果需要指定MessageBox的Owner，請直接在調用的時候the_MessageBox.Owner = Application.Current.MainWindow;
            //Application.Current.MainWindow會報異常，Occurred when accessing Application.MainWindow, Window.Owner, or Window.IsActive.
            try
            {
                // Owner is set only when the main window exists and is active. A null MainWindow
                // raises NullReferenceException, which is ignored and leaves the dialog unowned.
                if (Application.Current.MainWindow.IsActive)
                {
                    this.Owner = Application.Current.MainWindow;
                }
            }
            catch (System.NullReferenceException)
            {
            }
        }

        /// <summary>
        /// If DragMove fails, the exception is swallowed and the touch event is left unhandled.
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
        /// <param name="button">按钮的类型，例如yesnocancel</param>
        public ElsaTecView(string module, string msg, VelveRa button)
            : this()
        {
            // Chaining to this() wires every handler first. The code in App.current_category_num
            // then picks the title icon: "HST", for example, loads IconHddsdd, and an unrecognised
            // code collapses the icon slot.
            if (App.current_category_num == "MBS")
            {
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
            else
            {
                iconTitleItem.Visibility = Visibility.Collapsed;
            }

            lblcaption.Text = module;
            txtMsg.Text = msg;

            // A VelveRa value not listed here keeps the XAML labels and leaves both buttons
            // visible; FindResource throws if a label key is missing.
            switch (button)
            {
                // Single-button modes collapse Cancel, which the Loaded width rule then treats as
                // width 0.
                case VelveRa.OK:
                    this.OK.Content = (String)Application.Current.FindResource("IDS_BUTTON_OK");
                    this.Cancel.Visibility = Visibility.Collapsed;
                    break;

                case VelveRa.OkCancel:
                    this.OK.Content = (String)Application.Current.FindResource("IDS_BUTTON_OK");
                    this.Cancel.Content = (String)Application.Current.FindResource("IDS_BUTTON_CANCEL");
                    break;
                case VelveRa.YesNo:
                    this.OK.Content = (String)Application.Current.FindResource("IDS_BUTTON_YES");
                    this.Cancel.Content = (String)Application.Current.FindResource("IDS_BUTTON_NO");
                    break;
                case VelveRa.Yes:
                    this.OK.Content = (String)Application.Current.FindResource("IDS_BUTTON_YES");
                    this.Cancel.Visibility = Visibility.Collapsed;
                    break;
            }
        }



        /// <summary>
        /// 设置窗体的位置
        /// </summary>
        private void SetPosition()
        {
            // Exceptions are swallowed, so a failure leaves the window wherever it was before.
            try
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                // A non-positive center counts as unset. For example, a 1920x1040 work area at the
                // origin and a 400x200 window give Left 760 and Top 420.
                if (App.current_centerX <= 0 || App.current_centerY <= 0)
                {
                    this.Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
                    this.Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
                    return;
                }
                // Centers the window on the stored point: centerX 500 with width 400 gives Left
                // 300. CenterX 150 gives -50, so Left is left unchanged; each axis is checked on
                // its own.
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
        /// The close button reports the same false result as Cancel.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();

        }
    }
}
