/*
 * Hosts one report tab page inside a plugin container and turns stored test results into an HTML
 * report for printing or saving. QuaneTixPlugin.Init builds the HomePage, whose constructor merges
 * a language resource dictionary and wires the sort combo box to the QuaneTixViewModel that backs
 * the result list. Print and Save both go through PrintResultReport, which reads result rows from
 * an XML file and machine details from a registry key, then writes one HTML file in a fixed
 * ProgramData folder. Print then opens that file, and Save copies it to a path the user picks.
 * RefreshData reloads the view model, then re-sizes the list columns and shows or hides the
 * empty-list notice.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.IO;
using System.Threading;

using PluginLib;
using System.Xml;
using Microsoft.Win32;
using System.Security.Permissions;
using libGalbeNexInfo.Helper;

using QuaneTix.ViewModel;

namespace QuaneTix
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : PluginLib.PluginPage
    {
        /// <summary>
        /// Points at the most recently constructed page; each HomePage constructor overwrites it.
        /// </summary>
        public static HomePage instance = null;

        public static int returnValue = -1;

        private static bool descendingCategory = false;
        private static bool descendingResult = false;
        private static bool descendingDatetime = false;
        private static bool descendingTestitem = false;

        /// <summary>
        /// The owning plugin, cast from the constructor argument; used here to set the tab caption.
        /// </summary>
        private QuaneTix.QuaneTixPlugin m_pQuaneTix;

        private static bool bcompletePrint = true;

        /// <summary>
        /// Serves as the page's DataContext, so the sort handler and QuaneTixPlugin.RefreshData
        /// both reach the list data through this same instance.
        /// </summary>
        private ViewModel.QuaneTixViewModel TRVM = new ViewModel.QuaneTixViewModel();  //for sorting items

        //for size Autoadjust
        private const int MINWIDTH = 60;
        private const int NoMINWIDTH = 50 ;

        //for sorting items
        private int currentSelectedIndex = 0;

        /// <summary>
        /// Merges the language dictionary before anything else so the TryFindResource lookups that
        /// follow can resolve the IDS_ keys. Every key looked up here must exist: a missing one
        /// returns null, and the ToString call on it then throws.
        /// </summary>
        public HomePage(PluginLib.Plugin piParent)
            : base(piParent)
        {
            //for multi-language
            this.LoadLang();

            InitializeComponent();
            DataContext = TRVM;
            // The same handler serves touch down, enter and move, so every one of these touch
            // events on the page passes through HomePage_TouchDown.
            this.AddHandler(HomePage.TouchDownEvent, new EventHandler<TouchEventArgs>(HomePage_TouchDown));
            this.AddHandler(HomePage.TouchEnterEvent, new EventHandler<TouchEventArgs>(HomePage_TouchDown));
            this.AddHandler(HomePage.TouchMoveEvent, new EventHandler<TouchEventArgs>(HomePage_TouchDown));

            // Throws InvalidCastException unless the parent is a QuaneTixPlugin, which is what
            // QuaneTixPlugin.Init passes.
            m_pQuaneTix = (QuaneTix.QuaneTixPlugin)piParent;
            m_pQuaneTix.Caption = this.TryFindResource("IDS_TAB_REPORT").ToString();
            m_sPageName = "Report.home";
            instance = this;

            //for sorting items
            sortByItems.Items.Clear();
            // The order of these four entries defines the index later sent to sortItem: 0 time, 1
            // category, 2 item, 3 result.
            sortByItems.Items.Add(this.TryFindResource("IDS_REPORT_SORT_TIME").ToString());
            sortByItems.Items.Add(this.TryFindResource("IDS_REPORT_SORT_CATEGORY").ToString());
            sortByItems.Items.Add(this.TryFindResource("IDS_REPORT_SORT_ITEM").ToString());
            sortByItems.Items.Add(this.TryFindResource("IDS_REPORT_SORT_RESULT").ToString());
            currentSelectedIndex = 0;
            // The selection is set before the handler is attached, so this initial choice does not
            // trigger a sort.
            sortByItems.SelectedIndex = currentSelectedIndex;
            sortByItems.SelectionChanged += new SelectionChangedEventHandler(sortByItems_SelectionChanged);
        }

        //lets touch input reach the list's scroll bar
        private void HomePage_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch events are marked handled by default. Only a touch whose original source is a
            // Border with a visible background, routed with a ListView as its source, is left
            // unhandled so the list's own touch handling still runs.
            e.Handled = true;
            if (e.OriginalSource is Border && e.Source is ListView)
            {
                Border ParentBorder = e.OriginalSource as Border;
                // Brush has no value equality, so this compares by reference against the shared
                // Brushes.Transparent instance; a separately created transparent brush would not
                // match.
                if (ParentBorder.Background != null
                    && ParentBorder.Background != Brushes.Transparent)
                {
                    e.Handled = false;
                }
            }
        }

        private void LoadLang()
        {
            // Three regional cultures are redirected to a sibling culture's file, for example
            // zh-HK loads zh-TW.xaml; every other culture name is used as it is.
            string curLang = System.Globalization.CultureInfo.CurrentCulture.Name;
            if (curLang == "zh-HK")
                curLang = "zh-TW";
            if (curLang == "es-MX")
                curLang = "es-ES";
            if (curLang == "fr-CA")
                curLang = "fr-FR";

            // The file is looked up in diagtool\Lang beside the running executable, e.g. fr-CA
            // resolves to <exe folder>\diagtool\Lang\fr-FR.xaml.
            string langFile = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + Path.DirectorySeparatorChar.ToString() + "diagtool" + Path.DirectorySeparatorChar.ToString() + "Lang" + Path.DirectorySeparatorChar.ToString() + curLang.ToString() + ".xaml";
            try
            {
                ResourceDictionary langRd;
                using (FileStream langStream = new FileStream(langFile, FileMode.Open, FileAccess.Read))
                {
                    // The as-cast yields null when the file's root element is not a
                    // ResourceDictionary, which selects the embedded default below.
                    langRd = System.Windows.Markup.XamlReader.Load(langStream) as ResourceDictionary;
                }
                // Each branch merges into the application-wide resources, so every constructed
                // page appends one more dictionary; WPF searches later merged dictionaries first,
                // so the newest one wins for duplicate keys.
                if (langRd == null)
                {
                    langRd = System.Windows.Application.LoadComponent(new Uri(@"/QuaneTix;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(langRd);
                }
                else
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(langRd);
                }
            }
            catch
            {
                // A missing file, an unreadable file or a XAML parse error all land here and fall
                // back to the embedded default dictionary.
                ResourceDictionary langRd = System.Windows.Application.LoadComponent(new Uri(@"/QuaneTix;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(langRd);
            }
        }
        
        /// <summary>
        /// Print the result report
        /// </summary>
   
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // The lock is held on the page instance for the whole report build, so any other code
            // locking on this page waits until the HTML is written and handed to the shell.
            lock (this)
            {
                // true adds the auto-print script to the body and opens the finished file
                // afterwards.
                PrintResultReport(true);
            }
        }

        /// <summary>
        /// Save as
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveAsReportResult();
        }

        /// <summary>
        /// Save as report result
        /// </summary>
        private void SaveAsReportResult()
        {
            try
            {
                // Regenerates the HTML without the print script first. A false result (no data
                // file, which already showed a message, or a logged exception) skips the dialog
                // entirely.
                if (PrintResultReport(false))
                {
                    Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                    dialog.FilterIndex = 0;
                    dialog.FileName = "Result Report.html";
                    dialog.DefaultExt = ".html";
                    dialog.Filter = "(*.html)|*.html";
                    object saveTitle = Application.Current.TryFindResource("Common_SaveResult");
                    // A missing Common_SaveResult resource leaves the dialog with an empty title
                    // instead of throwing.
                    dialog.Title = saveTitle == null ? string.Empty : saveTitle.ToString();
                    dialog.RestoreDirectory = true;
                    dialog.CheckFileExists = false;
                    dialog.CheckPathExists = false;
                    dialog.OverwritePrompt = true;
                    // Starts in the user's Documents folder (SpecialFolder.Personal).
                    dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (dialog.ShowDialog() == true)
                    {
                        string reportResult = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\reportresult.html";
                        string outfile = "";
                        // Copies the HTML just written by PrintResultReport; if that file is not
                        // there, nothing is saved and no message is shown.
                        if (File.Exists(reportResult))
                        {
                            // Any other extension is handled by stripping every dot from the
                            // chosen file name and appending .html, e.g. report.htm becomes
                            // reporthtm.html and a.b.txt becomes abtxt.html.
                            if (!dialog.FileName.EndsWith(".html"))
                            {
                                dialog.FileName = Path.Combine(Path.GetDirectoryName(dialog.FileName), Path.GetFileName(dialog.FileName).Replace(".", string.Empty)) + ".html";
                            }
                            outfile = dialog.FileName;

                            FileInfo ofi = new FileInfo(reportResult);
                            // Overwrite is passed as true because the dialog has already asked the
                            // user to confirm replacing an existing file.
                            ofi.CopyTo(outfile, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Dialog or copy failures are only logged; the user gets no message.
                LogHelper.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds the HTML report and returns true only when the XML data file exists and every
        /// step through closing the writer succeeds. With bPrintClick true the page prints itself
        /// on load and is opened through the shell; with false it is only written, for
        /// SaveAsReportResult to copy. When the data file is absent, a modal message is shown and
        /// false is returned; any exception is logged and also yields false.
        /// </summary>
        private bool PrintResultReport(bool bPrintClick)
        {
            LogHelper.WriteWithMethod("Enter PrintResultReport()");

            bool bExistData = true;
            StreamWriter sw = null;

            try
            {
                RegistryKey key = null;
                // Opened from HKEY_CURRENT_USER with ExecuteKey rights, which allow reading
                // values; it supplies every model and hardware value in the report.
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\\\Solvimex\\\\SystemInformation",
                RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.ExecuteKey);

                string reportDataFile = "C:\\ProgramData\\Solvimex\\ZALVINIA\\reportresult.xml";
                string reportResult = "C:\\ProgramData\\Solvimex\\ZALVINIA\\reportresult.html";
                string reportPath = "C:\\ProgramData\\Solvimex\\ZALVINIA";

                //judgement report data exist or not
                if (File.Exists(reportDataFile))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(reportDataFile);

                    // Each child of the root element is one result row. Its first five child nodes
                    // are read by position as number, time, category, item and result, so a row
                    // with fewer than five children throws and the whole report fails.
                    XmlNodeList docNodeList = xmlDoc.DocumentElement.ChildNodes;
                    if (!Directory.Exists(reportPath))
                    {
                        DirectoryInfo di = new DirectoryInfo(reportPath);
                        di.Create();
                    }

                    // The previous HTML is removed first so the writer below creates a new file
                    // for the access rules to be applied to.
                    if (File.Exists(reportResult))
                    {
                        File.Delete(reportResult);
                    }

                    sw = new StreamWriter(reportResult);
                    // A failure while adding the access rules is logged inside the helper and does
                    // not stop the report.
                    AddFileAcessRightForEveryone(reportResult);

                    // Section titles and column labels come from the merged language dictionary
                    // and are written without encoding; only registry and XML values pass through
                    // HtmlText.
                    string SSPrintPreviewTitle = this.TryFindResource("IDS_REPORT_PRINT_ZALVINIA").ToString();
                    string ReportModelInformationTitle = this.TryFindResource("IDS_REPORT_PRINT_MODELINFO").ToString();
                    string ReportHardwareInformationTitle = this.TryFindResource("IDS_REPORT_PRINT_HARDWAREOVER").ToString();

                    string item = this.TryFindResource("ListItem_Item").ToString();
                    string itemInformation = this.TryFindResource("IDS_REPORT_PRINT_ITEMINFO").ToString();

                    string modelName = this.TryFindResource("ListItemName_Model").ToString();
                    string productNumber = this.TryFindResource("ListItemName_ModelNumber").ToString();
                    string modelCode = this.TryFindResource("ListItemName_ModelCode").ToString();
                    string partNumber = this.TryFindResource("ListItemName_PartNumber").ToString();
                    string serialNumber = this.TryFindResource("ListItemName_SerialNumber").ToString();
                    string osVersion = this.TryFindResource("ListItemName_OSVersion").ToString();
                    string ecVersion = this.TryFindResource("ListItemName_ECVersion").ToString();
      
                    string CPUInformation = this.TryFindResource("ListItemName_CPU").ToString();
                    string MemorySize = this.TryFindResource("ListItemName_PhysicalMemory").ToString();
                    string HDDTotalSize = this.TryFindResource("ListItemName_HDDCapacity").ToString();
                    string graphicalInformation = this.TryFindResource("ListItemName_Graphical").ToString();
                    string biosVersion = this.TryFindResource("ListItemName_BIOSVersion").ToString();

                    string reportResultTitle = this.TryFindResource("IDS_DT_NO").ToString();
                    string reportResultDate = this.TryFindResource("IDS_REPORT_DATE").ToString();
                    string reportResultItmeClass = this.TryFindResource("IDS_REPORT_TEST_CATEGORY").ToString();
                    string reportResultItme = this.TryFindResource("IDS_REPORT_TEST_ITME").ToString();
                    string testResult = this.TryFindResource("IDS_REPORT_RESULT").ToString();
                    // Opening tag reused for every centered data cell; each use is closed by a
                    // </td> in the concatenation that follows it.
                    string styleInfomation = "<td style=text-align:center;>";

                    sw.WriteLine("<!doctype html>\r\n");
                    sw.WriteLine("<html lang=en>\r\n");
                    sw.WriteLine("<head>\r\n");
                    sw.WriteLine("<meta charset=UTF-8>\r\n");
                    sw.WriteLine("<meta name=Author content=Example Author>\r\n");
                    sw.WriteLine("<meta name=Description content=SOLVIMEX Service Station Report sample>\r\n");
                    sw.WriteLine("<title>" + SSPrintPreviewTitle + "</title>\r\n");
                    sw.WriteLine("</head>\r\n");
                    // Only the print path emits this body tag, whose onload script opens the
                    // browser's print dialog.
                    if (bPrintClick)
                    {
                        sw.WriteLine("<body  onload=window.print(); window.close();>\r\n");
                    }
                    sw.WriteLine("<h2 style=text-align:center;><font color=black>" + SSPrintPreviewTitle + "</font></h2>\r\n");
                    sw.WriteLine("<center>\r\n");
                    sw.WriteLine("<table width=630 border=0 bordercolor=#000000cellspacing=0px style=border-collapse:collapse>\r\n");
                    sw.WriteLine("<tr>\r\n");
                    sw.WriteLine("<td style=text-align:left; font-weight:bold;>" + ReportModelInformationTitle + "</td>");
                    sw.WriteLine("</tr>\r\n");
                    sw.WriteLine("</table>\r\n");
                    sw.WriteLine("<table border=1 bordercolor=#000000 cellspacing=0px style=border-collapse:collapse>");
                    sw.WriteLine("<tr>\r\n");
                    sw.WriteLine("<td width=200 style=text-align:center; font-weight:bold;>" + item + "</td>\r\n");
                    sw.WriteLine("<td width=430 style=text-align:center; font-weight:bold>" + itemInformation + "</td>\r\n");
                    sw.WriteLine("</tr>\r\n");

                    // Any of these registry values may be missing; GetValue then returns null, and
                    // HtmlText turns it into an empty cell.
                    object model = key.GetValue("Model");
                    object pronum = key.GetValue("ModelNumber");
                    object modelcode = key.GetValue("ModelCode");
                    object partnum = key.GetValue("PartNumber");
                    object serialnum = key.GetValue("SerialNumber");
                    object osver = key.GetValue("OSVersion");
                    sw.WriteLine("<tr>" + styleInfomation + modelName + "</td>\r\n" + styleInfomation + HtmlText(model) + "</td>\r\n</tr>");
                    sw.WriteLine("<tr>" + styleInfomation + productNumber + "</td>\r\n" + styleInfomation + HtmlText(pronum) + "</td>\r\n</tr>");
                    sw.WriteLine("<tr>" + styleInfomation + modelCode + "</td>\r\n" + styleInfomation + HtmlText(modelcode) + "</td>\r\n</tr>");
                    sw.WriteLine("<tr>" + styleInfomation + partNumber + "</td>\r\n" + styleInfomation + HtmlText(partnum) + "</td>\r\n</tr>");
                    sw.WriteLine("<tr>" + styleInfomation + serialNumber + "</td>\r\n" + styleInfomation + HtmlText(serialnum) + "</td>\r\n</tr>");
                    sw.WriteLine("<tr>" + styleInfomation + osVersion + "</td>\r\n" + styleInfomation + HtmlText(osver) + "</td>\r\n</tr>");
                

                    sw.WriteLine("</table>\r\n");
                    sw.WriteLine("<br>\r\n");
                    sw.WriteLine("<br>\r\n");
                    sw.WriteLine("<table width=630 border=0 bordercolor=#000000cellspacing=0px style=border-collapse:collapse>\r\n");
                    sw.WriteLine("<tr>\r\n");
                    sw.WriteLine("<td style=text-align:left; font-weight:bold;>" + ReportHardwareInformationTitle + "</td>");
                    sw.WriteLine("</tr>\r\n");
                    sw.WriteLine("</table>\r\n");
                    sw.WriteLine("<table border=1 bordercolor=#000000 cellspacing=0px style=border-collapse:collapse>");
                    sw.WriteLine("<tr>\r\n");
                    sw.WriteLine("<td width=200 style=text-align:center; font-weight:bold;>" + item + "</td>\r\n");
                    sw.WriteLine("<td width=430 style=text-align:center; font-weight:bold>" + itemInformation + "</td>\r\n");
                    sw.WriteLine("</tr>\r\n");

                    object cpu = key.GetValue("CPU");
                    object memsize = key.GetValue("PhysicalMemory");
                    object hddsize = key.GetValue("HDDCapacity");
                    sw.WriteLine("<tr>" + styleInfomation + CPUInformation + "</td>\r\n" + styleInfomation + HtmlText(cpu) + "</td>\r\n</tr>");
                    sw.WriteLine("<tr>" + styleInfomation + MemorySize + "</td>\r\n" + styleInfomation + HtmlText(memsize) + "</td>\r\n</tr>");
                    sw.WriteLine("<tr>" + styleInfomation + HDDTotalSize + "</td>\r\n" + styleInfomation + HtmlText(hddsize) + "</td>\r\n</tr>");
                    // A single Graphical value fills one cell. Otherwise the cell holds a nested
                    // table with one row for each value found among Graphical0 to Graphical4,
                    // skipping the missing ones, so with none present the nested table is empty.
                    object g1 = key.GetValue("Graphical");
                    if (g1 != null)
                    {
                        sw.WriteLine("<tr>" + styleInfomation + graphicalInformation + "</td>\r\n" + styleInfomation + HtmlText(g1) + "</td>\r\n</tr>");
                    }
                    else
                    {
                        sw.WriteLine("<tr>" + styleInfomation + graphicalInformation + "</td>\r\n");
                        sw.WriteLine("<td>\r\n");
                        sw.WriteLine("<table align=center>\r\n");

                        string newKey = "";
                        for (int i = 0; i < 5; i++)
                        {
                            newKey = "Graphical" + i;
                            object g2 = key.GetValue(newKey);
                            if (g2 != null)
                            {
                                sw.WriteLine(" <tr>\r\n");
                                sw.WriteLine("<td>" + HtmlText(g2) + "</td>\r\n");
                                sw.WriteLine("</tr>\r\n");
                            }
                        }
                        sw.WriteLine("</table>\r\n");
                        sw.WriteLine(" </td>\r\n");
                        sw.WriteLine(" </tr>\r\n");
                    }

                    // The hardware table ends with the BIOS and EC versions, both under the same
                    // null-to-empty rule.
                    object bios = key.GetValue("BIOSVersion");
                    sw.WriteLine("<tr>" + styleInfomation + biosVersion + "</td>\r\n" + styleInfomation + HtmlText(bios) + "</td>\r\n</tr>");
                    object ec = key.GetValue("ECVersion");
                    sw.WriteLine("<tr>" + styleInfomation + ecVersion + "</td>\r\n" + styleInfomation + HtmlText(ec) + "</td>\r\n</tr>");
                    sw.WriteLine("</table>\r\n");
                    sw.WriteLine("<br>\r\n");
                    sw.WriteLine("<br>\r\n");
                    sw.WriteLine("<table width=630 border=0 bordercolor=#000000cellspacing=0px style=border-collapse:collapse>\r\n");
                    sw.WriteLine("<tr>\r\n");
                    sw.WriteLine("<td style=text-align:left; font-weight:bold;>" + testResult + ":</td>");
                    sw.WriteLine("</tr>\r\n");
                    sw.WriteLine("</table>\r\n");
                    sw.WriteLine("<table border=1 bordercolor=#000000 cellspacing=0px style=border-collapse:collapse>\r\n");
                    sw.WriteLine("<tr>\r\n");
                    sw.WriteLine("<td width=20 style=text-align:center; font-weight:bold;>" + reportResultTitle + "</td>\r\n");
                    sw.WriteLine("<td width=200 style=text-align:center; font-weight:bold>" + reportResultDate + "</td>\r\n");
                    sw.WriteLine("<td width=200 style=text-align:center; font-weight:bold>" + reportResultItmeClass + "</td>\r\n");
                    sw.WriteLine("<td width=300 style=text-align:center; font-weight:bold>" + reportResultItme + "</td>\r\n");
                    sw.WriteLine("<td width=100 style=text-align:center; font-weight:bold>" + testResult + "</td>\r\n");
                    sw.WriteLine("</tr>\r\n");

                    // Rows are written in the order of the XML file, not in the sort order chosen
                    // on screen.
                    for (int k = 0; k < docNodeList.Count; k++)
                    {
                        string Num = docNodeList[k].ChildNodes[0].InnerText;
                        string TimeS = docNodeList[k].ChildNodes[1].InnerText;
                        string CatagoryS = docNodeList[k].ChildNodes[2].InnerText;
                        string ItemS = docNodeList[k].ChildNodes[3].InnerText;
                        string ResultS = docNodeList[k].ChildNodes[4].InnerText;
                        // Only an exact, case-sensitive match with "Fail" is rendered in red; any
                        // other text, such as "fail" or "Pass", is written plainly.
                        if (ResultS == "Fail")
                        {
                            sw.WriteLine("<tr>" + styleInfomation + HtmlText(Num) + "</td>\r\n" + styleInfomation + HtmlText(TimeS) + "</td>\r\n" + styleInfomation + HtmlText(CatagoryS) + "</td>\r\n" + styleInfomation + HtmlText(ItemS) + "</td>\r\n" + styleInfomation + "<font color=red>" + HtmlText(ResultS) + "</td>\r\n</tr>");
                        }
                        else
                        {
                            sw.WriteLine("<tr>" + styleInfomation + HtmlText(Num) + "</td>\r\n" + styleInfomation + HtmlText(TimeS) + "</td>\r\n" + styleInfomation + HtmlText(CatagoryS) + "</td>\r\n" + styleInfomation + HtmlText(ItemS) + "</td>\r\n" + styleInfomation + HtmlText(ResultS) + "</td>\r\n</tr>");
                        }
                    }
                    sw.WriteLine("</table>\r\n");
                    sw.WriteLine("</center>\r\n");
                    sw.WriteLine("</body>\r\n");
                    sw.WriteLine("</html>");

                    // Closed here so the file is complete before the shell opens it. The second
                    // Close in finally does no harm because closing an already closed writer does
                    // nothing.
                    sw.Close();

                    if (reportResult != "")
                    {
                        if (bPrintClick)
                        {
                            // Process.Start on a file path lets the shell open it with the default
                            // handler for .html, where the onload script starts printing.
                            System.Diagnostics.Process.Start(reportResult);
                        }
                    }
                }
                else
                {
                    // No data file: nothing is written and the caller gets false.
                    bExistData = false;			
                    string str = "";

                    // Print and export use different no-data texts.
                    if (bPrintClick)
                    {
                        str = this.TryFindResource("IDS_REPORT_PRINT_NO_DATA").ToString();
                    }
                    else
                    {
                        str = this.TryFindResource("IDS_REPORT_EXPORT_NO_DATA").ToString();//for export if no data
                    }

                    ElsaTec.ZalviniaFirstMessageBoxView MessageBox = new ElsaTec.ZalviniaFirstMessageBoxView(
                        this.TryFindResource("IDS_TITLE_ZALVINIA").ToString(), str, false, true);

                    // When the page is hosted in a window, the message box is owned by that
                    // window's handle so it stays on top of it while modal; otherwise it is shown
                    // without an owner.
                    var hwndSource = PresentationSource.FromDependencyObject(this) as System.Windows.Interop.HwndSource;
                    if (hwndSource != null)
                    {
                        System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(MessageBox);
                        helper.Owner = hwndSource.Handle;
                    }

                    MessageBox.ShowDialog();
                    MessageBox.Owner = null;
                }

                key.Close();

                LogHelper.WriteWithMethod("Leave PrintResultReport(): bExistData = " + bExistData.ToString());

            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
                bExistData = false;
            }
            finally
            {
                // Releases the file handle when writing stops on an exception, so the next attempt
                // can delete and recreate the file.
                if (sw != null)
                {
                    sw.Close();
                }
            }

            return bExistData;
        }

        /// <summary>
        /// Null, as returned for a missing registry value, becomes an empty string; anything else
        /// is converted with ToString and HTML-encoded, e.g. "A&lt;B &amp; C" becomes "A&amp;lt;B
        /// &amp;amp; C".
        /// </summary>
        private static string HtmlText(object value)
        {
            return value == null ? string.Empty : System.Net.WebUtility.HtmlEncode(value.ToString());
        }

        /// <summary>
        /// for size Autoadjust
        /// </summary>
        public void AutoAdjustColumnWidth()
        {
            // Setting Width to ActualWidth and then to NaN makes each GridView column auto-size
            // again to its current content. Setting NaN alone would be no change for a column that
            // is already NaN, so no re-measure would happen.
            GridView gv = listView.View as GridView;
            if (gv != null)
            {
                foreach (var v in gv.Columns)
                {
                    v.Width = v.ActualWidth;
                    v.Width = Double.NaN;
                }
            }
            // With no items the list is collapsed and noReportItmes is shown in its place; the
            // count is only current if the view model was loaded first, as
            // QuaneTixPlugin.RefreshData does.
            if (listView.Items.Count == 0)
            {
                noReportItmes.Visibility = Visibility.Visible;
                listView.Visibility = Visibility.Collapsed;
            }
            else
            {
                noReportItmes.Visibility = Visibility.Collapsed;
                listView.Visibility = Visibility.Visible;
            }
        }

        #region Sorting items
        /// <summary>
        /// The index follows the order in which the constructor added the entries;
        /// reverseTheOrderOrNot is always true here, and its effect is decided by
        /// QuaneTixViewModel.sortItem.
        /// </summary>
        public void sortByItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter sortByItems_SelectionChanged()");
            // e.Source is cast to ComboBox, so this handler expects to be raised by the
            // sortByItems combo box it is attached to.
            currentSelectedIndex = ((ComboBox)e.Source).SelectedIndex;
            LogHelper.WriteWithMethod("currentSelectedIndex = " + currentSelectedIndex.ToString());
            bool reverseTheOrderOrNot = true;
            TRVM.sortItem(currentSelectedIndex, reverseTheOrderOrNot);
            LogHelper.WriteWithMethod("Leave sortByItems_SelectionChanged()");
        }
        #endregion

        //for export report share AddFileAcessRight
        private void AddFileAcessRightForEveryone(string sFilePath)
        {
            // Adds two allow rules with full control, one for the account name Everyone and one
            // for Users, to the file's existing ACL and writes the ACL back.
            try
            {
                FileInfo fi = new FileInfo(sFilePath);
                System.Security.AccessControl.FileSecurity security = fi.GetAccessControl();
                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Everyone",
                    System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.AccessControlType.Allow));
                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Users",
                    System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.AccessControlType.Allow));
                fi.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so report writing continues.
                LogHelper.WriteException(ex);
            }
        }
    }//end class

    #region Original Plug-In Code
    /// <summary>
    /// Plugin class with one UI page: Init creates the HomePage, Start and Stop pass through to the
    /// base class, and RefreshData reloads the page's data.
    /// </summary>
    public class QuaneTixPlugin : PluginLib.Plugin
    {
        // Trace
        private static System.Diagnostics.TraceSource tsTracer = new System.Diagnostics.TraceSource("QuaneTix.QuaneTixPlugin");

        // Constants
        private const uint N_UI_PAGES = 1;

        // Member variables
        private System.ComponentModel.BackgroundWorker m_bgwPrimaryWorker = null;

        // Properties
        private QuaneTix.HomePage QuaneTix
        {
            get
            {
                // Casts the first page slot, which holds a HomePage only after Init has filled
                // m_apipPages.
                return (QuaneTix.HomePage)m_apipPages[0];
            }
        }

        public QuaneTixPlugin()
        {
            tsTracer.TraceInformation("[QuaneTixPlugin] ==>");

            // Display order 600 and the name Report go into the base class fields; no tab image is
            // set.
            m_nDisplayOrder = 600;
            m_sName = "Report";
            m_bmTabImage = null;

            tsTracer.TraceInformation("[QuaneTixPlugin] <==");
        }

        /// <summary>
        /// Creates the page before calling base.Init, so the base class sees a filled page array.
        /// It returns the base result on success, a PluginException's Code, or 2 for any other
        /// exception.
        /// </summary>
        public override uint Init(PluginLib.IPluginContainer picContainerApp)
        {
            tsTracer.TraceInformation("[Init] ==> picContainerApp [{0}]", picContainerApp);

            uint nRC = 0;

            try
            {
                // CheckInitState
                InitStateCheck();

                // UIページ生成
                m_apipPages = new PluginLib.PluginPage[N_UI_PAGES];
                // Constructing the page also merges the language dictionary and sets this plugin's
                // Caption.
                m_apipPages[0] = new QuaneTix.HomePage(this);

                // Init
                nRC = base.Init(picContainerApp);
            }
            catch (PluginLib.PluginException e)
            {
                tsTracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0}", e);
                nRC = 2;
            }

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Reports the fixed page count, N_UI_PAGES, which is 1.
        /// </summary>
        public override uint GetActiveItemCount()
        {
            tsTracer.TraceInformation("[GetActiveItemCount] ==>");

            uint nActiveItemCount = N_UI_PAGES;

            tsTracer.TraceInformation(
                "[GetActiveItemCount] <== nActiveItemCount [{0}]",
                nActiveItemCount);

            return nActiveItemCount;
        }

        /// <summary>
        /// Does nothing with the server data apart from tracing it, and always returns 0.
        /// </summary>
        public override uint ProcessServerData(string sServerData)
        {
            tsTracer.TraceInformation("[ProcessServerData] ==> sServerData [{0}]", sServerData);

            int nRC = 0;

            tsTracer.TraceInformation("[ProcessServerData] <==");

            return (uint)nRC;
        }

        /// <summary>
        /// Uses the same error mapping as Init, except that a PluginException is traced as a
        /// warning rather than an error.
        /// </summary>
        public override uint Start()
        {
            tsTracer.TraceInformation("[Start] ==>");

            uint nRC = 0;

            try
            {
                nRC = base.Start();
            }
            catch (PluginLib.PluginException e)
            {
                tsTracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0}", e);
                nRC = 2;
            }

            tsTracer.TraceInformation("[Start] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// bSuspend is passed unchanged to the base Stop; the error mapping matches Start.
        /// </summary>
        public override uint Stop(PluginLib.ActionCode bSuspend)
        {
            tsTracer.TraceInformation("[Stop] ==>");

            uint nRC = 0;

            try
            {
                nRC = base.Stop(bSuspend);
            }
            catch (PluginLib.PluginException e)
            {
                tsTracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "{0}", e);
                nRC = (uint)e.Code;
            }
            catch (Exception e)
            {
                tsTracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0}", e);
                nRC = 2;
            }
            tsTracer.TraceInformation("[Stop] <== nRC [{0}]", nRC);
            return nRC;
        }

        /// <summary>
        /// Reloads the view model before re-sizing, so AutoAdjustColumnWidth sizes columns to the
        /// new rows and chooses between the list and the empty notice from the new item count. If
        /// the DataContext is not a QuaneTixViewModel, only the resize runs.
        /// </summary>
        public void RefreshData()
        {
            if (this.QuaneTix != null)
            {
                QuaneTix.ViewModel.QuaneTixViewModel vm = this.QuaneTix.DataContext as QuaneTix.ViewModel.QuaneTixViewModel;
                if (vm != null)
                {
                    vm.LoadData();
                }

                this.QuaneTix.AutoAdjustColumnWidth();
            }
        }
    }
    #endregion
}//end namespace
