using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using PluginLib;
using QuataTec;
using System.Collections.ObjectModel;
using libGalbeNexInfo.Helper;

namespace Alerts
{
    /// <summary>
    /// This is the main display of the alerts plugin and contains the controls
    /// used to display the list of alerts to the user.
    /// </summary>
    public partial class HomePage : PluginPage
    {
        #region Variables

        private static TraceSource tsTracer = new System.Diagnostics.TraceSource("Alerts.HomePage");
        private const int N_LBOX_VERT_MARGIN = 2;

        // check for update 
        private static int WM_CHECKUPDATE_CLICK = Win32Type.RegisterWindowMessage("CHECKUPDATE_CLICK");

        // use for icon hint
        public static int m_nAvailableAlertNum = 0;
        public static int m_nReadAlertNum = 0;

        private AlertsPlugin m_piAlerts = null;
        private System.Windows.Visibility m_wbLastVisibilityState = System.Windows.Visibility.Hidden; // last state we set the Visibility of the web browser control to

        private WebBrowser altcurrentBsControl;
        private RichTextBox altcurrentRtControl;
        private int currentSelectedIndex;
        private MarkupConverter.IMarkupConverter markupConverter;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the HomePage class.
        /// </summary>
        public HomePage()
        {
            tsTracer.TraceEvent(TraceEventType.Error, 0, "[HomePage] Empty class constructor should not be used!");

            InitializeComponent();

            m_wbLastVisibilityState = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Initializes a new instance of the HomePage class.
        /// </summary>
        /// <param name="piParent">parent that this page belongs to</param>
        public HomePage(Plugin piParent)
            : base(piParent)
        {
            tsTracer.TraceInformation("[HomePage] ==>");

            m_piAlerts = (AlertsPlugin)piParent;

            m_sCaption = Properties.Resources.HomePageCaption;
            m_sPageName = "alerts.home";

            InitializeComponent();

            #region Combobox init

            altDisplayItems.Items.Clear();
            altDisplayItems.Items.Add(Properties.Resources.AvailableAlerts);
            altDisplayItems.Items.Add(Properties.Resources.AllAalerts);
            currentSelectedIndex = 0;
            this.altDisplayItems.SelectedIndex = this.currentSelectedIndex;
            #endregion

            #region View data init

            tsTracer.TraceInformation("Listbox ItemHeight not set. See styles instead.");
            #endregion
            markupConverter = new MarkupConverter.MarkupConverter();

            tsTracer.TraceInformation("[HomePage] <==");
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Initialize PluginPage. This overridden method ensures that Plugin.Init() is called. Since the
        /// applicaiton can call multiple times right after instantiating of this page but before
        /// switching to another page, this Init() can be called multiple times. Hence, this
        /// function needs to check the state of this page, in addition.
        /// </summary>
        /// <param name="piContainerApp">a pointer to the container/parent</param>
        /// <returns>0 = success, nonzero = failure</returns>
        public override uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==>");

            uint nRC = base.Init(picContainerApp);
            ResetUI();

            IsVisibleChanged -= HomePage_IsVisibleChanged;
            IsVisibleChanged += HomePage_IsVisibleChanged;

            m_piAlerts.AlertsChanged -= new AlertsChangedEventHandler(AlertsChangedHandler);
            m_piAlerts.AlertsChanged += new AlertsChangedEventHandler(AlertsChangedHandler);
            m_piAlerts.NotificationLevelChanged -= new NotificationLevelChangedEventHandler(NotificationLevelChangedHandler);
            m_piAlerts.NotificationLevelChanged += new NotificationLevelChangedEventHandler(NotificationLevelChangedHandler);

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }

        private void HomePage_IsVisibleChanged(object c, DependencyPropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(SetListboxFocus), System.Windows.Threading.DispatcherPriority.Background, null);
        }

        /// <summary>
        /// Refresh the current page; do not call Plugin.Refresh().
        /// </summary>
        /// <param name="bRefresh">Indicates the state to Refresh the Page to.</param>
        public override void Refresh(ActionCode bRefresh)
        {
            switch (bRefresh)
            {
                case ActionCode.AC_REFRESH:
                    break;
                case ActionCode.AC_RESTORE:
                    break;
                case ActionCode.AC_MINIMIZE:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stop the page. This gets called when it's guaranteed that the current page is disappearing, such as
        /// a page switching to another page or when the app is exiting.
        /// </summary>
        /// <param name="bSuspend">indicates if the plugin should release resources as much as possible</param>
        /// <returns>0 = success, nonzero = failure</returns>
        public override uint Stop(ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");

            uint nRC = 0;

            ResetUI();

            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Save any settings
        /// </summary>
        /// <returns>0 = success, nonzero = failure</returns>
        public override uint Save()
        {
            tsTracer.TraceInformation("[Save] ==>");

            uint nRC = 0;

            tsTracer.TraceInformation("[Save] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Perform anything needed after switching to a page, such as firing off timers, performing any
        /// notifications, tracking page hits, etc.
        /// </summary>
        /// <returns>0 = success, nonzero = failure</returns>
        public override uint Start()
        {
            return base.Start();
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Clear the display list to a known state.
        /// </summary>
        private void ResetUI()
        {
            tsTracer.TraceInformation("[ResetUI] ==>");

            m_lbAlerts.Visibility = System.Windows.Visibility.Hidden;
            m_EmptyList.Visibility = System.Windows.Visibility.Visible;
            m_lbAlerts.ItemsSource = null;

            m_lbAlerts.Items.Clear();
            m_lbAlerts.IsEnabled = false;

            tsTracer.TraceInformation("[ResetUI] <==");
        }

        /// <summary>
        /// Update the UI with the list of Alerts from the container class.
        /// </summary>
        public void UpdateUI(Dictionary<string, QuataTec.Alert>.ValueCollection vcAlerts)
        {
            tsTracer.TraceInformation("[UpdateUI] ==>");

            ResetUI();

            bool bDisplayAlerts = false;

            ObservableCollection<QuataTec.Alert> allAlerts = null;

            if(this.currentSelectedIndex == 1)
            {
                allAlerts = new ObservableCollection<QuataTec.Alert>(vcAlerts.Where(c => !c.Marketing && c.DependenciesMet));
            }
            else
            {
                allAlerts = new ObservableCollection<QuataTec.Alert>(vcAlerts.Where(c => !c.Marketing && c.DependenciesMet && !c.Deleted));
            }

            m_nAvailableAlertNum = allAlerts.Count - m_nReadAlertNum;

            bDisplayAlerts = ((null != allAlerts) && (allAlerts.Count > 0));

            if (bDisplayAlerts)
            {
                if (m_piAlerts != null)
                {
                    foreach (QuataTec.Alert alert in allAlerts)
                    {
                        m_piAlerts.TrackNewAlerts(alert);
                    }
                }

                // remove all items
                m_lbAlerts.ItemsSource = null;
                m_lbAlerts.Items.Clear();

                // add all items
                m_lbAlerts.ItemsSource = allAlerts;

                m_lbAlerts.IsEnabled = true;
            }

            // see if we need to display any alerts at all
            if (bDisplayAlerts)
            {
                m_lbAlerts.Visibility = System.Windows.Visibility.Visible;
                m_EmptyList.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                m_lbAlerts.Visibility = System.Windows.Visibility.Hidden;
                m_EmptyList.Visibility = System.Windows.Visibility.Visible;
            }

            tsTracer.TraceInformation("[UpdateUI] <==");
        }

        private void UpdateUIPreserveSelection(Dictionary<string, QuataTec.Alert>.ValueCollection vcAlerts)
        {
            tsTracer.TraceInformation("[UpdateUIPreserveSelection] ==>");

            QuataTec.Alert candidate = GetSelectedAlert();

            this.UpdateUI(vcAlerts);

            if (null != candidate)
            {
                this.SelectAlert(candidate);
            }

            tsTracer.TraceInformation("[UpdateUIPreserveSelection] <==");
        }

        /// <summary>
        /// Add an alert to the UI and add it to the listbox.
        /// </summary>
        /// <param name="alt">alert to add to the listbox</param>
        private void AddAlert(QuataTec.Alert alt)
        {
            tsTracer.TraceInformation("[AddAlert] ==> alt [{0}]", alt);

            // setup the UI accordingly..
            UpdateUI(m_piAlerts.AlertsList);

            // set app selection to it
            this.m_lbAlerts.SelectedItem = alt;
            // set focus to it
            Dispatcher.BeginInvoke(new Action(SetListboxFocus), null);

            tsTracer.TraceInformation("[AddAlert] <==");
        }

        /// <summary>
        /// Remove an alert from the UI and remove it from the listbox.
        /// </summary>
        /// <param name="alt">alert to remove from the listbox</param>
        private void RemoveAlert(QuataTec.Alert alt)
        {
            tsTracer.TraceInformation("[RemoveAlert] ==> alt [{0}]", alt);

            // remove the alert from the UI
            if ((null != this.m_lbAlerts.ItemsSource) && (this.m_lbAlerts.HasItems))
            {
                ((ObservableCollection<QuataTec.Alert>)this.m_lbAlerts.ItemsSource).Remove(alt);
            }

            // if list is empty, disable it
            if (0 == m_lbAlerts.Items.Count)
            {
                ResetUI();
            }

            tsTracer.TraceInformation("[RemoveAlert] <==");
        }

        /// <summary>
        /// Format the HTML package description by prefixing it with the charset and style
        /// headers. An empty description yields an empty HTML page.
        /// </summary>
        /// <param name="htmldesc">HTML description to reformat</param>
        private string FormatPackageDesc(string htmldesc)
        {
            string webText;
            if (string.IsNullOrEmpty(htmldesc))
            {
                webText = "<html><body style=\"background-color:#D2DCF0\"; scroll=\"no\"></body></html>";
            }
            else
            {
                webText = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />" 
                    + "<style type=\"text/css\">body {\r\noverflow-y:auto;\r\nbackground-color:#E1E9F5;\r\nscrollbar-base-color:#E1E9F5;\r\nscrollbar-track-color:#E1E9F5;\r\nscrollbar-face-color:#4A5477;\r\nscrollbar-shadow-color:#E1E9F5;\r\nscrollbar-darkshadow-color:#E1E9F5;\r\nscrollbar-highlight-color:#E1E9F5;\r\nscrollbar-3dlight-color:#E1E9F5;\r\nscrollbar-arrow-color:#4A5477;\r\n}</style>"
                    + htmldesc;
            }

            return webText;
        }

        private string ConvertHtmlToRtf(string htmlText)
        {
            return MarkupConverter.HtmlToRtfConverter.ConvertHtmlToRtf(htmlText);
        }

        /// <summary>
        /// Display the alert details
        /// </summary>
        /// <param name="alt">Alert to display the details for</param>
        private void DisplayAlertDetails(QuataTec.Alert alt)
        {
            LogHelper.WriteWithMethod("Enter DisplayAlertDetails()");
            if (alt != null)
            {
                alt.Viewed = true; // tell the XML the alert was viewed
                LogHelper.WriteWithMethod("alt.Name = " + alt.Name);
            }

            foreach (QuataTec.Alert li in this.m_piAlerts.AlertsList)
            {
                if (li != null)
                {
                    li.lblCriticalAlertMsg = li.Critical ? Properties.Resources.CriticalAlertMsg : "";
                    li.lblFirstPostedLbl = li.Posted.HasValue ? Properties.Resources.FirstPostedLbl + " " + li.Posted.Value.ToShortDateString() : "";
                    li.lblLastUpdatedLbl = li.Updated.HasValue ? Properties.Resources.LastUpdatedLbl + " " + li.Updated.Value.ToShortDateString() : "";
                }
            }

            if (alt != null)
            {
                string rtfText = markupConverter.ConvertHtmlToRtf(FormatPackageDesc(alt.HtmlDesc));                           
                string path = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\webcontent.rtf"; 
                CreateFileAccessRight(path, rtfText);
            }

            LogHelper.WriteWithMethod("Leave DisplayAlertDetails()");
        }

        /// <summary>
        /// Get the active alert count in the listbox
        /// </summary>
        /// <returns>0 = no alerts found in listbox, 1 = one alert, >1 = more than 1 alert</returns>
        internal uint GetActiveAlertCount()
        {
            tsTracer.TraceInformation("[GetActiveAlertCount] ==>");

            uint nActiveAlertCount = (uint)m_lbAlerts.Items.Count;
            if (1 == nActiveAlertCount)
            {
                object oItem = m_lbAlerts.Items[0];

                // Display "Retrieving" field is OK
                if (oItem is string)
                {
                    nActiveAlertCount = 0;
                }
                else if (oItem is QuataTec.Alert)
                {
                    // is the alert a template item?
                    if (((QuataTec.Alert)oItem).DataId == null)
                    {
                        nActiveAlertCount = 0;
                    }
                }
            }

            tsTracer.TraceInformation("[GetActiveAlertCount] <== nActiveAlertCount [{0}]", nActiveAlertCount);
            return nActiveAlertCount;
        }

        /// <summary>
        /// Sets the focus to the first item in the list
        /// </summary>
        private void SelectFirstItem()
        {
            tsTracer.TraceInformation("[SelectFirstItem] ==>");

            // set the list box selected index to the first item in the listbox
            if (this.m_lbAlerts.IsEnabled)
            {
                try
                {
                    m_lbAlerts.SelectedIndex = 0;
                    Dispatcher.BeginInvoke(new Action(SetListboxFocus), null);
                }
                catch (Exception ex)
                {
                    tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SelectFirstItem] " + ex.Message);
                }
            }  // m_lbAlerts.Enabled

            tsTracer.TraceInformation("[SelectFirstItem] <== SelectedIndex [{0}]", m_lbAlerts.SelectedIndex);
        }

        /// <summary>
        /// Get the currently selected alert
        /// </summary>
        /// <returns>Selected alert</returns>
        private QuataTec.Alert GetSelectedAlert()
        {
            tsTracer.TraceInformation("[GetSelectedAlert] ==>");

            QuataTec.Alert alert = null;
            try
            {
                if (this.m_lbAlerts.SelectedIndex < 0)
                {
                    return null;
                }

                alert = (QuataTec.Alert)this.m_lbAlerts.Items[this.m_lbAlerts.SelectedIndex];
                tsTracer.TraceInformation("alert [{0}]", alert.Name);
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex);
            }

            tsTracer.TraceInformation("[GetSelectedAlert] <== alert [{0}]", alert);
            return alert;
        }

        /// <summary>
        /// Show alert details for the selected alert
        /// </summary>
        public void ShowDetailForSelectedAlert()
        {
            LogHelper.WriteWithMethod("Enter ShowDetailForSelectedAlert()");
            QuataTec.Alert alert = null;
            try
            {
                if (this.m_lbAlerts.SelectedIndex < 0)
                {
                    return;
                }

                alert = (QuataTec.Alert)this.m_lbAlerts.Items[this.m_lbAlerts.SelectedIndex];                
                if (alert != null)
                {
                    bool isVisible = alert.IsDetailVisible;
                    alert.IsDetailVisible = !isVisible;
                    if (alert.IsDetailVisible)
                    {
                        QuataTec.Alert tmpAlt = null;
                        for (var i = 0; i < this.m_lbAlerts.Items.Count; i++)
                        {
                            tmpAlt = null;
                            tmpAlt = (QuataTec.Alert)this.m_lbAlerts.Items[i];
                            if (tmpAlt != null && i != this.m_lbAlerts.SelectedIndex)
                            {
                                tmpAlt.IsDetailVisible = false;
                            }
                        }
                    } // end check if detail is visible, hide all other details
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }

            LogHelper.WriteWithMethod("Leave ShowDetailForSelectedAlert()");
        }

        /// <summary>
        /// Select an alert
        /// </summary>
        /// <param name="alt">alert to select</param>
        public void SelectAlert(QuataTec.Alert alt)
        {
            tsTracer.TraceInformation("[SelectAlert] ==> alt [{0}]", alt.Name);

            this.m_lbAlerts.SelectedItem = alt;
            // set focus to it
            Dispatcher.BeginInvoke(new Action(SetListboxFocus), null);

            tsTracer.TraceInformation("[SelectAlert] <==");
        }

        /// <summary>
        /// Set focus to the selected alert in the listbox
        /// </summary>
        public void SetListboxFocus()
        {
            try
            {
                ListBox listbox = this.m_lbAlerts;
                int nSelIndex = listbox.SelectedIndex;
                object objSel = listbox.SelectedItem;
                if (-1 == nSelIndex || null == objSel)
                {
                    return;
                }
                listbox.ScrollIntoView(objSel);
                listbox.Focus();

                ListBoxItem uiElemSel = (ListBoxItem)listbox.ItemContainerGenerator.ContainerFromIndex(nSelIndex);
                if (null != uiElemSel)
                {
                    Keyboard.Focus(uiElemSel);
                }
            }
            catch { }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// This method gets called when an alert is deleted, undeleted, or modified.
        /// If an alert is deleted, it is removed from the UI. If an alert is undeleted
        /// it is added to the UI. If the server's alert list has changed we redraw the
        /// list of alerts. This method assumes that the pluginContainer does not modify
        /// the current active scan when deleting/undeleting the scan.
        /// </summary>
        /// <param name="oSender">Sender of the event</param>
        /// <param name="args">Arguments for the event</param>
        private void AlertsChangedHandler(object oSender, AlertsChangedEventArgs args)
        {
            tsTracer.TraceInformation("[AlertsChangedHandler] ==>");

            if (oSender != this) // no need to refresh for the sender, we already did
            {
                switch (args.Change)
                {
                    case AlertsChangedEventArgs.ChangeType.N_ALERT_DELETED:
                        // if alert actually exists, remove it
                        RemoveAlert(args.Alert);

                        break;
                    case AlertsChangedEventArgs.ChangeType.N_ALERT_UNDELETED:
                        // if alert actually exists, add it
                        AddAlert(args.Alert);

                        break;
                    case AlertsChangedEventArgs.ChangeType.N_SERVER_REFRESH:
                        UpdateUI(m_piAlerts.AlertsList);
                        break;

                    case AlertsChangedEventArgs.ChangeType.N_ALERTS_MODIFIED:
                        UpdateUIPreserveSelection(m_piAlerts.AlertsList);
                        break;

                    default:
                        throw new NotSupportedException("Unrecognized AlertsChangedEventArgs.ChangeType! ");
                } // end switch
            }
            // count out non-deleted 
            int nCount = 0;
            if (null != this.m_lbAlerts)
            {
                QuataTec.Alert tmpAlt = null;
                for (var i = 0; i < this.m_lbAlerts.Items.Count; i++)
                {
                    tmpAlt = null;
                    tmpAlt = (QuataTec.Alert)this.m_lbAlerts.Items[i];
                    if(tmpAlt != null && !tmpAlt.Deleted)
                    {
                        nCount++;
                    }
                }
                AlertsPlugin.AlertUpdateNums = nCount;
            }
            
            tsTracer.TraceInformation("[AlertsChangedHandler] <==");
        }

        /// <summary>
        /// Handles the notification level changed event
        /// </summary>
        /// <param name="oSender">Sender of the event</param>
        private void NotificationLevelChangedHandler(object oSender)
        {
        }

        /// <summary>
        /// Details control is navigating. If we are about to navigate to a non-blank page
        /// (containing the alert details HTML), we want to cancel the navigation and open
        /// the URL in the default browser instead.
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="args">object containing arguments for this event</param>
        private void Details_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs args)
        {
            tsTracer.TraceInformation("[Details_Navigating] ==>");

            if (null == args || null == args.Uri)
            {
                return;
            }
            String url = args.Uri.ToString();
            tsTracer.TraceInformation("URL [{0}]", url);

            if (url != "about:blank")
            {
                args.Cancel = true;

                // Instead of navigating that page, send the URL to ShellExecute. This will open the
                // URL in the client's default browser. If something goes wrong display an error
                // message to the user.
                if (!IsWebUri(args.Uri))
                {
                    tsTracer.TraceEvent(TraceEventType.Warning, 0, "[Details_Navigating] Unsupported URL scheme, not opened.");
                    tsTracer.TraceInformation("[Details_Navigating] <==");
                    return;
                }
                try
                {
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo = new System.Diagnostics.ProcessStartInfo();
                    proc.StartInfo.UseShellExecute = true;
                    proc.StartInfo.FileName = url;
                    proc.Start();
                    proc.Dispose();
                }
                catch (Exception ex)
                {
                    PluginLib.MessageBox.Show(
                        ex.Message,
                        Properties.Resources.PluginCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        null,
                        true);
                }
            }

            tsTracer.TraceInformation("[Details_Navigating] <==");
        }

        /// <summary>
        /// If user selects to go to the settings page via the settings link, this method will
        /// handle it and switch to the correct plugin/settings page.
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">args for the event type</param>
        private void Settings_LinkClicked(object sender, RoutedEventArgs e)
        {
            tsTracer.TraceInformation("[Settings_LinkClicked] ==>");

            // switch to the settings page
            m_picContainerApp.SwitchPlugin(m_piAlerts, "alerts.settings");

            tsTracer.TraceInformation("[Settings_LinkClicked] <==");
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            tsTracer.TraceInformation("[Delete_Click] ==> ");

            // delete the item from the container and then select the next one if there is one..
            try
            {
                QuataTec.Alert alt = GetSelectedAlert();

                int nSelected = m_lbAlerts.SelectedIndex;
                tsTracer.TraceInformation("nSelected = [{0}]", nSelected);

                m_piAlerts.DeleteAlert(this, alt, true);

                // remove the alert from the UI
                if ((null != m_lbAlerts.ItemsSource) && (m_lbAlerts.HasItems))
                {
                    ((ObservableCollection<QuataTec.Alert>)m_lbAlerts.ItemsSource).Remove(alt);
                }

                // select the next item in the list, if there is one..
                int nCount = m_lbAlerts.Items.Count;
                if (nCount > 0)
                {
                    m_lbAlerts.SelectedIndex = Math.Min(nSelected, nCount - 1);
                    // set focus to it
                    Dispatcher.BeginInvoke(new Action(SetListboxFocus), null);
                }
                else // reset the page..
                {
                    ResetUI();
                }
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex);
            }

            tsTracer.TraceInformation("[Delete_Click] <== ");
        }

        /// <summary>
        /// Get alert object by the content of the List.
        /// </summary>
        /// <param name="sender">click button</param>
        /// <returns></returns>
        private Alert GetCurrentAlert(object sender)
        {
            Alert  alert=null ;
            try
            {
                string text = ((System.Windows.Controls.ListBoxItem)m_lbAlerts.ContainerFromElement((ToggleButton)sender)).Content.ToString();

                for (var i = 0; i < m_lbAlerts.Items.Count; i++)
                {
                    alert = (Alert)m_lbAlerts.Items[i];
                    if (text.Equals(alert.Name))
                    {
                        return alert;
                    }
                }
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Get alert object by the content of the List.
        /// </summary>
        /// <param name="sender">click button</param>
        /// <returns></returns>
        private Alert GetCurrentAlertExpander(object sender)
        {
            Alert alert = null;
            try
            {
                string text = ((ListBoxItem)m_lbAlerts.ContainerFromElement((Expander)sender)).Content.ToString();

                for (var i = 0; i < m_lbAlerts.Items.Count; i++)
                {
                    alert = (Alert)m_lbAlerts.Items[i];
                    if (text.Equals(alert.Name))
                    {
                        return alert;
                    }
                }
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex.Message);
            }

            return null;
        }

        private void CheckForUpdate_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter btnUpdate_Click()");
            try
            {
                Win32Type.PostMessage(
                    System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle,
                    WM_CHECKUPDATE_CLICK,
                    IntPtr.Zero,
                    IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave btnUpdate_Click()");
        }

        /// <summary>
        /// Marks the alert as read and refreshes the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRejectClick(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter BtnRejectClick()");

            // Just update ui
            QuataTec.Alert alert = GetCurrentAlert(sender);
            alert.IsRejectIconVisible = false;
            alert.IsPlusIconVisible = true;
            m_nReadAlertNum = m_nReadAlertNum + 1;
            // refresh main page with the update count.
            UpdateUI(m_piAlerts.AlertsList);

            LogHelper.WriteWithMethod("Leave BtnRejectClick()");
        }

        /// <summary>
        /// Marks the alert as unread and refreshes the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPlusClick(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter BtnPlusClick()");

            // Just update ui
            QuataTec.Alert alert = GetCurrentAlert(sender);
            alert.IsPlusIconVisible = false;
            alert.IsRejectIconVisible = true;
            m_nReadAlertNum = m_nReadAlertNum - 1;
            // refresh main page with the update count.
            UpdateUI(m_piAlerts.AlertsList);

            LogHelper.WriteWithMethod("Leave BtnPlusClick()");
        }

        public void altDisplayItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = ((ComboBox)e.Source).SelectedIndex;
            if (-1 == index)
            {
                return;
            }
            currentSelectedIndex = index;
            this.UpdateUI(m_piAlerts.AlertsList);
        }

        private void Alerts_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter Alerts_SelectedIndexChanged()");

            MyListBox lb = (MyListBox)sender;

            // there is a prev cleanup when the selected index changes.
            if (lb.SelectedIndex == -1)
            {
                return;
            }

            DisplayAlertDetails(GetSelectedAlert());
            ShowDetailForSelectedAlert();
            // clear selector
            lb.SelectedIndex = -1;

            LogHelper.WriteWithMethod("Leave Alerts_SelectedIndexChanged()");
        }


        private Visual EnumVisual(Visual visual)
        {
            try
            {
                Visual innerBorder = (Visual)VisualTreeHelper.GetChild((Visual)VisualTreeHelper.GetChild(visual, 1), 0);
                int count = VisualTreeHelper.GetChildrenCount(innerBorder);
                Visual visualResult = null;
                for (int i = 0; i < count; i++)
                {
                    Visual childVisual = (Visual)VisualTreeHelper.GetChild(innerBorder, i);
                    if (childVisual != null && childVisual.GetType() == typeof(ScrollViewer))
                    {
                        visualResult = (Visual)(childVisual as ScrollViewer).Content;
                        break;
                    } // end if ScollViewer
                } // end for
                return visualResult;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
                return null;
            }
        }

        private void WebBrowserGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void link_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if (!IsWebUri(e.Uri))
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[link_RequestNavigate] Unsupported URL scheme, not opened.");
                return;
            }
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        private static bool IsWebUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Handles that the Alert Expander expanded: writes the alert details as rich
        /// text and loads them into the rich text box of the expander.
        /// </summary>
        /// <param name="sender">Firered the event</param>
        /// <param name="e">Arguments for the event</param>
        void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            Alert alt = GetCurrentAlertExpander(sender); // Current Alert
            DisplayAlertDetails(alt);
            Expander expander = sender as System.Windows.Controls.Expander; // expander
            
            Visual content = EnumVisual(expander.Content as Visual); // Content of expander
            if (content is RichTextBox)
            {
                altcurrentRtControl = content as RichTextBox;
                // Add a link event handler to records webcontent.rtf
                altcurrentRtControl.AddHandler(Hyperlink.RequestNavigateEvent,
                    new RequestNavigateEventHandler(link_RequestNavigate));
                string path = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\webcontent.rtf";
                TextRange tr = new TextRange(altcurrentRtControl.Document.ContentStart, altcurrentRtControl.Document.ContentEnd);
                try
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open, @System.IO.FileAccess.Read,FileShare.ReadWrite))
                    {
                        tr.Load(fs, System.Windows.DataFormats.Rtf);
                        tr.ApplyPropertyValue(TextElement.FontSizeProperty, 14d);
                        altcurrentRtControl.Document.LineHeight = 21;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }

                try
                {
                    // Rich text converted from the HTML string will be deleted,
                    //  if the target file already exists.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch
                {
                    LogHelper.Write("Delete webcontent.rtf file Failed");
                }
            }

        }

        /// <summary>
        /// Event handler for a mouse press on an alert item.
        /// </summary>
        /// <param name="sender">Firered the event</param>
        /// <param name="e">Arguments for the event</param>
        void startPage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Expander expander = (Expander)VisualTreeHelper.GetChild(sender as Visual, 2); // expander
            Visual content = EnumVisual(expander.Content as Visual); // Content of expander
        }

        /// <summary>
        /// Handles the ignore toggle of an alert: marks the alert as deleted or
        /// undeleted and updates the list.
        /// </summary>
        /// <param name="sender">Firered the event</param>
        /// <param name="e">Arguments for the event</param>
        void Ignore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                QuataTec.Alert alert = GetCurrentAlert(sender);
                ToggleButton toggleBtn = (ToggleButton)sender;
                m_piAlerts.DeleteAlert(this, alert, toggleBtn.IsChecked.Value);

                // remove the alert from the UI and container
                if (0 == this.currentSelectedIndex)
                {
                    if ((null != this.m_lbAlerts.ItemsSource) && (this.m_lbAlerts.HasItems))
                    {
                        ((ObservableCollection<QuataTec.Alert>)this.m_lbAlerts.ItemsSource).Remove(alert);
                    }
                }

                // update the count of alerts
                m_nAvailableAlertNum = m_lbAlerts.Items.Count - m_nReadAlertNum;

                // If all alerts have been deleted, display empty list.
                if (m_lbAlerts.Items.Count > 0)
                {
                    m_lbAlerts.Visibility = System.Windows.Visibility.Visible;
                    m_EmptyList.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    m_lbAlerts.Visibility = System.Windows.Visibility.Hidden;
                    m_EmptyList.Visibility = System.Windows.Visibility.Visible;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }


        }

        /// <summary>
        /// Create a file with owner fullcontrol and everyone fullcontrol
        /// </summary>
        /// <param name="sFilePath">file path</param>
        /// <param name="sFileContent">file content</param>
        public void CreateFileAccessRight(string sFilePath, string sFileContent)
        {
            try
            {
                //Add the user access right
                System.Security.AccessControl.FileSystemAccessRule userAccessRule = new System.Security.AccessControl.FileSystemAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                //Add the everyone access right
                System.Security.AccessControl.FileSystemAccessRule everyoneAccessRule = new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);

                System.Security.AccessControl.FileSecurity accessControl = new System.Security.AccessControl.FileSecurity();

                //Set the access right to the new instance
                accessControl.AddAccessRule(userAccessRule);
                accessControl.AddAccessRule(everyoneAccessRule);

                //Create a new file to save content and open it
                System.IO.FileStream fileStream = new System.IO.FileStream(sFilePath, System.IO.FileMode.Create, System.Security.AccessControl.FileSystemRights.Write, System.IO.FileShare.None, 8, System.IO.FileOptions.None, accessControl);
                byte[] info = System.Text.Encoding.UTF8.GetBytes(sFileContent);
                //Write the string to the file
                fileStream.Write(info, 0, info.Length);
                //Close the file
                fileStream.Close();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
        #endregion

    }
}
