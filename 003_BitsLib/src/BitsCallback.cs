/*
 * Receives BITS job notifications through the COM callback interface and re-raises each one as a
 * managed event that carries the job. BitsManager creates one instance per bound job, subscribes
 * to all three public events, and hands the object to the job through SetNotifyInterface. The
 * service then calls the explicit interface methods. Each method reads the job GUID for tracing
 * and invokes whatever handlers are attached. Handlers run on the calling thread, which is why
 * BitsManager forwards each notification to a UI dispatcher.
 */
using System;
using System.Diagnostics;

namespace BitsLib {
    class BitsCallback : IBackgroundCopyCallback {

        /// <summary>
        /// Wraps the job interface that BITS passed in so handlers can query it. The reference is
        /// stored as given and nothing here releases it.
        /// </summary>
        public class NotificationEventArgs : EventArgs {

            IBackgroundCopyJob m_job;

            public IBackgroundCopyJob Job {
                get {
                    return m_job;
                }
            }

            public NotificationEventArgs(IBackgroundCopyJob job) {
                m_job = job;
            }

        }

        static TraceSource tsTracer = new TraceSource("BitsLib");

        private event EventHandler<NotificationEventArgs> m_eventJobModified;

        /// <summary>
        /// The public accessors only forward to private backing events, so only this class can
        /// raise them.
        /// </summary>
        public event EventHandler<NotificationEventArgs> JobModified {
            add {
                m_eventJobModified += value;
            }
            remove {
                m_eventJobModified -= value;
            }
        }

        private event EventHandler<NotificationEventArgs> m_eventJobTransferred;

        public event EventHandler<NotificationEventArgs> JobTransferred {
            add {
                m_eventJobTransferred += value;
            }
            remove {
                m_eventJobTransferred -= value;
            }
        }

        private event EventHandler<NotificationEventArgs> m_eventJobError;

        public event EventHandler<NotificationEventArgs> JobError {
            add {
                m_eventJobError += value;
            }
            remove {
                m_eventJobError -= value;
            }
        }

        //
        // IBackgroundCopyCallback methods
        //

        void IBackgroundCopyCallback.JobTransferred(IBackgroundCopyJob pJob) {

            // The GUID is used only in the trace line. If GetId fails, the failing HRESULT
            // surfaces as an exception before any handler runs.
            Guid gJob;

            pJob.GetId(out gJob);
            tsTracer.TraceInformation("[IBackgroundCopyCallback.JobTransferred] guid [{0}]", gJob.ToString());
            
            // The null check skips building event args when nobody has subscribed.
            if (m_eventJobTransferred != null) {
                NotificationEventArgs e = new NotificationEventArgs(pJob);
                m_eventJobTransferred(this, e);
            }

        }

        /// <summary>
        /// pError is not passed on. A handler that needs error details queries the job again, as
        /// BitsManager.OnJobErrorEvent does through BitsJob.GetError.
        /// </summary>
        void IBackgroundCopyCallback.JobError(IBackgroundCopyJob pJob, IBackgroundCopyError pError) {

            Guid gJob;

            pJob.GetId(out gJob);
            tsTracer.TraceInformation("[IBackgroundCopyCallback.JobError] guid [{0}]", gJob.ToString());

            if (m_eventJobError != null) {
                NotificationEventArgs e = new NotificationEventArgs(pJob);
                m_eventJobError(this, e);
            }

        }

        /// <summary>
        /// dwReserved is ignored. The trace records the managed thread ID to show which thread the
        /// service calls back on.
        /// </summary>
        void IBackgroundCopyCallback.JobModification(IBackgroundCopyJob pJob, uint dwReserved) {

            Guid gJob;

            pJob.GetId(out gJob);
            tsTracer.TraceInformation("[IBackgroundCopyCallback.JobModification] ==> guid [{0}] thread ID [{1}]", gJob.ToString(), System.Threading.Thread.CurrentThread.ManagedThreadId);
            
            if (m_eventJobModified != null) {
                NotificationEventArgs e = new NotificationEventArgs(pJob);
                m_eventJobModified(this, e);
            }
        }



    }

}
