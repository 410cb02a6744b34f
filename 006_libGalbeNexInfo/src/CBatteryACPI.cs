using System;
using System.Text;
using System.Runtime.InteropServices;

namespace libGalbeNexInfo
{
    class CBatteryACPI
    {
       

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        // IOCTL_TVALZ_RUN_METHOD input buffer struct    
        struct IOBUF_RUN_METHOD_INPUT
        {
            public uint nStatus;
            public uint nSize;
            public ACPI_EVAL_INPUT_BUFFER Input;     
        };

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        // IOCTL_TVALZ_RUN_METHOD output buffer struct
        struct IOBUF_RUN_METHOD_OUTPUT
        {
            public uint nStatus;
            public uint nSize;
            public ACPI_EVAL_OUTPUT_BUFFER Output;            
        };

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        struct ACPI_EVAL_OUTPUT_BUFFER
        {
            public uint Signature;                  // ACPI_EVAL_OUTPUT_BUFFER_SIGNATURE
            public uint Length;                     // Data length of output buffer
            public uint Count;                      // The number of output parameters
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public ACPI_METHOD_ARGUMENT[] Argument;  // Variable length to hold the output parameters
        };

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        struct ACPI_EVAL_INPUT_BUFFER
        {
            public uint Signature;                  // ACPI_EVAL_INPUT_BUFFER_SIGNATURE
            public uint MethodNameAsUlong;          // ACPI method name
        };


        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        // Structure for an integer ACPI parameter
        struct ACPI_EVAL_INPUT_BUFFER_SIMPLE_INTEGER
        {
            public uint Signature;                  // ACPI_EVAL_INPUT_BUFFER_SIGNATURE
            public uint MethodNameAsUlong;          // ACPI method name
            public uint IntegerArgument;            // The integer argument
        };
       

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        // Structure for a string ACPI parameter
        struct ACPI_EVAL_INPUT_BUFFER_SIMPLE_STRING
        {
            public uint Signature;                  // ACPI_EVAL_INPUT_BUFFER_SIGNATURE
            public uint MethodNameAsUlong;          // ACPI method name
            public uint StringLength;               // strlen of the string
            public byte[] String;                  // variable length string
        };

        // The argument structure for internal use. It doesn't match with either ACPI_METHOD_ARGUMENT or 
        // ACPI_METHOD_ARGUMENT_V1 
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        struct ACPI_METHOD_ARGUMENT
        {
            public ushort Type;                     // acpi_arg_type 
            public ushort DataLength;               // Length of the data attached, else zero
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
            public byte[] Data;                     // Data buffer for external object. Variable length
        };

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        struct ACPI_EVAL_INPUT_BUFFER_COMPLEX
        {
            public uint Signature;                  // ACPI_EVAL_INPUT_BUFFER_SIGNATURE_COMPLEX
            public uint MethodNameAsUlong;          // ACPI method name
            public uint Size;                       // The size of the complete struct
            public uint ArgumentSize;               // The size of the package including elements and data
            public uint ArgumentCount;              // # of arguments
            private ACPI_METHOD_ARGUMENT[] Argument;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct TCHCTL_BATTERYINFO
        {
            [MarshalAs( UnmanagedType.ByValArray,SizeConst = 28 )]
            public byte[]    SerialNumber;
            public ushort    CycleCount;
            public ushort    TotalDischargeTime;
            public uint      TotalChargeCapacity;
            public uint      TotalDischargeCapacity;
            public ushort    TotalFullCapacityTime;
        };

        // TVALZ_1BMH, TVALZ_2BMH
         private const uint  TVALZ_1BMH_METHOD  = 0x31424D48;
         private const uint  TVALZ_2BMH_METHOD  = 0x32424D48;
        //SerialNumber field size in .C struct TCHCTL_BATTERYINFO:
        private const int   SERIALNUM_LEN       = 28;     

        // Signatures for IOBUF
        private const uint ACPI_EVAL_INPUT_BUFFER_SIGNATURE = 0x42696541;

        // ACPI Object types
        private const uint ACPI_METHOD_ARGUMENT_INTEGER = 0;
        private const uint ACPI_METHOD_ARGUMENT_STRING = 1;
        private const uint ACPI_METHOD_ARGUMENT_BUFFER = 2;
        private const uint ACPI_METHOD_ARGUMENT_PACKAGE = 3;

        private CTVALZ m_TVALZ = new CTVALZ();

      
        public string GetBatterySerialNumber(uint nBattIndex)
        {
            string sSerialNum = "";

            IOBUF_RUN_METHOD_INPUT g_Input = new IOBUF_RUN_METHOD_INPUT();
            g_Input.Input = new ACPI_EVAL_INPUT_BUFFER();
            try
            {

                bool bRC = m_TVALZ.OpenDriver();

                if (bRC)
                {
                    g_Input.nSize = (uint)Marshal.SizeOf(typeof(ACPI_EVAL_INPUT_BUFFER));
                    g_Input.Input.Signature = ACPI_EVAL_INPUT_BUFFER_SIGNATURE;

                    if (nBattIndex == 0)
                    {
                        g_Input.Input.MethodNameAsUlong = TVALZ_1BMH_METHOD;
                    }
                    else
                    {
                        g_Input.Input.MethodNameAsUlong = TVALZ_2BMH_METHOD;
                    }

                    int nInputSize = Marshal.SizeOf(g_Input);

                    int nMaxNumArgs = 6;

                    // Battery info structure size
                    int InfoStructSize = Marshal.SizeOf(typeof(TCHCTL_BATTERYINFO));

                    int OutputSize = Marshal.SizeOf(typeof(IOBUF_RUN_METHOD_OUTPUT)) +
                        (nMaxNumArgs * Marshal.SizeOf(typeof(ACPI_METHOD_ARGUMENT))) +
                        InfoStructSize;

                    IntPtr InputBuffer = Marshal.AllocHGlobal(nInputSize);

                    Marshal.StructureToPtr(g_Input, InputBuffer, false);

                    IntPtr OutputBuffer = Marshal.AllocHGlobal((int)OutputSize);

                    System.Threading.NativeOverlapped x = new System.Threading.NativeOverlapped();
                    IntPtr p_overlap = Marshal.AllocHGlobal(Marshal.SizeOf(x));
                    Marshal.StructureToPtr(x, p_overlap, false);

                    uint ncb = 0;


                    bRC = CTVALZ.DeviceIoControl(m_TVALZ.Driver,  // hDevice
                                 CTVALZ.IOCTL_TVALZ_RUN_METHOD,                  // dwIoControlCode
                                 InputBuffer,                                   // lpInBuffer - pointer to a buffer that contains the data required to perform the operation
                                 (uint)nInputSize,                                // nInBufferSize - size of the input buffer, in bytes
                                 OutputBuffer,                                  // pOutBuffer - pointer to a buffer that receives the operation's output data
                                 (uint)OutputSize,                                // nOutBufferSize - size of the output buffer, in bytes
                                 ref ncb,                                        // number of bytes returned 
                                 p_overlap                                      // OVERLAPPED
                                 );

                    Console.WriteLine("DeviceIoControl() returns bRC [{0}]", bRC);

                    if (!bRC)
                    {
                        Console.WriteLine("DeviceIoControl() failed with error [{0}]",Marshal.GetLastWin32Error());
                    }
                    else
                    {
                        // Marshal pointer to structure
                        var g_Output = (IOBUF_RUN_METHOD_OUTPUT)Marshal.PtrToStructure(OutputBuffer, typeof(IOBUF_RUN_METHOD_OUTPUT));

                        // parse returned structure
                        
                        if (g_Output.Output.Count == 6)
                        {
                            ACPI_METHOD_ARGUMENT arg = g_Output.Output.Argument[0];
                            
                            if(arg.Type == ACPI_METHOD_ARGUMENT_BUFFER)
                            {
                                if (arg.DataLength == SERIALNUM_LEN)
                                {
                                    string sData = Encoding.ASCII.GetString(arg.Data);

                                    bool bDataValid = false;
                                    for (int i = 0; i < sData.Length && !bDataValid; i++){ if (Convert.ToUInt32(sData[i]) > 0)bDataValid = true; }
                                    if(bDataValid == false) 
                                    {
                                        sSerialNum = "" ; 
                                    }
                                    else
                                    {
                                        
                                        sSerialNum = ProcessSerialNumber(sData);

                                    }
                                    
                                }
                            }
                            
                        }

                    }
                    Marshal.FreeHGlobal(InputBuffer);
                    Marshal.FreeHGlobal(OutputBuffer);
                    Marshal.FreeHGlobal(p_overlap);
                }
            }
            catch (Exception )
            {
                
            }
            finally
            {
                m_TVALZ.CloseDriver();
            }
            return sSerialNum;
        }

        public string ProcessSerialNumber(string sSerial)
        {
            StringBuilder sb = new StringBuilder("");

            if (sSerial.Length < 4){
                return sSerial;
            }
           
            string sLast4 = "";

            string sLast4Hex = sSerial.Substring(sSerial.Length-4);

            for (int i = 0; i < sLast4Hex.Length; i++)
            {
                char cChar = sLast4Hex[i];
                sLast4 += String.Format("{0:x2}", Convert.ToUInt32(cChar));
            }

            string sNewStd = sSerial.Substring(0, sSerial.Length - 4) + sLast4;
         
            for (int i = 0; i < sNewStd.Length; i++)
            {
                char cChar = sNewStd[i];
                if (Convert.ToUInt32(cChar) == 0)
                {
                    sb.Append(" ");
                }
                else
                {
                    sb.Append(cChar);
                }
            }

            return sb.ToString();
        }                    
    }
}
