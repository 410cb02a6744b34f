using System;

using System.Runtime.InteropServices;
using libGalbeNexInfo.Helper;
using GarbeRo.Model;

namespace GarbeRo.ViewModel
{
    public class DLLWrapper
    {
        #region [DLL Import Functions]

        /// <summary>
        /// The Unicode charset makes lpData marshal as a UTF-16 string. cbData is set by the
        /// caller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public string lpData;
        }

        /// <summary>
        ///      send message
        /// </summary>
        /// <param name="hWnd">the handle of the window to which the message is to be sent. </param>
        /// <param name="Msg">specifies the message to be sent</param>
        /// <param name="wParam">Specifies additional message-specific information.</param>
        /// <param name="lParam">Specifies additional message-specific information.</param>
        /// <returns>The return value specifies the result of the message processing; it depends on the message sent.</returns>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Places (posts) a message in the message queue associated with the thread 
        /// that created the specified window and returns without waiting for the 
        /// thread to process the message.
        /// </summary>
        /// <param name="hWnd">A handle to the window whose window procedure is to 
        /// receive the message. 
        /// If this parameter is HWND_BROADCAST, the message is sent to all top-level 
        /// windows in the system, including disabled or invisible unowned windows, 
        /// overlapped windows, and pop-up windows.
        /// If this parameter is NULL, the function behaves like a call to PostThreadMessage 
        /// with the dwThreadId parameter set to the identifier of the current thread.</param>
        /// <param name="Msg">The message to be posted.</param>
        /// <param name="wParam">The message parameter.</param>
        /// <param name="lParam">The message parameter.</param>
        /// <returns>If the function succeeds, the return value is true.
        /// If the function fails, the return value is false.
        /// </returns>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        public static extern int PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 窓ハンドルを使用して、指定したメッセージをウィンドウのプロシージャに送ります。
        /// SendMessage + CopyStruct
        /// </summary>
        /// <param name="hWnd">メッセージを送る相手のウィンドウハンドルを指定します</param>
        /// <param name="Msg">送出するメッセージを定数値または、定数名で指定します</param>
        /// <param name="wParam">メッセージによって、それぞれ固有の値を引数に設定します</param>
        /// <param name="lParam">構造体を渡すので、Refキーワードを記入します</param>
        /// <returns>メッセージ処理の結果値を返します。</returns>
        [DllImport("User32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
        public static extern int SendCopyDataMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);
        /// <summary>
        ///  Start USB test
        /// </summary>
        /// <returns></returns>
        [DllImport("NordaNex.dll", CharSet = CharSet.Unicode)]
        public static extern int StartUSBTest();

        /// <summary>
        ///  End USB test
        /// </summary>
        [DllImport("NordaNex.dll", CharSet = CharSet.Unicode)]
        public static extern void EndUSBTest();

        /// <summary>
        ///  Feedback the test result on cooling performance test
        /// </summary>
        /// <param name="usFanSpeed">[Out] Return the fan's speed to this parameter</param>
        /// <param name="usCPUTemperature">[Out] Return the CPU's temperature to this parameter</param>
        [DllImport("NordaNex.dll", CharSet = CharSet.Unicode)]
        public static extern int FeedbackFanTestResult(out int usFanSpeed, out int usCPUTemperature);

        /// <summary>
        ///  Feedback the test result on disk test
        /// </summary>
        /// <param name="disk_Info">[Out] Return the Disk's information to this parameter</param>
        [DllImport("NordaNex.dll", CharSet = CharSet.Unicode)]
        public static extern void  FeedbackDiskTestResult(ref Hsdfeedback.DISK_TYPESTATUS disk_Info);

        /// <summary>
        ///  To Judge  IsDiskInfoRegExist
        /// </summary>
        [DllImport("NordaNex.dll", CharSet = CharSet.Unicode)]
        public static extern bool IsDiskInfoRegExist();

        /// <summary>
        ///  StartStressCPULoad
        /// </summary>
        [DllImport("NordaNex.dll", CharSet = CharSet.Unicode)]
        public static extern void StartStressCPULoad();

        /// <summary>
        ///  StopStressCPULoad
        /// </summary>
        [DllImport("NordaNex.dll", CharSet = CharSet.Unicode)]
        public static extern void StopStressCPULoad();

        /// <summary>
        /// Defines a new window message that is guaranteed to be unique throughout the system
        /// </summary>
        /// <param name="lpString"> Points to a null-terminated string that specifies the message to be registered</param>
        /// <returns>If the message is successfully registered, RegisterWindowMessage returns a message IntPtr in the range 0xC000 through 0xFFFF. If the function fails, the return value is 0</returns>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string lpString);
        #endregion

       
    }
}
