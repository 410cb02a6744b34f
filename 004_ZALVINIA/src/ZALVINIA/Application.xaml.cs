/*
 * Starts the WPF application and gives a static way to merge the shared style dictionaries into
 * the running application. On each activation it also brings the windows of two other processes to
 * the front if those processes are running. LoadResources can run before any App exists, because
 * it creates an Application when none is current. The activation handler uses two user32 imports:
 * FindWindow looks up a top-level window by its title, and SetForegroundWindow brings it to the
 * front.
 */
using System;
using System.Windows;

namespace ZALVINIA
{
    public partial class App : Application
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SetForegroundWindow(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
        public App()
        {
            InitializeComponent();
        }
        public static void LoadResources()
        {
            // Application.Current stays null until an Application is constructed, so creating one
            // here lets the dictionaries be merged even outside the normal startup path.
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application();
            }

            // The dictionaries are merged in this order, and for a key defined in more than one of
            // them WPF uses the one added last. Each call appends all four dictionaries again.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(
                 System.Windows.Application.LoadComponent(new System.Uri("Resource/ResourceDictionary.xaml", UriKind.Relative)) as ResourceDictionary);
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(
                 System.Windows.Application.LoadComponent(new System.Uri("Resource/ResourceScrollBar.xaml", UriKind.Relative)) as ResourceDictionary);
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(
                 System.Windows.Application.LoadComponent(new System.Uri("Resource/ResourceListBoxMenu.xaml", UriKind.Relative)) as ResourceDictionary);
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(
                 System.Windows.Application.LoadComponent(new System.Uri("Resource/ResourceComboBox.xaml", UriKind.Relative)) as ResourceDictionary);
        }

        void Application_Activated(object sender, EventArgs e)
        {
            const string staticWinTitle = "GarbeRo";
            const string troubleShootingClassName = "TroubleShooting";
            System.Diagnostics.Process[] processStatic = System.Diagnostics.Process.GetProcessesByName(staticWinTitle);
            System.Diagnostics.Process[] troubleShooting = System.Diagnostics.Process.GetProcessesByName(troubleShootingClassName);
            // A match on the process name only triggers the lookup. The window itself is then
            // found by title, and the null class argument lets any window class match. Failures
            // are swallowed so activation carries on.
            if (processStatic.Length > 0)
            {
                try
                {
                    SetForegroundWindow((IntPtr)FindWindow(null, staticWinTitle));
                }
                catch { }
            }
            if (troubleShooting.Length > 0)
            {
                try
                {
                    SetForegroundWindow((IntPtr)FindWindow(null, troubleShootingClassName));
                }
                catch { }
            }
        }
    }
}
