/*
 * Tells whether an executable file carries one particular resource of at least a minimum size,
 * without running the file. IsTCInstaller maps the file as an image resource and looks up resource
 * type 134, name 1033, language 1033. It then checks the resource's byte count against RESHDRSIZE
 * and frees the module whenever it was loaded. Every failure along the way becomes a false result
 * rather than an exception reaching the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace PluginLib
{
    public class CompPkgInfo
    {
        #region Methods

        public static Boolean IsTCInstaller(string sFilePath)
        {
            Boolean bRC = false;
            IntPtr pModule = IntPtr.Zero;
            IntPtr pResInfo = IntPtr.Zero;
            UInt32 nResSize = 0;

            try
            {
                //
                // Get a handle to the executable file.
                //

                pModule = LoadLibraryExW(
                                        sFilePath,
                                        IntPtr.Zero,
                                        0x00000020      // LOAD_LIBRARY_AS_IMAGE_RESOURCE
                                        );
                // A zero handle means the file could not be mapped as an image. The throw only
                // reaches the empty catch, which leaves bRC false.
                if (IntPtr.Zero == pModule)
                {
                    throw new Exception("LoadLibraryExW failed.");
                }

                //
                // Find the specific resource in the executable file.
                //

                pResInfo = FindResourceExW
                    (
                    pModule,                    // module handle
                    (IntPtr)134,                // resource type
                    (IntPtr)1033,               // resource name
                    1033                        // resource language (English - US)
                    );

                // Small integers cast to IntPtr are read by the Win32 resource functions as
                // numeric IDs rather than string pointers, so 134 and 1033 match by ID. A zero
                // handle means no such resource exists in that language.
                if (IntPtr.Zero == pResInfo)
                {
                    throw new Exception("Couldn't find resource #134/1033.");
                }

                //
                // Get the size of the specific resource.
                //

                nResSize = SizeofResource(pModule, pResInfo);

                // RESHDRSIZE is 12 bytes, so a resource of 0 to 11 bytes fails, while 12 bytes or
                // more lets the method return true.
                if (nResSize < RESHDRSIZE)
                {
                    throw new Exception("Resource size is too small: " + nResSize);
                }

                bRC = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                //
                // Free the reference to the executable file.
                //

                if (IntPtr.Zero != pModule)
                {
                    // Runs on success and after every caught failure, so the mapped file is
                    // released even when the lookup stops early.
                    FreeLibrary(pModule);
                }
            }

            return bRC;
        }

        #endregion

        #region Imports

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryExW
        (
            string lpFileName,
            IntPtr hFile,
            UInt32 dwFlags
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Boolean FreeLibrary(IntPtr hModule);

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindResourceExW
        (
            IntPtr hModule,
            IntPtr lpType,
            IntPtr lpName,
            UInt16 wLanguage
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern UInt32 SizeofResource
        (
            IntPtr hModule,
            IntPtr hResInfo
        );

        #endregion

        #region Data

        /// <summary>
        /// Three 32-bit integers, 12 bytes: the smallest resource size IsTCInstaller accepts.
        /// </summary>
        private const Int32 RESHDRSIZE = sizeof(Int32) * 3;

        #endregion
    }
}
