/*
 * Settings page: the software updates that apply to this system, each with its Ignore check box,
 * so that ignored updates can be made available again (and others ignored).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using PluginLib;
using QuataTec;

namespace SwUpdates
{
    public partial class SettingsPage : PluginPage
    {
        private static TraceSource tsTracer = new TraceSource("SwUpdates.SettingsPage");
        private SwUpdatesPlugin m_piSwUpdates = null;

        public SettingsPage()
        {
            tsTracer.TraceEvent(TraceEventType.Error, 0, "[SettingsPage] Empty class constructor should not be used!");
            InitializeComponent();
        }

        public SettingsPage(Plugin piParent)
            : base(piParent)
        {
            m_piSwUpdates = (SwUpdatesPlugin)piParent;
            m_sCaption = Properties.Resources.SettingsPageCaption;
            m_sPageName = "SwUpdates.settings";

            InitializeComponent();

            m_lblSwUpdateList.Text = Properties.Resources.IDS_MAKE_AVAILABLE;
            m_lblHint.Text = Properties.Resources.IDS_AUTO_REMIND;
        }

        public override uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==>");

            uint nRC = base.Init(picContainerApp);
            m_piSwUpdates.SwUpdatesChanged += SwUpdatesChangedHandler;

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }

        public override uint Stop(ActionCode bSuspend)
        {
            m_clbSwUpdates.ItemsSource = null;
            return 0;
        }

        /// <summary>
        /// Lists the updates whose dependencies are met, ignored or not.
        /// </summary>
        public void UpdateUI(Dictionary<string, SwUpdate>.ValueCollection vcSwUpdates)
        {
            tsTracer.TraceInformation("[UpdateUI] ==>");

            m_clbSwUpdates.ItemsSource = new ObservableCollection<SwUpdate>(vcSwUpdates.Where(c => c.DependenciesMet));

            tsTracer.TraceInformation("[UpdateUI] <==");
        }

        private void SwUpdatesChangedHandler(object oSender, SwUpdatesChangedEventArgs args)
        {
            tsTracer.TraceInformation("[SwUpdatesChangedHandler] ==> Change [{0}]", args.Change);

            // A change made on this page is already shown by its check box.
            if (oSender != this)
            {
                UpdateUI(m_piSwUpdates.SwUpdatesList);
            }

            tsTracer.TraceInformation("[SwUpdatesChangedHandler] <==");
        }

        private void SwUpdates_ItemCheck(object oSender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)oSender;
            SwUpdate swu = cb.DataContext as SwUpdate;
            tsTracer.TraceInformation("[SwUpdates_ItemCheck] ==> swu [{0}] new state [{1}]", swu, cb.IsChecked);

            if (swu != null && cb.IsChecked.HasValue)
            {
                m_piSwUpdates.IgnoreSwUpdate(this, swu, cb.IsChecked.Value);
            }

            tsTracer.TraceInformation("[SwUpdates_ItemCheck] <==");
        }

        private void Home_LinkClicked(object sender, RoutedEventArgs e)
        {
            tsTracer.TraceInformation("[Home_LinkClicked] ==>");

            m_picContainerApp.SwitchPlugin(m_piSwUpdates, "SwUpdates.home");

            tsTracer.TraceInformation("[Home_LinkClicked] <==");
        }
    }
}
