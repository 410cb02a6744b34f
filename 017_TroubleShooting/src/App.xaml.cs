/*
 * Startup logic for a troubleshooting wizard. It loads a language resource dictionary, then stops
 * if another instance already holds the named mutex, bringing that instance's window to the front.
 * It reads the category number, step index and center position from the command-line arguments. It
 * then loads the matching Category from an XML config into the shared static current_category.
 * Each Step element becomes a Step object holding its buttons, radio buttons and link buttons, and
 * directoryNum2Index maps the step's Num attribute to its list position. LoadLang has to run
 * before the XML is parsed, because every StringID is resolved through FindResource against the
 * merged language dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Threading;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Xml;
using libGalbeNexInfo.Helper;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace TroubleShooting
{
    /// <summary>
    /// Bindable holder for one troubleshooting category. Each property setter stores the value and
    /// then raises PropertyChanged with its own name, so WPF bindings refresh.
    /// </summary>
    public class Category : System.ComponentModel.INotifyPropertyChanged
    {
        private string title;
        private string iconsource;
        private string testItemId;
        private string titleDefault;
        private int category_Num;
        private Step current_step;
        private string identity;
        /// <summary>
        /// A plain field, not a property, so it raises no change notification. It stays null until
        /// InsertStep adds the first step, and OnStartup treats null as meaning no category was
        /// loaded.
        /// </summary>
        public List<Step> steps;
        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Title"));
                }
            }
        }
        public string IconSource
        {
            get { return this.iconsource; }
            set
            {
                this.iconsource = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IconSource"));
                }
            }
        }
        public string TestItemID
        {
            get { return this.testItemId; }
            set
            {
                this.testItemId = value;
                if (this.PropertyChanged != null)
                {

                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TestItemID"));
                }
            }
        }
        public string TitleDefault
        {
            get { return this.titleDefault; }
            set
            {
                this.titleDefault = value;
                if (this.PropertyChanged != null)
                {

                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TitleDefault"));
                }
            }
        }
        public int Category_Num
        {
            get { return this.category_Num; }
            set
            {
                this.category_Num = value;
                if (this.PropertyChanged != null)
                {

                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Category_Num"));
                }
            }
        }
        /// <summary>
        /// Set once in OnStartup to steps[current_step_index]; the setter notifies any binding that
        /// shows the current step.
        /// </summary>
        public Step Current_step
        {
            get { return this.current_step; }
            set
            {
                this.current_step = value;
                if (this.PropertyChanged != null)
                {

                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Current_step"));
                }
            }
        }
        public string Identity
        {
            get { return this.identity; }
            set
            {
                this.identity = value;
                if (this.PropertyChanged != null)
                {

                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Identity"));
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Data for one wizard step, built by InsertStep. It also implements IValueConverter, so a
    /// binding can turn Layout into a Dock value. Each control list stays null when the step has no
    /// child element of that kind.
    /// </summary>
    public class Step : IValueConverter
    {
        public string Layout { get; set; }
        public string RunOnce { get; set; }
        public List<CustomizedButton> buttons;
        public List<CustomizedRadioButton> Radbuttons;
        public List<CustomizedLinkButton> linkButtons;
        public List<TextBlock> textblocks;
        public string Image_path { get; set; }
        public string CheckType { get; set; }
        /// <summary>
        /// Read from the NextStep attribute of the Check element; it stays 0 when the step has no
        /// Check element.
        /// </summary>
        public int CheckErrNextStep { get; set; }
        public string Description { get; set; }
        public string DescriptionLink { get; set; }
        public string DescriptionEnd { get; set; }
        public string LogString { get; set; }
        /// <summary>
        /// Step number taken from the XML Num attribute. directoryNum2Index maps it to the step's
        /// position in Category.steps, so the number and the index can differ.
        /// </summary>
        public int ShowStepNum { get; set; }
        public string RestFlag { get; set; }
        /// <summary>
        /// Maps "Updown" to Dock.Top, "Downup" to Dock.Bottom and "Leftright" to Dock.Left, and
        /// anything else to Dock.Top. The comparison is case-sensitive, and the value must be a
        /// non-null string because Equals is called on it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string layout = (string)value;
            if (layout.Equals("Updown"))
            {
                return Dock.Top;
            }
            else if (layout.Equals("Downup"))
            {
                return Dock.Bottom;
            }
            else if (layout.Equals("Leftright"))
            {
                return Dock.Left;
            }
            return Dock.Top;
        }

        /// <summary>
        /// One-way only: any attempt to convert back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Button that carries the attributes InsertButton reads: Type, NextStep, the resolved Result
    /// string and the raw Default text.
    /// </summary>
    public class CustomizedButton : Button
    {
        public string sType { get; set; }
        public int INextStep { get; set; }
        public string SResult { get; set; }
        public string DefaultSting { get; set; }

    }
    /// <summary>
    /// Radio button that keeps the integer from its NextStep attribute.
    /// </summary>
    public class CustomizedRadioButton : RadioButton
    {
        public int IRadNextStep { get; set; }
    }
    /// <summary>
    /// Button whose linkcommd holds the Command attribute of a Link element.
    /// </summary>
    public class CustomizedLinkButton : Button
    {
        public string linkcommd { get; set; }
    }

    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        public static string current_category_testime;
        /// <summary>
        /// Holding the mutex in a field keeps it referenced for as long as the app runs, so the
        /// single-instance ownership is not lost to garbage collection.
        /// </summary>
        Mutex mutex;
        /// <summary>
        /// The text after the last underscore of the -TS argument, compared as a string with each
        /// Category Num attribute. It stays null when no -TS argument is given.
        /// </summary>
        public static string current_category_num { get; set; }
        /// <summary>
        /// A position in current_category.steps, not an XML Num value; it defaults to 0.
        /// </summary>
        public static int current_step_index { get; set; }
        public static Category current_category = new Category();
        /// <summary>
        /// Window center, taken from the last two arguments or from -PosX/-PosY; it stays 0 when
        /// neither is given.
        /// </summary>
        public static double current_centerX = 0d;
        public static double current_centerY = 0d;
        /// <summary>
        /// Maps each step's Num attribute to its list index. Dictionary.Add throws on a duplicate
        /// Num; the OnStartup catch swallows that, leaving the steps added so far, including the
        /// duplicate, in the list.
        /// </summary>
        public static Dictionary<int, int> directoryNum2Index;
        /// <summary>
        /// Win32 call used to bring the already running instance's main window to the front.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern int SetForegroundWindow(IntPtr hwnd);
        public static bool ISetFlag = false;
        /// <summary>
        /// Order matters here. LoadLang runs first so string IDs resolve, then the single-instance
        /// check, then argument parsing, then the XML load. If no steps were loaded, the app shuts
        /// down with exit code 2.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter OnStartup()");
            LoadLang();
            // A second instance activates the first one's window, if it can find it, and exits at
            // once with code 0.
            if (!CheckMultiInstance())
            {
                Process process = GetExistCurrentProcess();
                if (process != null)
                {
                    SetForegroundWindow(process.MainWindowHandle);
                }
                Environment.Exit(0);
            }
            LogHelper.WriteWithMethod("e.Args.Length = " + e.Args.Length);

            // With three or more arguments, the last two are parsed as center X and Y, and a parse
            // failure is ignored. For example, "-TS_01 -Step_0 120 340" gives X=120 and Y=340,
            // while "-TS_01 -Step_0 -PosX_5" fails to parse and leaves both at 0.
            if (e.Args.Length > 2)
            {
                try
                {
                    string m_centerX = e.Args[e.Args.Length - 2];
                    string m_centerY = e.Args[e.Args.Length - 1];
                    current_centerX = double.Parse(m_centerX);
                    current_centerY = double.Parse(m_centerY);
                    LogHelper.WriteWithMethod("current_centerX = " + current_centerX + " , current_centerY = " + current_centerY);
                }
                catch
                { }
            }
            // Each flag's value is the text after its last underscore: "-Step_3" gives index 3 and
            // "-PosX_150" gives 150, which overrides the positional value above. These parses have
            // no try around them, so a non-numeric -Step, -PosX or -PosY value throws out of
            // OnStartup.
            foreach (string argStr in e.Args)
            {
                if (argStr.StartsWith("-TS"))
                {
                    int idnex = argStr.LastIndexOf('_');
                    current_category_num = argStr.Substring(idnex + 1);                          // ex: "-TS_01"
                    LogHelper.WriteWithMethod("current_category_num = " + current_category_num);
                }
                if (argStr.StartsWith("-Step"))
                {
                    int idnex = argStr.LastIndexOf('_');
                    current_step_index = int.Parse(argStr.Substring(idnex + 1));
                    LogHelper.WriteWithMethod("current_step_index = " + current_step_index);
                }
                if (argStr.StartsWith("-PosX"))
                {
                    int idnex = argStr.LastIndexOf('_');
                    current_centerX = double.Parse(argStr.Substring(idnex + 1));
                    LogHelper.WriteWithMethod("foreach_current_centerX = " + current_centerX);
                }
                if (argStr.StartsWith("-PosY"))
                {
                    int idnex = argStr.LastIndexOf('_');
                    current_centerY = double.Parse(argStr.Substring(idnex + 1));
                    LogHelper.WriteWithMethod("foreach_current_centerY = " + current_centerY);
                }
            }
            // Any failure in this block is swallowed: a missing file, a missing child element
            // (casting null gives a null element, so GetAttribute throws) or a missing string
            // resource. Whatever steps were added before the failure remain.
            try
            {
                // The config path is built from the current working directory, whereas LoadLang
                // uses the executable's folder.
                string xmlPath = Environment.CurrentDirectory + @"\diagtool\TroubleShootingConfig.xml";
                XmlDocument xmldoc = new XmlDocument();
                // With the resolver set to null, external DTDs and entities are not fetched while
                // the document loads.
                xmldoc.XmlResolver = null;
                xmldoc.Load(xmlPath);
                XmlNodeList xmlnode = xmldoc.GetElementsByTagName("Category");
                foreach (XmlNode xn in xmlnode)
                {
                    XmlElement xe = (XmlElement)xn;
                    // Matching is exact text, so the argument "-TS_01" matches Num="01" but not
                    // Num="1".
                    if (xe.GetAttribute("Num").Equals(current_category_num))
                    {
                        current_category.IconSource = ((XmlElement)xe.SelectSingleNode("Icon")).GetAttribute("Path");
                        string StringCat = ((XmlElement)xe.SelectSingleNode("Title")).GetAttribute("StringID");
                        // Title is the string resource named by StringID, while TitleDefault keeps
                        // the raw Default attribute.
                        current_category.Title = (string)App.Current.FindResource(StringCat);
                        current_category.TitleDefault = ((XmlElement)xe.SelectSingleNode("Title")).GetAttribute("Default");
                        current_category.Identity = ((XmlElement)xe.SelectSingleNode("Identity")).GetAttribute("Param");
                        current_category.TestItemID = ((XmlElement)xe.SelectSingleNode("Item")).GetAttribute("StringID");
                        // Only Step elements directly under this Category's Steps child are read,
                        // in document order.
                        XmlNodeList xn1 = xn.SelectNodes("Steps/Step");
                        directoryNum2Index = new Dictionary<int, int>();
                        directoryNum2Index.Clear();
                        // j is the list position, and InsertStep stores it as the value in
                        // directoryNum2Index.
                        for (int j = 0; j < xn1.Count; j++)
                        {
                            XmlNode nodelist = xn1.Item(j);
                            InsertStep(j, nodelist);
                        }

                    }
                }               
            }
            catch (Exception)
            {
            }

            // A null steps list means no category matched or its first step failed to load.
            // current_step_index must lie between 0 and steps.Count - 1, or the indexer throws.
            if (current_category.steps != null)
            {
                LogHelper.WriteWithMethod("(current_category.steps != null");
                current_category.Current_step = current_category.steps[current_step_index];
            }
            else
            {
                this.Shutdown(2);
                return;
            }
            LogHelper.WriteWithMethod("Leave OnStartup()");
        }

        /// <summary>
        /// 異常處理
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marks the exception as handled so the dispatcher keeps running instead of ending the
            // app; nothing is logged.
            e.Handled = true;
        }

        /// <summary>
        /// 將每個Step insert再插入類別變數steps中
        /// </summary>
        private void InsertStep(int index, XmlNode xn)
        {
            // Children are matched by name. Layout and Image need an exact name; the others match
            // by prefix. So String1 and String2 both set Description and the last one wins, while
            // each Button*, RadioButton* or Link* element adds one more control.
            Step sp = new Step();
            XmlNodeList nodeLists = xn.ChildNodes;
            XmlElement xeStep = (XmlElement)xn;
            xeStep.GetAttribute("Num");
            // A missing or non-numeric Num makes Convert.ToInt32 throw, which aborts the category
            // load.
            sp.ShowStepNum = Convert.ToInt32(xeStep.GetAttribute("Num"));
            foreach (XmlNode xnChild in nodeLists)
            {
                if (xnChild.LocalName.Equals("Layout"))
                {
                    sp.Layout = ((XmlElement)xnChild).GetAttribute("Style");
                }
                if (xnChild.LocalName.Equals("SetFlag"))
                {
                    sp.RestFlag = ((XmlElement)xnChild).GetAttribute("Flag");
                }
                if (xnChild.LocalName.StartsWith("String"))
                {
                    string StringDes = ((XmlElement)xnChild).GetAttribute("StringID");
                    sp.Description = (string)App.Current.FindResource(StringDes);
                }
                if (xnChild.LocalName.StartsWith("Link"))
                {
                    InsertLinkButton(sp, xnChild);
                }
                if (xnChild.LocalName.StartsWith("Check"))
                {
                    sp.CheckType = ((XmlElement)xnChild).GetAttribute("Type");
                    sp.CheckErrNextStep = Convert.ToInt32(((XmlElement)xnChild).GetAttribute("NextStep"));
                }
                if (xnChild.LocalName.Equals("Image"))
                {
                    sp.Image_path = ((XmlElement)xnChild).GetAttribute("Path");
                }
                if (xnChild.LocalName.StartsWith("Button"))
                {
                    InsertButton(sp, xnChild);
                }
                if (xnChild.LocalName.StartsWith("RadioButton"))
                {
                    InsertRadiobutton(sp, xnChild);
                }
                if (xnChild.LocalName.StartsWith("LogStr"))
                {
                    sp.LogString = ((XmlElement)xnChild).GetAttribute("String");
                }
            }
            
            // The list is created lazily, so a category with zero Step elements leaves steps null
            // and OnStartup shuts down.
            if (current_category.steps == null)
            {
                current_category.steps = new List<Step>();
            }
            current_category.steps.Add(sp);
            // Key is the displayed step number and value is the list index; for example, steps
            // with Num 1, 2 and 5 map to 0, 1 and 2.
            directoryNum2Index.Add(sp.ShowStepNum, index);
        }
        /// <summary>
        /// 將每個TextBlock insert到類別變數中
        /// </summary>
        private void InsertTextBlock(Step step, XmlNode textblock)
        {
            // Creates a TextBlock whose text is the StringID resource and appends it to
            // step.textblocks, creating the list on first use.
            TextBlock textblocks = new TextBlock();
            foreach (XmlAttribute xa in textblock.Attributes)
            {
                if (xa.LocalName.Equals("StringID"))
                {
                    string StringTIT = xa.Value;
                    textblocks.Text = (string)App.Current.FindResource(StringTIT);
                }
            }
            if (step.textblocks == null)
            {
                step.textblocks = new List<TextBlock>();
            }
            step.textblocks.Add(textblocks);
        }

        /// <summary>
        /// 將每個連結Button insert到類別變數中
        /// </summary>
        private void InsertLinkButton(Step step, XmlNode linkbutton)
        {
            CustomizedLinkButton button = new CustomizedLinkButton();
            // TryFindResource returns null when the LinkButton style is absent, leaving the
            // default button style, whereas the FindResource calls for text throw on a missing
            // key.
            Style LinkButtonstyle = (Style)App.Current.TryFindResource("LinkButton");
            button.Style = LinkButtonstyle;
            TextBlock linktest = new TextBlock();
            linktest.TextDecorations = TextDecorations.Underline;
            linktest.Foreground = System.Windows.Media.Brushes.Blue;
            // The fixed 505 width together with wrapping makes long link text break into lines
            // inside the button.
            linktest.Width = 505;
            linktest.TextWrapping = TextWrapping.Wrap;
            button.Content = linktest;
            foreach (XmlAttribute at in linkbutton.Attributes)
            {
                if (at.LocalName.Equals("StringID"))
                {
                    string StringTIT = at.Value;
                    linktest.Text = (string)App.Current.FindResource(StringTIT);
                }
                if (at.LocalName.Equals("Command"))
                {
                    button.linkcommd = at.Value;
                }
            }
            if (step.linkButtons == null)
            {
                step.linkButtons = new List<CustomizedLinkButton>();
            }
            step.linkButtons.Add(button);
        }

        /// <summary>
        /// 將每個Radiobutton insert到類別變數中
        /// </summary>
        private void InsertRadiobutton(Step step, XmlNode Radiobutton)
        {
            CustomizedRadioButton button = new CustomizedRadioButton();
            button.Margin = new Thickness(50, 10, 50, 0);
            // The "as" cast gives a null style when the key is missing or not a Style.
            button.Style = this.Resources["RadioButton"] as Style;
            foreach (XmlAttribute xa in Radiobutton.Attributes)
            {
                if (xa.LocalName.Equals("NextStep"))
                {
                    // int.Parse throws on a non-numeric NextStep, which ends the load through the
                    // OnStartup catch.
                    button.IRadNextStep = int.Parse(xa.Value);
                }
                if (xa.LocalName.Equals("Caption"))
                {
                    string StringTIT = xa.Value;
                    button.Content = (string)App.Current.FindResource(StringTIT);
                }
            }
            if (step.Radbuttons == null)
            {
                step.Radbuttons = new List<CustomizedRadioButton>();
            }
            step.Radbuttons.Add(button);
        }

        /// <summary>
        /// 將每個Button insert到類別變數中
        /// </summary>
        private void InsertButton(Step step, XmlNode button)
        {
            // Result and Caption are resource keys resolved now, while Type and Default are kept
            // as raw text. A button without a NextStep attribute keeps INextStep at 0.
            CustomizedButton bu = new CustomizedButton();
            foreach (XmlAttribute xa in button.Attributes)
            {
                if (xa.LocalName.Equals("Type"))
                {
                    bu.sType = xa.Value;
                }
                if (xa.LocalName.Equals("NextStep"))
                {
                    bu.INextStep = int.Parse(xa.Value);
                }
                if (xa.LocalName.Equals("Result"))
                {
                    string StringTIT = xa.Value;
                    bu.SResult = (string)App.Current.FindResource(StringTIT);
                }
                if (xa.LocalName.Equals("Default"))
                {
                    bu.DefaultSting = xa.Value;
                }
                if (xa.LocalName.Equals("Caption"))
                {
                    string StringTIT = xa.Value;
                    bu.Content = (string)App.Current.FindResource(StringTIT);
                }
            }
            if (step.buttons == null)
            {
                step.buttons = new List<CustomizedButton>();
            }
            step.buttons.Add(bu);
        }
        /// <summary>
        /// check if this program is multi-instance
        /// </summary>
        private bool CheckMultiInstance()
        {
            // Asks for initial ownership of a named mutex. createdNew comes back false when
            // another process already created it, so only the first instance proceeds.
            bool createdNew = true;
            mutex = new Mutex(true, @"_TST_Mutex_", out createdNew);
            return createdNew;
        }
        /// <summary>
        /// return current process has already been executed
        /// </summary>
        public static Process GetExistCurrentProcess()
        {
            try
            {
                // Looks for another process whose process name and main module file name match
                // this one, skipping this process by Id. It returns the first match, or null.
                Process currentProcess = Process.GetCurrentProcess();
                Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
                if (processes == null || processes.Length == 0)
                {
                    return null;    // GetProcessesByName never returns null, but to be safe
                }
                foreach (Process process in processes)
                {
                    try
                    {
                        if (process.ProcessName.ToUpper().Contains(currentProcess.ProcessName.ToUpper()) == false)
                        {
                            continue;
                        }
                        if (process.Id != currentProcess.Id &&
                            process.MainModule.ModuleName.ToUpper() == currentProcess.MainModule.ModuleName.ToUpper())
                        {
                            return process;
                        }
                    }
                    catch (AccessViolationException)
                    {
                    }
                }
            }
            catch (NullReferenceException)
            {
            }
            return null;
        }

        /// <summary>
        /// Loads Lang\&lt;culture&gt;.xaml from beside the executable, falling back to
        /// Lang\en-US.xaml when that file is missing or is not a ResourceDictionary. If the
        /// fallback in the catch also fails, the exception escapes LoadLang.
        /// </summary>
        private void LoadLang()
        {
            // ex: zh-TW , en-US
            string language_code = System.Globalization.CultureInfo.CurrentCulture.Name;

            // Maps regional cultures onto a related culture's file; for example, zh-HK loads
            // zh-TW.xaml.
            if (language_code == "zh-HK")
            {
                language_code = "zh-TW";
            }
            else if (language_code == "es-MX")
            {
                language_code = "es-ES";
            }
            else if (language_code == "fr-CA")
            {
                language_code = "fr-FR";
            }

            string xamlPathLocal = System.IO.Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FullName + System.IO.Path.DirectorySeparatorChar + "Lang" + System.IO.Path.DirectorySeparatorChar + language_code.ToString() + ".xaml";
            string xamlPathDefault = System.IO.Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FullName + System.IO.Path.DirectorySeparatorChar + "Lang" + System.IO.Path.DirectorySeparatorChar + "en-US.xaml";
            ResourceDictionary lang_xaml = null;
            try
            {
                using (FileStream langStream = new FileStream(xamlPathLocal, FileMode.Open, FileAccess.Read))
                {
                    lang_xaml = XamlReader.Load(langStream) as ResourceDictionary;
                }
                if (lang_xaml == null)
                {
                    using (FileStream langStream = new FileStream(xamlPathDefault, FileMode.Open, FileAccess.Read))
                    {
                        lang_xaml = XamlReader.Load(langStream) as ResourceDictionary;
                    }
                }
            }
            catch
            {
                using (FileStream langStream = new FileStream(xamlPathDefault, FileMode.Open, FileAccess.Read))
                {
                    lang_xaml = XamlReader.Load(langStream) as ResourceDictionary;
                }
            }

            // The embedded DefaultLanuage.xaml is used only when the files loaded without error
            // but neither was a ResourceDictionary. The merged dictionary is what the later
            // FindResource calls read.
            if (lang_xaml != null)
            {
                Current.Resources.MergedDictionaries.Add(lang_xaml);
            }
            else
            {
                // default
                lang_xaml = Application.LoadComponent(new Uri("/TroubleShooting;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                Current.Resources.MergedDictionaries.Add(lang_xaml);
            }
        }
    }
}
