/*
 * Builds a diagnostics page from an XML category file and starts external tool processes when the
 * user picks an entry. The plugin constructor first merges a language dictionary into the
 * application resources, because the page caption and every category and tool name are looked up
 * there. Init then fills the static LinkModelList from the config file, dropping HST tools when
 * the registry disk-info value has no recognized digit. GenerateButton then splits the first
 * category's tools between two list boxes by identity. All three launch paths share a static guard
 * flag that a one-second timer re-opens, and each passes the main window's shifted center as
 * arguments.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.Xml;
using System.Diagnostics;
using System.Windows.Threading;
using System.Xml.Serialization;
using PluginLib;
using PluginLib.Base;
using System.IO;
using System.Timers;
using libGalbeNexInfo.Helper;
using Microsoft.Win32;

namespace JalvaTra
{
    /// <summary>
    /// HomePage.xaml 的互動邏輯
    /// </summary>
    public partial class HomePage : PluginPage
    {
        /// <summary>
        /// Static, so every HomePage instance reads and appends to the same list; index 0 is the
        /// first category from the config file, which both selection handlers read.
        /// </summary>
        public static List<LinkModel> LinkModelList = new List<LinkModel>();
        /// <summary>
        /// Shared launch guard: each launcher clears it before starting a process and the timer
        /// tick sets it back, so clicks arriving within about a second of a launch are ignored.
        /// </summary>
        private static bool IsDiagnosticClickEnable = true;
        /// <summary>
        /// Created in the plugin constructor with a one-second interval; because it is static, a
        /// later HomePage replaces the instance that the launchers start.
        /// </summary>
        private static DispatcherTimer timerDiagnosticClickInterval = null;
        private const int N_LBOX_VERT_MARGIN = 1;

        private static TraceSource tsTracer = new TraceSource("JalvaTra.HomePage");
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE by IsSupportHST; the named value must hold a 32-bit
        /// integer for the cast there to succeed.
        /// </summary>
        private const string sDiskInfoRegKeyPath = @"SOFTWARE\SOLVIMEX\System Modules\ZALVINIA";
        private const string sDiskInfoRegKeyName = "dwDiskInfo";

        private JalvaTraPlugin m_piJalvaTra = null;
        /// <summary>
        /// Leaves m_piJalvaTra null, loads no language file and creates no click timer; only the
        /// plugin constructor below prepares those.
        /// </summary>
        public HomePage()
        {
            InitializeComponent();
        }

        public HomePage(Plugin piParent)
            : base(piParent)
        {
            // Must run before the caption lookup so the merged dictionary already supplies
            // IDS_TAB_DIAGNOSTIC; TryFindResource returns null for a missing key and the ToString
            // call would then throw.
            LoadLang();
            tsTracer.TraceInformation("[HomePage] ==>");
            // Throws InvalidCastException if the parent is any plugin other than JalvaTraPlugin.
            this.m_piJalvaTra = (JalvaTraPlugin)piParent;
            piParent.Caption = TryFindResource("IDS_TAB_DIAGNOSTIC").ToString();
            this.m_sPageName = "JalvaTra.home";
            InitializeComponent();

            // A DispatcherTimer ticks on the UI dispatcher, so its Tick can reset the guard flag
            // that the UI handlers read without locking; it is started only after a launch
            // attempt.
            timerDiagnosticClickInterval = new DispatcherTimer();//建立timer;
            // 設定時距
            timerDiagnosticClickInterval.Interval = new TimeSpan(0, 0, 1);
            timerDiagnosticClickInterval.Tick += new EventHandler(timerForDiagnosticClick_Tick);
            tsTracer.TraceInformation("[HomePage] <==");
        }
        public override uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==>");
            uint nRC = base.Init(picContainerApp);
            // InitLinkInformation must fill LinkModelList before GenerateButton(1) indexes its
            // first entry; a file with no category makes that index throw.
            InitLinkInformation();
            GenerateButton(1);
            // The subscribed handler has an empty body, so raising the event changes nothing on
            // this page.
            m_piJalvaTra.JalvaTraChanged += new JalvaTraChangedEventHandler(JalvaTraChangedHandler);
            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }


        private void LoadLang()
        {
            string lang = System.Globalization.CultureInfo.CurrentCulture.Name;
            // Some regional cultures share another region's dictionary, e.g. zh-HK loads
            // zh-TW.xaml; any other culture name is used unchanged as the file name.
            if (lang == "zh-HK")
            {
                lang = "zh-TW";
            }
            if (lang == "es-MX")
            {
                lang = "es-ES";
            }
            if (lang == "fr-CA")
            {
                lang = "fr-FR";
            }
            // Resolves <folder of the running executable>\diagtool\Lang\<culture>.xaml, e.g.
            // ...\diagtool\Lang\fr-FR.xaml when the culture is fr-CA.
            string langFile = System.IO.Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FullName + System.IO.Path.DirectorySeparatorChar.ToString() + "diagtool" + System.IO.Path.DirectorySeparatorChar.ToString() + "Lang" + System.IO.Path.DirectorySeparatorChar.ToString() + lang.ToString() + ".xaml";
            try
            {
                // The FileStream is disposed once the dictionary has been read.
                ResourceDictionary md;
                using (System.IO.FileStream fsLang = new System.IO.FileStream(langFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    md = XamlReader.Load(fsLang) as ResourceDictionary;
                }
                // A file whose root is not a ResourceDictionary yields null from the as-cast and
                // falls back to the embedded default dictionary, the same one used when opening or
                // parsing throws.
                if (md == null)
                {
                    md = Application.LoadComponent(new Uri("/JalvaTra;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(md);
                }
                else
                {
                    Application.Current.Resources.MergedDictionaries.Add(md);
                }
            }
            catch
            {
                ResourceDictionary md = Application.LoadComponent(new Uri("/JalvaTra;component/Lang/DefaultLanuage.xaml", UriKind.Relative))as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(md);
            }
        }

        private void JalvaTraChangedHandler()
        {

        }
        double GetContentCenterX()
        {
            //抓取桌面使用解析度
            double dScreenWidth = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            //x軸中間 =  Screen.Width/2 - Grid.Width/2
            double dGridWidth = 561;
            double dCenterX = ((dScreenWidth - dGridWidth) / 2);
            return dScreenWidth;
        }

        #region 時間差
        /// <summary>
        /// Re-opens the launch guard and stops the timer, so each launch gets a single tick about
        /// one second later rather than a repeating one.
        /// </summary>
        private void timerForDiagnosticClick_Tick(object sender, EventArgs e)
        {
            IsDiagnosticClickEnable = true;
            timerDiagnosticClickInterval.Stop();
        }
        #endregion

        /// <summary>
        /// Maps the list box index onto the first category's non-UST tools, which GenerateButton(1)
        /// adds to this list in list order while UST tools go to the other list.
        /// </summary>
        private void myAutoTestListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter myAutoTestListBox_SelectionChanged(): IsTroubleshootingClickEnable = " + IsDiagnosticClickEnable.ToString());
            if (HomePage.IsDiagnosticClickEnable == true)
            {
                HomePage.IsDiagnosticClickEnable = false;
                int index = listBoxAutoTest.SelectedIndex;
                LogHelper.WriteWithMethod("index = " + index.ToString());
                if (index == -1)
                {
                    return;
                }
                DiagToolModel model = null;
                // nAutoIndex counts down only over non-UST tools, because && skips the decrement
                // for UST entries; e.g. tools [A, UST, B] with index 1: A compares 1 and leaves 0,
                // UST is skipped, B matches 0, so B is launched.
                int nAutoIndex = index;
                foreach (DiagToolModel toolModel in LinkModelList[0].DiagToolmodelList)
                {
                    if (toolModel.ToolIdentity != "UST" && nAutoIndex-- == 0)
                    {
                        model = toolModel;
                        break;
                    }
                }

                // The relative ToolExePath from the config is joined to the process working
                // directory, not the executable's folder; the argument becomes the identity
                // followed by the position, e.g. "<identity> 626 350".
                string exePath = System.Environment.CurrentDirectory + "\\" + model.ToolExePath;
                string param = model.ToolIdentity;
                string sCenter = "";
                GetWindowsPosition(ref sCenter);
                param += sCenter;

                Process proc = new Process();
                ProcessStartInfo psi = new ProcessStartInfo(exePath, param);
                proc.StartInfo = psi;
                proc.StartInfo.UseShellExecute = false;
                // A Start failure is logged and the timer still re-opens the guard.
                try
                {
                    proc.Start();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }
                timerDiagnosticClickInterval.Start();
            }
            // At this point the guard is always closed, so the SelectionChanged this raises
            // re-enters the handler, which only reaches this line again; clearing lets the same
            // entry be picked next time.
            listBoxAutoTest.SelectedIndex = -1;
            LogHelper.WriteWithMethod("Leave myAutoTestListBox_SelectionChanged()");
        }

        private void myMaualTestListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter myMaualTestListBox_SelectionChanged(): IsTroubleshootingClickEnable = " + IsDiagnosticClickEnable.ToString());
            try
            {
                if (HomePage.IsDiagnosticClickEnable == true)
                {
                    HomePage.IsDiagnosticClickEnable = false;
                    DiagToolModel model = null;
                    // Scans from the end, so the last UST tool of the first category is launched
                    // whatever manual entry was selected; GenerateButton puts only UST tools in
                    // this list.
                    for (int i = LinkModelList[0].DiagToolmodelList.Count - 1; i >= 0; i--)
                    {
                        model = LinkModelList[0].DiagToolmodelList[i];
                        if (model.ToolIdentity == "UST")
                        {
                            string exePath = System.Environment.CurrentDirectory + "\\" + model.ToolExePath;
                            string param = model.ToolIdentity;
                            string sCenter = "";
                            GetWindowsPosition(ref sCenter);
                            param += sCenter;
                            Process proc = new Process();
                            ProcessStartInfo psi = new ProcessStartInfo(exePath, param);
                            proc.StartInfo = psi;
                            proc.StartInfo.UseShellExecute = false;
                            proc.Start();
                            timerDiagnosticClickInterval.Start();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, Process.Start included, is logged and the timer started so the
                // guard re-opens a second later.
                LogHelper.WriteException(ex);
                timerDiagnosticClickInterval.Start();
            }
            // Reset to -1 so picking the same entry again raises SelectionChanged.
            listBoxManualTest.SelectedIndex = -1;
            LogHelper.WriteWithMethod("Leave myMaualTestListBox_SelectionChanged()");
        }

        /// <summary>
        /// Builds " X Y" with a leading space: X is the main window's horizontal center shifted
        /// right by 126 units and Y its vertical center; e.g. Left 100, Width 800, Top 50, Height
        /// 600 gives " 626 350". ToString uses the current culture's number format.
        /// </summary>
        private void GetWindowsPosition(ref string sCenter)
        {
            double dLeft = Application.Current.MainWindow.Left;
            double dTop = Application.Current.MainWindow.Top;
            double dWidth = Application.Current.MainWindow.Width;
            double dHigh = Application.Current.MainWindow.Height;
            double dMax = Application.Current.MainWindow.MaxWidth;
            double dFormArgumentsY = (double)(dTop + dHigh / 2);
            double dFormArgumentsX = (double)(dLeft + dWidth / 2);
            double dFromCenterWidth = 126;
            double dFormArgumentsNew = dFormArgumentsX + dFromCenterWidth;
            sCenter = " " + dFormArgumentsNew.ToString() + " " + dFormArgumentsY.ToString();
        }
        void PluginPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void GenerateButton(int selectedIndex)
        {
            // selectedIndex is one-based, so 1 selects LinkModelList[0]; the caption shows that
            // category's name, and each tool gets a new ListBoxItem appended to one of the two
            // lists without clearing earlier items.
            PluginCaption.Text = LinkModelList[selectedIndex - 1].LinkName;
            //------產生項目---------
            for (int i = 0; i < LinkModelList[selectedIndex - 1].DiagToolmodelList.Count; i++)
            {
                //--建ListItem--
                ListBoxItem itemUser = new ListBoxItem();
                //--建Usercontrol即LayOutItem--
                ListBoxItemControl ctrlPanel = new ListBoxItemControl();
                //--填Usercontrol的值--
                string sIconUrl = LinkModelList[selectedIndex - 1].DiagToolmodelList[i].ToolIconPath;
                // ToolIconPath must name a XAML component whose root is a UserControl, or the cast
                // throws and the remaining tools are not added.
                UserControl ctrl = (UserControl)Application.LoadComponent(new Uri(sIconUrl, UriKind.RelativeOrAbsolute));
                ctrlPanel.image.Content = ctrl;
                ctrlPanel.text.Text = LinkModelList[selectedIndex - 1].DiagToolmodelList[i].ToolName.ToString();
                ctrlPanel.text.ToolTip = ctrlPanel.text.Text;
                itemUser.Content = ctrlPanel;
                //add
                if(LinkModelList[selectedIndex - 1].DiagToolmodelList[i].ToolIdentity == "UST")
                {
                    listBoxManualTest.Items.Add(itemUser);
                }
                else
                {
                    listBoxAutoTest.Items.Add(itemUser);
                }
            }
        }

        void ListViewDisplayItems_PreviewStylusUp(object sender, StylusEventArgs e)
        {
        }

        //菜單Link Data
        private void InitLinkInformation()
        {
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings setting = new XmlReaderSettings();
            setting.IgnoreComments = true;
            // The relative path resolves against the process working directory, the same base used
            // for tool executables.
            XmlReader reader = XmlReader.Create(".\\ZALVINIAItemsConfig.xml", setting);
            try
            {
                doc.Load(reader);
            }
            finally
            {
                reader.Close();
            }
            // Expected shape: root/Categories/<category>/{Common, DiagTools/DiagTool}; each child
            // of Categories becomes one LinkModel whatever its element name, and a missing root
            // element leaves root null.
            XmlNode root = doc.SelectSingleNode("root");
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name.Equals("Categories") && node.HasChildNodes)
                {
                    foreach (XmlNode linkNode in node.ChildNodes)
                    {
                        LinkModel linkModel = new LinkModel();
                        linkModel.DiagToolmodelList = new List<DiagToolModel>();
                        if (linkNode.HasChildNodes)
                        {
                            foreach (XmlNode childNode in linkNode.ChildNodes)
                            {
                                if (childNode.Name.Equals("Common"))
                                {
                                    // Uses the StringID attribute of Common's first child as a
                                    // resource key; a missing attribute or resource throws, since
                                    // GetNamedItem and TryFindResource return null for those.
                                    string sTag = childNode.FirstChild.Attributes.GetNamedItem("StringID").Value;
                                    linkModel.LinkName = TryFindResource(sTag).ToString();
                                }
                                if (childNode.Name.Equals("DiagTools") && childNode.HasChildNodes)
                                {
                                    foreach (XmlNode toolsNode in childNode.ChildNodes)
                                    {
                                        if (toolsNode.Name.Equals("DiagTool"))
                                        {
                                            DiagToolModel diagToolModel = new DiagToolModel();
                                            if (toolsNode.HasChildNodes)
                                            {
                                                foreach (XmlNode toolInfoNode in toolsNode.ChildNodes)
                                                {
                                                    if (toolInfoNode.Name.Equals("Window"))
                                                    {
                                                        // Each recognized child sets one property; an absent
                                                        // child leaves the default, and a later duplicate
                                                        // overwrites the earlier value.
                                                        diagToolModel.WindowVisible = Convert.ToInt32(toolInfoNode.Attributes.GetNamedItem("Visible").Value);
                                                    }
                                                    if (toolInfoNode.Name.Equals("Identity"))
                                                    {
                                                        diagToolModel.ToolIdentity = toolInfoNode.Attributes.GetNamedItem("Param").Value;
                                                    }
                                                    if(toolInfoNode.Name.Equals("Title"))
                                                    {
                                                        string sTag = toolInfoNode.Attributes.GetNamedItem("StringID").Value;
                                                        diagToolModel.ToolName = TryFindResource(sTag).ToString();
                                                    }
                                                    if (toolInfoNode.Name.Equals("ToolIcon"))
                                                    {
                                                        diagToolModel.ToolIconPath = toolInfoNode.Attributes.GetNamedItem("Path").Value;
                                                    }
                                                    if (toolInfoNode.Name.Equals("ToolPath"))
                                                    {
                                                        diagToolModel.ToolExePath = toolInfoNode.Attributes.GetNamedItem("Path").Value;
                                                    }
                                                }
                                            }
                                            bool bSupportHSTModel = true;
                                            // IsSupportHST reads the registry once per DiagTool;
                                            // its result filters only tools whose identity is
                                            // exactly HST, and every other tool is kept.
                                            bSupportHSTModel = IsSupportHST();
                                            LogHelper.WriteWithMethod("bSupportHSTModel = " + bSupportHSTModel.ToString());
                                            string sToolIdentity = diagToolModel.ToolIdentity;
                                            LogHelper.WriteWithMethod("sToolIdentity = " + sToolIdentity);
                                            if (sToolIdentity == "HST")
                                            {
                                                if (bSupportHSTModel)
                                                {
                                                    linkModel.DiagToolmodelList.Add(diagToolModel);
                                                }
                                            }
                                            else
                                            {
                                                linkModel.DiagToolmodelList.Add(diagToolModel);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Categories are appended even with no tools, so list positions follow the
                        // order in the file.
                        LinkModelList.Add(linkModel);
                    }
                }
            }
            reader.Close();
        }

        #region 監聽鍵盤按鍵
        /// <summary>
        /// Setting Handled on the preview event keeps the key from reaching the list box's own
        /// keyboard handling; the test compares the event's KeyStates with the state reported for
        /// each of Down, Up, Tab, Left and Right.
        /// </summary>
        private void listBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Down) || e.KeyStates == Keyboard.GetKeyStates(Key.Up)
                || e.KeyStates == Keyboard.GetKeyStates(Key.Tab) || e.KeyStates == Keyboard.GetKeyStates(Key.Left)
                || e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                e.Handled = true;
            }
        }
        #endregion


        private void HypeLink1_OnClick(object sender, RoutedEventArgs e)
        {

        }

        private void linkbutton_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter linkbutton_Click(): IsTroubleshootingClickEnable = " + IsDiagnosticClickEnable.ToString());
            if (IsDiagnosticClickEnable == true)
            {
                IsDiagnosticClickEnable = false;
                // Starts a fixed executable in the diagtool folder under the working directory,
                // passing only the window position.
                string exePath = System.Environment.CurrentDirectory + "\\diagtool\\FenriLix.exe";
                string sCenter = "";
                string param = "";
                GetWindowsPosition(ref sCenter);
                param += sCenter;
                // Drops the leading space from GetWindowsPosition, so the arguments read "626 350"
                // rather than " 626 350".
                param = param.Substring(1, param.Length - 1);
                Process proc = new Process();
                proc.StartInfo.FileName = exePath;
                proc.StartInfo.Arguments = param;
                proc.StartInfo.UseShellExecute = false;
                try
                {
                    proc.Start();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }
                // Started even when Start threw, so the guard re-opens after the interval.
                timerDiagnosticClickInterval.Start();
            }
            LogHelper.WriteWithMethod("Leave linkbutton_Click()");
        }

        /// <summary>
        /// Returns false only when the value exists, reads as an int, and none of its four checked
        /// hex digits is 1 through 5. A missing key leaves true. Any exception, such as a missing
        /// value whose null fails the int cast, is logged and also returns true.
        /// </summary>
        private bool IsSupportHST()
        {
            LogHelper.WriteWithMethod("Enter IsSupportHST()");
            bool bSupport = true;
            int iDiskInfo = 0;
            RegistryKey Skey = null;
            try
            {
                Skey = Registry.LocalMachine.OpenSubKey(sDiskInfoRegKeyPath, RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.ExecuteKey);
                if (Skey != null)
                {
                    iDiskInfo = (int)Skey.GetValue(sDiskInfoRegKeyName);
                    Skey.Close();
                    string sDiskInf = "";
                    sDiskInf = string.Format("0x{0:X00000000}", iDiskInfo);
                    LogHelper.WriteWithMethod("sDiskInf = " + sDiskInf);

                    int dwNumDisk = 0;
                    // Each block masks one hex digit (bits 28-31, 20-23, 12-15, 4-7) and counts it
                    // once when it is 1 through 5; e.g. 0x10000000 gives count 1 and support,
                    // while 0 or 0x00000060 gives count 0.
                    if ((iDiskInfo & 0xF0000000) == 0x10000000)
                    {
                        dwNumDisk++;    // HST MinPCI-Express SSD
                    }
                    else if ((iDiskInfo & 0xF0000000) == 0x20000000)
                    {
                        dwNumDisk++;    // HST M2 2242 SSD
                    }
                    else if ((iDiskInfo & 0xF0000000) == 0x30000000)
                    {
                        dwNumDisk++;    // HST M2 2260 SSD
                    }
                    else if ((iDiskInfo & 0xF0000000) == 0x40000000)
                    {
                        dwNumDisk++;    // HST M2 2280 SSD
                    }
                    else if ((iDiskInfo & 0xF0000000) == 0x50000000)
                    {
                        dwNumDisk++;    // HST Other
                    }

                    if ((iDiskInfo & 0x00F00000) == 0x00100000)
                    {
                        dwNumDisk++;    // Vendor Solvimex
                    }
                    else if ((iDiskInfo & 0x00F00000) == 0x00200000)
                    {
                        dwNumDisk++;    // Vendor Seagate
                    }
                    else if ((iDiskInfo & 0x00F00000) == 0x00300000)
                    {
                        dwNumDisk++;    // Vendor SanDisk
                    }
                    else if ((iDiskInfo & 0x00F00000) == 0x00400000)
                    {
                        dwNumDisk++;    // Vendor SandForce
                    }
                    else if ((iDiskInfo & 0x00F00000) == 0x00500000)
                    {
                        dwNumDisk++;    // Vendor Other
                    }


                    if ((iDiskInfo & 0x0000F000) == 0x00001000)
                    {
                        dwNumDisk++;    // Controller ATA
                    }
                    else if ((iDiskInfo & 0x0000F000) == 0x00002000)
                    {
                        dwNumDisk++;    // Controller AMD
                    }
                    else if ((iDiskInfo & 0x0000F000) == 0x00003000)
                    {
                        dwNumDisk++;    // Controller Intel
                    }
                    else if ((iDiskInfo & 0x0000F000) == 0x00004000)
                    {
                        dwNumDisk++;    // Controller CEADesign
                    }
                    else if ((iDiskInfo & 0x0000F000) == 0x00005000)
                    {
                        dwNumDisk++;    // Controller Other
                    }


                    if ((iDiskInfo & 0x000000F0) == 0x00000010)
                    {
                        dwNumDisk++;    // Flash PlanarNAND
                    }
                    else if ((iDiskInfo & 0x000000F0) == 0x00000020)
                    {
                        dwNumDisk++;    // Flash 3DNAND
                    }
                    else if ((iDiskInfo & 0x000000F0) == 0x00000030)
                    {
                        dwNumDisk++;    // Flash SacrificedNAND
                    }
                    else if ((iDiskInfo & 0x000000F0) == 0x00000040)
                    {
                        dwNumDisk++;    // Flash MRAM
                    }
                    else if ((iDiskInfo & 0x000000F0) == 0x00000050)
                    {
                        dwNumDisk++;    // Flash Other
                    }
                    LogHelper.WriteWithMethod("dwNumDisk = " + dwNumDisk.ToString());
                    // Only a count of zero clears support; a single recognized digit is enough to
                    // keep it.
                    if (dwNumDisk == 0)  // HST
                    {
                        bSupport = false;    // Not HST
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            finally
            {
                if (Skey != null)
                {
                    Skey.Close();
                }
            }
            LogHelper.WriteWithMethod("Leave IsSupportHST() => bSupport = " + bSupport.ToString());
            return bSupport;
        }
    }
}
