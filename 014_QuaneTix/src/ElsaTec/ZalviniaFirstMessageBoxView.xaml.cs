/*
 * A modal confirmation dialog: the optional constructor sets the caption, the message text and
 * which of the OK and Cancel buttons show, and the outcome is reported through DialogResult, true
 * for OK and false for Cancel, close or Escape. The parameterless constructor sets up keyboard
 * shortcuts, equal button widths, initial focus on OK, and dragging by the header with mouse or
 * touch. When Window_Loaded runs, SetPosition places the window over the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElsaTec
{
    /// <summary>
    /// ZalviniaFirstMessageBoxView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ZalviniaFirstMessageBoxView : Window
    {
        public ZalviniaFirstMessageBoxView()
        {
            InitializeComponent();

            // Enter acts on whichever button has keyboard focus, and is marked handled even when
            // neither does, so it goes no further.
            this.PreviewKeyDown += (sendre, e) =>
            {

                if(e.Key == Key.Return)
                {                   
                    if(OK.IsFocused)
                    {
                        ButtonOK_Click(this, e);
                    }

                    if(Cancel.IsFocused)
                    {
                        ButtonCancel_Click(this, e);
                    }
                    e.Handled = true;
                }
                
                if (e.Key == Key.Escape)
                {
                    DialogResult = false;
                    e.Handled = true;
                    this.Close();
                }              
            };
            
            // Both buttons take the wider rendered width; for example, OK at 60 and Cancel at 80
            // both become 80.
            Loaded += (e, y) =>
            {
                if (OK.ActualWidth > Cancel.ActualWidth)
                {
                    OK.Width = Cancel.Width = OK.ActualWidth;
                }

                else
                {
                    Cancel.Width = OK.Width = Cancel.ActualWidth;
                }

                OK.Focus();
            };

            borderHeader.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                try
                {
                    // DragMove throws when the left button is no longer down, so the check and the
                    // empty catch keep a stale click from failing.
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        this.DragMove();
                        e.Handled = true;
                    }
                }
                catch { }
            };

            // Touch down, enter and move on the header all share one drag handler.
            borderHeader.AddHandler(Border.TouchDownEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(Border.TouchEnterEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(Border.TouchMoveEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
        }

        private void MainWindow_TouchDown(object sender, TouchEventArgs e)
        {
            try
            {
                DragMove();
                e.Handled = true;
            }
            catch { }
        }

        /// <summary>
        /// Chains to this() so the handlers are in place before the text and button visibility are
        /// set.
        /// </summary>
        public ZalviniaFirstMessageBoxView(string module, string msg, bool isShowOk, bool isShowCancle) :this()
        {   
            lblcaption.Content = module;
            txtMsg.Text = msg;

            if (isShowOk == true)
                OK.Visibility = Visibility.Visible;
            else
                OK.Visibility = Visibility.Collapsed;

            if (isShowCancle == true)
                Cancel.Visibility = Visibility.Visible;
            else
                Cancel.Visibility = Visibility.Collapsed;
        }

        private void SetPosition()
        {
            double x = Application.Current.MainWindow.Left;
            double y = Application.Current.MainWindow.Top;
            double w = Application.Current.MainWindow.Width;
            double h = Application.Current.MainWindow.Height;

            double top = y + ((h - this.ActualHeight) / 2);
            // Centers horizontally on the main window, then shifts 126 to the right; with Left 0,
            // Width 1000 and a dialog 400 wide, left is 0 + 300 + 126 = 426.
            double left = x + ((w - this.ActualWidth) / 2) + 126;

            this.WindowStartupLocation = WindowStartupLocation.Manual;
            // If either coordinate is zero or negative, the window is centered on the primary work
            // area instead.
            if (left > 0 && top > 0)
            {
                Left = left;
                Top = top;
            }
            else
            {
                Left = SystemParameters.WorkArea.Left + ((SystemParameters.WorkArea.Width - this.ActualWidth) / 2);
                Top = SystemParameters.WorkArea.Top + ((SystemParameters.WorkArea.Height - this.ActualHeight) / 2);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetPosition();
        }
    }
}
