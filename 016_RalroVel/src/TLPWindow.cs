/*
 * Defines a custom WPF window with a link list and a combo box that both follow a selected source
 * URI. The window sizes and centers itself on its monitor's working area in a landscape or
 * portrait layout. OnApplyTemplate looks up the named template parts, fills the combo box from
 * Links and calls InitWindowsPosition. After that, a WndProc hook re-runs the sizing on
 * display-change, setting-change, restore and size messages. Each sizing pass stores the DPI scale
 * in Win32Type.dDpi and reads the working area. isZoomView then picks the orientation, adjusts the
 * template grid and computes a shrink rate, and the pass sets Width, Height and the viewbox and
 * centers the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Shell;
using RalroVel.Presentation;
using libGalbeNexInfo.Helper;
using RalroVel.Base;
using System.Windows.Interop;
using System.Linq;
using System.Diagnostics;
using Rectangle = System.Drawing.Rectangle;

namespace RalroVel
{
    /// <summary>
    /// The default style key resolves the template by this type, so the named parts fetched in
    /// OnApplyTemplate and isZoomView ("viewbox", "LinkList", "comb", "left", "top", "right") must
    /// exist in that template; the grid lookups are dereferenced without a null check.
    /// </summary>
    public class TLPWindow : Window
    {
        /// <summary>
        /// Changing Links only re-syncs the list and combo selection; it does not rebuild the
        /// combo's display names, which are built once in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty LinksProperty =
            DependencyProperty.Register("Links", typeof(LinkCollection), typeof(TLPWindow), new PropertyMetadata(OnLinksChanged));
        /// <summary>
        /// Every change, from code or from either selector control, goes through
        /// OnSelectedSourceChanged, which re-syncs both controls and then raises
        /// SelectedSourceChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedSourceProperty =
            DependencyProperty.Register("SelectedSource", typeof(Uri), typeof(TLPWindow), new PropertyMetadata((d, e) => ((TLPWindow)d).OnSelectedSourceChanged((Uri)e.OldValue, (Uri)e.NewValue)));
        /// <summary>
        /// The alignment, button-visibility and URI properties below have no change callbacks and
        /// are never read by this class; they only hold values for whatever binds to them.
        /// </summary>
        public static readonly DependencyProperty LeftLinkButtonVerticalAlignmentProperty =
            DependencyProperty.Register("LeftLinkButtonVerticalAlignment", typeof(VerticalAlignment), typeof(TLPWindow));
        public static readonly DependencyProperty PartaitLinkButtonVerticalAlignmentProperty =
            DependencyProperty.Register("PartaitLinkButtonVerticalAlignment", typeof(VerticalAlignment), typeof(TLPWindow));
        public static readonly DependencyProperty PartaitLinkButtonHorizontalAlignmentProperty =
            DependencyProperty.Register("PartaitLinkButtonHorizontalAlignment", typeof(HorizontalAlignment), typeof(TLPWindow));
        /// <summary>
        /// Registered under the name "LandscapeVisibility" (and Portrait under
        /// "PortraitVisibility"); defaults are true and false, and the two change callbacks keep
        /// the pair opposite to each other.
        /// </summary>
        public static readonly DependencyProperty LandscapeProperty =
            DependencyProperty.Register("LandscapeVisibility", typeof(bool), typeof(TLPWindow), new PropertyMetadata(true, OnLandscapeChanged));
        public static readonly DependencyProperty PortraitProperty =
            DependencyProperty.Register("PortraitVisibility", typeof(bool), typeof(TLPWindow), new PropertyMetadata(false, OnPortraitChanged));
        public static readonly DependencyProperty MaxButtonProperty =
            DependencyProperty.Register("MaxButtonVisibility", typeof(bool), typeof(TLPWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty MinButtonProperty =
            DependencyProperty.Register("MinButtonVisibility", typeof(bool), typeof(TLPWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty LogoSourceProperty =
           DependencyProperty.Register("LogoSource", typeof(Uri), typeof(TLPWindow));
        public static readonly DependencyProperty LandspaceLinkButtonSourceProperty =
          DependencyProperty.Register("LandspaceLinkButtonSource", typeof(Uri), typeof(TLPWindow));
        public static readonly DependencyProperty PortraitLinkButtonSourceProperty =
          DependencyProperty.Register("PortraitLinkButtonSource", typeof(Uri), typeof(TLPWindow));
        public static readonly DependencyProperty TopSourceProperty =
          DependencyProperty.Register("TopSource", typeof(Uri), typeof(TLPWindow));
        public static readonly DependencyProperty TTitleProperty =
            DependencyProperty.Register("TTitle", typeof(string), typeof(TLPWindow));
        public TLPWindow()
        {
            // Bind the window commands to logic.
            DefaultStyleKey = typeof(RalroVel.TLPWindow);
            // A fresh collection per instance is set here rather than as the metadata default,
            // because a reference-type default would be one object shared by every window.
            SetValue(LinksProperty, new LinkCollection());

            // Close and minimize have no CanExecute handler, so they are always enabled; maximize
            // and restore are gated by OnCanResizeWindow.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindow, OnCanResizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, OnMinimizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindow, OnCanResizeWindow));
        }

        #region Links

        public LinkCollection Links
        {
            get { return (LinkCollection)GetValue(LinksProperty); }
            set { SetValue(LinksProperty, value); }
        }

        ListBox linkList;
        /// <summary>
        /// Backing list for the combo box's ItemsSource; it holds display-name strings, not Link
        /// objects, so the combo is matched to links by name.
        /// </summary>
        List<string> displayNameList = new List<string>();
        static void OnLinksChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((TLPWindow)o).UpdateSelection();
        }

        /// <summary>
        /// Mirrors SelectedSource onto both selector controls: the list gets the first Link whose
        /// Source equals it, and the combo gets that link's DisplayName.
        /// </summary>
        void UpdateSelection()
        {
            // Before the template is applied linkList is null and this returns; OnApplyTemplate
            // calls it again once the parts exist.
            if (linkList == null || this.Links == null) { return; }
            // When no link matches, FirstOrDefault yields null, which clears the list selection
            // and leaves the combo unchanged.
            linkList.SelectedItem = this.Links.FirstOrDefault(p => p.Source == this.SelectedSource);
            if (linkList.SelectedItem != null)
            {
                comboBox.SelectedItem = (linkList.SelectedItem as Link).DisplayName;
            }
        }

        #endregion

        #region SelectedSource

        public Uri SelectedSource
        {
            get { return (Uri)GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }
        public event EventHandler<SourceEventArgs> SelectedSourceChanged;
        /// <summary>
        /// The controls are synced before the event is raised, so handlers already see the list and
        /// combo showing the new source.
        /// </summary>
        void OnSelectedSourceChanged(Uri oldValue, Uri newValue)
        {
            UpdateSelection();
            var se = SelectedSourceChanged;
            if (se != null)
            {
                // Only the new URI is passed on; the old value is dropped.
                se(this, new SourceEventArgs(newValue));
            }
        }

        #endregion
        #region LeftLinkButton
        public VerticalAlignment LeftLinkButtonVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(LeftLinkButtonVerticalAlignmentProperty); }
            set { SetValue(LeftLinkButtonVerticalAlignmentProperty, value); }
        }
        #endregion
        #region PartaitLinkButton
        public VerticalAlignment PartaitLinkButtonVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(PartaitLinkButtonVerticalAlignmentProperty); }
            set { SetValue(PartaitLinkButtonVerticalAlignmentProperty, value); }
        }
        public HorizontalAlignment PartaitLinkButtonHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(PartaitLinkButtonHorizontalAlignmentProperty); }
            set { SetValue(PartaitLinkButtonHorizontalAlignmentProperty, value); }
        }
        #endregion
        #region Landscape
        public bool LandscapeVisibility
        {
            get { return (bool)GetValue(LandscapeProperty); }
            set { SetValue(LandscapeProperty, value); }
        }

        static void OnLandscapeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) { throw new ArgumentNullException("landscape"); }
            ((TLPWindow)o).OnLandscapeChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Trace for Landscape true→false: Portrait is set to the old value true, Portrait's
        /// callback then sets Landscape to its own old value false, which equals the current value,
        /// so no further callback fires and the chain stops with the flags opposite.
        /// </summary>
        void OnLandscapeChanged(bool oldValue, bool newValue)
        {
            SetValue(PortraitProperty, oldValue);
        }
        #endregion
        #region Portrait
        public bool PortraitVisibility
        {
            get { return (bool)GetValue(PortraitProperty); }
            set { SetValue(PortraitProperty, value); }
        }

        static void OnPortraitChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) { throw new ArgumentNullException("Portrait"); }
            ((TLPWindow)o).OnPortraitChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Mirror of the landscape handler: a Portrait change writes its old value into Landscape,
        /// keeping the two flags opposite.
        /// </summary>
        void OnPortraitChanged(bool oldValue, bool newValue)
        {
            SetValue(LandscapeProperty, oldValue);
        }

        public bool MaxButtonVisibility
        {
            get { return (bool)GetValue(MaxButtonProperty); }
            set { SetValue(MaxButtonProperty, value); }
        }
        #endregion

        #region MinButton
        public bool MinButtonVisibility
        {
            get { return (bool)GetValue(MinButtonProperty); }
            set { SetValue(MinButtonProperty, value); }
        }
        #endregion

        #region LogoSource
        public Uri LogoSource
        {
            get { return (Uri)GetValue(LogoSourceProperty); }
            set { SetValue(LogoSourceProperty, value); }
        }
        #endregion

        #region LandspaceLinkButtonSource
        public Uri LandspaceLinkButtonSource
        {
            get { return (Uri)GetValue(LandspaceLinkButtonSourceProperty); }
            set { SetValue(LandspaceLinkButtonSourceProperty, value); }
        }
        #endregion

        #region PortraitLinkButtonSource
        public Uri PortraitLinkButtonSource
        {
            get { return (Uri)GetValue(PortraitLinkButtonSourceProperty); }
            set { SetValue(PortraitLinkButtonSourceProperty, value); }
        }
        #endregion
        #region TopSource
        public Uri TopSource
        {
            get { return (Uri)GetValue(TopSourceProperty); }
            set { SetValue(TopSourceProperty, value); }
        }
        #endregion
        #region TTitle
        public string TTitle
        {
            get { return (string)GetValue(TTitleProperty); }
            set { SetValue(TTitleProperty, value); }
        }
        #endregion
        /// <summary>
        /// Window message and system command ids handled in WndProc.
        /// </summary>
        private const int WM_SIZE = 0x0005;
        private const int WM_SETTINGCHANGE = 0x001A;
        private const int WM_DISPLAYCHANGE = 0x007E;
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Compared against wParam after masking off its low four bits.
        /// </summary>
        private const int SC_RESTORE = 0xF120;
        /// <summary>
        /// Zero until InitWindowsPosition reads the handle; GetCurWorkArea uses it to find the
        /// window's monitor.
        /// </summary>
        public IntPtr Hwnd = IntPtr.Zero;
        /// <summary>
        /// Scale applied only in the non-zoom branch of UpdateWindows, e.g. 836 × 0.9985 ≈ 834.75
        /// wide and 468 × 0.9985 ≈ 467.30 high.
        /// </summary>
        public double Rate = 0.9985;
        /// <summary>
        /// Working area in device pixels; it is divided by Win32Type.dDpi wherever it is mixed with
        /// the WPF sizes.
        /// </summary>
        internal Rectangle currWorkArea=new Rectangle();
        /// <summary>
        /// Size limits that isZoomView tests against; it is filled from EnumWndSize at the start of
        /// InitWindowsPosition and must be filled before any zoom check.
        /// </summary>
        internal WindowSize MaxWndSize = new WindowSize();
        /// <summary>
        /// Template parts assigned in OnApplyTemplate; they stay null if the template lacks them,
        /// and the sizing methods write to viewbox without a check.
        /// </summary>
        internal Viewbox viewbox;
        internal ComboBox comboBox;
        public Button btn_min;
        public Button btn_min1;
        /// <summary>
        /// Window sizes in device-independent units: landscape is MaxWinWidth × MinWinHeight (836 ×
        /// 468), portrait is MinWinWidth × MaxWinHeight (648 × 544).
        /// </summary>
        internal const double MaxWinWidth = 836d;
        internal const double MinWinHeight = 468d;
        internal const double MinWinWidth = 648d;
        internal const double MaxWinHeight = 544d;
        /// <summary>
        /// Static, so every instance shares the last working area sized for; UpdateWindow and
        /// UpdateWindowsPosition resize only when the current area differs from it.
        /// </summary>
        internal static Rectangle gLastWorkArea = new Rectangle();
        /// <summary>
        /// Static fraction to shrink by, 0 meaning full size; each sizing pass resets it before
        /// isZoomView recomputes it.
        /// </summary>
        internal static double dZoomRate = 0.0;
        /// <summary>
        /// Static copy of the orientation chosen by the most recent isZoomView call on any
        /// instance.
        /// </summary>
        public static bool IsLandspace = false;
        /// <summary>
        /// Overwritten by every isZoomView call; the sizing branches read it right after that call.
        /// </summary>
        internal EnumWndOrientationMode WndOrientationMode = EnumWndOrientationMode.Enum_Landscape;
        /// <summary>
        /// First sizing pass, run from OnApplyTemplate. Unlike the update methods it does not
        /// compare against the last working area; it always sizes and centers.
        /// </summary>
        internal void InitWindowsPosition()
        {
            Hwnd = new WindowInteropHelper(this).Handle;
            MaxWndSize.Landscape_MaxWidth = EnumWndSize.Landscape_MaxWidth;
            MaxWndSize.Landscape_MaxHeight = EnumWndSize.Landscape_MaxHeight;
            MaxWndSize.Portrait_MaxWidth = EnumWndSize.Portrait_MaxWidth;
            MaxWndSize.Portrait_MaxHeight = EnumWndSize.Portrait_MaxHeight;
            dZoomRate = 0.0;
            // The DPI scale goes into the shared static first, because isZoomView and the
            // centering math below both read it.
            GetDisplayDPI(ref Win32Type.dDpi);
            GetCurWorkArea(ref currWorkArea);
            LogHelper.WriteWithMethod("currWorkArea:" + currWorkArea.Width.ToString() + "*" + currWorkArea.Height.ToString());
            LogHelper.WriteWithMethod(currWorkArea.Top.ToString());
            LogHelper.WriteWithMethod(currWorkArea.Left.ToString());
            LogHelper.WriteWithMethod(currWorkArea.X.ToString());
            // Recording the area here makes a later UpdateWindow call with an unchanged area do
            // nothing.
            gLastWorkArea = currWorkArea;
            // isZoomView also sets WndOrientationMode and the template grid, so the orientation
            // branches below act on the mode it has just chosen.
            if (isZoomView(gLastWorkArea, Win32Type.dDpi, ref dZoomRate) == true)
            {
                if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                {
                    LogHelper.WriteWithMethod("zoom:" + "Enum_Landscape");
                    // With dZoomRate = 0.14 the landscape window becomes 836 × 0.86 = 718.96 by
                    // 468 × 0.86 = 402.48.
                    Width = TLPWindow.MaxWinWidth * (1 - dZoomRate);
                    Height = TLPWindow.MinWinHeight * (1 - dZoomRate);
                    viewbox.Width = TLPWindow.MaxWinWidth * (1 - dZoomRate);
                    viewbox.Height = TLPWindow.MinWinHeight * (1 - dZoomRate);
                }
                else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                {
                    LogHelper.WriteWithMethod("zoom:" + "Enum_Portrait");
                    Width = TLPWindow.MinWinWidth * (1 - dZoomRate);
                    Height = TLPWindow.MaxWinHeight * (1 - dZoomRate);
                    viewbox.Width = TLPWindow.MinWinWidth * (1 - dZoomRate);
                    viewbox.Height = TLPWindow.MaxWinHeight * (1 - dZoomRate);
                }
            }
            else
            {
                if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                {
                    LogHelper.WriteWithMethod("not zoom:" + "Enum_Landscape");
                    Width = TLPWindow.MaxWinWidth;
                    Height = TLPWindow.MinWinHeight;
                    viewbox.Width = TLPWindow.MaxWinWidth;
                    viewbox.Height = TLPWindow.MinWinHeight;
                }
                else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                {
                    LogHelper.WriteWithMethod(" not zoom:" + "Enum_Portrait");
                    Width = TLPWindow.MinWinWidth;
                    Height = TLPWindow.MaxWinHeight;
                    viewbox.Width = TLPWindow.MinWinWidth;
                    viewbox.Height = TLPWindow.MaxWinHeight;
                }
            }
            LogHelper.WriteWithMethod("Width:" + Width.ToString());
            LogHelper.WriteWithMethod("Height:" + Height.ToString());
            LogHelper.WriteWithMethod(gLastWorkArea.Top.ToString());
            LogHelper.WriteWithMethod(gLastWorkArea.Left.ToString());
            // Centers in device-independent units. At scale 1.0 in a 1920×1040 area at (0,0) with
            // a 836×468 window: Top = (1040 − 468) / 2 = 286 and Left = (1920 − 836) / 2 = 542.
            Top = gLastWorkArea.Top / Win32Type.dDpi + (gLastWorkArea.Height / Win32Type.dDpi - Height) / 2;
            Left = gLastWorkArea.Left / Win32Type.dDpi + (gLastWorkArea.Width / Win32Type.dDpi - Width) / 2;
            LogHelper.WriteWithMethod("Top:" + Top.ToString());
            LogHelper.WriteWithMethod("Left:" + Left.ToString());
        }
        /// <summary>
        /// Writes the scale relative to 96 DPI into dDPI; the screen DC is released right after the
        /// read.
        /// </summary>
        internal void GetDisplayDPI(ref double dDPI)
        {
            Win32Type.SetProcessDPIAware();
            // The screen DC obtained here is released once the value has been read.
            IntPtr hdc = Win32Type.GetDC(IntPtr.Zero);
            dDPI = Win32Type.GetDeviceCaps(hdc, (int)Enum_DevCap.LOGPIXELSX);
            Win32Type.ReleaseDC(IntPtr.Zero, hdc);
            // For example, a reading of 144 gives 1.5 and 120 gives 1.25.
            dDPI /= 96;
            LogHelper.WriteWithMethod("dDPI:" + dDPI.ToString());
        }
        /// <summary>
        /// Runs on a setting change and after a restore; unlike UpdateWindows it resizes and
        /// recenters only when the working area moved or changed size by more than 1 px.
        /// </summary>
        internal void UpdateWindow()
        {
            dZoomRate = 0.0;
            GetDisplayDPI(ref Win32Type.dDpi);
            GetCurWorkArea(ref currWorkArea);
            LogHelper.WriteWithMethod("currWorkArea:" + currWorkArea.Width.ToString() + "*" + currWorkArea.Height.ToString());
            LogHelper.WriteWithMethod(currWorkArea.Top.ToString());
            LogHelper.WriteWithMethod(currWorkArea.Left.ToString());
            LogHelper.WriteWithMethod(currWorkArea.X.ToString());
            if (isWorkAreaChanged(gLastWorkArea, currWorkArea) == true)
            {
                gLastWorkArea = currWorkArea;
                if (isZoomView(currWorkArea, Win32Type.dDpi, ref dZoomRate) == true)
                {
                    // Despite the local names, landscape ends up as MaxWinWidth × MinWinHeight and
                    // portrait as MinWinWidth × MaxWinHeight, the same pairs InitWindowsPosition
                    // uses, each scaled by (1 − dZoomRate).
                    double dLandscapeWidth = RalroVel.TLPWindow.MaxWinWidth * (1 - dZoomRate);
                    double dLandscapeHeight = RalroVel.TLPWindow.MaxWinHeight * (1 - dZoomRate);
                    double dPortraitWidth = RalroVel.TLPWindow.MinWinWidth * (1 - dZoomRate);
                    double dPortraitHeight = RalroVel.TLPWindow.MinWinHeight * (1 - dZoomRate);

                    if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                    {
                        LogHelper.WriteWithMethod("zoom:" + "Enum_Landscape");
                        this.Width = dLandscapeWidth;
                        this.Height = dPortraitHeight;
                        viewbox.Width = dLandscapeWidth;
                        viewbox.Height = dPortraitHeight;
                    }
                    else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                    {
                        LogHelper.WriteWithMethod("zoom:" + "Enum_Portrait");
                        this.Width = dPortraitWidth;
                        this.Height = dLandscapeHeight;
                        viewbox.Width = dPortraitWidth;
                        viewbox.Height = dLandscapeHeight;
                    }
                }
                else
                {
                    if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                    {
                        LogHelper.WriteWithMethod("not zoom:" + "Enum_Landscape");
                        this.Width = RalroVel.TLPWindow.MaxWinWidth;
                        this.Height = RalroVel.TLPWindow.MinWinHeight;
                        viewbox.Width = RalroVel.TLPWindow.MaxWinWidth;
                        viewbox.Height = RalroVel.TLPWindow.MinWinHeight;
                    }
                    else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                    {
                        LogHelper.WriteWithMethod(" not zoom:" + "Enum_Portrait");
                        this.Width = RalroVel.TLPWindow.MinWinWidth;
                        this.Height = RalroVel.TLPWindow.MaxWinHeight;
                        viewbox.Width = RalroVel.TLPWindow.MinWinWidth;
                        viewbox.Height = RalroVel.TLPWindow.MaxWinHeight;
                    }
                }
                LogHelper.WriteWithMethod("Width:" + this.Width.ToString());
                LogHelper.WriteWithMethod("Height:" + this.Height.ToString());
                LogHelper.WriteWithMethod(gLastWorkArea.Top.ToString());
                LogHelper.WriteWithMethod(gLastWorkArea.Left.ToString());

                viewbox.Width = this.Width;
                viewbox.Height = this.Height;

                LogHelper.WriteWithMethod("viewboxWidth:" + viewbox.Width.ToString());
                LogHelper.WriteWithMethod("viewboxHeight:" + viewbox.Height.ToString());

                // gLastWorkArea was just set to currWorkArea, so this centers within the current
                // working area.
                Top = gLastWorkArea.Top / Win32Type.dDpi + (currWorkArea.Height / Win32Type.dDpi - Height) / 2;
                Left = gLastWorkArea.Left / Win32Type.dDpi + (currWorkArea.Width / Win32Type.dDpi - Width) / 2;

                LogHelper.WriteWithMethod("Top:" + Top.ToString());
                LogHelper.WriteWithMethod("Left:" + Left.ToString());
            }
        }
        /// <summary>
        /// Runs on a display change. Size is recomputed only when the working area changed beyond 1
        /// px, but the window is recentered in the recorded area on every call.
        /// </summary>
        internal void UpdateWindowsPosition()
        {
            dZoomRate = 0.0;
            GetDisplayDPI(ref Win32Type.dDpi);
            GetCurWorkArea(ref currWorkArea);
            LogHelper.WriteWithMethod("currWorkArea:" + currWorkArea.Width.ToString() + "*" + currWorkArea.Height.ToString());
            LogHelper.WriteWithMethod(currWorkArea.Top.ToString());
            LogHelper.WriteWithMethod(currWorkArea.Left.ToString());
            LogHelper.WriteWithMethod(currWorkArea.X.ToString());
            if (isWorkAreaChanged(gLastWorkArea, currWorkArea) == true)
            {
                gLastWorkArea = currWorkArea;
                if (isZoomView(currWorkArea, Win32Type.dDpi, ref dZoomRate) == true)
                {
                    double dLandscapeWidth = RalroVel.TLPWindow.MaxWinWidth * (1 - dZoomRate);
                    double dLandscapeHeight = RalroVel.TLPWindow.MaxWinHeight * (1 - dZoomRate);
                     double dPortraitWidth = RalroVel.TLPWindow.MinWinWidth * (1 - dZoomRate);
                    double dPortraitHeight = RalroVel.TLPWindow.MinWinHeight * (1 - dZoomRate);

                    if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                    {
                        LogHelper.WriteWithMethod("zoom:" + "Enum_Landscape");
                        this.Width = dLandscapeWidth;
                        this.Height = dPortraitHeight;
                        viewbox.Width = dLandscapeWidth;
                        viewbox.Height = dPortraitHeight;
                    }
                    else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                    {
                        LogHelper.WriteWithMethod("zoom:" + "Enum_Portrait");
                        this.Width = dPortraitWidth;
                        this.Height = dLandscapeHeight;
                        viewbox.Width = dPortraitWidth;
                        viewbox.Height = dLandscapeHeight;
                    }
                }
                else
                {
                    if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                    {
                        LogHelper.WriteWithMethod("not zoom:" + "Enum_Landscape");
                        this.Width = RalroVel.TLPWindow.MaxWinWidth;
                        this.Height = RalroVel.TLPWindow.MinWinHeight;
                        viewbox.Width = RalroVel.TLPWindow.MaxWinWidth;
                        viewbox.Height = RalroVel.TLPWindow.MinWinHeight;
                    }
                    else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                    {
                        LogHelper.WriteWithMethod(" not zoom:" + "Enum_Portrait");
                        this.Width = RalroVel.TLPWindow.MinWinWidth;
                        this.Height = RalroVel.TLPWindow.MaxWinHeight;
                        viewbox.Width = RalroVel.TLPWindow.MinWinWidth;
                        viewbox.Height = RalroVel.TLPWindow.MaxWinHeight;
                    }
                }
            }
            LogHelper.WriteWithMethod("Width:" + this.Width.ToString());
            LogHelper.WriteWithMethod("Height:" + this.Height.ToString());
            LogHelper.WriteWithMethod(gLastWorkArea.Top.ToString());
            LogHelper.WriteWithMethod(gLastWorkArea.Left.ToString());

            // These lines sit outside the change check, so even when the size is kept the window
            // is moved back to the center of gLastWorkArea.
            viewbox.Width = this.Width;
            viewbox.Height = this.Height;

            Top = gLastWorkArea.Top / Win32Type.dDpi + (gLastWorkArea.Height / Win32Type.dDpi - Height) / 2;
            Left = gLastWorkArea.Left / Win32Type.dDpi + (gLastWorkArea.Width / Win32Type.dDpi - Width) / 2;

            LogHelper.WriteWithMethod("Top:" + Top.ToString());
            LogHelper.WriteWithMethod("Left:" + Left.ToString());
        }
        /// <summary>
        /// Tolerates up to 1 px of difference in width, height, left edge and top edge.
        /// </summary>
        internal bool isWorkAreaChanged(System.Drawing.Rectangle lastWorkArea, System.Drawing.Rectangle currWorkArea)
        {
            bool bChanged = false;
            // Example: last 1920×1040 at (0,0) against 1920×1041 at (0,0) gives differences of at
            // most 1, so the result is false; against 1920×1000 the height differs by 40 and the
            // result is true.
            double diffWidth = lastWorkArea.Width - currWorkArea.Width;
            double diffHeight = lastWorkArea.Height - currWorkArea.Height;
            double diffLeft = lastWorkArea.Left - currWorkArea.Left;
            double diffTop = lastWorkArea.Top - currWorkArea.Top;
            if ((Math.Abs(diffWidth) <= 1) && (Math.Abs(diffHeight) <= 1) && (Math.Abs(diffLeft) <= 1) && (Math.Abs(diffTop) <= 1))
            {
                bChanged = false;
            }
            else
            {
                bChanged = true;
            }
            return bChanged;
        }
        /// <summary>
        /// Returns whether the window must shrink and writes the shrink fraction to zoomRate. As
        /// side effects it sets WndOrientationMode, IsLandspace, the Landscape flag and the
        /// template grid sizes, so it must only run after the template is applied.
        /// </summary>
        internal bool isZoomView(System.Drawing.Rectangle workArea,double dDPI,ref double zoomRate)
        {
            bool bZoom = false;
            double zoomRateWidth = 0.0;
            double zoomRateHeight = 0.0;
            zoomRate = 0.0;
            // Limits are truncated to int, then scaled to device pixels. The +40 term means a
            // window exactly the limit's size, scaled by (1 − rate), ends 40 px smaller than the
            // working area: with a 1254 px limit and 1200 px available, rate = (1254 − 1200 + 40)
            // / 1254 ≈ 0.075.
            if (((int)MaxWndSize.Landscape_MaxWidth * dDPI) > workArea.Width)
            {
                zoomRateWidth = (((int)MaxWndSize.Landscape_MaxWidth * dDPI) - workArea.Width + 40) / ((int)MaxWndSize.Landscape_MaxWidth * dDPI);
                bZoom = true;
            }
            if (((int)MaxWndSize.Landscape_MaxHeight * dDPI) > workArea.Height)
            {
                zoomRateHeight = (((int)MaxWndSize.Landscape_MaxHeight * dDPI) - workArea.Height + 40) / ((int)MaxWndSize.Landscape_MaxHeight * dDPI);
                bZoom = true;
            }
            // The larger of the two fractions is kept, so both dimensions fit after scaling.
            zoomRate = (zoomRateWidth > zoomRateHeight) ? zoomRateWidth : zoomRateHeight;
            LogHelper.WriteWithMethod("zoomRate = " + zoomRate.ToString());
            // Portrait is chosen only when the area is not at least 150 px wider than tall and
            // shrinking is needed. For example, 1080×1880 gives 1080 < 2030, so it is portrait if
            // zoomed; 1920×1040 gives 1920 ≥ 1190, so it is always landscape.
            if (workArea.Width < workArea.Height + 150)
            {
                WndOrientationMode = bZoom == true ? EnumWndOrientationMode.Enum_Portrait : EnumWndOrientationMode.Enum_Landscape;
            }
            else
            {
                WndOrientationMode = EnumWndOrientationMode.Enum_Landscape;
            }
            LogHelper.WriteWithMethod("WndOrientationMode = " + WndOrientationMode.ToString());
            switch (WndOrientationMode)
            {
                // 如果是横版显示则，左侧窗口设计为187个像素
                // 这个数值可以根据需求修改，修改如下方代码。
                case EnumWndOrientationMode.Enum_Landscape:
                    (GetTemplateChild("left") as ColumnDefinition).Width = new GridLength(187);
                    (GetTemplateChild("top") as RowDefinition).Height = new GridLength(0);
                    // Setting Landscape also flips Portrait through the paired callbacks. This
                    // branch leaves the "right" column at whatever width an earlier portrait pass
                    // gave it.
                    SetValue(LandscapeProperty, true);
                    IsLandspace = true;
                    break;
                // 如果是竖版显示则，顶部设计为76个像素，右侧窗口设计为649个像素
                // 这个数值可以根据需求修改，修改如下方代码。
                case EnumWndOrientationMode.Enum_Portrait:
                    (GetTemplateChild("left") as ColumnDefinition).Width = new GridLength(0);
                    (GetTemplateChild("top") as RowDefinition).Height = new GridLength(76);
                    (GetTemplateChild("right") as ColumnDefinition).Width = new GridLength(649);
                    SetValue(LandscapeProperty, false);
                    IsLandspace = false;
                    break;
            }
            // In portrait, the rate is recomputed against the portrait maxima. A width that fits
            // clears bZoom and zoomRateWidth, so the landscape width fraction does not take part
            // in the max below.
            if ((bZoom == true) && (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait))
            {
                if (((int)MaxWndSize.Portrait_MaxWidth * dDPI) > workArea.Width)
                {
                    zoomRateWidth = (((int)MaxWndSize.Portrait_MaxWidth * dDPI) - workArea.Width + 40) / ((int)MaxWndSize.Portrait_MaxWidth * dDPI);
                    bZoom = true;

                }
                else
                {
                    zoomRateWidth = 0.0;
                    bZoom = false;
                }
                if (((int)MaxWndSize.Portrait_MaxHeight * dDPI) > workArea.Height)
                {
                    zoomRateHeight = (((int)MaxWndSize.Portrait_MaxHeight * dDPI) - workArea.Height + 40) / ((int)MaxWndSize.Portrait_MaxHeight * dDPI);
                    bZoom = true;
                }
                zoomRate = (zoomRateWidth > zoomRateHeight) ? zoomRateWidth : zoomRateHeight;
                LogHelper.WriteWithMethod("zoomRate = " + zoomRate.ToString());
            }
            LogHelper.WriteWithMethod("bIsZoomView = " + bZoom.ToString());
            // The returned flag reflects the portrait recheck when that ran, so a portrait area
            // that fits both portrait limits returns false with zoomRate 0.
            return bZoom;
        }

        /// <summary>
        /// Screen.FromHandle picks the monitor that holds the largest part of the window;
        /// WorkingArea excludes taskbars and is in device pixels.
        /// </summary>
        internal void GetCurWorkArea(ref Rectangle workAreaRect)
        {
            workAreaRect = System.Windows.Forms.Screen.FromHandle(Hwnd).WorkingArea;
        }

        internal void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow((System.Windows.Window)this);
        }
        internal void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow((System.Windows.Window)this);
        }

        internal void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Maximize and restore are enabled only for the two resizable modes, so NoResize and
            // CanMinimize windows disable them.
            e.CanExecute = (this.ResizeMode == ResizeMode.CanResize || this.ResizeMode == ResizeMode.CanResizeWithGrip);
        }

        internal void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        internal void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            // WindowState is also set directly after the system command.
            SystemCommands.MinimizeWindow(this);
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Order matters: the parts must be fetched before UpdateSelection and InitWindowsPosition
        /// use them, and InitWindowsPosition runs last because isZoomView touches the grid parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            viewbox = this.GetTemplateChild("viewbox") as Viewbox;
            linkList = this.GetTemplateChild("LinkList") as ListBox;
            comboBox = this.GetTemplateChild("comb") as ComboBox;
            btn_min = this.GetTemplateChild("btn_min") as Button;
            btn_min1 = this.GetTemplateChild("btn_min1") as Button;
            if (linkList != null)
            {
                linkList.SelectionChanged += OnLinkListSelectionChanged;
            }
            if (comboBox != null)
            {
                // The combo reflects Links as it is at template time. An empty collection hides it
                // and leaves its SelectionChanged handler unattached.
                if (Links.Count == 0)
                {
                    comboBox.Visibility = Visibility.Hidden;
                }
                else
                {
                    comboBox.Visibility = Visibility.Visible;
                    displayNameList.Clear();
                    foreach (Link link in Links)
                    {
                        displayNameList.Add(link.DisplayName);
                    }
                    comboBox.ItemsSource = displayNameList;
                    comboBox.SelectionChanged += OnComboxSelectionChanged;
                }
            }
            // Re-runs the sync that returned early while linkList was still null.
            UpdateSelection();
            InitWindowsPosition();
        }

        /// <summary>
        /// The inequality guard stops the round trip: setting SelectedSource re-selects the same
        /// item in the list, this handler sees equal sources, and nothing more happens.
        /// </summary>
        private void OnLinkListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedLink = linkList.SelectedItem as Link;
            if (selectedLink != null && selectedLink.Source != this.SelectedSource)
            {
                SetValue(SelectedSourceProperty, selectedLink.Source);
            }
        }

        private void OnComboxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo's items are the display-name strings from displayNameList, so the
            // selection is matched back to a link by name.
            var selectedString = comboBox.SelectedItem.ToString();
            if (selectedString != null)
            {
                foreach (Link link in Links)
                {
                    // If several links share a display name, each one whose Source differs from
                    // the current value is applied in turn, so the last such match ends up
                    // selected.
                    if ((link.DisplayName == selectedString) && link.Source != this.SelectedSource)
                    {
                        SetValue(SelectedSourceProperty, link.Source);
                    }
                }
            }
        }

        /// <summary>
        /// The hook can only be added once the HwndSource exists, which is the case by
        /// OnSourceInitialized.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var s = PresentationSource.FromVisual(this) as HwndSource;
            s.AddHook(WndProc);
        }
        /// <summary>
        /// handled is never set and zero is always returned, so WPF still processes every message
        /// after these reactions.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_DISPLAYCHANGE:
                    {
                        LogHelper.WriteWithDateTime("Enter Enum_WM_DISPLAYCHANGE");
                        // While minimized no sizing is done; a display change in that state is
                        // picked up when the SC_RESTORE path calls UpdateWindow, which resizes
                        // only if the area differs from gLastWorkArea.
                        if (this.WindowState != WindowState.Minimized)
                        {
                            UpdateWindowsPosition();
                        }
                        break;
                    }
                case WM_SETTINGCHANGE:
                    {
                        LogHelper.WriteWithDateTime("Enter Enum_WM_DISPLAYCHANGE");
                        if (this.WindowState != WindowState.Minimized)
                        {
                            // Uses the change-gated UpdateWindow, so a setting change that leaves
                            // the working area within 1 px does nothing.
                            UpdateWindow();                           
                        }
                        break;
                    }
                case WM_SYSCOMMAND:
                        {
                            LogHelper.WriteWithDateTime("Enter Enum_WM_SYSCOMMAND");
                            // The low four bits of a WM_SYSCOMMAND wParam are reserved by the
                            // system, so they are masked off before comparing with SC_RESTORE.
                            if ((wParam.ToInt64() & 0xFFF0) == SC_RESTORE)
                            {
                                this.WindowState = WindowState.Normal;
                                UpdateWindow();
                            }
                            break;
                        }
                case WM_SIZE:
                        {
                            LogHelper.WriteWithDateTime("Enter WndProc :" + msg.ToString("X"));
                            LogHelper.WriteWithDateTime("Enter WndProc :" + wParam.ToString("X"));
                            LogHelper.WriteWithDateTime("Enter WndProc :" + lParam.ToString());
                            // A zero wParam is SIZE_RESTORED, sent for ordinary resizes and
                            // restores; minimize and maximize notifications are skipped.
                            if (wParam == IntPtr.Zero)
                            {
                                UpdateWindows();
                            }
                            break;
                        }
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Unconditional variant run on WM_SIZE: it records the working area first, so a following
        /// UpdateWindow sees no change. In the non-zoom case it scales the sizes by Rate.
        /// </summary>
        internal void UpdateWindows()
        {
            dZoomRate = 0.0;
            GetDisplayDPI(ref Win32Type.dDpi);
            GetCurWorkArea(ref currWorkArea);
            LogHelper.WriteWithMethod("currWorkArea:" + currWorkArea.Width.ToString() + "*" + currWorkArea.Height.ToString());
            gLastWorkArea = currWorkArea;
            if (isZoomView(currWorkArea, Win32Type.dDpi, ref dZoomRate) == true)
            {
                double dLandscapeWidth = RalroVel.TLPWindow.MaxWinWidth * (1 - dZoomRate);
                double dLandscapeHeight = RalroVel.TLPWindow.MaxWinHeight * (1 - dZoomRate);
                double dPortraitWidth = RalroVel.TLPWindow.MinWinWidth * (1 - dZoomRate);
                double dPortraitHeight = RalroVel.TLPWindow.MinWinHeight * (1 - dZoomRate);

                if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                {
                    LogHelper.WriteWithMethod("zoom:" + "Enum_Landscape");
                    this.Width = dLandscapeWidth;
                    this.Height = dPortraitHeight;
                    viewbox.Width = dLandscapeWidth;
                    viewbox.Height = dPortraitHeight;
                }
                else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                {
                    LogHelper.WriteWithMethod("zoom:" + "Enum_Portrait");
                    this.Width = dPortraitWidth;
                    this.Height = dLandscapeHeight;
                    viewbox.Width = dPortraitWidth;
                    viewbox.Height = dLandscapeHeight;
                }
            }
            else
            {
                if (WndOrientationMode == EnumWndOrientationMode.Enum_Landscape)
                {
                    LogHelper.WriteWithMethod("not zoom:" + "Enum_Landscape");
                    this.Width = RalroVel.TLPWindow.MaxWinWidth*Rate;
                    this.Height = RalroVel.TLPWindow.MinWinHeight*Rate;
                    viewbox.Width = RalroVel.TLPWindow.MaxWinWidth * Rate;
                    viewbox.Height = RalroVel.TLPWindow.MinWinHeight * Rate;
                }
                else if (WndOrientationMode == EnumWndOrientationMode.Enum_Portrait)
                {
                    LogHelper.WriteWithMethod(" not zoom:" + "Enum_Portrait");
                    this.Width = RalroVel.TLPWindow.MinWinWidth * Rate;
                    this.Height = RalroVel.TLPWindow.MaxWinHeight * Rate;
                    viewbox.Width = RalroVel.TLPWindow.MinWinWidth * Rate;
                    viewbox.Height = RalroVel.TLPWindow.MaxWinHeight * Rate;
                }
            }
            LogHelper.WriteWithMethod("Width:" + this.Width.ToString());
            LogHelper.WriteWithMethod("Height:" + this.Height.ToString());
            LogHelper.WriteWithMethod(gLastWorkArea.Top.ToString());
            LogHelper.WriteWithMethod(gLastWorkArea.Left.ToString());
            
            LogHelper.WriteWithMethod("viewboxWidth:" + viewbox.Width.ToString());
            LogHelper.WriteWithMethod("viewboxHeight:" + viewbox.Height.ToString());
           
            // Centers on currWorkArea directly; it equals gLastWorkArea here because the area was
            // recorded at the top of the method.
            Top = currWorkArea.Top / Win32Type.dDpi + (currWorkArea.Height / Win32Type.dDpi - Height) / 2;
            Left = currWorkArea.Left / Win32Type.dDpi + (currWorkArea.Width / Win32Type.dDpi - Width) / 2;

            LogHelper.WriteWithMethod("Top:" + Top.ToString());
            LogHelper.WriteWithMethod("Left:" + Left.ToString());
        }
        /// <summary>
        /// Static helper that returns a scale factor between 0 and 1 (1.0 meaning no shrink) for
        /// the process's main window. It uses the class constants instead of MaxWndSize, reads
        /// Win32Type.dDpi from the last GetDisplayDPI call, and leaves the template and orientation
        /// fields untouched.
        /// </summary>
        public static double GetZoomRate()
        {
            //缩小效率
            double zoomRate = 1.0;
            //获取工作区范围

            Rectangle currWorkArea = System.Windows.Forms.Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle).WorkingArea;
            double zoomRate1 = 0.0;
            double zoomRate2 = 0.0;
            bool bZoomView = false;
            double dDPI = Win32Type.dDpi;

            // The first pass tests the landscape size (MaxWinWidth × MinWinHeight) with the same
            // +40 px margin as isZoomView.
            if ((MaxWinWidth * dDPI) > currWorkArea.Width)
            {
                zoomRate1 = ((MaxWinWidth * dDPI) - currWorkArea.Width + 40) / (MaxWinWidth * dDPI);
                bZoomView = true;
            }
            if ((MinWinHeight * dDPI) > currWorkArea.Height)
            {
                zoomRate2 = ((MinWinHeight * dDPI) - currWorkArea.Height + 40) / (MinWinHeight * dDPI);
                bZoomView = true;
            }
            EnumWndOrientationMode WndOrientationMode;
            double zoomRate3 = (zoomRate1 > zoomRate2) ? zoomRate1 : zoomRate2;

            // Same orientation rule as isZoomView, but held in a local that does not touch the
            // instance field.
            if (currWorkArea.Width < currWorkArea.Height + 150)
            {
                WndOrientationMode = bZoomView == true ? EnumWndOrientationMode.Enum_Portrait : EnumWndOrientationMode.Enum_Landscape;
            }
            else
            {
                WndOrientationMode = EnumWndOrientationMode.Enum_Landscape;
            }
            // Portrait recheck against MinWinWidth × MaxWinHeight; a width that fits clears both
            // the width fraction and the zoom flag.
            if ((WndOrientationMode == EnumWndOrientationMode.Enum_Portrait) & (bZoomView==true))
            {
                if ((MinWinWidth * dDPI) > currWorkArea.Width)
                {
                    zoomRate1 = ((MinWinWidth * dDPI) - currWorkArea.Width + 40) / (MinWinWidth * dDPI);
                    bZoomView = true;
                }
                else
                {
                    zoomRate1 = 0.0;
                    bZoomView = false;
                }
                if ((MaxWinHeight * dDPI) > currWorkArea.Height)
                {
                    zoomRate2 = ((MaxWinHeight * dDPI) - currWorkArea.Height + 40) / (MaxWinHeight * dDPI);
                    bZoomView = true;
                }
            }
            zoomRate3 = (zoomRate1 > zoomRate2) ? zoomRate1 : zoomRate2;
            // Example at scale 1.0 with an 800×1000 area: the width fraction is 76/836 ≈ 0.091,
            // the area is portrait, and the portrait recheck finds 648 ≤ 800 and 544 ≤ 1000, so
            // bZoomView ends false and 1.0 is returned.
            zoomRate = 1.0 - zoomRate3;
            if (bZoomView == true)
            {
                return zoomRate;
            }
            return 1.0;
        }
    }
}
