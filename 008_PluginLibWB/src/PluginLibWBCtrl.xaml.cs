/*
 * Hosts a web browser in a separate owned top-level window that floats over this control's screen
 * area, since the browser is not drawn inside the control itself. ZalviniaStart creates that
 * window, owned by the control's parent window, and hooks events; ZalviniaStop unhooks them and
 * closes it. OnParentWindowLocationChanged is the single placement routine, run on resize, owner
 * move, display change, visibility change and ZalviniaRefresh. Source and NavigateToString reach
 * the inner browser only between a successful start and the next stop.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace PluginLibWB
{
    public partial class PluginLibWBCtrl : UserControl
    {
        public Uri Source
        {
            get
            {
                // Source reads null and writes are ignored until ZalviniaStart has succeeded.
                if (m_wbWindow != null && m_started)
                {
                    return (m_wbWindow.m_webbrowser.Source);
                }

                return null;
            }
            set
            {
                if (m_wbWindow != null && m_started)
                {
                    m_wbWindow.m_webbrowser.Source = value;
                }
            }
        }

        /// <summary>
        /// Owned browser window; created in ZalviniaStart, closed and set to null in ZalviniaStop.
        /// </summary>
        private WebBrowserWindow m_wbWindow;
        /// <summary>
        /// Set only as the last step of a successful ZalviniaStart, and cleared by ZalviniaStop.
        /// </summary>
        private Boolean m_started;

        public PluginLibWBCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window is repositioned before it is shown so it appears over the control's current
        /// position; Hidden keeps it created for a later show.
        /// </summary>
        private void UserControl_IsVisibleChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (m_wbWindow != null && m_wbWindow.IsEnabled)
                {
                    Boolean bNewValue = (Boolean)e.NewValue;

                    if (bNewValue)
                    {
                        OnParentWindowLocationChanged();
                    }

                    m_wbWindow.Visibility = bNewValue ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// If the browser window becomes visible while the control is not, it is hidden again;
        /// BeginInvoke runs the hide after this visibility change has finished rather than inside
        /// the handler.
        /// </summary>
        private void BrowserWindow_IsVisibleChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!this.IsVisible && (Boolean)e.NewValue)
                {
                    this.Dispatcher.BeginInvoke(new Action(DoHideBrowserWindow));
                }
            }
            catch (Exception)
            {
            }
        }

        private void DoHideBrowserWindow()
        {
            if (m_wbWindow != null)
                m_wbWindow.Visibility = Visibility.Hidden;
        }

        private void UserControl_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            OnParentWindowLocationChanged();
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            OnParentWindowLocationChanged();
        }

        private void OnParentWindowLocationChangedHandler(object sender, EventArgs e)
        {
            OnParentWindowLocationChanged();
        }

        /// <summary>
        /// Places the browser window over the control's on-screen rectangle, clipped to the owner
        /// window; returns silently if there is no window, it is disabled, or the control is not
        /// attached to a presentation source.
        /// </summary>
        private void OnParentWindowLocationChanged()
        {
            try
            {
                // After ZalviniaStop sets IsEnabled to false, later size, move or display events do
                // nothing.
                if (m_wbWindow == null || (m_wbWindow.IsEnabled == false))
                {
                    return;
                }

                PresentationSource source = PresentationSource.FromVisual(this);

                if (source == null)
                {
                    return;
                }

                var compositionTarget = source.CompositionTarget;
                if (compositionTarget == null)
                {
                    return;
                }

                // PointToScreen yields device pixels while Window.Left/Top use device-independent
                // units; at 150% scaling a screen point (300,150) becomes (200,100).
                Point controlTLC = compositionTarget.TransformFromDevice.Transform(this.PointToScreen(new Point(0, 0)));
                Point controlBRC = compositionTarget.TransformFromDevice.Transform(this.PointToScreen(new Point(this.ActualWidth, this.ActualHeight)));

                // Clamp coordinates to the owner window
                double wndLeft = m_wbWindow.Owner.Left;
                double wndTop = m_wbWindow.Owner.Top;
                double wndRight = m_wbWindow.Owner.Left + m_wbWindow.Owner.Width;
                double wndBottom = m_wbWindow.Owner.Top + m_wbWindow.Owner.Height;
                // A corner outside the owner is pulled 8 units inside its edge: owner Left 100 and
                // control left 90 gives a window left of 108.
                double delta = 8;

                if (controlTLC.X < wndLeft)
                    controlTLC.X = (wndLeft + delta);

                if (controlTLC.Y < wndTop)
                    controlTLC.Y = (wndTop + delta);

                if (controlBRC.X > wndRight)
                    controlBRC.X = (wndRight - delta);

                if (controlBRC.Y > wndBottom)
                    controlBRC.Y = (wndBottom - delta);

                double ctrlWidth = controlBRC.X - controlTLC.X;
                double ctrlHeight = controlBRC.Y - controlTLC.Y;

                // Floors of 2 keep the later "- 2" from producing a negative size; a width of 1.5
                // becomes 2, then a window width of 0.
                if (ctrlWidth < 2)
                    ctrlWidth = 2;

                if (ctrlHeight < 2)
                    ctrlHeight = 2;

                m_wbWindow.Top = controlTLC.Y;
                m_wbWindow.Left = controlTLC.X; 
                // The window is kept 2 units smaller than the clipped area in each direction.
                m_wbWindow.Height = (ctrlHeight - 2);
                m_wbWindow.Width = (ctrlWidth - 2);
            }
            catch (Exception)
            {
            }


        }

        private delegate void NavigateDelegate(string s);

        /// <summary>
        /// Queued through the dispatcher, so the content loads asynchronously; calls before start
        /// or after stop are silently dropped.
        /// </summary>
        public void NavigateToString(String htmlcontent)
        {
            if (m_wbWindow != null && m_started)
            {
                NavigateDelegate del = m_wbWindow.m_webbrowser.NavigateToString;
                object[] objs = new object [] {
                        htmlcontent
                    };

                this.Dispatcher.BeginInvoke(del, objs);
            }
        }

        /// <summary>
        /// Returns 0 when started or already started, 1 if this control is not loaded, 2 if it has
        /// no loaded parent window, 3 if the window could not be created, and 4 on any exception,
        /// so a caller can retry after loading.
        /// </summary>
        public uint ZalviniaStart()
        {
            Trace.TraceInformation("----- ZalviniaStart [{0}]", this.Name);
            uint uiRet = 0;

            if (m_started == true)
            {
                Trace.TraceInformation("----- ZalviniaStart [{0}] ALREADY STARTED", this.Name);
                return 0;
            }

            if (!this.IsLoaded)
            {
                return 1;
            }

            try
            {
                Window parentWindow = Window.GetWindow(this);

                if (parentWindow == null || !parentWindow.IsLoaded)
                {
                    return 2;
                }

                // A window left over from an earlier attempt that threw is reused instead of being
                // created again.
                if (m_wbWindow == null)

                {
                    m_wbWindow = new WebBrowserWindow();
                    if (m_wbWindow != null)
                    {
                        m_wbWindow.Owner = parentWindow;
                    }
                }

                if (m_wbWindow == null)
                {
                    return 3;
                }

                // Positioned before Show so it never appears at a default location.
                OnParentWindowLocationChanged();

                if (this.IsVisible)
                {
                    m_wbWindow.Show();
                }

                // These handlers are removed in ZalviniaStop; SystemEvents holds a static reference, so
                // skipping ZalviniaStop keeps this control alive.
                parentWindow.LocationChanged += new EventHandler(this.OnParentWindowLocationChangedHandler);
                m_wbWindow.IsVisibleChanged += BrowserWindow_IsVisibleChanged_1;
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

                // Set last, so if any earlier step throws, Source and NavigateToString stay inert.
                m_started = true;

                uiRet = 0;
            }
            catch (Exception)
            {
                uiRet = 4;
            }

            return uiRet;
        }

        /// <summary>
        /// Returns 0 also when nothing was started. Handlers are removed first, so that no
        /// placement runs on a window that is closing.
        /// </summary>
        public uint ZalviniaStop()
        {
            Trace.TraceInformation("----- ZalviniaStop [{0}]", this.Name);
            uint uiRet = 0;

            try
            {
                if (m_wbWindow == null)
                {
                    return 0;
                }

                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
                m_wbWindow.IsVisibleChanged -= BrowserWindow_IsVisibleChanged_1;

                if (m_wbWindow.Owner != null)
                {
                    m_wbWindow.Owner.LocationChanged -= new System.EventHandler(this.OnParentWindowLocationChangedHandler);
                    // Makes the visibility and placement handlers no-ops for any events still
                    // delivered.
                    m_wbWindow.IsEnabled = false;
                    m_wbWindow.Owner = null;
                }

                m_wbWindow.m_webbrowser.Visibility = Visibility.Hidden;
                // Without this flag the window's OnClosing cancels the Close call below.
                m_wbWindow.m_bAllowClose = true;
                m_wbWindow.Close();
                m_wbWindow = null;

                m_started = false;

            }
            catch (Exception)
            {
                uiRet = 4;
            }

            return uiRet;

        }

        public void ZalviniaRefresh()
        {
            try
            {
                Action act = new Action(OnParentWindowLocationChanged);
                // Background priority lets pending layout finish before placement, so the window
                // follows the control's updated size; the call returns before placement runs.
                this.Dispatcher.BeginInvoke(act, System.Windows.Threading.DispatcherPriority.Background, null);
            }
            catch (Exception)
            {
            }
        }
    }
}
