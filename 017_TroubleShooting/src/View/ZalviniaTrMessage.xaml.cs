/*
 * Shows a modal message dialog whose caption, text, icon and button labels are set by the second
 * constructor, which first runs the parameterless one to wire up input and layout. Enter presses
 * whichever button has focus. Escape, Cancel and Close set DialogResult to false, and OK sets it
 * to true, each then closing the window. The header lets the window be dragged by mouse or touch,
 * and the dialog centres on the main window when that window is active.
 */
using System;
using System.Windows;
using System.Windows.Input;
using libGalbeNexInfo.Helper;
using TroubleShooting.ViewMode;

namespace TroubleShooting.View
{
    public partial class ZalviniaTrMessage : Window
    {
        private VelveRa button = new VelveRa();

        public ZalviniaTrMessage()
        {
            InitializeComponent();
            // Handling the key at window level catches Enter before the focused button sees it.
            // Enter with neither button focused is still swallowed and does nothing, and Escape
            // reports false like Cancel.
            this.PreviewKeyDown += ((sendre, e) =>
            {
                if (e.Key == Key.Return)
                {
                    if (OK.IsFocused)
                        ButtonOK_Click(this, e);
                    if (Cancel.IsFocused)
                        ButtonCancel_Click(this, e);
                    e.Handled = true;
                }
                if (e.Key == Key.Escape)
                {
                    this.DialogResult = false;
                    e.Handled = true;
                    Close();
                }
            });

            // Actual widths are known only after layout, so equalising waits for Loaded. Both
            // buttons take the wider width, so OK at 60 and Cancel at 80 both become 80, and OK
            // then gets focus so Enter confirms.
            this.Loaded += (e, n) =>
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

            // DragMove fails unless the left button is down, so the button state is checked and
            // any exception is swallowed.
            borderHeader.MouseLeftButtonDown += (sender, e) =>
            {
                try
                {
                    if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    {
                        this.DragMove();
                        e.Handled = true;
                    }
                }
                catch { }
            };
            // Touch down, enter and move all call the same handler, which starts DragMove from the
            // touch.
            borderHeader.AddHandler(UIElement.TouchDownEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(UIElement.TouchEnterEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            borderHeader.AddHandler(UIElement.TouchMoveEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            // CenterOwner only applies once Owner is set. If Application.Current or its MainWindow
            // is null, the exception is caught and the dialog opens without an owner.
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            try
            {
                if (Application.Current.MainWindow.IsActive == true)
                {
                    Owner = Application.Current.MainWindow;
                }
            }
            catch (NullReferenceException) { }
        }

        void MainWindow_TouchDown(object sender, TouchEventArgs e)
        {
            try
            {
                this.DragMove();
                e.Handled = true;
            }
            catch { }
        }

        /// <summary>
        /// Calls this() first so the handlers exist before content is set. The icon is loaded as a
        /// UserControl from the current category's IconSource.
        /// </summary>
        public ZalviniaTrMessage(string module, string msg, VelveRa button) : this()
        {
            LogHelper.WriteWithMethod("Enter ZalviniaTrMessage()");
            this.msgiconTitleItem.Content = (System.Windows.Controls.UserControl)Application.LoadComponent(new Uri(App.current_category.IconSource, UriKind.RelativeOrAbsolute));

            this.lblcaption.Content = module;
            this.txtMsg.Text = msg;
            // OK and Yes show a single button with Cancel collapsed. OkCancel and YesNo label both
            // buttons from string resources, and any other value keeps the labels from the markup.
            switch (button)
            {
                case VelveRa.OK:
                    this.OK.Content = (string)App.Current.FindResource("IDS_BUTTON_OK");
                    this.Cancel.Visibility = Visibility.Collapsed;
                    break;
                case VelveRa.OkCancel:
                    this.OK.Content = (string)App.Current.FindResource("IDS_BUTTON_OK");
                    this.Cancel.Content = (string)App.Current.FindResource("IDS_BUTTON_CANCEL");
                    break;
                case VelveRa.YesNo:
                    this.OK.Content = (string)App.Current.FindResource("IDS_BUTTON_YES");
                    this.Cancel.Content = (string)App.Current.FindResource("IDS_BUTTON_NO");
                    break;
                case VelveRa.Yes:
                    this.OK.Content = (string)App.Current.FindResource("IDS_BUTTON_YES");
                    this.Cancel.Visibility = Visibility.Collapsed;
                    break;
            }
            LogHelper.WriteWithMethod("Leave ZalviniaTrMessage()");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
