/*
 * Wraps one BITS job COM interface and exposes its control and query calls as plain managed
 * methods, most of which trace entry and exit. BitsManager creates instances around the job it
 * created or bound, and around the job passed to each notification. Wrappers built on the same job
 * share that COM object and contain no release logic; BitsManager.ReleaseJob releases the job it
 * owns. A failing call raises its exception to the caller, except in GetErrorMsg, which turns any
 * exception into the returned text.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BitsLib {
    public class BitsJob {

        static TraceSource tsTracer = new TraceSource("BitsLib");

        private IBackgroundCopyJob m_job;

        /// <summary>
        /// P/Invoke that reads the calling thread's locale identifier. Only its low 16 bits are
        /// used, in GetThreadLangID.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", EntryPoint = "GetThreadLocale")]
        private static extern uint GetThreadLocale();

        /// <summary>
        /// The constructor is internal so that only this library wraps jobs. It stores the
        /// reference without making any call on it.
        /// </summary>
        internal BitsJob(IBackgroundCopyJob job) {

            tsTracer.TraceInformation("[BitsJob] ==>");
            m_job = job;
            tsTracer.TraceInformation("[BitsJob] <==");

        }

        public void Cancel() {

            tsTracer.TraceInformation("[Cancel] ==>");

            m_job.Cancel();

            tsTracer.TraceInformation("[Cancel] <==");
        }

        public void Resume() {

            tsTracer.TraceInformation("[Resume] ==>");

            m_job.Resume();

            tsTracer.TraceInformation("[Resume] <==");
        }

        /// <summary>
        /// Complete ends the job so BITS makes the transferred files available under their local
        /// names. BitsManager.CancelJob(false) makes the same call.
        /// </summary>
        public void Complete() {

            tsTracer.TraceInformation("[Complete] ==>");

            m_job.Complete();

            tsTracer.TraceInformation("[Complete] <==");
        }

        public string GetName() {

            tsTracer.TraceInformation("[GetName] ==>");

            string sName;

            m_job.GetDisplayName(out sName);
            tsTracer.TraceInformation("[GetName] <== sName [{0}]", sName);

            return sName;
        }

        public string GetDescription() {

            tsTracer.TraceInformation("[GetDescription] ==>");

            string sName;

            m_job.GetDescription(out sName);
            tsTracer.TraceInformation("[GetDescription] <== sName [{0}]", sName);

            return sName;
        }

        public BitsLib.BG_JOB_STATE GetState() {

            tsTracer.TraceInformation("[GetState] ==>");

            // The UNKNOWN value (1001) only gives the variable a starting value; the out parameter
            // overwrites it.
            BG_JOB_STATE bJobState = BG_JOB_STATE.BG_JOB_STATE_UNKNOWN;
            
            m_job.GetState(out bJobState);
            tsTracer.TraceInformation("[GetState] <== jobstate [{0}]", bJobState.ToString());

            return bJobState;
        }

        public BitsLib.BG_JOB_PROGRESS GetProgress() {

            BG_JOB_PROGRESS jobProgress;

            m_job.GetProgress(out jobProgress);

            return jobProgress;
        }

        /// <summary>
        /// Returns the HRESULT-style code of the job's current error, which the trace prints in
        /// hex; the error context is only traced. Any exception from either COM call propagates to
        /// the caller.
        /// </summary>
        public int GetError() {

            tsTracer.TraceInformation("[GetError] ==>");

            IBackgroundCopyError pError;

            m_job.GetError(out pError);

            BG_ERROR_CONTEXT context;
            int nErrorCode = 0;

            pError.GetError(out context, out nErrorCode);

            tsTracer.TraceInformation("[GetError] <== errcontext [{0}] nErrorCode [{1:x}]", context.ToString(), nErrorCode);

            return nErrorCode;

        }

        /// <summary>
        /// kernel32.dll GetThreadLocale hack to get the lang id
        /// </summary>
        private uint GetThreadLangID() {

            tsTracer.TraceInformation("[GetThreadLangID] ==>");
            
            // A locale ID keeps the language ID in its low word, so the mask keeps just that part.
            // For example, 0x00000409 & 0xffff gives 0x409.
            uint nUserLangID = (GetThreadLocale() & 0xffff);
            
            tsTracer.TraceInformation("[GetThreadLangID] <== nUserLangID [0x{0:x}]", nUserLangID);
            
            return nUserLangID;

        }

        public string GetErrorMsg() {

            tsTracer.TraceInformation("[GetErrorMsg] ==>");

            // Any failure, including asking a job that reports no error, yields the exception
            // message as the description rather than an exception. UI code can therefore display
            // the result directly.
            string sErrorDescription = "Undefined";

            try {

                IBackgroundCopyError pError;

                m_job.GetError(out pError);
                pError.GetErrorDescription(GetThreadLangID(), out sErrorDescription);

            }
            catch (Exception e) {

                tsTracer.TraceEvent(TraceEventType.Error, 0, "[GetErrorMsg] exception! [{0}]", e.Message);
                sErrorDescription = e.Message;

            }

            tsTracer.TraceInformation("[GetErrorMsg] <== sErrorDescription [{0}]", sErrorDescription);

            return sErrorDescription;

        }

        public int ComputePercentComplete() {

            tsTracer.TraceInformation("[ComputePercentComplete] ==>");

            int nPercentComplete = 0;
            BG_JOB_PROGRESS jobProgress;

            m_job.GetProgress(out jobProgress);
            // Percent stays 0 when the total size is unknown (BG_SIZE_UNKNOWN) or zero, which also
            // avoids a divide by zero.
            if (jobProgress.BytesTotal != BitsManager.BG_SIZE_UNKNOWN) {

                if (jobProgress.BytesTotal > 0) {

                    // Integer division truncates the result. For example, 2,500 of 10,000 bytes
                    // gives 250000 / 10000 = 25.
                    nPercentComplete = (int)((jobProgress.BytesTransferred * 100) / jobProgress.BytesTotal);

                }

            }
            
            tsTracer.TraceInformation("[ComputePercentComplete] <== nPercentComplete [{0}]", nPercentComplete);

            return nPercentComplete;

        }

    }

}
