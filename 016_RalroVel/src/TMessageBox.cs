/*
 * Shows a custom modal WPF message box. Its look comes from a merged style dictionary, and its
 * strings come from a language dictionary picked by a name read from a native resource DLL. The
 * static Show overloads fill in defaults and end in the five-argument Show, which builds the
 * window, blocks in ShowDialog and returns Result. The constructor merges both dictionaries and
 * stores the inputs; OnApplyTemplate then wires template parts, labels and hides buttons per
 * button style, picks the icon template, and schedules focus and positioning for Loaded. When the
 * owner is a TLPWindow, a window hook rescales and recenters the box by the zoom rate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Text;
using System.Runtime.CompilerServices;

namespace RalroVel
{
    /// <summary>
    /// The visual tree comes from the control template found through DefaultStyleKey, so every part
    /// used below is looked up by name after the template is applied.
    /// </summary>
    public sealed class TMessageBox : Window
    {
        private Button closeButton;
        private Border topborder;
        private Button yesButton;
        private Button noButton;
        private Button cancelButton;
        private TextBlock message;
        private TextBlock title;
        private UserControl icon;
        private CheckBox checkbox;
        private string messageBoxText;
        private string caption;
        private MessageBoxButton button;
        private MessageBoxImage image;
        /// <summary>
        /// Set by the five-argument static Show to the box it creates, so it refers to the most
        /// recently shown box.
        /// </summary>
        private static TMessageBox msgbox;
        private MessageBoxButton msgboxBtnStyle;

        #region Private methods
        /// <summary>
        /// Static, so one setting governs every box created afterwards; OnApplyTemplate reads it to
        /// show or collapse the confirmation checkbox.
        /// </summary>
        public static bool IsShowCheckBox { get; set; }

        /// <summary>
        /// Set by OnYes, OnNo, OnCancel and OnOK just before Close; if the window closes any other
        /// way it keeps the enum default, MessageBoxResult.None.
        /// </summary>
        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// Sets only the style key: no language or style dictionary is merged and no message,
        /// caption, button or image is stored, so the static Show path uses the five-argument
        /// constructor instead.
        /// </summary>
        public TMessageBox()
        {
            this.DefaultStyleKey = typeof(TMessageBox);
        }

        internal Grid grd_content;
        internal StackPanel stackpanel;
        internal Viewbox viewbox;
        internal ColumnDefinition girdwidth;
        /// <summary>
        /// Runs during ShowDialog, after the constructor has merged the resources that FindResource
        /// needs here. Only the event subscriptions are null-guarded; message, title, the three
        /// buttons, icon, girdwidth and bod_topBar are used unconditionally, so the template must
        /// supply them under these names.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            grd_content = this.GetTemplateChild("grd_content") as Grid;
            stackpanel = this.GetTemplateChild("stackpanel") as StackPanel;
            checkbox = this.GetTemplateChild("chbConfirm") as CheckBox;
            viewbox = this.GetTemplateChild("viewbox") as Viewbox;
            girdwidth = this.GetTemplateChild("girdwidth") as ColumnDefinition;
            
            if (checkbox != null)
            {
                // The checkbox label is read from the language dictionary merged by LoadLang;
                // FindResource throws if the key is absent.
                checkbox.Visibility = IsShowCheckBox ? Visibility.Visible : Visibility.Collapsed;
                checkbox.Checked +=new RoutedEventHandler(checkbox_Checked);
                checkbox.Content = (string)this.FindResource("ID_NEVER_SHOW");
            }

            closeButton = this.GetTemplateChild("btn_close") as Button;
            if (closeButton != null)
            {
                closeButton.Click += new RoutedEventHandler(closeButton_Click);
            }

            yesButton = this.GetTemplateChild("yesbtn") as Button;
            if (yesButton != null)
            {
                yesButton.Click += new RoutedEventHandler(yesButton_Click);
            }
            noButton = this.GetTemplateChild("nobtn") as Button;
            if (noButton != null)
            {
                noButton.Click += new RoutedEventHandler(noButton_Click);
            }
            cancelButton = this.GetTemplateChild("cancelbtn") as Button;
            if (cancelButton != null)
            {
                cancelButton.Click += new RoutedEventHandler(cancelButton_Click);
            }
            icon = this.GetTemplateChild("icon") as UserControl;
            message = this.GetTemplateChild("message") as TextBlock;
            title = this.GetTemplateChild("title") as TextBlock;
            topborder = this.GetTemplateChild("bod_topBar") as Border;
            if (topborder != null)
            {
                topborder.MouseLeftButtonDown += new MouseButtonEventHandler(topborder_MouseLeftButtonDown); 
            }
            
            // caption must not be null because its Length is read; the Show overloads pass
            // string.Empty when no caption is given. An empty caption collapses the title and
            // removes its margin.
            message.Text = messageBoxText;
            if (caption.Length == 0)
            {
                title.Visibility = Visibility.Collapsed;
                title.Margin = new Thickness(0);
            }
            else
            {
                title.Text = caption;
            }
            
            // Kept so the click handlers can tell which meaning the shared yes, no and cancel
            // buttons carry in this box.
            msgboxBtnStyle = button;
            switch (button)
            {
                // yesbtn is always visible and serves as OK or Yes. nobtn serves as Cancel in
                // OKCancel and No in the Yes styles. cancelbtn is shown only for YesNoCancel.
                case MessageBoxButton.OK:
                    yesButton.Content = (string)this.FindResource("IDS_OK");
                    noButton.Visibility = Visibility.Collapsed;
                    cancelButton.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.OKCancel:
                    yesButton.Content = (string)this.FindResource("IDS_OK");
                    noButton.Content = (string)this.FindResource("IDS_CANCEL");
                    cancelButton.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNo:
                    yesButton.Content = (string)this.FindResource("IDS_YES");
                    noButton.Content = (string)this.FindResource("IDS_NO");
                    cancelButton.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNoCancel:
                    yesButton.Content = (string)this.FindResource("IDS_YES");
                    noButton.Content = (string)this.FindResource("IDS_NO");
                    cancelButton.Content = (string)this.FindResource("IDS_CANCEL");
                    break;

                default:
                    // Any value outside the four defined button styles aborts template setup with
                    // an exception.
                    throw new Exception("Wrong message box button style!");
            }

            // MessageBoxImage has aliases with the same values (Information is Asterisk, Warning
            // is Exclamation, Error and Stop are Hand), so these four cases plus None cover every
            // defined value. TryFindResource returns null rather than throwing if an icon template
            // is absent.
            switch (image)
            {
                case MessageBoxImage.None:
                    icon.Visibility = Visibility.Collapsed;
                    // With no icon the column narrows from 112 to 56 so the text is not pushed
                    // right by empty space.
                    girdwidth.Width = new GridLength(56);

                    break;
                case MessageBoxImage.Question:
                    icon.Template = (ControlTemplate)this.TryFindResource("QuestionImageTemplate");
                    girdwidth.Width = new GridLength(112);
                    break;

                case MessageBoxImage.Asterisk:
                    icon.Template = (ControlTemplate)this.TryFindResource("InformationImageTemplate");
                    girdwidth.Width = new GridLength(112);
                    break;

                case MessageBoxImage.Exclamation:
                    icon.Template = (ControlTemplate)this.TryFindResource("WarningImageTemplate");
                    girdwidth.Width = new GridLength(112);
                    break;

                case MessageBoxImage.Hand:
                    icon.Template = (ControlTemplate)this.TryFindResource("ErrorImageTemplate");
                    girdwidth.Width = new GridLength(112);
                    break;

                default:
                    break;;
            }
            // Touch events on the top bar start a drag, as the left mouse button does through
            // topborder_MouseLeftButtonDown.
            topborder.TouchDown += new EventHandler<TouchEventArgs>(topBorder_TouchDown);
            topborder.TouchEnter += new EventHandler<TouchEventArgs>(topBorder_TouchEnter);
            topborder.TouchMove += new EventHandler<TouchEventArgs>(topBorder_TouchMove);

            this.Loaded += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                // yesbtn is visible in every style, so initial keyboard focus always lands on the
                // OK or Yes button.
                this.yesButton.Focus();
            });
            // A missing or not yet loaded owner has no usable position or size, so the box is
            // centered on the screen; otherwise TMessageBox_Loaded places it over the owner once
            // its own ActualWidth and ActualHeight are known.
            if (Owner == null || !Owner.IsLoaded)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                this.Loaded += new RoutedEventHandler(TMessageBox_Loaded);
            }
        }
        
        /// <summary>
        /// DragMove throws when the primary mouse button is not down, which can happen for touch
        /// input; the exception is swallowed so the touch simply moves nothing. The next two
        /// handlers behave the same way.
        /// </summary>
        private void topBorder_TouchMove(object sender, TouchEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        private void topBorder_TouchEnter(object sender, TouchEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        private void topBorder_TouchDown(object sender, TouchEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Centers the box over the owner. Example: owner at Left 100, Top 50, size 800 by 600, box
        /// 400 by 200 gives Left 100 + (800 - 400) / 2 = 300 and Top 50 + (600 - 200) / 2 = 250.
        /// </summary>
        void TMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            Point pOwner = new Point(Owner.Left, Owner.Top);
            // For a maximized owner, Left and Top are not used as the origin; centering is done
            // against 0,0.
            if (Owner.WindowState == WindowState.Maximized)
            {
                pOwner.X = pOwner.Y = 0;
            }
            if (Owner is TLPWindow)
            {
                // Records the unscaled size that WndProc later multiplies by the zoom rate; the
                // viewbox is scaled now, for example a width of 480 at a rate of 1.5 becomes 720.
                MaxWid = this.ActualWidth;
                MaxHei = this.ActualHeight;
                viewbox.Width = this.ActualWidth*TLPWindow.GetZoomRate();
                viewbox.Height = this.ActualHeight * TLPWindow.GetZoomRate();

                if (TLPWindow.IsLandspace)
                {
                    // In landscape the horizontal centre is shifted right by half of 187, so the
                    // example above would give Left 393.5 instead of 300.
                    this.Left = pOwner.X + (Owner.ActualWidth + 187 - this.ActualWidth) / 2;
                    this.Top = pOwner.Y + (Owner.ActualHeight - this.ActualHeight) / 2;
                }
                else
                {
                    this.Left = pOwner.X + (Owner.ActualWidth - this.ActualWidth) / 2;
                    this.Top = pOwner.Y + (Owner.ActualHeight - this.ActualHeight) / 2;
                }
            }
            else
            {
                this.Left = pOwner.X + (Owner.ActualWidth - this.ActualWidth) / 2;
                this.Top = pOwner.Y + (Owner.ActualHeight - this.ActualHeight) / 2;
            }
        }

        internal static double dZoomRate = 1;
        /// <summary>
        /// The HwndSource for the window exists only once the source is initialized, so the message
        /// hook is attached here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Unscaled width and height used by WndProc; they start at 480 and 0 and take the box's
        /// actual size when TMessageBox_Loaded runs for a TLPWindow owner.
        /// </summary>
        double MaxWid = 480;
        double MaxHei = 0;
        /// <summary>
        /// Reacts to the two message codes tested below by re-applying the zoom rate to the window
        /// and viewbox size and recentering on the owner with the same rules as TMessageBox_Loaded.
        /// It returns IntPtr.Zero and never sets handled, so every message still reaches normal
        /// processing.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x001A || msg == 0x007E)
            {
                if (Owner !=null && Owner is TLPWindow)
                {
                    this.Width = MaxWid * TLPWindow.GetZoomRate();
                    this.Height = MaxHei * TLPWindow.GetZoomRate();
                    viewbox.Width = MaxWid * TLPWindow.GetZoomRate();
                    viewbox.Height = MaxHei * TLPWindow.GetZoomRate();
                    if (TLPWindow.IsLandspace)
                    {
                        this.Left = Owner.Left + (Owner.ActualWidth + 187 - this.ActualWidth) / 2;
                        this.Top = Owner.Top + (Owner.ActualHeight - this.ActualHeight) / 2;
                    }
                    else
                    {
                        this.Left = Owner.Left + (Owner.ActualWidth -this.ActualWidth) / 2;
                        this.Top = Owner.Top + (Owner.ActualHeight - this.ActualHeight) / 2;

                    }
                }
                // Raising and lowering MaxWidth and Width by one leaves both at their starting
                // values, but sets each property twice after any scaling above.
                this.MaxWidth++;
                this.Width++;
                this.Width--;
                this.MaxWidth--;
            }

            return IntPtr.Zero;
        }

        internal System.Drawing.Rectangle currWorkArea;
        private const double MaxW = 480;
        #endregion
        #region Instance parameter
        /// <summary>
        /// Merges the language dictionary through LoadLang first, then the style dictionary, so
        /// resource keys are in place before ShowDialog applies the template. The arguments are
        /// only stored here; they are read in OnApplyTemplate.
        /// </summary>
        public TMessageBox(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            this.DefaultStyleKey = typeof(TMessageBox);
            LoadLang();
            var uri = new Uri("/RalroVel;component/Assets/GardavanMsgBoxStyle.xaml", UriKind.Relative);
            var res = Application.LoadComponent(uri) as ResourceDictionary;
            this.Resources.MergedDictionaries.Add(res);
            this.Owner = owner;
            this.messageBoxText = messageBoxText;
            this.caption = caption;
            this.button = button;
            this.image = icon;
        }

        /// <summary>
        /// Show show the specified message text.
        /// </summary>
        /// <param name="messageBoxText">Text of message</param>
        /// <returns>Result</returns>
        public static MessageBoxResult Show(string messageBoxText)
        {
            // Without an owner the chain ends in the Asterisk icon: Show(text) goes to Show(text,
            // "", OK), then to Show(text, "", OK, Asterisk), then to the five-argument Show with a
            // null owner.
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
            // With an owner the chain goes through Show(owner, text, "", OK) and ends with no
            // icon, unlike Show(text) without an owner.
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
            // Unlike the GardavanMUIMessageBox version of this overload, which uses Asterisk, this
            // one shows no icon.
            return Show(owner, messageBoxText, caption, button, MessageBoxImage.None);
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
        /// <param name="icon">Image to show</param>
        /// <returns></returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(owner, messageBoxText, string.Empty, button, icon);
        }
        /// <summary>
        /// Decides which language dictionary to merge. The name is read as string resource 101 from
        /// GardavanMUILang.dll in the application base directory. A missing file, a failed load, a
        /// zero result from LoadString or any exception falls back to the name DefaultLanguage.
        /// </summary>
        public void LoadLang()
        {
            string dllName = "";
            string langDllPath = AppDomain.CurrentDomain.BaseDirectory + "GardavanMUILang.dll";
            if (System.IO.File.Exists(langDllPath))
            {
                try
                {
                    IntPtr handle = RalroVel.Base.Win32Type.LoadLibrary(langDllPath);
                    if (handle == IntPtr.Zero)
                    {
                        RalroVel.Base.Win32Type.FreeLibrary(handle);
                        dllName = "DefaultLanguage";
                    }
                    else
                    {
                        //101是dll文字表文件项定义的类型
                        byte[] byteRelease = new byte[1024];
                        if (RalroVel.Base.Win32Type.LoadString(handle, 101, byteRelease, 1024) == 0)
                        {
                            RalroVel.Base.Win32Type.FreeLibrary(handle);
                            dllName = "DefaultLanguage";
                        }
                        else
                        {
                            // The buffer is decoded as UTF-16 and every NUL is removed, including
                            // the zero-filled tail after the string, so the result can be used as
                            // a file name.
                            dllName = Encoding.Unicode.GetString(byteRelease).Replace("\0", "");
                            RalroVel.Base.Win32Type.FreeLibrary(handle);
                        }
                    }
                }
                catch
                {
                    dllName = "DefaultLanguage";
                }
            }
            else
            {
                dllName = "DefaultLanguage";
            }
            ResourceDictionary dictionary = null;
            try
            {

                // The name selects Lang/<name>.xaml inside this assembly. If that resource does
                // not exist, LoadComponent throws and the catch merges DefaultLanguage.xaml
                // instead.
                dictionary = Application.LoadComponent(new Uri(@"/RalroVel;component/Lang/" + dllName + ".xaml", UriKind.Relative)) as ResourceDictionary;
                // For zh-TW the zh-TW dictionary must still load without error, but zh-HK.xaml is
                // what gets merged.
                if (dllName == "zh-TW")
                {
                    dictionary = Application.LoadComponent(new Uri(@"/RalroVel;component/Lang/zh-HK.xaml", UriKind.Relative)) as ResourceDictionary;
                    this.Resources.MergedDictionaries.Add(dictionary);
                }
                else
                {
                    this.Resources.MergedDictionaries.Add(dictionary);
                }
            }
            catch
            {
                dictionary = Application.LoadComponent(new Uri(@"/RalroVel;component/Lang/DefaultLanguage.xaml", UriKind.Relative)) as ResourceDictionary;
                this.Resources.MergedDictionaries.Add(dictionary);
            }
        }

        /// <summary>
        /// ShowDialog blocks until one of the result handlers calls Close, so Result is read only
        /// after the user has chosen.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            TMessageBox box = new TMessageBox(owner, messageBoxText, caption, button, icon);
            msgbox = box;
            box.ShowDialog();
            return box.Result;
        }
        #endregion

        /// <summary>
        /// The close button always gives Cancel, even in the OK and YesNo styles, which have no
        /// Cancel button.
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.OnCancel();
        }

        private void topborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // e.Handled is set only after a drag starts, so the press does not go on to other
                // handlers; if DragMove throws, the event is left unhandled.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                    e.Handled = true;
                }
            }
            catch
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Only YesNoCancel shows this button, so the other styles ignore the click.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            switch (msgboxBtnStyle)
            {
                case MessageBoxButton.OK:
                case MessageBoxButton.OKCancel:
                case MessageBoxButton.YesNo:
                    break;

                case MessageBoxButton.YesNoCancel:
                    this.OnCancel();
                    break;
            }
        }

        /// <summary>
        /// In OKCancel this button is labeled Cancel and returns Cancel; in the two Yes styles it
        /// returns No. In OK it is collapsed, so there is no case for it.
        /// </summary>
        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            switch (msgboxBtnStyle)
            {
                case MessageBoxButton.OKCancel:
                    this.OnCancel();
                    break;

                case MessageBoxButton.YesNoCancel:
                case MessageBoxButton.YesNo:
                    this.OnNo();
                    break;
            }
        }

        /// <summary>
        /// In the OK styles this button returns OK, and in the Yes styles it returns Yes, matching
        /// the label set in OnApplyTemplate.
        /// </summary>
        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            switch (msgboxBtnStyle)
            {
                case MessageBoxButton.OK:
                case MessageBoxButton.OKCancel:
                    this.OnOK();
                    break;

                case MessageBoxButton.YesNoCancel:
                case MessageBoxButton.YesNo:
                    this.OnYes();
                    break;
            }
        }

        private void OnYes()
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        private void OnNo()
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }

        private void OnCancel()
        {
            Result = MessageBoxResult.Cancel;
            Close();
        }

        private void OnOK()
        {
            Result = MessageBoxResult.OK;
            Close();
        }

        /// <summary>
        /// 用户不再提示事件
        /// </summary>
        private void checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // Only the Checked event is wired, so this runs when the box becomes checked, where
            // IsChecked is true and the static flag becomes false; boxes created afterwards then
            // hide the checkbox.
            IsShowCheckBox = !checkbox.IsChecked.Value;
        }
    }
}
