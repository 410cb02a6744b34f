/*
 * Declares the managed COM interop definitions for the Background Intelligent Transfer Service.
 * These are the enums and structs that match its native types, the interfaces for manager, job,
 * file, error, callback and enumerators, and the coclass used to create the manager. The
 * interfaces derive from IUnknown and are called by vtable slot, so the member order in each one
 * must match the native order. Reordering or removing a member shifts every later call. Methods
 * return void, so the runtime turns a failing HRESULT into an exception. BG_JOB_STATE,
 * BG_FILE_INFO and BG_JOB_PROGRESS are public because BitsManager and BitsJob expose them; every
 * other type here is internal.
 */
using System;
using System.Runtime.InteropServices;

namespace BitsLib {
    #region Enum Definitions

    /// <summary>
    /// Values start at 1 and each member adds 1, giving 1 through 5. They must stay equal to the
    /// native constants.
    /// </summary>
    internal enum BG_AUTH_SCHEME {

        BG_AUTH_SCHEME_BASIC = 1,
        BG_AUTH_SCHEME_DIGEST = BG_AUTH_SCHEME_BASIC + 1,
        BG_AUTH_SCHEME_NTLM = BG_AUTH_SCHEME_DIGEST + 1,
        BG_AUTH_SCHEME_NEGOTIATE = BG_AUTH_SCHEME_NTLM + 1,
        BG_AUTH_SCHEME_PASSPORT = BG_AUTH_SCHEME_NEGOTIATE + 1

    };

    internal enum BG_AUTH_TARGET {
        BG_AUTH_TARGET_SERVER = 1,
        BG_AUTH_TARGET_PROXY = BG_AUTH_TARGET_SERVER + 1
    };

    /// <summary>
    /// The error context says where an error arose. BitsJob.GetError only traces it.
    /// </summary>
    internal enum BG_ERROR_CONTEXT {

        BG_ERROR_CONTEXT_NONE = 0,
        BG_ERROR_CONTEXT_UNKNOWN = 1,
        BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
        BG_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION = 3,
        BG_ERROR_CONTEXT_LOCAL_FILE = 4,
        BG_ERROR_CONTEXT_REMOTE_FILE = 5,
        BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6

    };

    /// <summary>
    /// Each member is a single bit, so values combine with OR. BitsManager ORs three of them into
    /// SetNotifyFlags and passes DISABLE alone to stop notifications.
    /// </summary>
    [Flags]
    internal enum BG_JOB_NOTIFICATION_TYPE : uint {

        BG_NOTIFY_JOB_TRANSFERRED = 0x0001,
        BG_NOTIFY_JOB_ERROR = 0x0002,
        BG_NOTIFY_DISABLE = 0x0004,
        BG_NOTIFY_JOB_MODIFICATION = 0x0008
    };

    /// <summary>
    /// The implicit values run 0 to 3 in declaration order, so FOREGROUND, which CreateJob sets, is
    /// 0.
    /// </summary>
    internal enum BG_JOB_PRIORITY {

        BG_JOB_PRIORITY_FOREGROUND,
        BG_JOB_PRIORITY_HIGH,
        BG_JOB_PRIORITY_NORMAL,
        BG_JOB_PRIORITY_LOW
    }

    internal enum BG_JOB_PROXY_USAGE {
        BG_JOB_PROXY_USAGE_PRECONFIG,
        BG_JOB_PROXY_USAGE_NO_PROXY,
        BG_JOB_PROXY_USAGE_OVERRIDE
    };


    /// <summary>
    /// The implicit values run 0 to 8 in declaration order. UNKNOWN = 1001 lies outside that range,
    /// and BitsJob.GetState uses it as its starting value.
    /// </summary>
    public enum BG_JOB_STATE {

        BG_JOB_STATE_QUEUED,
        BG_JOB_STATE_CONNECTING,
        BG_JOB_STATE_TRANSFERRING,
        BG_JOB_STATE_SUSPENDED,
        BG_JOB_STATE_ERROR,
        BG_JOB_STATE_TRANSIENT_ERROR,
        BG_JOB_STATE_TRANSFERRED,
        BG_JOB_STATE_ACKNOWLEDGED,
        BG_JOB_STATE_CANCELLED,
        BG_JOB_STATE_UNKNOWN = 1001

    };

    /// <summary>
    /// DOWNLOAD is 0 and is the type BitsManager.CreateJob requests.
    /// </summary>
    internal enum BG_JOB_TYPE {
        BG_JOB_TYPE_DOWNLOAD,
        BG_JOB_TYPE_UPLOAD,
        BG_JOB_TYPE_UPLOAD_REPLY,
        BG_JOB_TYPE_UNKNOWN
    };

    #endregion

    #region Structs
    
    /// <summary>
    /// Target and Scheme indicate which credentials the union holds. Sequential layout keeps the
    /// fields in declaration order.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    internal struct BG_AUTH_CREDENTIALS {

        public BG_AUTH_TARGET Target;
        public BG_AUTH_SCHEME Scheme;
        public BG_AUTH_CREDENTIALS_UNION Credentials;
    };
    
    /// <summary>
    /// Only the basic user-name and password member of the native union is declared.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct BG_AUTH_CREDENTIALS_UNION {
        public BG_BASIC_CREDENTIALS Basic;
    };

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct BG_BASIC_CREDENTIALS {

        /// <summary>
        /// LPWStr marshals each string as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string UserName;

        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Password;
    };

    /// <summary>
    /// Each element marshals as two string pointers, the remote URL and the local path. AddFileSet
    /// receives an array of these, one element per file.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct BG_FILE_INFO {

        [MarshalAs(UnmanagedType.LPWStr)]
        public string RemoteName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string LocalName;
    };
    
    /// <summary>
    /// Pack = 8 aligns the 64-bit counters. Completed is a 4-byte BOOL that is nonzero when the
    /// file is finished.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    internal struct BG_FILE_PROGRESS {

        public ulong BytesTotal;
        public ulong BytesTransferred;
        public int Completed;
    };

    /// <summary>
    /// BytesTotal can equal BitsManager.BG_SIZE_UNKNOWN until the size is known, which
    /// ComputePercentComplete checks.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    public struct BG_JOB_PROGRESS {

        public ulong BytesTotal;
        public ulong BytesTransferred;
        public uint FilesTotal;
        public uint FilesTransferred;
    };

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    internal struct BG_JOB_REPLY_PROGRESS {

        public ulong BytesTotal;
        public ulong BytesTransferred;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    internal struct BG_JOB_TIMES {
        public FILETIME CreationTime;
        public FILETIME ModificationTime;
        public FILETIME TransferCompletionTime;
    };

    /// <summary>
    /// A 64-bit time value split into two 32-bit halves, with the low half first.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    internal struct FILETIME {

        public uint dwLowDateTime;
        public uint dwHighDateTime;
    };

    #endregion

    #region Interfaces

    #region IBackgroundCopyCallback

    /// <summary>
    /// BitsCallback implements this interface and passes it to BITS, which calls these three
    /// methods by slot.
    /// </summary>
    [ComImport,
    Guid("97EA99C7-0186-4AD4-8DF9-C5B4E0ED6B22"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBackgroundCopyCallback {
        //
        // IBackgroundCopyCallback methods
        //

        void JobTransferred([In, MarshalAs(UnmanagedType.Interface)]
            IBackgroundCopyJob pJob);

        void JobError([In, MarshalAs(UnmanagedType.Interface)]
            IBackgroundCopyJob pJob, [In, MarshalAs(UnmanagedType.Interface)] IBackgroundCopyError pError);

        void JobModification([In, MarshalAs(UnmanagedType.Interface)]
            IBackgroundCopyJob pJob, [In] uint dwReserved);
    };
    #endregion

    #region IBackgroundCopyError
    /// <summary>
    /// MarshalAs(Error) on pCode marks the int as an HRESULT. BitsJob returns it as the job's error
    /// code and traces it in hex.
    /// </summary>
    [ComImport,
    Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBackgroundCopyError {
        //
        // IBackgroundCopyError methods
        //

        void GetError(out BG_ERROR_CONTEXT pContext,
            [MarshalAs(UnmanagedType.Error)] out int pCode);

        void GetFile([MarshalAs(UnmanagedType.Interface)]
            out IBackgroundCopyFile pVal);

        /// <summary>
        /// LanguageId takes a language ID such as BitsJob.GetThreadLangID returns.
        /// </summary>
        void GetErrorDescription(UInt32 LanguageId,
            [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);

        void GetErrorContextDescription(uint LanguageId,
            [MarshalAs(UnmanagedType.LPWStr)] out string pContextDescription);

        void GetProtocol([MarshalAs(UnmanagedType.LPWStr)] out string pProtocol);
    }
    #endregion

    #region IBackgroundCopyFile
    [ComImport,
    Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBackgroundCopyFile {
        //
        // IBackgroundCopyFile methods
        //

        void GetRemoteName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void GetLocalName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void GetProgress(out BG_FILE_PROGRESS pVal);
    }
    #endregion

    #region IBackgroundCopyJob
    /// <summary>
    /// BitsManager and BitsJob call a subset of these members. Every member must stay in place to
    /// keep the later slots aligned.
    /// </summary>
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("37668D37-507E-4160-9316-26306D150B12")]
    internal interface IBackgroundCopyJob {
        //
        // IBackgroundCopyJob methods
        //

        void AddFileSet(uint cFileCount, [MarshalAs(UnmanagedType.LPArray)] BG_FILE_INFO[] pFileSet);

        void AddFile([MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string LocalName);

        void EnumFiles([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles pEnum);

        void Suspend();

        void Resume();

        void Cancel();

        void Complete();

        void GetId(out Guid pVal);

        void GetType(out BG_JOB_TYPE pVal);

        void GetProgress(out BG_JOB_PROGRESS pVal);

        void GetTimes(out BG_JOB_TIMES pVal);

        void GetState(out BG_JOB_STATE pVal);

        void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);

        void GetOwner([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string Val);

        void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string Val);

        void GetDescription([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void SetPriority(BG_JOB_PRIORITY Val);

        void GetPriority(out BG_JOB_PRIORITY pVal);

        void SetNotifyFlags(uint Val);

        void GetNotifyFlags(out uint pVal);

        /// <summary>
        /// Declared as an IUnknown object so a BitsCallback can be passed. ReleaseJob passes null
        /// to remove the callback.
        /// </summary>
        void SetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] object Val);

        void GetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] out object pVal);

        /// <summary>
        /// The retry delay and no-progress timeout values are both in seconds.
        /// </summary>
        void SetMinimumRetryDelay(uint Seconds);

        void GetMinimumRetryDelay(out uint Seconds);

        void SetNoProgressTimeout(uint Seconds);

        void GetNoProgressTimeout(out uint Seconds);

        void GetErrorCount(out uint Errors);

        void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] string ProxyList,
            [MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);

        void GetProxySettings(out BG_JOB_PROXY_USAGE pProxyUsage,
            [MarshalAs(UnmanagedType.LPWStr)] out string pProxyList,
            [MarshalAs(UnmanagedType.LPWStr)] out string pProxyBypassList);

        void TakeOwnership();
    }
    #endregion

    #region IBackgroundCopyManager
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
    internal interface IBackgroundCopyManager {
        //
        // IBackgroundCopyManager methods
        //

        void CreateJob([MarshalAs(UnmanagedType.LPWStr)] string DisplayName, BG_JOB_TYPE Type,
            out Guid pJobId, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);

        /// <summary>
        /// jobID is passed by reference because the native method takes a GUID pointer. BindToJob
        /// passes its m_jobID field.
        /// </summary>
        void GetJob(ref Guid jobID, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);

        void EnumJobs(uint dwFlags, [MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyJobs ppEnum);

        void GetErrorDescription([MarshalAs(UnmanagedType.Error)] int hResult, uint LanguageId,
            [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
    }

    /// <summary>
    /// The BITS service's manager object.
    /// </summary>
    [ComImport, Guid("4991D34B-80A1-4291-83B6-3328366B9097")]
    internal class BackgroundCopyManager {
    }
    #endregion

    #region IEnumBackgroundCopyJobs
    /// <summary>
    /// This declaration of Next receives a single job per call and reports the number fetched, so
    /// celt is expected to be 1.
    /// </summary>
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD")]
    internal interface IEnumBackgroundCopyJobs {
        void Next(uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob rgelt, out uint pceltFetched);

        void Skip(uint celt);

        void Reset();

        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyJobs ppenum);

        void GetCount(out uint puCount);
    }
    #endregion

    #region IEnumBackgroundCopyFiles
    /// <summary>
    /// The same enumerator shape over a job's files, obtained from IBackgroundCopyJob.EnumFiles.
    /// </summary>
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40")]
    internal interface IEnumBackgroundCopyFiles {
        void Next(uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile rgelt, out uint pceltFetched);

        void Skip(uint celt);

        void Reset();

        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles ppenum);

        void GetCount(out uint puCount);
    }
    #endregion

    #endregion
}
