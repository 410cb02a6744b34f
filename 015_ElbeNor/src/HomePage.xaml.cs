/*
 * Shows the troubleshooting tab, a list of diagnostic tools read from ZALVINIAItemsConfig.xml, and
 * launches the chosen tool's executable placed relative to the main window. Construction first
 * merges a language resource dictionary into the application resources, because the tab caption
 * and every category and tool name are looked up from it by string ID. Init then parses the XML
 * into the static LinkModelList and fills the list box from its second category, so list positions
 * match that category's tool list one to one. After a launch, two static one-second
 * DispatcherTimers work together: one re-enables selection, the other keeps watch for a running
 * TroubleShooting process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using libGalbeNexInfo.Helper;
using System.Xml.Serialization;
using PluginLib;
using PluginLib.Base;


namespace ElbeNor
{
    public partial class HomePage : PluginPage
    {
        private const int N_LBOX_VERT_MARGIN = 1;
        private ElbeNorPlugin m_piElbeNor = null;
        private static System.Diagnostics.TraceSource tsTracer = new System.Diagnostics.TraceSource("ElbeNor.HomePage");

        /// <summary>
        /// Static, so shared by every HomePage; InitLinkInformation appends one entry per category,
        /// in XML order.
        /// </summary>
        public static List<LinkModel> LinkModelList = new List<LinkModel>();

        /// <summary>
        /// Both timers and the click flag are static, and each HomePage construction replaces the
        /// timers. DispatcherTimer ticks run on the UI thread, the same thread as the selection
        /// handler that touches the flag.
        /// </summary>
        private static DispatcherTimer timerTroubleshootingClickInterval = null;
        /// <summary>
        /// True when a list selection may launch a tool; it is cleared on launch and restored by
        /// the interval timer's tick.
        /// </summary>
        private static bool IsTroubleshootingClickEnable = true;
        private static DispatcherTimer timerCheckProcess = null;

        public HomePage()
        {
            InitializeComponent();
        }

        public HomePage(PluginLib.Plugin piParent)
            : base(piParent)
        {
            tsTracer.TraceInformation("[HomePage] ==>");

            // Must run before the TryFindResource calls below and in Init, since the string IDs
            // they resolve come from the dictionary it merges.
            LoadLang();

            InitializeComponent();

            m_piElbeNor = (ElbeNorPlugin)piParent;
            // The key must resolve: a missing resource gives null, and ToString then throws.
            piParent.Caption = (TryFindResource("IDS_TAB_TROUBLESHOOTING")).ToString();

            // All three touch events go to one filter that swallows touches except on coloured
            // list item borders.
            this.AddHandler(PluginPage.TouchDownEvent, new EventHandler<TouchEventArgs>(HomePage_TouchDown));
            this.AddHandler(PluginPage.TouchEnterEvent, new EventHandler<TouchEventArgs>(HomePage_TouchDown));
            this.AddHandler(PluginPage.TouchMoveEvent, new EventHandler<TouchEventArgs>(HomePage_TouchDown));

            m_sPageName = "TroubleShooting.home";

            // Throttles launches: it is started after each launch, and its first tick re-enables
            // selection and stops it, so a selection within about a second of a launch is ignored.
            timerTroubleshootingClickInterval = new DispatcherTimer();
            timerTroubleshootingClickInterval.Interval = new TimeSpan(0, 0, 1);
            timerTroubleshootingClickInterval.Tick += new EventHandler(timerForTroubleshootingClick_Tick);

            // Keeps the main window disabled while TroubleShooting runs.
            timerCheckProcess = new DispatcherTimer();
            timerCheckProcess.Interval = new TimeSpan(0, 0, 1);
            timerCheckProcess.Tick += new EventHandler(CheckProcessTimer_Tick);

            tsTracer.TraceInformation("[HomePage] <==");
        }

        public override uint Init(IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==>");
            uint nRC = base.Init(picContainerApp);
            // Builds LinkModelList before GenerateButton reads it. GenerateButton(2) takes the
            // second category (index 1), the same one myListBox_SelectionChanged reads from.
            InitLinkInformation();

            GenerateButton(2);

            m_piElbeNor.GardavanTroubleShootChanged += new GardavanTroubleShootChangedEventHandler(ElbeNorChangedHandler);

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return (nRC);
        }

        private void HomePage_TouchDown(object sender, TouchEventArgs e)
        {
            // Touches are consumed by default. One is passed on only when it starts on a Border
            // inside the ListBox whose background is set and is not the shared Brushes.Transparent
            // instance, compared by reference.
            e.Handled = true;
            if ((e.OriginalSource as Border != null) && (e.Source as ListBox != null))
            {
                Border tempBorder = e.OriginalSource as Border;
                if (tempBorder.Background != null && tempBorder.Background != Brushes.Transparent)
                {
                    e.Handled = false;
                }
            }
        }

        /// <summary>
        /// Runs when the plugin raises GardavanTroubleShootChanged; its body is empty.
        /// </summary>
        private void ElbeNorChangedHandler()
        {
        }

        /// <summary>
        /// Restores selection after the one-second throttle and stops the timer, so it fires once
        /// per launch.
        /// </summary>
        private void timerForTroubleshootingClick_Tick(object sender, EventArgs e)
        {
            IsTroubleshootingClickEnable = true;
            timerTroubleshootingClickInterval.Stop();
        }

        private void myListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter myListBox_SelectionChanged(): IsTroubleshootingClickEnable = " + IsTroubleshootingClickEnable.ToString());

            if (IsTroubleshootingClickEnable)
            {
                IsTroubleshootingClickEnable = false;
                int index = listBox.SelectedIndex;
                LogHelper.WriteWithMethod("index = " + index.ToString());
                // -1 means nothing is selected.
                if (index == -1)
                {
                    return;
                }

                // List positions match LinkModelList[1].DiagToolmodelList because
                // GenerateButton(2) added the items in that order.
                DiagToolModel toolSelected = LinkModelList[1].DiagToolmodelList[index];

                // The tool path from the XML is joined to the current working directory, not to
                // the executable's folder.
                string exePath = Environment.CurrentDirectory + "\\" + toolSelected.ToolExePath;
                // For identity Abc and a centre of (626, 350) the arguments become -Abc -Step_0
                // -PosX_626 -PosY_350.
                string exeParam = "-" + toolSelected.ToolIdentity + " -Step_0";
                string sCenter = "";
                GetWindowsPosition(ref sCenter);
                exeParam += sCenter;

                try
                {
                    // With UseShellExecute false the file is started directly as a program;
                    // disposing the Process object releases only this handle, and the tool keeps
                    // running.
                    using (Process p = new Process())
                    {
                        ProcessStartInfo psi = new ProcessStartInfo(exePath, exeParam);
                        p.StartInfo = psi;
                        p.StartInfo.UseShellExecute = false;

                        p.Start();
                    }
                }
                catch (Exception ex)
                {
                    // A failed start is only logged, and both timers below still start, so
                    // selection is blocked for a second either way.
                    LogHelper.WriteWithMethod("Failed to start tool: " + ex.Message);
                }

                timerTroubleshootingClickInterval.Start();
                timerCheckProcess.Start();
            }
            // Clearing the selection lets the same tool be picked again. Doing so raises
            // SelectionChanged again, but with the flag already false that call only reaches this
            // line.
            listBox.SelectedIndex = -1;
            LogHelper.WriteWithMethod("Leave myListBox_SelectionChanged()");
        }

        /// <summary>
        /// Builds the -PosX_ and -PosY_ arguments from the main window's centre, with X shifted
        /// right by 126. For Left 100, Top 50, Width 800 and Height 600 the centre is (500, 350),
        /// and the result is " -PosX_626 -PosY_350". Non-integer values are formatted with the
        /// current culture.
        /// </summary>
        private void GetWindowsPosition(ref string sCenter)
        {
            double mainWindowPosX = System.Windows.Application.Current.MainWindow.Left;
            double mainWindowPosY = System.Windows.Application.Current.MainWindow.Top;
            double mainWindowWidth = System.Windows.Application.Current.MainWindow.Width;
            double mainWindowHeight = System.Windows.Application.Current.MainWindow.Height;
            double mainWindowMaxWidth = System.Windows.Application.Current.MainWindow.MaxWidth;

            double centerY = mainWindowPosY + mainWindowHeight / 2;
            double centerX = mainWindowPosX + mainWindowWidth / 2;

            double innerWindowPosX = 126;
            double targetCenterX = centerX + innerWindowPosX;

            sCenter = " -PosX_" + targetCenterX + " -PosY_" + centerY;
        }

        private void CheckProcessTimer_Tick(object sender, EventArgs e)
        {
            // Looks processes up by name, so any process named TroubleShooting counts, whether or
            // not this page launched it.
            Process[] processlist = Process.GetProcessesByName("TroubleShooting");

            // The IsEnabled check skips setting a window that is already disabled; while no such
            // process exists, the window is set enabled on every tick.
            if ((processlist.Length != 0) && (System.Windows.Application.Current.MainWindow.IsEnabled))
            {
                System.Windows.Application.Current.MainWindow.IsEnabled = false;
            }
            else if (processlist.Length == 0)
            {
                System.Windows.Application.Current.MainWindow.IsEnabled = true;
            }
        }

        private void PluginPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// selectedIndex is 1-based: GenerateButton(2) reads LinkModelList[1]. Each tool becomes
        /// one ListBoxItem holding a ListBoxItemControl. Its image is the XAML component at
        /// ToolIconPath, which must load as a UserControl or the cast throws, and its text and
        /// tooltip are the tool name.
        /// </summary>
        public void GenerateButton(int selectedIndex)
        {
            for (int i = 0; i < LinkModelList[selectedIndex - 1].DiagToolmodelList.Count; ++i)
            {
                ListBoxItem li = new ListBoxItem();
                ListBoxItemControl myItemControl = new ListBoxItemControl();
                string path = LinkModelList[selectedIndex - 1].DiagToolmodelList[i].ToolIconPath;
                myItemControl.image.Content = (UserControl)Application.LoadComponent(new Uri(path, UriKind.RelativeOrAbsolute));
                myItemControl.text.Text = LinkModelList[selectedIndex - 1].DiagToolmodelList[i].ToolName.ToString();
                myItemControl.text.ToolTip = myItemControl.text.Text;
                li.Content = myItemControl;
                listBox.Items.Add(li);
            }
        }

        private void InitLinkInformation()
        {
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            // The relative path resolves against the current working directory. Comments are
            // skipped because every child node under Categories, of any name, becomes one
            // LinkModel, so an extra node would shift the category index used elsewhere.
            XmlReader reader = XmlReader.Create(".\\ZALVINIAItemsConfig.xml", settings);
            try
            {
                doc.Load(reader);
            }
            finally
            {
                reader.Close();
            }

            // Expected shape: root, then Categories, then one element per category. Each category
            // holds Common, whose first child's StringID gives its name, and DiagTools, which
            // holds DiagTool elements. A missing root or a missing attribute makes these lookups
            // throw NullReferenceException.
            XmlNode root = doc.SelectSingleNode("root");
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name.Equals("Categories"))
                {
                    if (node.HasChildNodes)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            LinkModel lModel = new LinkModel();
                            // Every category gets a list even without DiagTools, so the entries
                            // built here never have a null DiagToolmodelList.
                            lModel.DiagToolmodelList = new List<DiagToolModel>();

                            if (childNode.HasChildNodes)
                            {
                                foreach (XmlNode dToolNode in childNode.ChildNodes)
                                {
                                    if (dToolNode.Name.Equals("Common"))
                                    {
                                        string id = dToolNode.FirstChild.Attributes.GetNamedItem("StringID").Value;
                                        lModel.LinkName = (TryFindResource(id)).ToString();
                                    }

                                    if (dToolNode.Name.Equals("DiagTools"))
                                    {
                                        if (dToolNode.HasChildNodes)
                                        {
                                            foreach (XmlNode tNode in dToolNode.ChildNodes)
                                            {
                                                if (tNode.Name.Equals("DiagTool"))
                                                {
                                                    DiagToolModel dModel = new DiagToolModel();

                                                    if (tNode.HasChildNodes)
                                                    {
                                                        foreach (XmlNode pNode in tNode.ChildNodes)
                                                        {
                                                            if (pNode.Name.Equals("Window"))
                                                            {
                                                                // Convert.ToInt32 throws FormatException on a
                                                                // non-numeric Visible value.
                                                                dModel.WindowVisible = Convert.ToInt32(pNode.Attributes.GetNamedItem("Visible").Value);
                                                            }
                                                            if (pNode.Name.Equals("Identity"))
                                                            {
                                                                dModel.ToolIdentity = pNode.Attributes.GetNamedItem("Param").Value;
                                                            }
                                                            if (pNode.Name.Equals("Title"))
                                                            {
                                                                string id = pNode.Attributes.GetNamedItem("StringID").Value;
                                                                dModel.ToolName = (TryFindResource(id)).ToString();
                                                            }
                                                            if (pNode.Name.Equals("ToolIcon"))
                                                            {
                                                                dModel.ToolIconPath = pNode.Attributes.GetNamedItem("Path").Value;
                                                            }
                                                            if (pNode.Name.Equals("ToolPath"))
                                                            {
                                                                dModel.ToolExePath = pNode.Attributes.GetNamedItem("Path").Value;
                                                            }
                                                        }
                                                    }
                                                    // Children of DiagTool with any other name are
                                                    // ignored, and fields whose child element is absent
                                                    // keep their defaults.
                                                    lModel.DiagToolmodelList.Add(dModel);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            LinkModelList.Add(lModel);
                        }
                    }
                }
            }
            reader.Close();
        }

        private void LoadLang()
        {
            // Maps three regional cultures to a related file, so fr-CA loads fr-FR.xaml. It then
            // reads diagtool\Lang\<culture>.xaml beside the running executable; for en-US that is
            // ...\diagtool\Lang\en-US.xaml.
            string strLang = System.Globalization.CultureInfo.CurrentCulture.Name;

            if (strLang == "zh-HK")
            {
                strLang = "zh-TW";
            }
            if (strLang == "es-MX")
            {
                strLang = "es-ES";
            }
            if (strLang == "fr-CA")
            {
                strLang = "fr-FR";
            }
            string fileName = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + Path.DirectorySeparatorChar + "diagtool" + Path.DirectorySeparatorChar + "Lang" + Path.DirectorySeparatorChar + strLang + ".xaml";


            // A file that can't be opened or parsed, or whose root is not a ResourceDictionary,
            // falls back to the embedded DefaultLanuage.xaml. Each call adds one more merged
            // dictionary to the application resources.
            try
            {
                ResourceDictionary rs;
                using (FileStream langStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    rs = XamlReader.Load(langStream) as ResourceDictionary;
                }
                if (rs == null)
                {
                    rs = Application.LoadComponent(new Uri("/ElbeNor;component/Lang/DefaultLanuage.xaml", System.UriKind.Relative)) as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(rs);
                }
                else
                {
                    Application.Current.Resources.MergedDictionaries.Add(rs);
                }
            }
            catch
            {
                ResourceDictionary rs = Application.LoadComponent(new Uri("/ElbeNor;component/Lang/DefaultLanuage.xaml", System.UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(rs);
            }
        }

        private void listBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marks the key handled when the event's KeyStates equals the current state of Down,
            // Up, Tab, Left or Right; the test compares key states, not e.Key.
            if ((e.KeyStates == Keyboard.GetKeyStates(Key.Down)) ||
                (e.KeyStates == Keyboard.GetKeyStates(Key.Up)) ||
                (e.KeyStates == Keyboard.GetKeyStates(Key.Tab)) ||
                (e.KeyStates == Keyboard.GetKeyStates(Key.Left)) ||
                (e.KeyStates == Keyboard.GetKeyStates(Key.Right)))
            {
                e.Handled = true;
            }
        }
    }
}
