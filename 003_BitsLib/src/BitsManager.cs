/*
 * Owns a connection to the BITS manager and at most one job at a time, either a new download job
 * or an existing job bound by its GUID string. When a UI control and a status delegate are
 * supplied, BitsCallback notifications pass through the OnJob handlers. They are then marshalled
 * onto the control's dispatcher thread, where the delegate receives a fresh BitsJob wrapper.
 * Callers must call ReleaseJob before creating or binding another job, and must call Release to
 * free both COM objects when finished.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace BitsLib {

    public class BitsManager {

        static TraceSource tsTracer = new TraceSource("BitsLib");

        /// <summary>
        /// All 64 bits set: the value BITS reports for a size it does not yet know.
        /// BitsJob.ComputePercentComplete compares against it.
        /// </summary>
        public const ulong BG_SIZE_UNKNOWN = 0xFFFFFFFFFFFFFFFF;

        private IBackgroundCopyManager m_bcm;
        /// <summary>
        /// m_job is non-null while a job is created or bound. CreateJob and BindToJob throw while
        /// it is set, and ReleaseJob clears it.
        /// </summary>
        private IBackgroundCopyJob m_job;

        /// <summary>
        /// With the parameterless constructor, m_ctrlUI and m_dlgJobStatusChange stay null.
        /// Notifications from a job made by CreateJob then only reach the error trace in
        /// InvokeJobStatusDelegate.
        /// </summary>
        private UserControl m_ctrlUI;

        private Guid m_jobID = Guid.Empty;

        public delegate void JobStatusChangeDelegate(Object oSender, BitsJob job);
        private JobStatusChangeDelegate m_dlgJobStatusChange;

        public BitsManager() {

            tsTracer.TraceInformation("[BitsManager] ==>");

            // Creating the COM class starts the BITS manager, and the cast queries it for
            // IBackgroundCopyManager. Any failure throws out of the constructor.
            m_bcm = (IBackgroundCopyManager)new BackgroundCopyManager();

            tsTracer.TraceInformation("[BitsManager] <==");
        }

        public BitsManager(UserControl ctrlUI, JobStatusChangeDelegate dlgJobStatusChange) {

            tsTracer.TraceInformation("[BitsManager] ==> ctrlUI [{0}] dlgJobStatusChange [{1}]", ctrlUI, dlgJobStatusChange);

            m_ctrlUI = ctrlUI;
            m_dlgJobStatusChange = dlgJobStatusChange;

            m_bcm = (IBackgroundCopyManager)new BackgroundCopyManager();

            tsTracer.TraceInformation("[BitsManager] <==");
        }

        public string CreateJob(string sJobName, string sJobDescription, BG_FILE_INFO[] arFiles,
            uint nDownloadTimeout) {

            tsTracer.TraceInformation("[CreateJob] ==> sJobName [{0}] sJobDescription [{1}] arFiles [{2}] nDownloadTimeout [{3}]", sJobName, sJobDescription, arFiles, nDownloadTimeout);

            if (m_job != null) {
                throw new InvalidOperationException("BindToJob() called when m_job not null!");
            }

            // CreateJob fills both m_jobID and m_job. A new BITS job starts suspended and nothing
            // in this method resumes it, so the caller must call BitsJob.Resume.
            m_bcm.CreateJob(sJobName, BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out m_jobID, out m_job);

            m_job.SetPriority(BG_JOB_PRIORITY.BG_JOB_PRIORITY_FOREGROUND);
            
            m_job.SetDescription(sJobDescription);

            // arFiles must not be null because its Length supplies the file count. An empty array
            // is passed to BITS as zero files.
            m_job.AddFileSet((uint)arFiles.Length, arFiles);

            // Callbacks are bound here even without a status delegate, unlike in BindToJob.
            BindCallbacks(m_job);

            // Both values are in seconds. 600 sets ten minutes between retries after a transient
            // error. nDownloadTimeout limits how long the job may go without progress before BITS
            // moves it to the error state.
            m_job.SetMinimumRetryDelay(600u);
            m_job.SetNoProgressTimeout(nDownloadTimeout);

            string sJobGuid = m_jobID.ToString();

            tsTracer.TraceInformation("[CreateJob] <== Job ID [{0}]", sJobGuid);

            return sJobGuid;
        }
                
        private void BindCallbacks(IBackgroundCopyJob job) {

            tsTracer.TraceInformation("[BindCallbacks] ==>");

            // A new callback object is made for each binding. The only references to it are this
            // manager's handler subscriptions and the one handed to BITS.
            BitsCallback cb = new BitsCallback();

            cb.JobModified += new EventHandler<BitsCallback.NotificationEventArgs>(OnJobModifiedEvent);
            cb.JobError += new EventHandler<BitsCallback.NotificationEventArgs>(OnJobErrorEvent);
            cb.JobTransferred += new EventHandler<BitsCallback.NotificationEventArgs>(OnJobTransferredEvent);

            job.SetNotifyInterface(cb);

            // The flags combine with bitwise OR: 0x0008 | 0x0002 | 0x0001 = 0x000B.
            // BG_NOTIFY_DISABLE is left out.
            uint nNotifyFlags = (uint)(BG_JOB_NOTIFICATION_TYPE.BG_NOTIFY_JOB_MODIFICATION | BG_JOB_NOTIFICATION_TYPE.BG_NOTIFY_JOB_ERROR | BG_JOB_NOTIFICATION_TYPE.BG_NOTIFY_JOB_TRANSFERRED);
            
            job.SetNotifyFlags(nNotifyFlags);

            tsTracer.TraceInformation("[BindCallbacks] <==");
        }

        /// <summary>
        /// Returns null, not an exception, when the GUID string is malformed or no job is found,
        /// because the catch only traces the error. The guard against an already bound job still
        /// throws.
        /// </summary>
        public BitsJob BindToJob(string sJobGuid) {

            tsTracer.TraceInformation("[BindToJob] ==> sJobGuid [{0}] m_dlgJobStatusChange [{1}]", sJobGuid, m_dlgJobStatusChange);
            
            BitsJob bJobFound = null;

            if (m_job != null) {
                throw new InvalidOperationException("BindToJob() called when m_job not null!");
            }

            try {

                m_jobID = new System.Guid(sJobGuid);
                m_bcm.GetJob(ref m_jobID, out m_job);

                if (m_job != null) {

                    // Notifications are only subscribed when a status delegate exists to receive
                    // them.
                    if (m_dlgJobStatusChange != null) {
                        BindCallbacks(m_job);
                    }

                    bJobFound = new BitsJob(m_job);

                }
            }
            catch (Exception e) {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "[BindToJob] exception! [{0}]", e.Message);
            }

            tsTracer.TraceInformation("[BindToJob] <== bJobFound [{0}]", bJobFound);
            
            return bJobFound;
        }

        public void ReleaseJob(bool bDisableCallbacks) {

            tsTracer.TraceInformation("[ReleaseJob] ==> bDisableCallbacks [{0}]", bDisableCallbacks);

            if (m_job != null) {

                try {

                    // Notify flags are cleared before the interface is removed, so BITS stops
                    // sending notifications first. A failure in either call is only traced, so the
                    // release below still happens.
                    if (bDisableCallbacks) {
                        m_job.SetNotifyFlags((uint)BG_JOB_NOTIFICATION_TYPE.BG_NOTIFY_DISABLE);
                        m_job.SetNotifyInterface(null);
                    }
                }
                catch (Exception e) {
                    tsTracer.TraceEvent(TraceEventType.Warning, 0, "[ReleaseJob] exception [{0}]", e.Message);
                }
                
                // ReleaseComObject drops the runtime wrapper's COM reference now rather than at
                // garbage collection. Setting m_job to null lets CreateJob or BindToJob run again.
                Marshal.ReleaseComObject(m_job);
                m_job = null;
            }

            tsTracer.TraceInformation("[ReleaseJob] <==");
        }

        /// <summary>
        /// Releases the job before the manager. Afterwards m_bcm is null, so this instance cannot
        /// create or bind jobs again.
        /// </summary>
        public void Release(bool bDisableCallbacks) {

            tsTracer.TraceInformation("[Release] ==> bDisableCallbacks [{0}]", bDisableCallbacks);

            ReleaseJob(bDisableCallbacks);

            if (m_bcm != null) {
                Marshal.ReleaseComObject(m_bcm);
                m_bcm = null;
            }

            tsTracer.TraceInformation("[Release] <==");
        }

        /// <summary>
        /// Runs on the notification thread. Dispatcher.Invoke blocks that thread until the delegate
        /// has run on the control's UI thread, passing this manager and a new BitsJob wrapper as
        /// the delegate's two arguments.
        /// </summary>
        private void InvokeJobStatusDelegate(IBackgroundCopyJob job) {

            tsTracer.TraceInformation("[InvokeJobStatusDelegate] ==> m_ctrlUI [{0}] m_dlgJobStatusChange [{1}]", m_ctrlUI, m_dlgJobStatusChange);
            
            if (m_ctrlUI != null && m_dlgJobStatusChange != null) {

                object[] args = new object[2];

                args[0] = this;
                args[1] = new BitsJob(job);

                m_ctrlUI.Dispatcher.Invoke(m_dlgJobStatusChange, args);
            }
            else {
                tsTracer.TraceEvent(TraceEventType.Error, 0, "[InvokeJobStatusDelegate] m_dlgJobStatusChange is null!");
            }

            tsTracer.TraceInformation("[InvokeJobStatusDelegate] <==");
        }

        private void OnJobModifiedEvent(object sender, BitsCallback.NotificationEventArgs e) {

            tsTracer.TraceInformation("[OnJobModifiedEvent] ==> thread ID [{0}]", System.Threading.Thread.CurrentThread.ManagedThreadId);

            InvokeJobStatusDelegate(e.Job);

            tsTracer.TraceInformation("[OnJobModifiedEvent] <== thread ID [{0}]", System.Threading.Thread.CurrentThread.ManagedThreadId);

        }

        private void OnJobErrorEvent(object sender, BitsCallback.NotificationEventArgs e) {

            tsTracer.TraceInformation("[OnJobErrorEvent] ==> thread ID [{0}]", System.Threading.Thread.CurrentThread.ManagedThreadId);

            // Reads the error code, which BitsJob.GetError also writes to the trace, and then
            // forwards the same job to the status delegate.
            BitsJob j = new BitsJob(e.Job);
            int nJobError = j.GetError();

            InvokeJobStatusDelegate(e.Job);

            tsTracer.TraceInformation("[OnJobErrorEvent] <==");
        }

        private void OnJobTransferredEvent(object sender, BitsCallback.NotificationEventArgs e) {

            tsTracer.TraceInformation("[OnJobTransferredEvent] ==> thread ID [{0}]", System.Threading.Thread.CurrentThread.ManagedThreadId);

            InvokeJobStatusDelegate(e.Job);

            tsTracer.TraceInformation("[OnJobTransferredEvent] <==");
        }

        /// <summary>
        /// bCancel true cancels the job and false completes it. Exceptions are traced as warnings
        /// instead of thrown, and m_job stays set, so ReleaseJob is still needed afterwards.
        /// </summary>
        public void CancelJob(bool bCancel) {

            tsTracer.TraceInformation("[CancelJob] ==> bCancel [{0}]", bCancel);

            if (m_job != null) {

                try {

                    if (bCancel) {
                        m_job.Cancel();
                    }
                    else {
                        m_job.Complete();
                    }
                }
                catch (Exception e) {
                    tsTracer.TraceEvent(TraceEventType.Warning, 0, "[CancelJob] exception [{0}]", e.Message);
                }
                
            }
            
            tsTracer.TraceInformation("[CancelJob] <==");
        }
        
    }

}
