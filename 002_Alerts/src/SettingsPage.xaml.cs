/*
 * Shows the plugin's alerts as a list of checkboxes, where a checked row marks that alert as
 * deleted. UpdateUI rebuilds the list from the plugin's alert collection. A checkbox change,
 * whether from a click, the Space key or a row click, goes to the plugin through DeleteAlert. The
 * plugin's AlertsChanged event flows back into AlertsChangedHandler, which either re-checks a
 * single row or rebuilds the whole list. Init must run before any events arrive, because it
 * subscribes the handler. Stop empties the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using System.Collections.ObjectModel;

using PluginLib;
using QuataTec;

namespace Alerts
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : PluginPage
    {
        // ===========================================================================
        // Private Member Data ::
        // ===========================================================================
        private static TraceSource tsTracer = new TraceSource("Alerts.SettingsPage");
        /// <summary>
        /// Set only by the constructor that takes the parent plugin. Init, UpdateUI and every event
        /// handler dereference it.
        /// </summary>
        AlertsPlugin m_piAlerts = null;

        // ===========================================================================
        // Construction/Initialization ::
        // ===========================================================================
        public SettingsPage()
        {
            // Logged at error level because this path leaves m_piAlerts null.
            tsTracer.TraceEvent(TraceEventType.Error, 0, "[SettingsPage] Empty class constructor should not be used!");
            InitializeComponent();
        }
        public SettingsPage(Plugin piParent)
            : base(piParent)
        {
            // The cast throws InvalidCastException if the parent is not an AlertsPlugin.
            m_piAlerts = (AlertsPlugin)piParent;
            m_sCaption = Properties.Resources.SettingsPageCaption;
            m_sPageName = "alerts.settings";

            InitializeComponent();
        }
        public override uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==>");

            // The base result is returned unchanged, and the subscriptions below are made even
            // when it is not success.
            uint uRC = base.Init(picContainerApp);
            SetNotificationLevelButtons();

            // Focus restoration is queued at Background priority so it runs after layout has
            // generated the item containers; run earlier, ContainerFromIndex in SetListboxFocus
            // can return null. The handler fires both when the page is shown and when it is
            // hidden.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler((c, e) =>
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(SetListboxFocus)));

            // This subscription lets the page follow alert changes made elsewhere; Stop does not
            // remove it.
            m_piAlerts.AlertsChanged += new AlertsChangedEventHandler(AlertsChangedHandler);
            
            tsTracer.TraceInformation("[Init] <== nRC [{0}]", uRC);
            return uRC;
        }
        public override uint Stop(ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");
            uint uRC = (uint)ReturnCode.RC_SUCCESS;
            
            // Stop only clears the list, and the next UpdateUI fills it again.
            ResetUI();
            
            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", uRC);
            return uRC;
        }
        public override uint Save()
        {
            tsTracer.TraceInformation("[Save] ==>");
            // Nothing is stored here, because every checkbox change already reaches the plugin at
            // once through DeleteAlert in Alerts_ItemCheck.
            uint uRC = (uint)ReturnCode.RC_SUCCESS;
            
            tsTracer.TraceInformation("[Save] <== nRC [{0}]", uRC);
            return uRC;
        }
        // ===========================================================================
        // Implementation ::
        // ===========================================================================
        private void ResetUI()
        {
            tsTracer.TraceInformation("[ResetUI] ==>");

            // Remove all elements
            m_clbAlerts.ItemsSource = null;
            // ItemsSource has to be null before Items.Clear, since WPF throws
            // InvalidOperationException when Items is changed while an ItemsSource is bound.
            m_clbAlerts.Items.Clear();
            
            tsTracer.TraceInformation("[ResetUI] <==");
        }
        private void SetNotificationLevelButtons()
        {
            // Only logs the current level; no control state is changed.
            tsTracer.TraceInformation("[SetNotificationLevelButtons] ==> NotificationLevelType [{0}]", m_piAlerts.NotificationLevel);

            tsTracer.TraceInformation("[SetNotificationLevelButtons] <==");
        }
        public void UpdateUI(Dictionary<string, Alert>.ValueCollection vcAlerts)
        {
            tsTracer.TraceInformation("[UpdateUI] ==>");

            ResetUI();

            // Get observable filtered alerts with current list
            ObservableCollection<Alert> ocsAlerts = new ObservableCollection<Alert>(vcAlerts.Where(c => !c.Marketing && c.DependenciesMet));
            m_clbAlerts.ItemsSource = null;
            m_clbAlerts.Items.Clear();
            m_clbAlerts.ItemsSource = ocsAlerts;

            tsTracer.TraceInformation("[UpdateUI] <==");
        }
        private void SetAlertCheckState(int nIndex, bool bChecked)
        {
            tsTracer.TraceInformation("[SetAlertCheckState] ==> nIndex [{0}] bChecked [{1}]", nIndex, bChecked);
            try
            {
                // Get Alert at index, update Checked state & refresh UI
                int iCount = m_clbAlerts.Items.Count;
                // Rejects indexes outside the list; with 5 items only 0 to 4 pass.
                if (iCount == 0 || nIndex >= iCount || nIndex < 0) return;

                ((AlertPersistentMembers)(Alert)m_clbAlerts.Items[nIndex]).Deleted = bChecked;

                // The same collection is detached and attached again so the rows are regenerated
                // and show the new Deleted value.
                var ocsAlerts = (ObservableCollection<QuataTec.Alert>)m_clbAlerts.ItemsSource;
                m_clbAlerts.ItemsSource = null;
                m_clbAlerts.Items.Clear();
                m_clbAlerts.ItemsSource = ocsAlerts;                
            }
            catch (Exception ex)
            {
                // Any exception, such as ItemsSource not being an ObservableCollection of Alert,
                // is logged and not rethrown.
                tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", ex);
            }
            tsTracer.TraceInformation("[SetAlertCheckState] <==");
        }
        private void CheckAlert(Alert alt, bool bCheck)
        {
            tsTracer.TraceInformation("[CheckAlert] ==> alt [{0}] bCheck [{1}]", alt, bCheck);

            // A result of -1 means the alert is not in the list, for example because UpdateUI
            // filtered it out, and then nothing changes.
            int iIndex = m_clbAlerts.Items.IndexOf(alt);
            if (iIndex > -1) SetAlertCheckState(iIndex, bCheck);

            tsTracer.TraceInformation("[CheckAlert] <==");
        }
        public void SetListboxFocus()
        {
            try
            {
                var liBox = m_clbAlerts;
                int iIndex = liBox.SelectedIndex;
                object obj = liBox.SelectedItem;

                // With no selection there is nothing to scroll to or focus.
                if ((iIndex < 0) || (obj == null)) return;

                liBox.ScrollIntoView(obj);
                liBox.Focus();

                // The container can be null if it has not been generated yet, for example for a
                // virtualized row.
                ListBoxItem item = (ListBoxItem)liBox.ItemContainerGenerator.ContainerFromIndex(iIndex);
                if (item != null)
                {
                    Keyboard.Focus(item); // sets focus for subsequent Key presses
                }
            }
            catch { } 
        }
        private void AlertsChangedHandler(object oSender, AlertsChangedEventArgs args)
        {
            tsTracer.TraceInformation("[AlertsChangedHandler] ==>");

            // DeleteAlert is called with this page as sender, so this check skips changes the page
            // raised itself, which its checkboxes already show.
            if (oSender != this)
            {
                switch (args.Change)
                {
                    case AlertsChangedEventArgs.ChangeType.N_ALERT_DELETED:
                        {
                            // A deletion made elsewhere shows as a checked row.
                            CheckAlert(args.Alert, true /*bCheck*/);
                            break;
                        }
                    case AlertsChangedEventArgs.ChangeType.N_ALERT_UNDELETED:
                        {
                            CheckAlert(args.Alert, false /*bCheck*/);
                            break;
                        }
                    case AlertsChangedEventArgs.ChangeType.N_SERVER_REFRESH:
                    // Server refreshes and bulk modifications both rebuild the whole list from the
                    // plugin's current alerts.
                    case AlertsChangedEventArgs.ChangeType.N_ALERTS_MODIFIED:
                        {
                            UpdateUI(m_piAlerts.AlertsList);
                            break;
                        }
                    default:
                        {
                            // Any other change type throws out of the handler to the code that
                            // raised AlertsChanged.
                            throw new NotSupportedException("Unrecognized AlertsChangedEventArgs.ChangeType! ");
                        }
                }
            }

            tsTracer.TraceInformation("[AlertsChangedHandler] <==");
        }
        // ===========================================================================
        // Event Handlers ::
        // ===========================================================================
        private void Alerts_ItemCheck(object oSender, RoutedEventArgs e)
        {
            if (oSender == null) return;
            var cb = (CheckBox)oSender;
            // Rows whose DataContext is not yet set are ignored.
            if (cb.DataContext == null) return;

            tsTracer.TraceInformation("[Alerts_ItemCheck] ==> oSender [{0}] index [{1}] new state [{2}]", oSender, cb.DataContext, cb.IsChecked);

            // An indeterminate (null) state is ignored, so only true or false reaches DeleteAlert.
            if (cb.IsChecked.HasValue)
            {
                Alert alt = cb.DataContext as Alert;
                if (alt != null)
                {
                    // The new check state is passed as the deleted flag, with this page as sender.
                    m_piAlerts.DeleteAlert(this, alt, cb.IsChecked.Value);

                    int index = m_clbAlerts.Items.IndexOf(alt);
                    // Moves the selection to the toggled row so that SetListboxFocus later
                    // restores focus to it.
                    if (index != -1 && index != m_clbAlerts.SelectedIndex)
                        m_clbAlerts.SelectedIndex = index;
                }
            }

            tsTracer.TraceInformation("[Alerts_ItemCheck] <==");
        }
        private void NotificationLevelCheckedChanged(object sender, EventArgs e)
        {
            tsTracer.TraceInformation("[NotificationLevelCheckedChanged] ==>");

            m_piAlerts.OnNotificationLevelChanged(this);

            tsTracer.TraceInformation("[NotificationLevelCheckedChanged] <== NotificationLevelType [{0}]", m_piAlerts.NotificationLevel);
        }
        private void Home_LinkClicked(object sender, RoutedEventArgs e)
        {
            tsTracer.TraceInformation("[Home_LinkClicked] ==>");

            // Navigates to the plugin's page named "alerts.home".
            m_picContainerApp.SwitchPlugin(m_piAlerts, "alerts.home");

            tsTracer.TraceInformation("[Home_LinkClicked] <==");
        }
        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only the first Space press toggles; auto-repeat events are skipped, so holding
                // the key does not flip the box again and again.
                if (!e.IsRepeat && (Key.Space == e.Key))
                {
                    ListBoxItem lbi = e.OriginalSource as ListBoxItem;
                    if (lbi == null) return;

                    CheckBox chk = GetCheckbox(lbi) as CheckBox;
                    if (chk == null) return;

                    // Setting IsChecked from code raises the checkbox's checked and unchecked
                    // events, the same as a mouse click.
                    chk.IsChecked = !(chk.IsChecked.Value);
                    // Marking the event handled keeps the ListBox from also processing the Space
                    // key.
                    e.Handled = true;
                }
            }
            catch { } 
        }
        private DependencyObject GetCheckbox(DependencyObject parent)
        {
            // Depth-first search of the visual tree for the first CheckBox named "RowCheckBox". It
            // returns null when none is found or the subtree has no children.
            int iCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < iCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child == null) continue;

                CheckBox chk = child as CheckBox;
                if ((chk != null) && ("RowCheckBox" == chk.Name))
                {
                    return child; 
                }
                else
                {
                    // Descends into children that are not the wanted checkbox and stops at the
                    // first match.
                    DependencyObject found = GetCheckbox(child);
                    if (found != null) return found;
                }
            }

            return null;
        }
        private void RowStack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var sp = sender as StackPanel;
                if (sp == null) return;

                CheckBox chk = GetCheckbox(sp) as CheckBox;
                if (chk == null) return;

                // An indeterminate checkbox makes .Value throw, and the empty catch then leaves it
                // unchanged.
                chk.IsChecked = !(chk.IsChecked.Value);
            }
            catch { } 
        }
    } //EOC

    /// <summary>
    /// Turns a bool into the strings "Visible" or "Collapsed", which a binding converts to
    /// Visibility. A non-bool value throws InvalidCastException, and ConvertBack always throws, so
    /// only one-way bindings can use it.
    /// </summary>
    internal class VisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
                return "Visible";
            else
                return "Collapsed";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }// EOC
}
