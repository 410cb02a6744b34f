using System.Windows;
using System.Resources;

namespace RalroVel
{
    /// <summary>
    /// Static entry points with the same overload set as TMessageBox.Show. Every overload ends at
    /// the five-argument one, which builds a new TMessageBox and shows it modally.
    /// </summary>
    public class GardavanMUIMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty);
        }

        /// <summary>
        /// Show the TMsgBox with the specified message text and caption.
        /// </summary>
        /// <param name="messageBoxText">Text of message</param>
        /// <param name="caption">Caption will be displayed</param>
        /// <returns>Result</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK);
        }

        /// <summary>
        /// Show the TMsgBox In specifed owner with the specified message text.
        /// </summary>
        /// <param name="owner">Owner window of TMsgBox</param>
        /// <param name="messageBoxText">Text of message</param>
        /// <returns>Result</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            return Show(owner, messageBoxText, string.Empty);
        }

        /// <summary>
        /// Show the TMsgBox with the specified message text and icon.
        /// </summary>
        /// <param name="messageBoxText">Text of message</param>
        /// <param name="icon">Image to show</param>
        /// <returns>Result</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxImage icon)
        {
            return Show(owner, messageBoxText, string.Empty, icon);
        }

        /// <summary>
        /// Show the TMsgBox with the specified message text, caption, and button.
        /// </summary>
        /// <param name="messageBoxText">Text of the message</param>
        /// <param name="caption">Caption will be displayed</param>
        /// <param name="button">Buttons will be available</param>
        /// <returns>Result</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Without an owner the default icon is Asterisk.
            return Show(messageBoxText, caption, button, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Show the Tmsgbox with the specified owner, message text, and caption.
        /// </summary>
        /// <param name="owner">Owner window of TMSGBOX</param>
        /// <param name="messageBoxText">Text of the message</param>
        /// <param name="caption">Caption will be displayed</param>
        /// <returns>Result</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            return Show(owner, messageBoxText, caption, MessageBoxButton.OK);
        }

        /// <summary>
        /// Show the TMsgBox with the specified  message text, button and image.
        /// </summary>
        /// <param name="messageBoxText">Text of message</param>
        /// <param name="button">Buttons will be displayed</param>
        /// <param name="icon">Image to show</param>
        /// <returns></returns>
        public static MessageBoxResult Show(string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            // A null owner makes the dialog centre on the screen, and TLPWindow zoom handling is
            // not applied.
            return Show(null, messageBoxText, string.Empty, button, icon);
        }

        /// <summary>
        /// Show the TMsgBox with the specified message text, caption, button, and image.
        /// </summary>
        /// <param name="messageBoxText">Text of the message</param>
        /// <param name="caption">Caption will be displayed</param>
        /// <param name="button">Buttons will be displayed</param>
        /// <param name="icon">Image to show</param>
        /// <returns>result</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(null, messageBoxText, caption, button, icon);
        }

        /// <summary>
        /// Show the TMsgBox in specifed owner with specifed message text,caption,and button.
        /// </summary>
        /// <param name="owner">Owner window of TMsgBox</param>
        /// <param name="messageBoxText">Text of the message</param>
        /// <param name="caption">Caption will be displayed</param>
        /// <param name="button">Buttons will be displayed</param>
        /// <returns>Result</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
        {
            // Differs from TMessageBox: this overload defaults to the Asterisk icon, where
            // TMessageBox uses None.
            return Show(owner, messageBoxText, caption, button, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Show the TMsgBox in specifed owner with specifed message text and icon.
        /// </summary>
        /// <param name="owner">Owner window of TMsgBox</param>
        /// <param name="messageBoxText">Text of the message</param>
        /// <param name="icon">image to show</param>
        /// <returns></returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxImage icon)
        {
            return Show(owner, messageBoxText, caption, MessageBoxButton.OK, icon);
        }

        /// <summary>
        /// Show the the specifed owner TMsgBox with specifed message text,button and image.
        /// </summary>
        /// <param name="owner">Owner window of TMsgBox</param>
        /// <param name="messageBoxText">Text of the message</param>
        /// <param name="button">Buttons will be displayed</param>
        public static MessageBoxResult Show(Window owner, string messageBoxTextKey, string captionKey, MessageBoxButton button, MessageBoxImage icon)
        {
            // Each call gets its own local dialog, and no shared state is kept besides
            // TMessageBox.IsShowCheckBox.
            TMessageBox msbox = null;
            msbox = new TMessageBox(owner, messageBoxTextKey, captionKey, button, icon);
            msbox.ShowDialog();
            return msbox.Result;
        }
    }


}
