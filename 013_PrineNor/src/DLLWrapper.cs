using System;
using System.Runtime.InteropServices;

namespace PrineNor
{
    /// <summary>
    /// declare dll function
    /// </summary>
    public class DLLWrapper
    {
        [DllImport("Kernel32.dll")]
        public static extern IntPtr LoadLibrary(String sFileName); //Loads the specified module into the address space of the calling process.The specified module may cause other modules to be loaded.
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr lib, String funcName); //Retrieves the address of an exported function or variable from the specified dynamic-link library (DLL).  
        [DllImport("Kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);  //Frees the loaded dynamic-link library (DLL) module and, if necessary, decrements its reference count.When the reference count reaches zero, the module is unloaded from the address space of the calling process and the handle is no longer valid. 

        [DllImport("GardavanPCHealthData.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 InitData();

        [DllImport("GardavanPCHealthData.dll",CharSet = CharSet.Unicode)]
        public static extern byte GetInternalsystemTemp();                  
 
        /// <summary>
        /// AC adaptor connect state
        /// </summary>
        /// <returns></returns>
        [DllImport("GardavanPCHealthData.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetACOnline();
 
        /// <summary>
        /// power save level
        /// </summary>
        /// <returns></returns>
        [DllImport("GardavanPCHealthData.dll", CharSet = CharSet.Unicode)]
        public static extern long GetSystemPowerConsumption();
    }
}
