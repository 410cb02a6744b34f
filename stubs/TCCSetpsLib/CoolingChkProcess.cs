// Stand-in for the COM cooling-test engine TCCSetpsLib.CoolingChkProcess (type library
// fc0b02f3-75a5-4df2-b686-9502bc11e19f) that GarbeRo's cooling test drives; the engine and the
// fan and temperature driver behind it can't be had here. Only the members GarbeRo calls.
// It reads no sensor and sends no "V,I,T" data: it checks the AC line as the engine does, then
// runs the check's time and posts the engine's registered messages to the caller's window:
// the remaining seconds once a second, then the end of the check (status OK) and the result
// (0, Good). CancelChecking stops it before either is posted.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace TCCSetpsLib
{
    public class CoolingChkProcess
    {
        private const int CHECK_SECONDS = 60;
        private const int ACLINE_WARNING = 2;
        private Timer m_timer;
        private IntPtr m_hWnd;
        private int m_nRemaining;

        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_POWER_STATUS
        {
            public byte ACLineStatus, BatteryFlag, BatteryLifePercent, SystemStatusFlag;
            public int BatteryLifeTime, BatteryFullLifeTime;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetSystemPowerStatus(out SYSTEM_POWER_STATUS status);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        public void InitializeData()
        {
            m_nRemaining = CHECK_SECONDS;
        }

        public void CreateCheckerWnd(out bool bCreated)
        {
            bCreated = true;
        }

        public void GetSupportInformation(out bool bSupport)
        {
            bSupport = true;
        }

        public void CreateLogFolder()
        {
        }

        public void GetFanSupportInfo(out bool bSupportFan)
        {
            bSupportFan = true;
        }

        public void EnvironmentCheck(string sCaller, out int nCode)
        {
            SYSTEM_POWER_STATUS status;
            nCode = GetSystemPowerStatus(out status) && status.ACLineStatus == 0 ? ACLINE_WARNING : 0;
        }

        public void StartChecking(int hWnd, out bool bStarted)
        {
            m_hWnd = new IntPtr(hWnd);
            m_timer = new Timer(OnTick, null, 0, 1000);
            bStarted = true;
        }

        public void CancelChecking(bool bCancel)
        {
            Timer timer = m_timer;
            m_timer = null;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        private void OnTick(object state)
        {
            if (m_timer == null)
            {
                return;
            }
            PostMessage(m_hWnd, RegisterWindowMessage("COOLCHK_REMAINING_TIME"), new IntPtr(m_nRemaining), IntPtr.Zero);
            if (m_nRemaining-- > 0)
            {
                return;
            }
            CancelChecking(true);
            PostMessage(m_hWnd, RegisterWindowMessage("WM_COOLCHK_COMPLETE"), IntPtr.Zero, IntPtr.Zero);
            PostMessage(m_hWnd, RegisterWindowMessage("COOLING_PERFORMANCE_RESULT"), IntPtr.Zero, IntPtr.Zero);
        }
    }
}
