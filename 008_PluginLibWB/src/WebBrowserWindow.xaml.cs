/*
 * Floating browser window whose closing is gated by a flag, and whose embedded browser loads only
 * about:blank itself. Every other navigation is cancelled; absolute http or https addresses are
 * handed to the operating system shell, and other schemes are dropped.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Controls;
using PluginLib;

namespace PluginLibWB
{
    public partial class WebBrowserWindow : Window
    {
        public bool m_bAllowClose;

        internal WebBrowserWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is refused unless m_bAllowClose is set, so the user cannot dismiss the
            // floating browser on its own; only ZalviniaStop sets it before Close.
            if (m_bAllowClose)
            {
                base.OnClosing(e);
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }

        }

        private void Details_Navigating(object sender, NavigatingCancelEventArgs args)
        {
            Trace.TraceInformation("[Details_Navigating] ==>");

            if (args == null || null == args.Uri)
            {
                return;
            }

            string strURL = args.Uri.ToString();

            Trace.TraceInformation("URL [{0}]", strURL);

            // The text must equal about:blank exactly; everything else is cancelled before the
            // scheme check, so even rejected URIs never load in this window.
            if (strURL != "about:blank")
            {
                args.Cancel = true;

                if (!args.Uri.IsAbsoluteUri ||
                    (args.Uri.Scheme != Uri.UriSchemeHttp && args.Uri.Scheme != Uri.UriSchemeHttps))
                {
                    Trace.TraceInformation("[Details_Navigating] <==");
                    return;
                }

                try
                {

                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    // Shell execution opens the address with whatever application is registered
                    // for its scheme.
                    startInfo.UseShellExecute = true;
                    startInfo.FileName = args.Uri.AbsoluteUri;
                    Process.Start(startInfo);

                }
                catch (Exception e)
                {
                    // A failed launch is reported in a message box rather than thrown back into
                    // the browser's navigation event.
                    PluginLib.MessageBox.Show(e.Message, String.Empty, MessageBoxButton.OK, MessageBoxImage.Error, null, true);
                    
                }
            }

            Trace.TraceInformation("[Details_Navigating] <==");
        }

    }
}
