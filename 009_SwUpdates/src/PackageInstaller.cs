/*
 * Runs the installers of downloaded update packages one at a time, driven by a one-second
 * DispatcherTimer on the UI thread. The public InitiateInstall, or ContinueInstall from a given
 * index, sets the plugin's bookkeeping and starts the timer. Each tick checks whether the current
 * installer process has exited and records its exit code with the plugin. It then starts the next
 * installer through ProcessNextInstall and the private InitiateInstall overload, which verifies
 * the package's MD5 hash and asks about reboots first. The timer stops when an installer fails to
 * start, the list runs out or the user cancels, and the home page is then told the install is
 * complete. VerifyInstallations reads the saved exit codes back for a multi-update.
 */
using System;
using System.Windows;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.ComponentModel;
using QuataTec;
using PluginLib;
using System.Windows.Threading;
using System.Windows.Input;
using System.Collections.Generic;
using System.Text;
using SwUpdates.Properties;

namespace SwUpdates
{
    internal class PackageInstaller
    {
        private static System.Diagnostics.TraceSource tsTracer = new System.Diagnostics.TraceSource("SwUpdates.PackageInstaller");
        // Member variables.

        private SwUpdatesPlugin                   m_piSwUpdates;
        private HomePage                          m_pipHome;
        private List<SwUpdate>                    m_listSwUpdates;
        /// <summary>
        /// Index of the next update to attempt; the tick handler treats index minus one as the
        /// update whose process has just exited.
        /// </summary>
        private int                               m_nNextInstallerIndex;
        /// <summary>
        /// Non-null only while a launched installer is being tracked; cleared once it exits.
        /// </summary>
        private Process                           m_pInstallerInProgress;
        /// <summary>
        /// Set through CancelledByUser or when elevation is declined (error 1223); the tick handler
        /// then stops the timer instead of starting the next installer.
        /// </summary>
        private bool                              m_bCancelledByUser;
        /// <summary>
        /// Becomes true when a multi-install keeps at least two updates, or in ContinueInstall when
        /// the list has more than one; VerifyInstallations checks exit codes only when it is true.
        /// </summary>
        private bool                              m_bMultiUpdate;

        //  Public accessor method
        public bool CancelledByUser
        {
            get { return m_bCancelledByUser; }
            set { m_bCancelledByUser = value; }
        }
        public  bool InstallInProgress { get { return m_pInstallerInProgress != null; } }
        public  bool MultiUpdate { get { return m_bMultiUpdate; } }

        #region Internal interface

        internal PackageInstaller (List<SwUpdate> listSwUpdates, HomePage pipHome, SwUpdatesPlugin piSwUpdates)
        {
            tsTracer.TraceInformation("[PackageInstaller] ==> " +
                "listSwUpdates [{0}] pipHome [{1}] piSwUpdates [{2}]",
                listSwUpdates, pipHome, piSwUpdates);

            m_listSwUpdates = listSwUpdates;
            m_pipHome       = pipHome;
            m_piSwUpdates   = piSwUpdates;

            // The installer process is polled once a second.
            m_timerInstallerMontior.Interval = new TimeSpan(0, 0, 1);

            m_timerInstallerMontior.Tick += new EventHandler(InstallerTimer_Tick);

            tsTracer.TraceInformation("[PackageInstaller] <==");
        }

        /// <summary>
        /// Initialized with the instance, before the constructor body sets its interval and
        /// handler; a DispatcherTimer ticks on the dispatcher of the thread that created it.
        /// </summary>
        private DispatcherTimer m_timerInstallerMontior = new DispatcherTimer();

        #region Public interface

        public void InitiateInstall()
        {
            tsTracer.TraceInformation("[InitiateInstall] ==> " +
                "m_listSwUpdates [{0}]", 
                m_listSwUpdates);

            // The count is taken before ineligible updates are removed, so a shorter list
            // afterwards marks a manual install as required; for example, 4 updates including one
            // BIOS update leave 3, giving a multi-update with ManualInstallRequred true.
            int nInitialCount = m_listSwUpdates.Count;
            m_piSwUpdates.ResetInstaller();

            if (nInitialCount > 1) // Requesting multi-install.
            {
                tsTracer.TraceInformation("Processing a multi-update installation");

                // Weed out the installers that exlcuded from multi-installs.
                m_listSwUpdates.RemoveAll(swu => { return !EligibleForMultiInstall(swu); });

                if (m_listSwUpdates.Count < 2)
                {
                    m_pipHome.DisableInstallAll();

                    // With fewer than two eligible updates left, install-all is disabled and the
                    // exception carries ReturnCode.Success with a message to install individually;
                    // the list stays pruned and the timer is not started.
                    throw new PluginException(ReturnCode.Success, Resources.InstallUpdatesIndividually);
                }

                m_bMultiUpdate = true;
            }

            // A single-update request removes nothing, so this is false.
            m_piSwUpdates.ManualInstallRequred = (m_listSwUpdates.Count != nInitialCount);

            m_piSwUpdates.UpdateIndex = m_nNextInstallerIndex = 0;

            m_bCancelledByUser=false;

            StringBuilder    sbDataIds = new StringBuilder();

            foreach (SwUpdate swu in m_listSwUpdates)
            {
                string sDataId = swu.DataId.ToString();
                sbDataIds.AppendFormat("{0} ", sDataId);
                // Each update's exit code is reset to 0 before any installer runs, so an update
                // that is never reached reads as success in VerifyInstallations.
                m_piSwUpdates.SaveInstallerExitCode(sDataId, 0);
            }

            // Space-separated DataIds, split again in VerifyInstallations.
            m_piSwUpdates.UpdatesToInstall = sbDataIds.ToString().TrimEnd();

            m_timerInstallerMontior.Start();
            // The home page is disabled while installs run; the private InitiateInstall re-enables
            // it in its finally block after each attempt.
            m_pipHome.IsEnabled = false;

            tsTracer.TraceInformation("[InitiateInstall] <==");
        }

        public void ContinueInstall(int nUpdateIndex)
        {
            tsTracer.TraceInformation("[ContinueInstall] ==> " +
                "nUpdateIndex [{0}]",
                nUpdateIndex);

            // Resuming is refused while the timer is already running.
            if (m_timerInstallerMontior.IsEnabled)
            {
                throw new PluginException(ReturnCode.RC_INVALID_OP, Resources.InstallFailure);
            }

            m_nNextInstallerIndex = nUpdateIndex;
            m_bCancelledByUser=false;

            // No eligibility filter is applied here; any list of two or more updates counts as a
            // multi-update.
            m_bMultiUpdate = m_listSwUpdates.Count > 1;
            tsTracer.TraceInformation("m_bMultiUpdate [{0}]", m_bMultiUpdate);

            m_timerInstallerMontior.Start();

            m_pipHome.IsEnabled = false;

            tsTracer.TraceInformation("[ContinueInstall] <==");
        }
        #endregion Public interface

        #region Private methods

        private bool EligibleForMultiInstall (SwUpdate swu)
        {
            tsTracer.TraceInformation("[EligibleForMultiInstall] ==> swu [{0}]", swu);

            // An update is excluded when it is a BIOS update, needs a reboot, or its package file
            // satisfies CompPkgInfo.IsTCInstaller.
            bool    bIneligible =
                swu.Category == SwUpdate.CategoryType.Bios                   ||
                swu.RebootReq == true                                        ||
                CompPkgInfo.IsTCInstaller(SwUpdatesPlugin.GetPackageFilePath(swu)[2]);

            tsTracer.TraceInformation("[EligibleForMultiInstall] <== bIneligible [{0}]", bIneligible);
            return !bIneligible;
        }

        private void InstallerTimer_Tick(object sender, EventArgs e)
        {
            tsTracer.TraceInformation("[InstallerTimer_Tick] ==> " +
                "m_pInstallerInProgress [{0}]",
                m_pInstallerInProgress);

            bool bMonitorCurrent = false;

            try
            {
                if (null != m_pInstallerInProgress)
                {
                    // The process that exited belongs to index minus one, because
                    // ProcessNextInstall advances the index when it launches.
                    if (m_pInstallerInProgress.HasExited)
                    {
                        tsTracer.TraceInformation("Installer process has exited with code [{0}] m_nInstallerIndex [{1}]",
                           m_pInstallerInProgress.ExitCode, m_nNextInstallerIndex);

                        SwUpdate swu = m_listSwUpdates[m_nNextInstallerIndex-1];
                        m_piSwUpdates.SaveInstallerExitCode (swu.DataId.ToString(), m_pInstallerInProgress.ExitCode);

                        m_pInstallerInProgress.Dispose();
                        m_pInstallerInProgress = null;
                    }
                    else
                    {
                        tsTracer.TraceInformation("Installer process [{0}] is still running",
                            m_pInstallerInProgress.Id);

                        // While the installer runs, the tick neither starts another one nor
                        // refreshes the UI.
                        bMonitorCurrent = true;
                    }
                }

                // Reached when no process is tracked or it has just exited; a launch that does not
                // start (hash mismatch, reboot declined or any caught exception) makes
                // ProcessNextInstall return false and stops the timer, which ends the whole
                // sequence.
                if (!bMonitorCurrent)
                {
                    if (m_bCancelledByUser)
                    {
                        m_timerInstallerMontior.Stop();
                    }
                    else if (!ProcessNextInstall())
                    {
                        tsTracer.TraceInformation("Stopping Installer Monitor timer...");
                        m_timerInstallerMontior.Stop(); // ==> Installation done.
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced, and the timer is left in whatever state it had
                // reached.
                tsTracer.TraceEvent (System.Diagnostics.TraceEventType.Error, 0, "[InstallerTimer_Tick] Exception! [{0}]", ex.ToString());
            }

            if (!bMonitorCurrent)
            {
                // The first argument is true once the timer has stopped.
                m_pipHome.UpdateUIForInstall(!m_timerInstallerMontior.IsEnabled, false);
            }

            // Runs on the tick when the timer stopped, whether by cancellation, completion or a
            // failed launch.
            if (!m_timerInstallerMontior.IsEnabled)
            {
                m_pipHome.InstallComplete(m_bCancelledByUser);
                // Index 0 means nothing was attempted; otherwise the cancel and download icons of
                // the last attempted update are hidden.
                if (m_nNextInstallerIndex > 0)
                {
                    SwUpdate swu = m_listSwUpdates[m_nNextInstallerIndex-1];
                    if (swu.IsCancelIconVisible == true)
                        swu.IsCancelIconVisible = false;
                    swu.IsDownloadIconVisible=false;
                }

            }

            tsTracer.TraceInformation("[InstallerTimer_Tick] <==");
        }

        private bool ProcessNextInstall()
        {
            tsTracer.TraceInformation("[ProcessNextInstall] ==> " +
                "m_listSwUpdates [{0}]",
                m_listSwUpdates);

            bool    bInstallStarted = false;

            // An index past the end returns false, which ends the sequence.
            if (m_listSwUpdates != null  &&  m_listSwUpdates.Count > m_nNextInstallerIndex)
            {
                tsTracer.TraceInformation("m_listSwUpdates.Count [{0}]", m_listSwUpdates.Count);

                // Post-increment: the update at the current index is attempted, and the index
                // advances even if its launch fails.
                bInstallStarted = InitiateInstall(m_listSwUpdates[m_nNextInstallerIndex++]);
                m_piSwUpdates.UpdateIndex = m_nNextInstallerIndex;

            }

            tsTracer.TraceInformation("[ProcessNextInstall] <== " +
                "bInstallStarted [{0}]",
                bInstallStarted);

            return bInstallStarted;
        }

        private bool InitiateInstall(SwUpdate swu)
        {
            tsTracer.TraceInformation("[InitiateInstall] ==> " +
                "swu [{0}]",
                swu);

            string sPackagePath = "";
            bool    bInstallStarted = false;

            try
            {
                sPackagePath = SwUpdatesPlugin.GetPackageFilePath(swu)[2];

                // The file's MD5 digest is compared byte by byte with the update's PackageHash.
                if ( !VerifyPackage(swu.PackageHash, sPackagePath) )
                {
                    throw new PluginException(ReturnCode.RC_UNTRUSTED_FILE, Resources.PackageVerifyFailedMsg);
                }

                // A No to the reboot prompt leaves bInstallStarted false without a message, which
                // stops the timer.
                if ( RebootPrompt(swu) )
                {
                    // The wait cursor and the Installed mark are set before launch, so the mark
                    // stays even if launching throws.
                    m_pipHome.Cursor = Cursors.Wait;
                    ((SwUpdatePersistentMembers)swu).Installed = true;

                    // Launch the installer with any arguments passed.
                    StringBuilder    sbSetupArgs = new StringBuilder(swu.SetupArgs);

                    // For these packages "-test" is appended, with a separating space only when
                    // other arguments exist; "/s" becomes "/s -test", and empty arguments become
                    // "-test".
                    if (CompPkgInfo.IsTCInstaller(SwUpdatesPlugin.GetPackageFilePath(swu)[2]))
                    {
                        if (sbSetupArgs.Length > 0)
                        {
                            sbSetupArgs.Append(" ");
                        }

                        sbSetupArgs.Append("-test");
                    }

                    m_pInstallerInProgress = LaunchDownloadPackage(sPackagePath, sbSetupArgs.ToString());
                    // Once the process is launched, the next action date is set one hour ahead.
                    m_pipHome.Container.SetNextActionDate(DateTime.Now.AddHours(1));
                    bInstallStarted = true;
                }
            }
            catch (PluginException pex)
            {
                m_piSwUpdates.DisplayMessage (Resources.PluginCaption, pex.Message, SeverityLevel.Error);

                // Only a failed hash check deletes the package file; other plugin errors leave it
                // in place.
                if (ReturnCode.RC_UNTRUSTED_FILE == pex.Code)
                {
                    // If the package is corrupt remove from the local cache.
                    m_piSwUpdates.DeletePackage (sPackagePath, false);
                }
            }
            catch (Win32Exception we)
            {
                // Declining elevation marks the sequence as cancelled and shows the message as
                // information rather than as an error.
                if (1223 == we.NativeErrorCode) // 1223 means user chose not to elevate.
                {
                    m_bCancelledByUser = true;
                }

                m_piSwUpdates.DisplayMessage (Resources.PluginCaption, we.Message, m_bCancelledByUser ? SeverityLevel.Information : SeverityLevel.Error);
            }
            catch (System.Exception ex)
            {
                m_piSwUpdates.DisplayMessage (Resources.PluginCaption, ex.Message, SeverityLevel.Error);
            }
            finally
            {
                // Runs after every attempt, whether it succeeded or failed, so the page disabled
                // by InitiateInstall or ContinueInstall becomes usable again while the installer
                // runs.
                m_pipHome.Cursor = Cursors.Arrow;
                m_pipHome.IsEnabled = true;
            }

            tsTracer.TraceInformation("[InitiateInstall] <== " +
                "bInstallStarted [{0}]",
                bInstallStarted);

            return bInstallStarted;
        }

        // Check for installations that failed or were cancelled because of failure
        // of an earlier installer with the 'Extra failure info' flag set.
        public bool VerifyInstallations ()
        {
            tsTracer.TraceInformation("[VerifyInstallations] ==> " +
                "m_bMultiUpdate [{0}]",
                m_bMultiUpdate);

            bool bOK = true;

            // For a single update the result is always true.
            if (m_bMultiUpdate)
            {
                // Split() with no arguments splits on whitespace, which undoes the join done in
                // InitiateInstall.
                foreach (string sUpdateId in m_piSwUpdates.UpdatesToInstall.Split())
                {
                    tsTracer.TraceInformation("Checking exit code for update ID [{0}]",
                        sUpdateId);

                    int nExitCode = m_piSwUpdates.GetInstallerExitCode(sUpdateId);
                    // Exit codes 0, 1 and 3 count as success; the loop stops at the first other
                    // code, so codes 0, 3, 2 make bOK false at the third update.
                    bOK = ((0 == nExitCode)  ||  (1 == nExitCode)  ||  (3 == nExitCode));

                    if (!bOK)
                    {
                        break;
                    }
                }
            }

            tsTracer.TraceInformation("[VerifyInstallations] <== " +
                "bOK [{0}]",
                bOK);

            return bOK;
        }

        private Process LaunchDownloadPackage(string sPackagePath, string sPackageArgs)
        {
            tsTracer.TraceInformation("[LaunchDownloadPackage] ==> " +
                "sPackagePath [{0}] sPackageArgs [{1}]",
                sPackagePath, sPackageArgs);

            Process pInstaller = PluginLib.Util.StartProcess(sPackagePath, sPackageArgs);

            tsTracer.TraceInformation("[LaunchDownloadPackage] <== " +
                "pInstaller [{0}]",
                pInstaller);

            return pInstaller;
        }

        private bool RebootPrompt(SwUpdate swu)
        {
            tsTracer.TraceInformation("[RebootPrompt] ==> " +
                "swu [{0}]",
                swu);

            // If reboot after update confirm whether it's OK to continue.
            bool bRC = true;
            if (swu.RebootReq == true)
            {
                // Shown topmost and only when RebootReq is set; any answer other than Yes returns
                // false.
                bRC =  (MessageBoxResult.Yes == PluginLib.MessageBox.Show(Resources.RebootReqPrompt, Resources.PluginCaption,
                    MessageBoxButton.YesNo, MessageBoxImage.Question, null, true /*bTopmost*/));
            }

            tsTracer.TraceInformation("[RebootPrompt] <== " +
                "bRC [{0}]",
                bRC);

            return bRC;
        }

        private bool VerifyPackage(byte[] abPackageHash, string sPackageFilePath)
        {
            tsTracer.TraceInformation("[VerifyPackage] ==> " +
                "abPackageHash [{0}] sPackageFilePath [{1}]",
                abPackageHash, sPackageFilePath);

            bool bRC = false;

            try
            {
                byte[]  abFileHash = PluginLib.Util.ComputeMD5Digest (sPackageFilePath);

                // A length mismatch or any differing byte throws into the catch below, which logs
                // a warning and leaves bRC false; any exception from hashing returns false the
                // same way.
                if (abFileHash.Length != (abPackageHash.Length))
                {
                    throw new System.Exception("abFileHash.Length != abPackageHash.Length");
                }

                for (int i = 0; i < (abFileHash.Length); i++)
                {
                    if (abFileHash[i] != (abPackageHash[i]))
                    {
                        throw new System.Exception("abFileHash != abPackageHash");
                    }
                }

                bRC = true;
            }
            catch (System.Exception ex)
            {
                tsTracer.TraceEvent (System.Diagnostics.TraceEventType.Warning, 0, "{0}", ex);
            }

            tsTracer.TraceInformation("[VerifyPackage] <== " +
                "bRC [{0}]",
                bRC);

            return bRC;
        }
        #endregion Private methods

        #endregion Internal interface
    } // End of class PackageInstaller
} // End of namespace SwUpdates
