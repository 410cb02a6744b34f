/*
 * Drives startup of the cooling check through an external checker object and turns its numeric
 * result codes into warnings. InitData must run first. It creates and initializes the checker,
 * creates its window, confirms support, creates the log folder and reads whether a fan is present.
 * It ends the process when the window is missing, support is absent or the user declines the intro
 * dialog. Check maps a code to success or to a localized message in the shared msg field.
 * EnvironmentCheck and ErrorCheck call it and, on failure, stop a FenriLix process and show msg;
 * EnvironmentCheck then also ends this process.
 */
using System;
using System.Diagnostics;
using System.Windows;

using libGalbeNexInfo.Helper;
using GarbeRo.View;


namespace GarbeRo
{
    public static class Init
    {
        /// <summary>
        /// Shared checker instance. If construction fails it stays null, every later call in
        /// InitData throws and is logged, and the window-creation flag stays false.
        /// </summary>
        public static TCCSetpsLib.CoolingChkProcess coolingChkProcess = null;
        public static TCCSetpsLib.DIAGNOSTIC_RESULT diagnostic_result;
        /// <summary>
        /// Result codes the checker returns. Check matches their integer values directly.
        /// </summary>
        enum CheckCode
        {
            /*Done to success*/CHECK_SUCCESS = 0,
            INTERNAL_ERROR = 1,/*error exist result*/
            ACLINE_WARNING = 2,/*check ac line error*/
            APPLICATION_WARNING = 3,/*check other application error*/
            CPUFREQ_WARNING = 4,/*check cpu frequence error*/
            PEAKSHIFT_WARNING = 5,/*check peakshift error*/
            TVALZ_ERROR = 6,     /*TVALZ SET ERROR*/
            FANSPEED_WARNING = 7,/*check fanspeed error*/
            ACREMOVE_WARNING = 8,/*check ac removed error*/
            BATTREMOVE_WARNING = 9,/*Batt removed error*/
            COOLINGMODULE_WARNING  = 10, /*Back up cooling module error*/
            SYSTEMOFF_WARNING = 11,     /*Log system off error */
        }
        public static bool isLastRes = false; // check result enable ture , disable false
        public static bool IsInit = false;
        /// <summary>
        /// Starts true and is written by GetFanSupportInfo. It selects which introduction text
        /// InitData shows.
        /// </summary>
        public static bool bSupportFan = true;
        public static void InitData()
        {
            LogHelper.WriteWithMethod("begin");
            // Each checker call is wrapped separately, so a failure is logged and the next step
            // still runs. Only the flags tested below decide whether the process stops.
            try
            {
                coolingChkProcess = new TCCSetpsLib.CoolingChkProcess();
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
            try
            {
                coolingChkProcess.InitializeData();
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

            bool isCreate = false;
            try
            {
                coolingChkProcess.CreateCheckerWnd(out isCreate);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

            // The checker window is required. If it was not created, the process is killed at once
            // with no message.
            if (!isCreate)
            {
                Process.GetCurrentProcess().Kill();
            }

            bool isSupport = false;
            try
            { 
                coolingChkProcess.GetSupportInformation(out isSupport);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
            // Unsupported hardware shows a not-supported notice, and the process is killed once
            // that dialog closes.
            if (!isSupport)
            {
                ElsaTecView view = new ElsaTecView((string)Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"), (string)Application.Current.FindResource("IDS_NOT_SUPPORT"),
                                                               VelveRa.OK);
                view.ShowDialog();
                Process.GetCurrentProcess().Kill();
            }
            try
            {
                coolingChkProcess.CreateLogFolder();
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
            try
            {
                coolingChkProcess.GetFanSupportInfo(out bSupportFan);
                LogHelper.WriteWithMethod("bSupportFan = " + bSupportFan);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

            // Both branches show the same kind of dialog and differ only in the text resource: fan
            // versus fanless.
            if (bSupportFan)
            {
                // Skipped when the launch state equals "/Q". Any other state shows the dialog,
                // including null from a launch without a state argument.
                if (App.current_state != App.App_state)
                {
                    ZalviniaFirstMessageBoxView firstView = new ZalviniaFirstMessageBoxView((string)Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"),
                                                                       (string)Application.Current.FindResource("IDS_DT_COOLING_WITH_FAN_INTRODUCE"), true, true);
                    firstView.ShowDialog();
                    bool? ret = firstView.DialogResult;
                    // The second test is implied by the first, so only an explicit false result
                    // ends the process. A true or null result continues.
                    if ((ret == false) && (ret != null))
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
                
            }
            else
            {
                if (App.current_state != App.App_state)
                {
                    ZalviniaFirstMessageBoxView firstView = new ZalviniaFirstMessageBoxView((string)Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"),
                                                                       (string)Application.Current.FindResource("IDS_DT_COOLING_WITH_FANLESS_INTRODUCE"), true, true);
                    firstView.ShowDialog();
                    bool? ret = firstView.DialogResult;
                    if ((ret == false) && (ret != null))
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
           
            LogHelper.WriteWithMethod("end");
             
        }
        public static string msg = string.Empty;
        /// <summary>
        /// Maps a checker code to success or a warning text in msg. Returns true for 0 and for any
        /// code not listed, so unknown codes pass; INTERNAL_ERROR and TVALZ_ERROR share
        /// one message.
        /// </summary>
        public static bool Check(int checkNum)
        {
            // msg is shared and written only for listed warning codes, so after a success it still
            // holds the text of the last failure. For example, Check(7) sets the fan-speed text
            // and returns false, while Check(12) falls to default and returns true.
            bool ischeckResult = false;

            switch (checkNum)
            {
                case (int)CheckCode.CHECK_SUCCESS: //Done
                    ischeckResult = true;
                    break;
                case (int)CheckCode.FANSPEED_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_FANSPEED");
                    break;
                case (int)CheckCode.ACREMOVE_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_ACREMOVE");
                    break;
                case (int)CheckCode.BATTREMOVE_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_BAT_CHANGED");
                    break;
                case (int)CheckCode.SYSTEMOFF_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_SYSTEMOFF");
                    break;
                case (int)CheckCode.PEAKSHIFT_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_PEAKSHIFT");
                    break;          
                case (int)CheckCode.ACLINE_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_ACLINE");
                    break;
                case (int)CheckCode.APPLICATION_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_APPLICATION");
                    break;                
                case (int)CheckCode.CPUFREQ_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_CPUFREQ");
                    break;
                case (int)CheckCode.COOLINGMODULE_WARNING:
                    msg = (string)Application.Current.FindResource("IDS_WARNING_COOLINGMODULE");
                    break;
                case (int)CheckCode.INTERNAL_ERROR:
                case (int)CheckCode.TVALZ_ERROR:
                    msg = (string)Application.Current.FindResource("IDS_INTERNAL_ERROR");
                    break;                
                default:
                    ischeckResult = true;
                    break;
            }

            return ischeckResult;
        }

        /// <summary>
        /// Fatal form of the check: on failure it kills the first process named "FenriLix" if one is
        /// running, hides the main window, shows msg and ends this process, so a false return is
        /// never seen by the caller.
        /// </summary>
        public static bool EnvironmentCheck(int checkNum)
        {
            bool ischeckResult = false;

            ischeckResult = Check(checkNum);
            if (!ischeckResult)
            {
                string fullprocessname = "FenriLix";
                // GetProcessesByName takes the name without an extension, and only the first match
                // is killed.
                Process[] qtp = Process.GetProcessesByName(fullprocessname);

                if (qtp.Length > 0)
                {
                    qtp[0].Kill();
                }
                // The main window is hidden before the modal message so only the warning shows.
                // The kill that follows means the return below is reached only on success.
                App.Current.MainWindow.Visibility = Visibility.Hidden;
                ElsaTecView view = new ElsaTecView((string)Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"), msg,
                                                               VelveRa.OK);
                view.ShowDialog();
                Process.GetCurrentProcess().Kill();
            }

            return ischeckResult;
        }

        /// <summary>
        /// Handles failure like EnvironmentCheck, except the main window stays visible and this
        /// process keeps running. The caller receives false and decides what to do next.
        /// </summary>
        public static bool ErrorCheck(int checkNum)
        {
            bool ischeckResult = false;

            ischeckResult = Check(checkNum);
            if (!ischeckResult)
            {
                string fullprocessname = "FenriLix";
                Process[] qtp = Process.GetProcessesByName(fullprocessname);

                if (qtp.Length > 0)
                {
                    qtp[0].Kill();
                }
                ElsaTecView view = new ElsaTecView((string)Application.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"), msg,
                                                               VelveRa.OK);
                view.ShowDialog();
            }

            return ischeckResult;
        }
    }
}
