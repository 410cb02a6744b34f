/*
 * Borderless WPF confirmation dialog with a caption, message text and optional OK and Cancel
 * buttons. OK returns true, while Cancel, the X button and Escape return false. Enter acts on
 * whichever button has focus, and the header drags the window by mouse or touch. After loading,
 * both buttons get the same width and OK takes focus. Show it with ShowDialog, since DialogResult
 * can only be set on a modal window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GarbeRo.View
{
    /// <summary>
    /// Interaction logic for ZalviniaFirstMessageBoxView.xaml
    /// </summary>
    public partial class ZalviniaFirstMessageBoxView : Window
    {
        public ZalviniaFirstMessageBoxView()
        {
            InitializeComponent();
            this.PreviewKeyDown += (sendre, e) => {
                if (e.Key == Key.Return)
                {
                    // The two focus checks are separate; Enter with neither button focused is
                    // still marked handled and does nothing.
                    if (OK.IsFocused == true) ButtonOK_Click(this, e);
                    if (Cancel.IsFocused == true) ButtonCancel_Click(this,e);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    this.DialogResult = false;
                    e.Handled = true;
                    base.Close();
                }
            };
            this.Loaded += (e, o) => {
                //20200108 因為長度不一樣的情況之下 無法使畫面正常顯示 所以在取得按鈕寬度之後使兩個按鈕寬度一致
                if (OK.ActualWidth > Cancel.ActualWidth)
                {
                    // After layout, ActualWidth holds each button's measured width and the wider
                    // one sets both; for example, OK at 80 and Cancel at 95 makes both 95.
                    OK.Width = Cancel.Width = OK.ActualWidth;
                }
                else
                {
                    Cancel.Width = OK.Width = Cancel.ActualWidth;
                }
                // Focusing OK makes Enter confirm by default.
                OK.Focus();
            };
            borderHeader.MouseLeftButtonDown += (sender, e) => {
                try
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        // DragMove throws when the left button is not down, and the empty catch
                        // swallows that.
                        this.DragMove();
                        e.Handled = true;
                    }
                }
                catch
                {
                }
            };
            // Touch down, enter and move on the header all start a drag through the same handler.
            borderHeader.AddHandler(TouchDownEvent, new EventHandler<System.Windows.Input.TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(TouchEnterEvent, new EventHandler<System.Windows.Input.TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(TouchMoveEvent, new EventHandler<System.Windows.Input.TouchEventArgs>(MainWindow_TouchDown));
            WindowStartupLocation = WindowStartupLocation.CenterOwner;


        }
        void MainWindow_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            try
            {
                this.DragMove();
                e.Handled = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Chaining to the parameterless constructor builds the controls and hooks the events
        /// before the texts and button visibility are set. A collapsed button takes no space in the
        /// row.
        /// </summary>
        public ZalviniaFirstMessageBoxView(string module, string msg, bool isShowOk, bool isShowCancle) : this() {
            lblcaption.Content = module;
            this.txtMsg.Text = msg;
            OK.Visibility = (isShowOk) ? Visibility.Visible : Visibility.Collapsed;
            Cancel.Visibility = (isShowCancle) ? Visibility.Visible : Visibility.Collapsed;
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            base.Close();
        }
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            base.Close();
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            base.Close();
        }
    } 
}
