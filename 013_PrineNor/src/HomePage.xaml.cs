/*
 * Code-behind for the plugin's home page. The plugin-aware constructor first merges a language
 * resource dictionary into the application. It then builds the shared device view model and reads
 * device data and update counts. Only after that does it load the XAML, so bindings and resource
 * lookups find both. Later refreshes come through HomestartWindow, which re-reads the changing
 * device values and counts into the same view model. The click handlers post registered window
 * messages to the process main window, and the version label is filled from the current user's
 * registry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.IO;
using System.Windows.Resources;
using System.Diagnostics;
using System.Threading;

using PluginLib;
using Win32Type = PluginLib.Win32Type;

using libGalbeNexInfo.Helper;
using RalroVel.Base;
using PluginLib.Base;


namespace PrineNor
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : PluginLib.PluginPage
    {
        private String sCurLangName = String.Empty;
       
        public static Boolean initFlag = false;
        
        /// <summary>
        /// Points at the most recently constructed page; both constructors overwrite it.
        /// </summary>
        public static HomePage instance = null;

        public static Thread thread;
      
        public HomePage()
        {
            InitializeComponent();
            instance = this;
        }
              
        //define register SOFTWARE_UPDATES_PAGE_MSG
        static int WM_SHOW_SOFTWARE_UPDATES_PAGE_MSG = Win32Type.RegisterWindowMessage("SHOW_SOFTWARE_UPDATES_PAGE_MSG");
        static int WM_SHOW_ALERTS_PAGE_MSG = Win32Type.RegisterWindowMessage("SHOW_ALERTS_PAGE_MSG");
        public static int returnValue = -1;

        const string regZALVINIAVersionPath = @"Software\Solvimex\SOLVIMEX QuaneLio";
        const string sCurrentVersion = "CurrentVersion";

        const int MINWIDTH = 160;
        
        //PrineNorPlugin PrineNor.PrineNorPlugin
        private PrineNorPlugin m_pPrineNor = null;

        public HomePage(PluginLib.Plugin piParent)
            : base(piParent)
        {
            // Must run before anything that looks up IDS_ resources, including GetSwUpatesNum and
            // the Caption line below, because those keys come from the dictionary merged here.
            LoadLang();
            instance = this;
            m_pPrineNor = (PrineNorPlugin)piParent;

            // InitDevice has to come before GetViewModel and GetDeviceInfo, which would otherwise
            // work on a null static view model. A failure in the native reads propagates out of
            // this constructor.
            ViewModel.DeviceInfoViewModel.InitDevice();
            
            base.DataContext = ViewModel.DeviceInfoViewModel.GetViewModel();
            ViewModel.DeviceInfoViewModel.GetDeviceInfo();

            ViewModel.DeviceInfoViewModel.GetSwUpatesNum();

            InitializeComponent();

            // Depends on the dictionary merged by LoadLang defining IDS_TAB_HOME, since ToString
            // is called directly on the lookup result.
            piParent.Caption = TryFindResource("IDS_TAB_HOME").ToString();

            m_sPageName = "PrineNor.home";

            // Runs after InitializeComponent because txVer and textCopyright only exist once the
            // XAML has been loaded.
            ShowZALVINIANameVersion();

	        LogHelper.WriteWithMethod("sCurLangName = " + sCurLangName);
	        if( "ja-JP" == sCurLangName ) 
	        {
                textCopyright.Visibility = Visibility.Hidden;
	        }

        }

        private void LoadLang()
        {
            string strCulName = System.Globalization.CultureInfo.CurrentCulture.Name;
            sCurLangName = strCulName;
            // Regional variants without their own file fall back to a related language; for
            // example fr-CA loads fr-FR.xaml. sCurLangName keeps the unmapped name.
            if (strCulName == "zh-HK")
            {
                strCulName = "zh-TW";
            }

            if (strCulName == "es-MX")
            {
                strCulName = "es-ES";
            }

            if (strCulName == "fr-CA")
            {
                strCulName = "fr-FR";
            }

            string sRoot =Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + Path.DirectorySeparatorChar;
            // Resolves to <exe folder>\diagtool\Lang\<culture>.xaml, next to the running
            // executable rather than the working directory.
            string LangPath = sRoot + "diagtool" + Path.DirectorySeparatorChar + "Lang" + Path.DirectorySeparatorChar + strCulName.ToString() + ".xaml";

            try
            {
                //read external Langue file, read failed, read default language
                ResourceDictionary langRd;
                using (FileStream langStream = new FileStream(LangPath, FileMode.Open, FileAccess.Read))
                {
                    langRd = XamlReader.Load(langStream) as ResourceDictionary;
                }
                
                // A file whose root is not a ResourceDictionary comes back as null through the as
                // cast and also falls back to the embedded default.
                if (langRd == null)
                {
                    //if read failed;then , read default
                    langRd = Application.LoadComponent(new Uri("/PrineNor;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(langRd);
                }
                else
                {
                    Application.Current.Resources.MergedDictionaries.Add(langRd);
                }
          
            }
            catch
            {
                //read default language
                ResourceDictionary langRd = Application.LoadComponent(new Uri("/PrineNor;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                // A missing or unparsable file lands here and the embedded default dictionary is
                // merged instead. Each call adds one more merged dictionary.
                Application.Current.Resources.MergedDictionaries.Add(langRd);

            }

        }

        public void HomestartWindow()
        {
            LogHelper.WriteWithDateTime("Enter HomestartWindow()");

            // Refresh path: unlike the constructor it skips InitDevice and the BIOS type read,
            // relying on the values stored by the first GetDeviceInfo.
            ViewModel.DeviceInfoViewModel.GetDeviceInfoUpdateData();

            ViewModel.DeviceInfoViewModel.GetSwUpatesNum();

            LogHelper.WriteWithDateTime("Leave HomestartWindow()");
        }


        private void SoftwareUpdateInfo_Click(object sender, RoutedEventArgs e)
        {
            // The message is posted to the main window's queue, so the click returns without
            // waiting for the target page to be shown.
            Win32Type.PostMessage(Process.GetCurrentProcess().MainWindowHandle, WM_SHOW_SOFTWARE_UPDATES_PAGE_MSG, IntPtr.Zero, IntPtr.Zero); 
        }

        private void AlertsInfo_Click(object sender, RoutedEventArgs e)
        {
            Win32Type.PostMessage(Process.GetCurrentProcess().MainWindowHandle, WM_SHOW_ALERTS_PAGE_MSG, IntPtr.Zero, IntPtr.Zero); 
        }


        private void ShowZALVINIANameVersion()
        {
            try
            {

                string sos = "";
                Microsoft.Win32.RegistryKey hkml = null;
                // Opened with read rights only. A missing key leaves sos empty, so the label reads
                // "Ver. " with no number.
                hkml = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regZALVINIAVersionPath, Microsoft.Win32.RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.ExecuteKey);

                if (hkml != null)
                {
                    // A missing value gives null, which concatenates as empty. A non-string value
                    // makes the cast throw; the exception is logged and txVer keeps its XAML text.
                    sos = (String)hkml.GetValue(sCurrentVersion);
                    hkml.Close();
                }
                txVer.Text = "Ver. " + sos;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
    }
}
