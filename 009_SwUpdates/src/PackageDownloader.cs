/*
 * Prepares local package folders and hands the packages of a list of software updates to a BITS
 * download job. The constructor creates a BitsManager that reports job status back through
 * OnBitsJobStatusChange, which passes each job and the full update list to the home page. Callers
 * run Init to create the package directories and Optimize to pick the packages not yet on disk
 * before calling BeginDownload, which reads the list Optimize builds. RejoinDownload binds to an
 * existing job by its GUID string, while CancelDownload and Release act on whatever BitsManager
 * the caller passes in.
 */
using System;
using System.Threading;
using System.Text;
using System.IO;
using System.Collections.Generic;
using QuataTec;
using BitsLib;
using PluginLib;

namespace SwUpdates
{
    internal class PackageDownloader
    {
        private static System.Diagnostics.TraceSource tsTracer = new System.Diagnostics.TraceSource("SwUpdates.PackageDownloader");

        // Member variables.
        private HomePage m_pipHome;
        /// <summary>
        /// The full update list; it stays whole and is the list passed to the home page on every
        /// status change.
        /// </summary>
        internal List<SwUpdate> m_listSwUpdates;
        /// <summary>
        /// Subset of m_listSwUpdates whose package file is absent; null until Optimize runs, and
        /// BeginDownload reads it.
        /// </summary>
        private List<SwUpdate> m_listToDownload;

        // BITS-related.
        private BitsManager m_bitsManager;
        /// <summary>
        /// GUID string returned by CreateJob in the most recent BeginDownload.
        /// </summary>
        private string      m_sJobGuid;

        #region Internal interface

        internal PackageDownloader (List<SwUpdate> listSwUpdates, HomePage pipHome)
        {
            tsTracer.TraceInformation("[PackageDownloader] ==> " +
                "listSwUpdates [{0}] pipHome [{1}]",
                listSwUpdates, pipHome);

            m_listSwUpdates = listSwUpdates;
            m_pipHome = pipHome;

            // Registering OnBitsJobStatusChange here routes every job status callback to the home
            // page.
            m_bitsManager = new BitsLib.BitsManager(m_pipHome, OnBitsJobStatusChange);

            tsTracer.TraceInformation("[PackageDownloader] <==");
        }

        #region Public event handlers

        private void OnBitsJobStatusChange(Object sender, BitsJob job)
        {
            tsTracer.TraceInformation("[OnBitsJobStatusChange] ==> " +
                "sender [{0}] thread ID [{1}]", 
                sender.ToString(), Thread.CurrentThread.ManagedThreadId);

            // The whole update list is passed, not only the packages that are being downloaded.
            m_pipHome.ProcessJobStatus(job, m_listSwUpdates, null);

            tsTracer.TraceInformation("[OnBitsJobStatusChange] <==");
        }
        #endregion Public event handlers

        internal ReturnCode Init()
        {
            tsTracer.TraceInformation("[Init] ==>");

            ReturnCode nRC = ReturnCode.Success;

            // PrepareDownloadArea returns Success unconditionally, so a failure to create a
            // directory surfaces as an exception from Directory.CreateDirectory instead of as a
            // return code.
            nRC = PrepareDownloadArea();

            tsTracer.TraceInformation("[Init] <== nRC [{0}]", nRC);
            return nRC;
        }

        internal void Optimize ()
        {
            tsTracer.TraceInformation("[Optimize] ==>");

            // Leave packages already downloaded out of the job. The list itself stays whole, as the
            // install that follows the download takes it.
            m_listToDownload = m_listSwUpdates.FindAll(swu =>
            {
                // Index 2 of the path array is the package file itself, also used as the local
                // name in BeginDownload; index 0 is the directory that PrepareDownloadArea
                // creates.
                return !File.Exists(SwUpdatesPlugin.GetPackageFilePath(swu)[2]);
            });

            tsTracer.TraceInformation("[Optimize] <==");
        }

        internal string  BeginDownload (uint nDownloadTimeout)
        {
            tsTracer.TraceInformation("[BeginDownload] ==> " +
                "nDownloadTimeout [{0}]",
                nDownloadTimeout);

            StringBuilder    sbDataIds = new StringBuilder();
            List<BG_FILE_INFO> listFileInfo = new List<BG_FILE_INFO>(m_listSwUpdates.Count);

            foreach (SwUpdate swu in m_listSwUpdates)
            {
                // Every update's DataId goes into the job description, including updates that are
                // skipped as already downloaded; for example, with updates 5 and 7 where 7 is on
                // disk, the description is "5 7" after TrimEnd, but the job holds one file.
                sbDataIds.AppendFormat("{0} ", swu.DataId.ToString());
                if (!m_listToDownload.Contains(swu))
                {
                    continue;
                }

                string[] ansPackagePath = SwUpdatesPlugin.GetPackageFilePath(swu);

                BG_FILE_INFO file = new BG_FILE_INFO();
                file.LocalName  = ansPackagePath[2];
                file.RemoteName = swu.PackageUrl;

                listFileInfo.Add(file);
            }

            BG_FILE_INFO[] lstInfo = listFileInfo.ToArray();
            // The job is keyed by the first update's DataId; an empty m_listSwUpdates makes this
            // indexer throw.
            SwUpdate         swuFirst = m_listSwUpdates[0];

            // If every package is already on disk, lstInfo is empty and CreateJob is still called
            // with no files.
            m_sJobGuid = m_bitsManager.CreateJob(swuFirst.DataId, sbDataIds.ToString().TrimEnd(), lstInfo, nDownloadTimeout);

            tsTracer.TraceInformation("[BeginDownload] <== " +
                "m_sJobGuid [{0}]",
                m_sJobGuid);
            return m_sJobGuid;
        }

        internal BitsJob RejoinDownload (string sJobGuid)
        {
            tsTracer.TraceInformation("[RejoinDownload] ==> " +
                "sJobGuid [{0}]",
                sJobGuid);

            // BindToJob can return null, as the trace below allows for.
            BitsJob job = m_bitsManager.BindToJob(sJobGuid);

            tsTracer.TraceInformation("[RejoinDownload] <== job [{0}]", (null == job) ? "(null)" : job.ToString());
            return job;
        }

        internal void CancelDownload (BitsManager _bitsManager)
        {
            tsTracer.TraceInformation("[CancelDownload] ==>");

            // True for a single update, false for two or more.
            bool    bCancelAll = m_listSwUpdates.Count < 2;

            // The null-conditional operator turns a null manager into a no-op.
            _bitsManager?.CancelJob(bCancelAll);

            tsTracer.TraceInformation("[CancelDownload] <==");
        }
        #endregion Internal interface

        #region Private methods

        private ReturnCode PrepareDownloadArea ()
        {
            tsTracer.TraceInformation("[PrepareDownloadArea] ==>");

            ReturnCode nRC = ReturnCode.Success;

            foreach (SwUpdate swu in m_listSwUpdates)
            {
                // CreateDirectory also creates any missing parent directories.
                string sPackageDir = SwUpdatesPlugin.GetPackageFilePath(swu)[0];

                if ( !Directory.Exists(sPackageDir) )
                {
                    Directory.CreateDirectory(sPackageDir);
                }
            }

            tsTracer.TraceInformation("[PrepareDownloadArea] <== nRC [{0}]", nRC);
            return nRC;
        }
        #endregion Private methods

        public void Release(BitsManager _bitsManager)
        {
            tsTracer.TraceInformation("[Release] ==>");
            if (_bitsManager != null)
            {
                _bitsManager.Release(true);
                // This only clears the parameter; the caller's reference and m_bitsManager still
                // point to the released manager.
                _bitsManager = null;
            }
            tsTracer.TraceInformation("[Release] <==");
        }

        public BitsManager getBitsManager()
        {
            return m_bitsManager;
        }

    }  //End of class PackageDownloader
}      //End of namespace SwUpdates
