/*
 * Keeps a single running copy of the program with a named mutex and can bring the first copy's
 * main window to the front when a second copy starts. Run creates the mutex and keeps it in the
 * static field for the life of the process. IsRunning only tests the name and does not keep it.
 * Exit closes the companion processes and then releases the mutex. The mutex name joins a session
 * or global prefix, this class's type GUID and an application name, so callers passing the same
 * scope and name meet the same kernel object. Call Run once at startup, before Exit.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;
using System.Globalization;
using NativeMethods;

namespace Utility
{
    static class SingletonApp
    {
        #region Local Properties

        /// <summary>
        /// Set only by a successful Run and cleared by Exit. The static reference keeps the handle
        /// open, so later copies keep finding the name taken. Its non-null state is what lets Exit
        /// act.
        /// </summary>
        private static Mutex m_mutex = null;

        #endregion

        #region C variable -> c# Parameter
        /// <summary>
        /// USER32.DLL
        /// 在操作系統  已建立視窗 並取得通訊頻道 用在TSS與ExistZALVINIA 可以在 Main依里執行序內 彼此溝通
        /// </summary>
        /// <param name="lpClassName">窗體名字</param>
        /// <param name="lpWindowName"> 窗口名字</param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern Int32 FindWindow(String lpClassName,
          String lpWindowName);

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        private static extern int PostMessage(
            int hWnd,      // handle to destination window
           int Msg,       // message
        int wParam,    // first message parameter
        int lparam     // second message parameter
        );

        //用在TSS與ExistZALVINIA 可以在 Main依里執行序內 彼此溝通
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string lpString);

        /// <summary>
        /// RegisterWindowMessage returns the same message number for the same string in every
        /// process, so the main tool window can recognise the message Exit posts. The value is
        /// fixed once, when the class is first used.
        /// </summary>
        private static int WM_EXIST_ZALVINIA_MAIN_WINDOW_MSG = RegisterWindowMessage("EXIST_ZALVINIA_MAIN_WINDOW_MSG"); 
        #endregion

        #region Public Methods

        public static bool Run()
        {
            // Defaults are a session-local mutex, no switch to the earlier window, and a name
            // taken from the entry assembly.
            return InternalRun(AppScope.Local, AppOptions.None, GetDefaultApplicationName());
        }

        public static bool Run(AppScope scope)
        {
            return InternalRun(scope, AppOptions.None, GetDefaultApplicationName());
        }

        public static bool Run(AppScope scope, AppOptions options)
        {
            return InternalRun(scope, options, GetDefaultApplicationName());
        }

        public static bool Run(AppScope scope, AppOptions options, string sAppName)
        {
            if (sAppName == null)
            {
                throw new ArgumentNullException("sAppName");
            }
            // Kernel object names may hold a backslash only in the namespace prefix that
            // GetMutexName adds, so one in the caller's name is rejected here.
            if (sAppName.IndexOf('\\') != -1)
            {
                throw new ArgumentException("Backslash not allowed!", "sAppName");
            }
            return InternalRun(scope, options, sAppName);
        }

        public static bool IsRunning()
        {
            return InternalIsRunning(AppScope.Local, GetDefaultApplicationName());
        }

        public static bool IsRunning(AppScope scope)
        {
            return InternalIsRunning(scope, GetDefaultApplicationName());
        }

        public static bool IsRunning(AppScope scope, string sAppName)
        {
            if (sAppName == null)
            {
                throw new ArgumentNullException("sAppName");
            }
            if (sAppName.IndexOf('\\') != -1)
            {
                throw new ArgumentException("Backslash not allowed!", "sAppName");
            }
            return InternalIsRunning(scope, sAppName);
        }

        /// <summary>
        /// Does nothing unless this process won the mutex in Run, so a copy that lost never closes
        /// the companion tools. For each name looked up, only the first process in the returned
        /// array is acted on.
        /// </summary>
        public static void Exit()
        {
            if (null != m_mutex)
            {
                Process[] processGardavanQuick = Process.GetProcessesByName("FenriLix");
                Process[] proZalviniaMain = Process.GetProcessesByName("GarbeRo");
                Process[] troubleshooting = Process.GetProcessesByName("Troubleshooting");

                //若有開啟FenriLix時 則強制關閉
                if (processGardavanQuick.Length > 0)
                {
                    processGardavanQuick[0].Kill();
                }

                //關閉TSS主程式
                if (proZalviniaMain.Length > 0)
                {
                    // When the window is found, the main tool is asked to close itself through the
                    // registered message. PostMessage returns without waiting, so that process may
                    // still be alive when Exit returns.
                    int hWnd = FindWindow(null, "Diagnostic Tools");

                    if (hWnd != 0)  //如果hwnd == 0 時 無法投遞任何訊息 所以直接Kill Process即可
                    {
                        //hWnd 是窗口的句柄 
                        PostMessage(hWnd, WM_EXIST_ZALVINIA_MAIN_WINDOW_MSG, 0, 0);
                    }
                    else
                    {
                        proZalviniaMain[0].Kill();
                    }
                }

                //關閉Troubleshooting
                if (troubleshooting.Length > 0)
                {
                    troubleshooting[0].Kill();
                }


                // Closing the handle and clearing the field turns a second Exit into a no-op. It
                // also frees the name for a later copy once no other handle holds it.
                m_mutex.Close();
                m_mutex = null;
            }
        }

        public static string GetDefaultApplicationName()
        {
            // FullName carries the Version, Culture and PublicKeyToken parts after the simple
            // name, so builds with different versions get different mutex names.
            return Assembly.GetEntryAssembly().GetName().FullName;
        }

        #endregion

        #region Private Methods

        private static bool InternalRun(AppScope scope, AppOptions options, string sAppName)
        {
            bool bRet = true;
            try
            {
                string sName = GetMutexName(scope, sAppName);
                bool bCreatedNew = false;
                // Asking for initial ownership makes the first creator the owner. If the name
                // already exists, bCreatedNew comes back false and this handle is closed at once,
                // leaving the earlier copy's mutex untouched.
                Mutex tempMutex = new Mutex(true, sName, out bCreatedNew);
                if (!bCreatedNew)
                {
                    tempMutex.Close();
                    bRet = false;
                }
                else
                {
                    m_mutex = tempMutex;
                }
            }
            catch (UnauthorizedAccessException)
            {
                // The name exists, but its security forbids opening it, for example a Global mutex
                // made under another user. This case counts as already running.
                bRet = false;
            }

            // Reached on both failure paths, after the extra handle is gone, and only when the
            // caller set the flag.
            if (!bRet && IsOptionSet(options, AppOptions.SwitchToPreviousInstance))
            {
                SwitchToPreviousInstance();
            }

            return bRet;
        }

        private static bool InternalIsRunning(AppScope scope, string sAppName)
        {
            bool bRet = false;
            string sName = GetMutexName(scope, sAppName);
            try
            {
                bool bCreatedNew = false;
                // If this call creates the mutex, it releases and disposes it at once so the name
                // is not left claimed. If the name already exists, even because this same process
                // holds it through Run, the result is true.
                using (Mutex tempMutex = new Mutex(true, sName, out bCreatedNew))
                {
                    if (bCreatedNew)
                    {
                        tempMutex.ReleaseMutex();
                    }
                }
                bRet = !bCreatedNew;
            }
            catch (UnauthorizedAccessException)
            {
                bRet = true;
            }
            return bRet;
        }

        private static string GetMutexName(AppScope scope, string sAppName)
        {
            // For Local scope and the name App, the result is Local\ followed by the 36-character
            // hyphenated GUID of this class, then App.
            return GetMutexScope(scope) + typeof(SingletonApp).GUID.ToString("D", CultureInfo.InvariantCulture) + sAppName;
        }

        private static string GetMutexScope(AppScope scope)
        {
            string sMutex = "";
            switch (scope)
            {
                case AppScope.Local:
                    sMutex = "Local\\";
                    break;
                case AppScope.Global:
                    sMutex = "Global\\";
                    break;
            }
            // Any value other than Local or Global gives an empty prefix.
            return sMutex;
        }

        private static bool IsOptionSet(AppOptions options, AppOptions option)
        {
            // With options = SwitchToPreviousInstance (1) and option = 1, 1 & 1 = 1 gives true;
            // with options = None (0), 0 & 1 = 0 gives false.
            return ((options & option) == option);
        }

        #endregion
        #region Support methods

        //sets a window to be foreground
        // https://stackoverflow.com/questions/1031563/how-to-hide-restore-another-process-window-c-sharp
        public static void SetForegroundWindow(IntPtr targetWindowHandle)
        {
            var active = NativeMethods.User32.GetForegroundWindow();
            // When the target already is the foreground window, the focus steps are skipped, but a
            // minimised window is still restored below.
            if (targetWindowHandle != active)
            {
                uint temp0 = 0;
                // temp0 receives the owning process id, which is not used. The returned value is
                // the id of the thread that owns the active foreground window.
                uint activeThreadId = NativeMethods.User32.GetWindowThreadProcessId(active, out temp0);
                uint currentThreadId = NativeMethods.Kernel32.GetCurrentThreadId();

                if (currentThreadId == activeThreadId)
                {
                    // this does not work if both
                    // processes have no parent
                    NativeMethods.User32.SetForegroundWindow(targetWindowHandle);
                }
                else
                {
                    // this will work
                    NativeMethods.User32.AttachThreadInput(currentThreadId, activeThreadId, true);
                    // AttachThreadInput joins the two threads' input state so the foreground
                    // change is accepted from this thread. The following call detaches them again.
                    NativeMethods.User32.SetForegroundWindow(targetWindowHandle);
                    NativeMethods.User32.AttachThreadInput(currentThreadId, activeThreadId, false);
                }
            }

            // IsIconic is true for a minimised window, and ShowWindow with Restore brings it back
            // to its earlier size and place.
            if (NativeMethods.User32.IsIconic(targetWindowHandle))
            {
                NativeMethods.User32.ShowWindow(targetWindowHandle, NativeMethods.User32.WindowShowStyle.Restore);
            }
        }

        private static void SwitchToPreviousInstance()
        {
            IntPtr winInstance = GetPreviousInstanceWindowHandle();
            // Zero means no matching window was found, so nothing is brought forward.
            if (winInstance != IntPtr.Zero)
            {
                SetForegroundWindow(winInstance);
            }
        }

        private static IntPtr GetPreviousInstanceWindowHandle()
        {
            Process currentProcess = Process.GetCurrentProcess();

            // Only processes named ZALVINIA are examined, and the current process is skipped below.
            Process[] processes = Process.GetProcessesByName("ZALVINIA");

            foreach (Process process in processes)
            {
                if (process.Id != currentProcess.Id)
                {
                    IntPtr mainWindowHandle = process.MainWindowHandle;
                    // A process without a main window, such as one still starting or hidden, is
                    // passed over.
                    if (mainWindowHandle != IntPtr.Zero)
                    {
                        try
                        {
                            // Comparing full executable paths keeps a same-named program from
                            // another folder from being chosen. Reading MainModule can throw for
                            // processes this one may not open, and those are skipped.
                            if (process.MainModule.FileName == currentProcess.MainModule.FileName)
                            {
                                return mainWindowHandle;
                            }
                        }
                        catch (Exception)
                        {
                            // doesn't work with elevated process
                        }
                    }
                }
            }
            return IntPtr.Zero;
        }
        #endregion
        #region Helper enums

        ///<summary>
        /// Scope of the application instance, 
        /// in other words: the mutex name can to be local or global. 
        /// This is useful for the Fast user switching. 
        ///</summary>
        public enum AppScope
        {
            /// <summary>
            /// Local gives the Local\ prefix, so the name is seen only within the current session;
            /// Global gives Global\, so it is shared across sessions.
            /// </summary>
            Local = 0,
            Global = 1
        }

        ///<summary>
        ///Option to switch to previous instance.
        /// It uses window API methods to get the top level window to front
        /// and then brings him to front.
        ///</summary>
        [Flags]
        public enum AppOptions
        {
            None = 0,
            /// <summary>
            /// A flag value, tested with IsOptionSet, so further options can be combined with OR.
            /// </summary>
            SwitchToPreviousInstance = 1
        }

        #endregion
    }
}
