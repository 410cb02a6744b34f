/*
 * Makes a later start of the app wait until the first one finishes its setup, using a named system
 * mutex: the first instance owns it from InitBegin to InitEnd, and a later one blocks in
 * WaitForInitComplete until it is released.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace GarbeRo.Base
{
    /// <summary>
    /// Helper class for application's mutex.
    /// </summary>
    internal class InitMutex
    {
        private Mutex m_mutexInitializing = null;
        private string m_sMutexName = "";

        public InitMutex(string sMutexName)
        {
            if (string.IsNullOrEmpty(sMutexName))
                throw new ArgumentException("Empty mutex name!");

            m_sMutexName = sMutexName;
        }

        /// <summary>
        /// Initialization begins (e.g. resource allocation)
        /// </summary>
        public void InitBegin()
        {
            m_mutexInitializing = new Mutex(true, m_sMutexName);
        }

        /// <summary>
        /// Wait until the first instance is intialized.
        /// </summary>
        public void WaitForInitComplete()
        {
            Trace.TraceInformation("[SignalFirstInstance] Opening mutex [{0}]", m_sMutexName);
            // Throws if no mutex of this name exists, so InitBegin must already have run.
            using (Mutex mutex = Mutex.OpenExisting(m_sMutexName))
            {
                Trace.TraceInformation("[SignalFirstInstance] Calling WaitOne()");
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    mutex.ReleaseMutex();
                    throw;
                }

                Trace.TraceInformation("[SignalFirstInstance] Calling ReleaseMutex()");
                // Released at once so that other waiting instances wake too.
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Initialization of the first application instance has completed (e.g. resource allocation)
        /// </summary>
        public void InitEnd()
        {
            if (m_mutexInitializing != null)
            {
                Trace.TraceInformation("[InitComplete] Releasing init mutex...");

                // Must run on the thread that called InitBegin, as only the owner can release a
                // mutex.
                m_mutexInitializing.ReleaseMutex();
                m_mutexInitializing.Close();
            }
        }
    }

}
