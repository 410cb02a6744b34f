/*
 * Provides a custom WPF message box. MessageBox.Show builds an MsgBoxWindow, which sets button and
 * icon visibility from the MessageBoxButton and MessageBoxImage values. Show then picks an owner
 * and placement, displays the window modally and maps its DialogResult back to a MessageBoxResult.
 * YesNoMode (set by the constructor) and UseOffset (set by Show before ShowDialog) are read by the
 * Load handler to shift the window and choose the focused button.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace PluginLib
{
    public partial class MsgBoxWindow : Window
    {
        #region MsgBoxWindow

        /// <summary>
        /// Set by Show when the application's main window becomes the owner; the Load handler then
        /// moves the window right by 93.5 units.
        /// </summary>
        public bool UseOffset
        {
            get;
            set;
        }

        public bool YesNoMode
        {
            get;
            set;
        }

        public MsgBoxWindow(string message, string caption, MessageBoxButton btns, MessageBoxImage icon)
        {
            this.InitializeComponent();

            this.UseOffset = false;
            this.YesNoMode = false;

            this.Message.Text = message;
            this.Caption.Text = caption;

            SetMsgBoxBtns(btns);
            SetMsgBoxIcon(icon);
        }

        #endregion

        #region Methods

        private void SetMsgBoxBtns(MessageBoxButton btns)
        {
            // Only YesNo changes the buttons. Every other MessageBoxButton value keeps the
            // visibility the window starts with and is later reported as OK.
            if (btns == MessageBoxButton.YesNo)
            {
                btnOK.Visibility = Visibility.Hidden;
                btnNo.Visibility = Visibility.Visible;
                btnYes.Visibility = Visibility.Visible;
                this.YesNoMode = true;
            }
        }

        private void SetMsgBoxIcon(MessageBoxImage icon)
        {
            // WPF gives Error and Stop the same value as Hand, Warning the same as Exclamation,
            // and Information the same as Asterisk, so those names land in the matching cases
            // here.
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    IconError.Visibility = Visibility.Visible;
                    break;
                case MessageBoxImage.Exclamation:
                    IconWarning.Visibility = Visibility.Visible;
                    break;
                case MessageBoxImage.Question:
                    IconQuestion.Visibility = Visibility.Visible;
                    break;
                case MessageBoxImage.None:
                case MessageBoxImage.Asterisk:
                default:
                    IconInfo.Visibility = Visibility.Visible;
                    break;
            }
        }
        #endregion

        #region Events

        private void MsgBoxWindow_Load(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.UseOffset)
                {
                    this.Left += 93.5;
                }

                if (this.YesNoMode)
                {
                    btnNo.Focus();
                }
                else
                {
                    btnOK.Focus();
                }
            }
            catch
            {
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, which Show maps
            // to No in yes/no mode and to OK otherwise.
            this.Close();
        }

        private void MsgBoxWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (System.Windows.Input.MouseButtonState.Pressed == e.ButtonState)
            {
                this.DragMove();
            }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true,
            // the only path to MessageBoxResult.Yes.
            this.DialogResult = true;
        }

        #endregion
    }

    public class MessageBox
    {
        public static MessageBoxResult Show(
            string message,
            string caption,
            MessageBoxButton btns,
            MessageBoxImage icon,
            Window owner = null, bool bTopMost = true)
        {
            MsgBoxWindow msg = new MsgBoxWindow(message, caption, btns, icon);

            msg.Owner = owner;
            // With no owner given, a loaded main window becomes the owner and UseOffset shifts the
            // box. With no such window, the box is centered on the screen.
            if (null == owner)
            {
                if (null != Application.Current
                    && null != Application.Current.MainWindow
                    && Application.Current.MainWindow.IsLoaded)
                {
                    msg.Owner = Application.Current.MainWindow;
                    msg.UseOffset = true;
                }
                else
                {
                    msg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }

            msg.Topmost = bTopMost;

            bool yesNoMode = msg.YesNoMode;
            bool? dlgRes = msg.ShowDialog();
            msg.Owner = null;
            msg = null;

            // Only yes/no mode inspects the dialog result: null or false gives No and true gives
            // Yes. Every other button set returns OK however the window was closed.
            if (yesNoMode)
            {
                if (!dlgRes.HasValue || !dlgRes.Value)
                {
                    return MessageBoxResult.No;
                }
                return MessageBoxResult.Yes;
            }

            return MessageBoxResult.OK;
        }
    }
}
