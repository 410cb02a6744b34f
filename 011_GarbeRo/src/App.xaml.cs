/*
 * Starts the app as a single instance, stores the launch arguments in shared static fields, and
 * merges a language resource dictionary into the application resources. OnStartup first takes a
 * named mutex. A second copy looks up the running process, brings its main window to the front and
 * exits. Otherwise it loads strings with LoadLang before any FindResource lookup, then parses up
 * to four arguments into the category number, state and center coordinates, and sets the shared
 * category title. Init reads these fields, for example comparing current_state with App_state to
 * decide whether to skip the intro dialog.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using GarbeRo.View;
using libGalbeNexInfo.Helper;
using System.Windows.Threading;

namespace GarbeRo
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Launch state value. When the second of four arguments equals it, Init.InitData skips the
        /// introduction dialog.
        /// </summary>
        public static string App_state = "/Q";
        public static string App_LogType = "Diagnostic Tools";
        public static string App_LogMBSTitle = "Motherboard Stability";
        public static string App_LogCPFTitle = "Cooling Performance";
        public static string App_LogHSTitle = "HDD/SSD Monitoring";
        public static string App_LogUSTitle = "USB Port Testing";

        public static string App_XMLMBSID = "101";
        public static string App_XMLCPFID = "102";
        public static string App_XMLHSTID = "103";
        public static string App_XMLUSTID = "104";

        /// <summary>
        /// Shared category object. OnStartup sets its Title at the end, and its setters raise
        /// change notifications for bindings.
        /// </summary>
        public static Category current_category = new Category();
        /// <summary>
        /// Held in a field so the mutex created in CheckMultiInstance stays referenced for as long
        /// as this App object lives.
        /// </summary>
        private Mutex mutex;
        public static string current_category_num { get; set; } 
        public static string current_state { get; set; } 
        public static int ahwnd = 0;
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        internal static extern int SetForegroundWindow(IntPtr hwnd);

        //检查是否已经有实例存在
        private bool CheckMultiInstance()
        {
            // Passing true asks for initial ownership. isFirstInstance comes back false when a
            // mutex of this name already exists, which is how a second launch is detected.
            bool isFirstInstance;
            //第一个参数也可以为false
            mutex = new Mutex(true, "_Global_Diagnostic_Tools_", out isFirstInstance);
            if (!isFirstInstance)
            {
                LogHelper.Write("Program is already running.");
            }
           
            return (isFirstInstance);
        }

        /// <summary>
        /// Center coordinates taken from the arguments. They stay 0.0 when absent or unparsable.
        /// </summary>
        public static double current_centerX = 0.0;
        public static double current_centerY = 0.0;

        protected override void OnStartup(StartupEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter OnStartup()");

            if (!CheckMultiInstance())
            {
                // Another instance is running: bring its main window forward if its process is
                // found, then exit this one with code 0 before any language loading or argument
                // parsing.
                Process process = GetExistCurrentProcess();

                if (process != null)
                {
                    //get mainwindow handle in order to set foreground windows
                    SetForegroundWindow(process.MainWindowHandle);
                }
                System.Environment.Exit(0);

            }
            // Must come before the FindResource call at the end of this method, which needs the
            // merged language dictionary.
            LoadLang();


            // With no arguments the method returns here, so current_category.Title is left
            // unassigned.
            if (e.Args.Length < 1)
                return;
            if (e.Args.Length > 3)
            {
                try
                {
                    App.current_category_num = e.Args[0];
                    App.current_state = e.Args[1];
                    current_centerX =  Convert.ToDouble(e.Args[2]);
                    current_centerY =  Convert.ToDouble(e.Args[3]);
                }
                catch
                {
                    //do nothing
                }
            }
            else
            {
                // Two or three arguments: category, X, Y with no state. Missing or bad values
                // keep whatever was already assigned, as above.
                try
                {
                    // With a single argument only the category is stored. Reading Args[1] throws
                    // IndexOutOfRangeException, and the catch swallows it.
                    App.current_category_num = e.Args[0];
                    App.current_centerX = Convert.ToDouble(e.Args[1]);
                    App.current_centerY = Convert.ToDouble(e.Args[2]);
                }
                catch
                {
                    //do nothing
                }
            }
            current_category.Title = (string)App.Current.FindResource("IDS_TAB_DIAGNOSTIC");
            LogHelper.WriteWithMethod("Leave OnStartup()");
        }

        //UnHandled Exception
        /// <summary>
        /// 处理UI线程异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the event handled keeps the dispatcher running after an unhandled UI-thread
            // exception, and nothing is logged.
            e.Handled = true;
        }

        //get exited process
        public static Process GetExistCurrentProcess()
        {
            try
            {

                // Lists processes that share this process's name and returns the first whose Id
                // differs and whose main module name matches ignoring case. Returns null when none
                // is found.
                Process currentProcess = Process.GetCurrentProcess();
                //获得当前运行程序的所有进程轩线程信息
                Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);

                //遍历线程处理
                if (processes == null || processes.Length == 0)
                {
                    return null;
                }

                foreach (Process process in processes)
                {
                    try
                    {


                        //如果进程名称包含当前进程名称，则认为成功。这里需要注意的是通常EXE程序都带有.EXE后缀，但GetProcessByName方法获取的进程名称是不带.EXE后缀的。
                        if (process.ProcessName.ToUpper().Contains(currentProcess.ProcessName.ToUpper()))
                        {
                            //判断线程Id是否为当前线程Id或这文件名是否一致,可能存在当前程序没有启动完成无MainModule 文件名
                            if (process.Id != currentProcess.Id && (process.MainModule.ModuleName.ToUpper() == currentProcess.MainModule.ModuleName.ToUpper()))
                            {
                                return process;
                            }
                        }
                    }
                    catch (AccessViolationException ex)
                    {
                    }

                }
            }
            catch (NullReferenceException ex)
            {
            }
            return null;
        }


        //-------------------------[LANGUAGE Loader]---------------------------

        void LoadLang()
        {
            // Three regional cultures are mapped onto sibling files. For example, fr-CA loads
            // Lang\fr-FR.xaml from the folder of the executable.
            string cultureName = System.Globalization.CultureInfo.CurrentCulture.Name;


            if (cultureName == "zh-HK")
            {
                cultureName = "zh-TW";
            }
            if (cultureName == "es-MX")
            {
                cultureName = "es-ES";
            }
            if (cultureName == "fr-CA")
            {
                cultureName = "fr-FR";
            }
            string Filename = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + Path.DirectorySeparatorChar + "Lang" + Path.DirectorySeparatorChar + cultureName.ToString() + ".xaml";
            string Filename_default = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + Path.DirectorySeparatorChar + "Lang" + Path.DirectorySeparatorChar + "en-US.xaml";

            ResourceDictionary res = null;
            // Attempts run in order: the culture file, then en-US.xaml if the culture file parses
            // to something other than a ResourceDictionary, and en-US.xaml again from the catch
            // when opening or parsing throws.
            try
            {
                using (FileStream langStream = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                {
                    res = System.Windows.Markup.XamlReader.Load(langStream) as ResourceDictionary;
                }
                if (res == null)
                {
                    using (FileStream langStream = new FileStream(Filename_default, FileMode.Open, FileAccess.Read))
                    {
                        res = System.Windows.Markup.XamlReader.Load(langStream) as ResourceDictionary;
                    }
                }
            }
            catch
            {
                // A missing or unparsable culture file falls back to en-US.xaml; if that also
                // fails, the embedded default below is used.
                try
                {
                    using (FileStream langStream = new FileStream(Filename_default, FileMode.Open, FileAccess.Read))
                    {
                        res = System.Windows.Markup.XamlReader.Load(langStream) as ResourceDictionary;
                    }
                }
                catch
                {
                }
            }
            // The last resort is the dictionary compiled into the assembly, used when neither
            // loose file produced a dictionary.
            if (res == null)
            {
                //you do not have this Lang, load default one
                res = App.LoadComponent(new Uri("/GarbeRo;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;

            }
            // Application resource lookups search merged dictionaries, so the IDS_ strings read
            // here and in Init resolve against this one.
            App.Current.Resources.MergedDictionaries.Add(res);

        }
    }
}
