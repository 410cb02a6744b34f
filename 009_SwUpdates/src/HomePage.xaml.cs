/*
 * Drives a WPF page that lists software updates from the parent SwUpdatesPlugin and downloads them
 * through BITS jobs (PackageDownloader) and installs them (PackageInstaller). The plugin's update
 * collection is filtered into the list box by UpdateUI according to the view combo box. Row
 * buttons and expanders map back to their SwUpdate by name. Downloads are tracked in m_pdDownList,
 * and BITS job states are pushed in through ProcessJobStatus, which calls DownloadComplete and
 * then InitiateInstall once a transfer finishes. Details are shown by writing converted RTF to a
 * fixed file in DisplaySwUpdateDetails, which Expander_Expanded then reads back and deletes, so
 * the two must run in that order. The constructor taking the parent plugin must run before Init,
 * and Init before any event arrives.
 */
using BitsLib;
using QuataTec;
using libGalbeNexInfo;
using libGalbeNexInfo.Helper;
using MarkupConverter;
using Microsoft.Win32;
using PluginLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace SwUpdates
{
    public partial class HomePage : PluginLib.PluginPage
    {
        private const int N_LBOX_VERT_MARGIN = 2;
        /// <summary>
        /// Static, so every HomePage instance writes to the same trace source.
        /// </summary>
        static TraceSource tsTracer = new TraceSource("SwUpdates.HomePage");
        /// <summary>
        /// Set in Init from the process token and not read by the code in this class.
        /// </summary>
        private bool m_bProcessElevated;
        /// <summary>
        /// Set in Init. Every install or download click refuses to continue when this is false, so
        /// the admin check is only as fresh as the last Init call.
        /// </summary>
        private bool m_bUserIsAdmin;
        private bool isUpdateUI = false;
        private int updateTime = 0;
        /*********************************************************************
		* Instance Data
		********************************************************************/
        private static int WM_CHECKUPDATE_CLICK = Win32Type.RegisterWindowMessage("CHECKUPDATE_CLICK");
        /// <summary>
        /// The downloader most recently created by InitiateDownload or RecreatePackageDownloader.
        /// Earlier downloaders stay reachable only through m_pdDownList.
        /// </summary>
        private PackageDownloader m_pdDownloader;
        /// <summary>
        /// The installer from the last InitiateInstall or RejoinInstall. InstallComplete and the
        /// cancel handler use it and expect it to have been assigned before they run.
        /// </summary>
        private PackageInstaller m_piInstaller;
        private SwUpdatesPlugin m_piSwUpdates;
        private Visibility m_wbLastVisibilityState;
        /// <summary>
        /// Public and static, so its value is shared by all pages. UpdateUI sets it to the listed
        /// count minus m_nRejectedUpdatesNum, and Ignore_Click overwrites it with the raw item
        /// count.
        /// </summary>
        public static int m_nAvailableUpdatesNum = 0;
        /// <summary>
        /// Raised by BtnRejectClick and lowered by BtnPlusClick, one step per click. It is never
        /// reset here, so it keeps counting across list refreshes.
        /// </summary>
        public static int m_nRejectedUpdatesNum = 0;
        private MarkupConverter.IMarkupConverter markupConverter;
        /// <summary>
        /// Calls InitializeComponent but leaves m_piSwUpdates and markupConverter unset, so every
        /// handler that dereferences them fails on an instance built this way.
        /// </summary>
        public HomePage()
        {
            // -- Empty constructor should not be used. Only here to make the designer work.
            tsTracer.TraceEvent(TraceEventType.Error, 0, "[HomePage] Empty class constructor should not be used!");

            InitializeComponent();
        }

        /// <summary>
        /// Not read or written in this class.
        /// </summary>
        private WebBrowser swcurrentBsControl;
        /// <summary>
        /// Holds the rich text box found in the last expanded row so the hyperlink handler stays
        /// attached to it.
        /// </summary>
        private RichTextBox altcurrentRtControl;
        /// <summary>
        /// Index of the view combo box: 0 lists updates that are neither ignored nor missing
        /// dependencies, and 1 also lists ignored ones. UpdateUI and Ignore_Click branch on it.
        /// </summary>
        private int currentSelectedIndex;

        /*********************************************************************
		* Constructor
		********************************************************************/
        public HomePage(PluginLib.Plugin piParent)
            : base(piParent)
        {
            tsTracer.TraceInformation("[HomePage] ==>");

            // Throws InvalidCastException if the parent is not a SwUpdatesPlugin, so this page
            // only works under that plugin.
            m_piSwUpdates = (SwUpdatesPlugin)piParent;

            m_sCaption = Properties.Resources.HomePageCaption;
            m_sPageName = "SwUpdates.home";

            InitializeComponent();

            m_wbLastVisibilityState = Visibility.Hidden;
            tsTracer.TraceInformation("Listbox ItemHeight not set. See styles instead.");
            tsTracer.TraceInformation("[HomePage] <==");
            // Read here but never used afterwards.
            int nSelectedIndex = m_lbSwUpdates.SelectedIndex;

            // Combo item order matters: index 0 must be the available-updates view and index 1 the
            // all-updates view, because UpdateUI and Ignore_Click test those indexes.
            swDisplayItems.Items.Clear();
            swDisplayItems.Items.Add(Properties.Resources.AvailableUpdate);
            swDisplayItems.Items.Add(Properties.Resources.AllUpdates);

            markupConverter = new MarkupConverter.MarkupConverter();

            currentSelectedIndex = 0;
            swDisplayItems.SelectedIndex = currentSelectedIndex;
        }

        /*********************************************************************
		* PluginPage Virtual Function Overrides
		********************************************************************/

		public override UInt32 Init(IPluginContainer picContainerApp)
		{
			tsTracer.TraceInformation("[Init] ==>");

			// Base initialisation runs first so that m_picContainerApp is set before later code
			// uses it.
			UInt32 nRC = base.Init(picContainerApp);

			m_bProcessElevated = PluginLib.Util.IsProcessElevated();
			m_bUserIsAdmin = PluginLib.Util.IsUserAdmin();

			// Starts with the list hidden and the empty-list panel shown until the first update
			// event or refresh fills it.
			ResetUI();

			// Focus is requeued at Background priority so it runs after the visibility change has
			// finished layout and the item containers exist.
			this.IsVisibleChanged += delegate
			{
				base.Dispatcher.BeginInvoke(new Action(SetListboxFocus), DispatcherPriority.Background, null);
			};

			// The plugin events feed SwUpdatesChangedHandler. Init subscribes on every call, so
			// calling it twice would make each event run the handler twice.
			m_piSwUpdates.SwUpdatesChanged += SwUpdatesChangedHandler;
			m_piSwUpdates.NotificationLevelChanged += NotificationLevelChangedHandler;

			tsTracer.TraceInformation("[Init] <== nRC [{0}]",nRC);

			return nRC;
		}

        /// <summary>
        /// True once any downloader has been assigned. Nothing in this class sets m_pdDownloader
        /// back to null.
        /// </summary>
        public bool DownloadInProgress
        {
            get { return (m_pdDownloader != null); }
        }
        public IPluginContainer Container
        {
            get { return m_picContainerApp; }
        }

		/// <summary>
		/// Every action code falls through to a bare break, so refresh, minimize and restore leave
		/// the page unchanged.
		/// </summary>
		public override void Refresh(PluginLib.ActionCode bRefresh)
		{
			switch (bRefresh)
			{
				case ActionCode.AC_REFRESH:
					{
						break;
					}

				case ActionCode.AC_MINIMIZE:
					{
						break;
					}

				case ActionCode.AC_RESTORE:
					{
						break;
					}
			}

			return;
		}

		/// <summary>
		/// Releases every tracked BITS downloader and resets the list UI. nRC stays 0, so this
		/// method always reports success.
		/// </summary>
		public override UInt32 Stop(PluginLib.ActionCode bSuspend)
		{
			tsTracer.TraceInformation("[Stop] ==>");

			UInt32 nRC = 0;

            // Entries are set to null instead of removed, so the list keeps its length. Later
            // loops in DownloadComplete and the cancel handler skip null slots.
            for (int i = 0; i < m_pdDownList.Count; i++)
            {
                if (m_pdDownList[i] != null)
                {
                    m_pdDownList[i].Release(m_pdDownList[i].getBitsManager());
                    m_pdDownList[i] = null;
                }
            }

			ResetUI();

			tsTracer.TraceInformation("[Stop] <== nRC [{0}]",nRC);

			return nRC;
		}

		public override UInt32 Start()
		{
			return base.Start();
		}

		/*********************************************************************
				* Private Non-Virtual Methods
				********************************************************************/

		private void ResetUI()
		{
			tsTracer.TraceInformation("[ResetUI] ==>");

			m_lbSwUpdates.Visibility = Visibility.Hidden;
			m_EmptyList.Visibility = Visibility.Visible;
			m_lbSwUpdates.ItemsSource = null;
			m_lbSwUpdates.Items.Clear();
			tsTracer.TraceInformation("[ResetUI] <==");
		}


		/// <summary>
		/// Rebuilds the list from the plugin's updates using the current view filter. Updates whose
		/// dependencies are not met never appear. View 0 also drops ignored ones. For example, with
		/// 5 matching updates and 2 rejections the available count becomes 3.
		/// </summary>
		public void UpdateUI(Dictionary<string, SwUpdate>.ValueCollection vcSwUpdates)
        {
            LogHelper.WriteWithMethod("Enter UpdateUI()");
            ResetUI();

            // Despite its name, this flag is true when the filtered collection has at least one
            // update.
            bool bNotFoundAnySwUpdates = false;

            ObservableCollection<SwUpdate> bckSwUpdates = null;
            if (currentSelectedIndex == 1)
            {
                // A fresh ObservableCollection is built on each call, which lets RemoveSwUpdate
                // and Ignore_Click remove rows from the bound source directly.
                bckSwUpdates = new ObservableCollection<SwUpdate>(vcSwUpdates.Where(c => c.DependenciesMet));
            }
            else
            {
                bckSwUpdates = new ObservableCollection<SwUpdate>(vcSwUpdates.Where(c => (c.DependenciesMet && !c.Ignore)));
            }
            m_nAvailableUpdatesNum = bckSwUpdates.Count - m_nRejectedUpdatesNum;
            bNotFoundAnySwUpdates = (bckSwUpdates != null && bckSwUpdates.Count > 0);

            if (bNotFoundAnySwUpdates)
            {
                // Each listed update is reported to the plugin on every rebuild, so the plugin
                // sees the same update many times.
                if (m_piSwUpdates != null)
                {
                    foreach (SwUpdate swu in bckSwUpdates)
                    {
                        m_piSwUpdates.TrackNewSwUpdates(swu);
                    }
                }

                m_lbSwUpdates.ItemsSource = null;
                m_lbSwUpdates.Items.Clear();
                m_lbSwUpdates.ItemsSource = bckSwUpdates;
            }

            if (bNotFoundAnySwUpdates)
            {
                m_lbSwUpdates.Visibility = Visibility.Visible;
                m_EmptyList.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_lbSwUpdates.Visibility = Visibility.Collapsed;
                m_EmptyList.Visibility = Visibility.Visible;
            }

            // The check-for-updates button is only ever enabled here, when no listed row shows a
            // download icon. It is never disabled here, so a disabled button stays disabled while
            // any download icon is visible.
            try
            {
                bool bAllDownloadIconHide = true;
                for (int i = 0; i < m_lbSwUpdates.Items.Count; i++)
                {
                    if (((SwUpdate)m_lbSwUpdates.Items[i]).IsDownloadIconVisible)
                    {
                        bAllDownloadIconHide = false;
                        break;
                    }
                }
                LogHelper.WriteWithMethod("bAllDownloadIconHide = " + bAllDownloadIconHide);
                if (bAllDownloadIconHide)
                {
                    btnCheckForUpdate.IsEnabled = true;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

            LogHelper.WriteWithMethod("Leave UpdateUI()");
        }

        /// <summary>
        /// Remembers the selected update, rebuilds the list, then selects the same object again.
        /// This works only if the rebuilt collection still holds that instance, because selection
        /// compares items, not names.
        /// </summary>
        private void UpdateUIPreserveSelection(Dictionary<string, SwUpdate>.ValueCollection vcSwUpdates)
        {
            tsTracer.TraceInformation("[UpdateUIPreserveSelection] ==>");
            SwUpdate swuPrevBestInstall = GetSelectedSwUpdate();

            UpdateUI(vcSwUpdates);

            if (swuPrevBestInstall != null)
            {
                SelectSwUpdate(swuPrevBestInstall);
            }
            tsTracer.TraceInformation("[UpdateUIPreserveSelection] <==");
        }

        /// <summary>
        /// Rebuilds the whole list instead of inserting one row, then selects the new update and
        /// queues focus onto it.
        /// </summary>
        private void AddSwUpdate(SwUpdate swu)
        {
            tsTracer.TraceInformation("[AddSwUpdate] ==> swu [{0}]",swu);

            UpdateUI(m_piSwUpdates.SwUpdatesList);

            m_lbSwUpdates.SelectedItem = swu;

            base.Dispatcher.BeginInvoke(new Action(SetListboxFocus));
            tsTracer.TraceInformation("[AddSwUpdate] <==");
        }

        /// <summary>
        /// Removes one row from the bound collection and falls back to the empty state when nothing
        /// is left. The collection cast assumes UpdateUI built the current ItemsSource.
        /// </summary>
        private void RemoveSwUpdate(SwUpdate swu)
        {
            tsTracer.TraceInformation("[RemoveSwUpdate] ==> alt [{0}]",swu);

            if (m_lbSwUpdates.ItemsSource != null && m_lbSwUpdates.HasItems)
            {
                ((ObservableCollection<SwUpdate>)m_lbSwUpdates.ItemsSource).Remove(swu);
            }

            if (m_lbSwUpdates.Items.Count == 0)
            {
                ResetUI();
            }

            tsTracer.TraceInformation("[RemoveSwUpdate] <==");
        }
		/// <summary>
		/// Returns the download-size label text, or an empty string when the size is unknown. Whole
		/// numbers are used from 0.995 up and two decimals below that. For example, 512 / 1024 =
		/// 0.5 gives "N2", so the text is "0.50", while 2048 gives 2.0 and "N0", so the text is
		/// "2".
		/// </summary>
		private string FormatPackageSizeForUI(UInt32? nPackageSize)
		{
			string sPackageSize = "";
			if (nPackageSize.HasValue)
			{
				double dPackageSizeInMb = ((double)nPackageSize) / 1024.0;
				UInt32 nDecimalMax = (dPackageSizeInMb >= 0.995 ? 0 : (UInt32)2);
				string sDecimalMax = "N" + nDecimalMax;
				sPackageSize = Properties.Resources.DownloadSizeLbl + " " + dPackageSizeInMb.ToString(sDecimalMax);
			}

			return sPackageSize;
		}

        /// <summary>
        /// Same arithmetic and rounding rule as FormatPackageSizeForUI but without the label
        /// prefix. ProcessJobStatus uses it for the total-size part of the progress text.
        /// </summary>
        private string getPackageSizeInMB(UInt32? nPackageSize)
        {
            string sPackageSize = "";
            if (nPackageSize.HasValue)
            {
                double dPackageSizeInMb = ((double)nPackageSize) / 1024.0;
                UInt32 nDecimalMax = (dPackageSizeInMb >= 0.995 ? 0 : (UInt32)2);
                string sDecimalMax = "N" + nDecimalMax;
                sPackageSize = dPackageSizeInMb.ToString(sDecimalMax);
            }
            return sPackageSize;
        }

		/// <summary>
		/// Returns a complete minimal HTML page for an empty description. Otherwise it puts a UTF-8
		/// meta tag and a body style block in front of the description HTML, so the converter sees
		/// the charset and colours first.
		/// </summary>
		private string FormatPackageDesc(string htmldesc)
		{
			if (String.IsNullOrEmpty(htmldesc))
				return "<html><body style=\"background-color:#D2DCF0\"; scroll=\"no\"></body></html>";


			string FormatHtmlBody =
						   "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />"
						 + "<style type=\"text/css\">body {\r\noverflow-y:auto;\r\nbackground-color:#E1E9F5;\r\nscrollbar-base-color:#E1E9F5;\r\nscrollbar-track-color:#E1E9F5;\r\nscrollbar-face-color:#4A5477;\r\nscrollbar-shadow-color:#E1E9F5;\r\nscrollbar-darkshadow-color:#E1E9F5;\r\nscrollbar-highlight-color:#E1E9F5;\r\nscrollbar-3dlight-color:#E1E9F5;\r\nscrollbar-arrow-color:#4A5477;\r\n}</style>";
			return FormatHtmlBody + htmldesc;
		}

        private string ConvertHtmlToRtf(string htmlText)
        {
            return HtmlToRtfConverter.ConvertHtmlToRtf(htmlText);
        }

		/// <summary>
		/// Refreshes the version, critical, release-date and size label strings on every update in
		/// the plugin list, not only on the one passed in. For a non-null update it writes that
		/// update's description as RTF to a fixed file that Expander_Expanded reads.
		/// </summary>
		private void DisplaySwUpdateDetails(SwUpdate swu)
		{
			LogHelper.WriteWithMethod("Enter DisplaySwUpdateDetails()");

			foreach (SwUpdate item in m_piSwUpdates.SwUpdatesList)
			{
				if (item != null)
				{
					item.lblVersion = Properties.Resources.VersionLbl + " " + item.Version;
					item.lblCriticalUpdateMsg = (item.Critical ? Properties.Resources.CriticalSwUpdate : "");
					item.lblReleasedDate = (item.Posted.HasValue ? Properties.Resources.ReleasedLbl + " " + item.Posted.Value.ToShortDateString() : "");
					item.lblDownloadSize = FormatPackageSizeForUI(item.PackageSize);
				}
			}

            // With a null update only the labels are refreshed, and any earlier RTF file is left
            // as it was.
            if (swu != null)
            {
                string webContext = markupConverter.ConvertHtmlToRtf(FormatPackageDesc(swu.HtmlDesc));
                string path = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\webcontent.rtf";
                CreateFileAccessRight(path, webContext);
            }

			LogHelper.WriteWithMethod("Leave DisplaySwUpdateDetails()");
		}

		/// <summary>
		/// Counts the listed rows, but reports 0 when the only row is a string or an update with no
		/// DataId.
		/// </summary>
		internal UInt32 GetActiveSwUpdateCount()
		{
			tsTracer.TraceInformation("[GetActiveSwUpdateCount] ==>");

			UInt32 nActiveSwUpdateCount = (UInt32)m_lbSwUpdates.Items.Count;
			if (nActiveSwUpdateCount == 1)
			{
				Object o = m_lbSwUpdates.Items[0];
				if (o is string)
				{
					nActiveSwUpdateCount = 0;
				}
				else if ((o is SwUpdate) && (((SwUpdate)o).DataId == null))
				{
					nActiveSwUpdateCount = 0;
				}
			}

			tsTracer.TraceInformation("[GetActiveSwUpdateCount] <== nActiveSwUpdateCount [{0}]",nActiveSwUpdateCount);

			return nActiveSwUpdateCount;
		}

		/// <summary>
		/// Copies the listed rows in list order. If a row is not an SwUpdate, the cast throws and
		/// the updates gathered before it are returned, with a logged warning.
		/// </summary>
		public List<SwUpdate> GetAllSwUpdates()
		{
			tsTracer.TraceInformation("[GetAllSwUpdates] ==>");

			List<SwUpdate> listSwUpdates = new List<SwUpdate>();

			try
			{
                // Enumerates the Items view, so the result follows the current filter and ignores
                // updates hidden by the view combo box.
                foreach (SwUpdate swu in m_lbSwUpdates.Items)
				{
					tsTracer.TraceInformation("Found software update [{0}]", swu.Name);
					listSwUpdates.Add(swu);
				}
			}
			catch (Exception ex)
			{
				tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex.Message);
			}

			tsTracer.TraceInformation("[GetAllSwUpdates] <== listSwUpdates [{0}]",listSwUpdates);

			return listSwUpdates;
		}

		/// <summary>
		/// Returns null when nothing is selected or the cast fails. SwUpdates_SelectedIndexChanged
		/// clears the selection right after handling it, so callers often get null here.
		/// </summary>
		public SwUpdate GetSelectedSwUpdate()
		{
			LogHelper.WriteWithMethod("Enter GetSelectedSwUpdate()");
			SwUpdate swu = null;
			try
			{
				if (m_lbSwUpdates.SelectedIndex >= 0)
				{
					swu = (SwUpdate)m_lbSwUpdates.Items[m_lbSwUpdates.SelectedIndex];
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteException(ex);
			}
			LogHelper.WriteWithMethod("Leave GetSelectedSwUpdate()");

			return swu;
		}

		/// <summary>
		/// Toggles the detail panel of the selected update. When that panel opens, every other
		/// listed update is collapsed, so at most one row shows details after a click.
		/// </summary>
		public void ShowDetailForSelectedSwUpdate()
		{
			LogHelper.WriteWithMethod("Enter ShowDetailForSelectedSwUpdate()");
			SwUpdate swu = null;
			try
			{
				if (m_lbSwUpdates.SelectedIndex >= 0)
				{
					swu = (SwUpdate)m_lbSwUpdates.Items[m_lbSwUpdates.SelectedIndex];
					if (swu != null)
					{
						bool isDetailVisible = swu.IsDetailVisible;
						swu.IsDetailVisible = !isDetailVisible;
						if (swu.IsDetailVisible == true)
						{
							SwUpdate otherswu = null;
							for (int k = 0; k < m_lbSwUpdates.Items.Count; k++)
							{
							    otherswu = null;
								otherswu = (SwUpdate)m_lbSwUpdates.Items[k];
								if (otherswu != null && k != m_lbSwUpdates.SelectedIndex)
								{
									otherswu.IsDetailVisible = false;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteException(ex);
			}
			LogHelper.WriteWithMethod("Leave ShowDetailForSelectedSwUpdate()");
		}

		/// <summary>
		/// Dereferences swu.Name for tracing, so a null argument throws before the selection is
		/// changed.
		/// </summary>
		public void SelectSwUpdate(SwUpdate swu)
		{
			tsTracer.TraceInformation("[SelectSwUpdate] ==> swu [{0}]",swu.Name);

			m_lbSwUpdates.SelectedItem = swu;

			// Focus is queued on the dispatcher so it runs after the selection change has produced
			// the item container.
			base.Dispatcher.BeginInvoke(new Action(SetListboxFocus));
			tsTracer.TraceInformation("[SelectSwUpdate] <==");
		}

		/// <summary>
		/// Disables the check button, then starts one BITS job covering all the given updates. Any
		/// failure, including having no connection, goes straight to DownloadComplete with a
		/// message box requested, which re-enables the UI.
		/// </summary>
		private void InitiateDownload(List<SwUpdate> listSwUpdates)
		{
			tsTracer.TraceInformation("[InitiateDownload] ==> listSwUpdates [{0}]",listSwUpdates);
			btnCheckForUpdate.IsEnabled = false;
			PluginLib.Util.InternetConnectionState iStatus;
			try
			{
			    if (!PluginLib.Util.GetInetConnected(out iStatus))
				{
					throw new Exception(Properties.Resources.NoNetworkConnectionMsg);
				}

				// The steps run in this order: Init, then Optimize, then BeginDownload. The job
				// GUID is stored on the plugin so a later session can rejoin the job through
				// RejoinDownload.
				m_pdDownloader = new PackageDownloader(listSwUpdates, this);
	            m_pdDownloader.Init();
				m_pdDownloader.Optimize();
			    m_piSwUpdates.BitsJobGuid = m_pdDownloader.BeginDownload(m_piSwUpdates.DownloadTimeout);
                m_pdDownList.Add(m_pdDownloader);

			}
			catch (Exception ex)
			{
				// An empty exception message is turned into null, so DownloadComplete then reports
				// no error text.
				string sErrorMsg = (ex.Message.Length > 0 ? ex.Message : null);
				DownloadComplete(listSwUpdates, sErrorMsg, true);
			}

			tsTracer.TraceInformation("[InitiateDownload] <==");
		}
        /// <summary>
        /// Every active downloader. Each one is identified by the first update in its list, and
        /// DownloadComplete and BtnCancelDownload_Click match on that reference.
        /// </summary>
        List<PackageDownloader> m_pdDownList = new List<PackageDownloader>();
        /// <summary>
        /// Ends a download, whether it succeeded, failed or was cancelled. It marks each update as
        /// downloaded based on whether its package file exists, reports an error when message text
        /// is given, releases the matching downloader, clears the stored job GUID and refreshes the
        /// UI. A null or empty message reports nothing.
        /// </summary>
        public void DownloadComplete(List<SwUpdate> listSwUpdates, string sErrorMsg,  bool bShowMsgBox)
        {
			tsTracer.TraceInformation("[DownloadComplete] ==> listSwUpdates [{0}] sErrorMsg [{1}] bShowMsgBox [{2}]",listSwUpdates,sErrorMsg,bShowMsgBox);

            foreach (SwUpdate swu in listSwUpdates)
            {
                // Index 2 of the path array from GetPackageFilePath is the one checked for
                // existence.
                string sPackageAbsPath = SwUpdatesPlugin.GetPackageFilePath(swu)[2];
                swu.Downloaded = File.Exists(sPackageAbsPath);
            }
            string sErrMsg = null;
            if ((sErrorMsg != null) && (sErrorMsg.Length > 0))
            {
                // The error text is cut to 100 characters before it is put into the failure
                // message.
                sErrorMsg = PluginLib.Util.Truncate(sErrorMsg, 100);
                sErrMsg = string.Format(Properties.Resources.DownloadFailedMsg, sErrorMsg);
                m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, sErrMsg, SeverityLevel.SL_ERROR, bShowMsgBox);

                // Only the first update's download icon is hidden on failure. listSwUpdates must
                // not be empty, or indexing it throws.
                if (listSwUpdates[0] != null)
                {
                    listSwUpdates[0].IsDownloadIconVisible = false;
                }
            }

            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            // All downloaders whose first update is the same instance are released.
            for (int i = m_pdDownList.Count - 1; i >= 0; i--)
            {
                if (m_pdDownList[i] != null && m_pdDownList[i].m_listSwUpdates[0] == listSwUpdates[0])
                {
                    m_pdDownList[i].Release(m_pdDownList[i].getBitsManager());
                    m_pdDownList[i] = null;
                    m_pdDownList.RemoveAt(i);
                }
            }

            // The check button comes back only when no downloader remains.
            if (m_pdDownList.Count < 1)
            {
                btnCheckForUpdate.IsEnabled = true;
            }

            m_piSwUpdates.BitsJobGuid = "";

            UpdateUIForInstall(true, false);
            UpdateUIPreserveSelection(m_piSwUpdates.SwUpdatesList);

			tsTracer.TraceInformation("[DownloadComplete] <==");
        }

        /// <summary>
        /// Handles one BITS job state report. Active states update each row's percentage and
        /// progress text. Transferred completes the job and starts installing. Suspended and error
        /// states resume the job when it is being rejoined. Cancelled and acknowledged end the
        /// download. A non-null GUID means the call came from RejoinDownload, which also recreates
        /// the downloader for the job.
        /// </summary>
        internal void ProcessJobStatus(BitsJob job, List<SwUpdate> listSwUpdates, String sBitsJobGuid)
        {
            tsTracer.TraceInformation("[ProcessJobStatus] ==> job [{0}] listSwUpdates [{1}] sBitsJobGuid [{2}]", job.ToString(), listSwUpdates.ToString(), sBitsJobGuid == null ? "(null)" : sBitsJobGuid);

            bool bRejoiningJob = false;

            BG_JOB_STATE state = job.GetState();

            tsTracer.TraceInformation("BITS job state [{0}]", state.ToString());

            if (state == BG_JOB_STATE.BG_JOB_STATE_QUEUED
                || state == BG_JOB_STATE.BG_JOB_STATE_CONNECTING
                || state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING
                || state == BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR)
            {
                // Only rejoin calls pass a GUID, so a plain progress report does not build a
                // second downloader.
                bRejoiningJob = (sBitsJobGuid != null);
                BG_JOB_PROGRESS progress = job.GetProgress();
                tsTracer.TraceInformation("BytesTransferred [{0}] BytesTotal [{1}]", progress.BytesTransferred, progress.BytesTotal);

                UInt32 uBytesTransferred = 0;
                String sMBTransferred = "";

                foreach (SwUpdate item in listSwUpdates)
                {
                    item.nPercentageValue = job.ComputePercentComplete();
                    sMBTransferred = getPackageSizeInMB(item.PackageSize);
                    // Estimated bytes are the package size times the percentage. For example, a
                    // size of 2048 at 50% gives 1024, which is shown as 1 (1024 / 1024) against a
                    // total of "2". A missing size counts as 0.
                    uBytesTransferred = (UInt32)(((double)item.PackageSize.GetValueOrDefault()) * item.nPercentageValue / 100.0);
                    item.slblPersentString = string.Format(Properties.Resources.IDS_SOFTWARE_PROCESS, (int)uBytesTransferred / 1024, sMBTransferred);
                }
            }
            else if (state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
            {
                // The job is completed before DownloadComplete so that the package file exists
                // when it checks for the file.
                job.Complete();
                foreach (SwUpdate item in listSwUpdates)
                {
                    if (item != null)
                    {
                        item.IsPackageDownComplete = true;
                    }
                }
                DownloadComplete(listSwUpdates, null, false);

                foreach (SwUpdate item in listSwUpdates)
                {
                    // The percentage is forced to 100 after DownloadComplete has refreshed the
                    // list, and before the install starts.
                    item.nPercentageValue = 100;
                }

                InitiateInstallAfterDownload(listSwUpdates);
            }
            else if (state == BG_JOB_STATE.BG_JOB_STATE_SUSPENDED)
            {
                job.Resume();
                bRejoiningJob = (sBitsJobGuid != null);
            }
            else if (state == BG_JOB_STATE.BG_JOB_STATE_ERROR)
            {
                // When a rejoined job is in the error state it is resumed. Otherwise the BITS
                // error text is read before Cancel and reported as a failure.
                if (sBitsJobGuid != null)
                {
                    job.Resume();
                    bRejoiningJob = true;
                }
                else
                {
                    String sBitsErrMsg = job.GetErrorMsg();
                    job.Cancel();
                    DownloadComplete(listSwUpdates, sBitsErrMsg, false);
                }
            }
            else if (state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
            {
                // An empty message makes DownloadComplete clean up without showing an error.
                DownloadComplete(listSwUpdates, "", false);
            }
            else if (state == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED)
            {
                tsTracer.TraceInformation("m_pdDownloader [{0}]", m_pdDownloader);

                // An acknowledged job ends the download only if this page has created a
                // downloader.
                if (m_pdDownloader != null)
                {
                    DownloadComplete(listSwUpdates, "", false);
                }
            }

            tsTracer.TraceInformation("bRejoiningJob [{0}]",bRejoiningJob);

            if (bRejoiningJob)
            {
                RecreatePackageDownloader(listSwUpdates,sBitsJobGuid);
                UpdateUIForInstall(false,true);
            }
            tsTracer.TraceInformation("[ProcessJobStatus] <==");
        }

        /// <summary>
        /// Same as InitiateInstall, but any exception is logged instead of passed up into
        /// ProcessJobStatus.
        /// </summary>
        private void InitiateInstallAfterDownload(List<SwUpdate> listSwUpdates)
        {
            LogHelper.WriteWithMethod("Enter InitiateInstallAfterDownload()");
            try
            {
                InitiateInstall(listSwUpdates);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave InitiateInstallAfterDownload()");
        }

        /// <summary>
        /// Builds a downloader bound to an existing BITS job by GUID, adds it to the tracked list
        /// and stores the GUID back on the plugin.
        /// </summary>
        private void RecreatePackageDownloader(List<SwUpdate> listSwUpdates, String sBitsJobGuid)
        {
            tsTracer.TraceInformation("[RecreatePackageDownloader] ==> sBitsJobGuid [{0}]",sBitsJobGuid);

			m_pdDownloader = new PackageDownloader(listSwUpdates, this);
	    	m_pdDownloader.Init();
			m_pdDownloader.RejoinDownload(sBitsJobGuid);
		    m_pdDownList.Add(m_pdDownloader);

			m_piSwUpdates.BitsJobGuid = sBitsJobGuid;

			tsTracer.TraceInformation("[RecreatePackageDownloader] <==");
		}

		/// <summary>
		/// Reattaches to a BITS job left by an earlier session. The job description is split on
		/// whitespace into update IDs, the first update is selected, and the job state is
		/// processed. Returns true only when the job was found and processed without an exception.
		/// </summary>
		public bool RejoinDownload(String sBitsJobGuid)
		{
			tsTracer.TraceInformation("[RejoinDownload] ==> sBitsJobGuid [{0}]",sBitsJobGuid);

			BitsManager mgr = new BitsManager();
            bool cleanPackage = true;
            bool bDownloadInProgress = false;
			try
			{
				BitsJob job = mgr.BindToJob(sBitsJobGuid);
				if (job != null)
				{
					// Split with no arguments splits on whitespace, so the description is expected
					// to be a whitespace-separated list of update IDs.
					String[] saUpdateIds = job.GetDescription().Split();

                    List<SwUpdate> listSwUpdates = new List<SwUpdate>(saUpdateIds.Length);

                    foreach (String sUpdateId in saUpdateIds)
                    {

                        SwUpdate swu = m_piSwUpdates.GetUpdateFromID(sUpdateId);
                        listSwUpdates.Add(swu);
                    }

					// A job holding one update is cancelled with package cleanup if anything below
					// fails, but a job holding several updates is cancelled without it.
					cleanPackage = (listSwUpdates.Count < 2);

					SelectSwUpdate(listSwUpdates[0]);

					ProcessJobStatus(job, listSwUpdates, sBitsJobGuid);
					bDownloadInProgress = true;
				}
			}
			catch (Exception ex)
			{
				tsTracer.TraceEvent(TraceEventType.Error, 0, "[RejoinDownload] exception! [{0}]", ex.Message);
				tsTracer.TraceEvent(TraceEventType.Error, 0, "[RejoinDownload] cancelling the BITS job.");
				// Any failure cancels the job, using the cleanup choice computed above, or its
				// default of true when the failure came before it.
				mgr.CancelJob(cleanPackage);
			}
			finally
			{
				// The manager is always released here. The call passes false, while the
				// downloaders in this class release with their own BITS managers.
				mgr.Release(false);
			}

			tsTracer.TraceInformation("[RejoinDownload] <== bDownloadInProgress [{0}]",bDownloadInProgress);

			return bDownloadInProgress;
		}

		/// <summary>
		/// Creates a new installer for the list and starts it. A PluginException carrying a Success
		/// code is shown as information, and every other failure as an error. Nothing is passed
		/// back to the caller.
		/// </summary>
		private void InitiateInstall(List<SwUpdate> listSwUpdates)
		{
			tsTracer.TraceInformation("[InitiateInstall] ==> listSwUpdates [{0}]",listSwUpdates);

			try
			{
				m_piInstaller = new PackageInstaller(listSwUpdates, this, m_piSwUpdates);
				m_piInstaller.InitiateInstall();
			}
			catch (PluginException ex)
			{
				m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, ex.Message, (ex.Code == ReturnCode.Success ? SeverityLevel.SL_INFO : SeverityLevel.SL_ERROR));
			}
			catch (Exception ex)
			{
				m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, ex.Message, SeverityLevel.SL_ERROR);
			}
			tsTracer.TraceInformation("[InitiateDownload] <==");
		}

		/// <summary>
		/// Resumes an install from the given update index. When the container window is hidden, an
		/// info message is shown without a message box.
		/// </summary>
		public void RejoinInstall(List<SwUpdate> listSwUpdates, int nUpdateIndex)
		{
			tsTracer.TraceInformation("[RejoinInstall] ==> listSwUpdates [{0}] nUpdateIndex [{1}]",listSwUpdates,nUpdateIndex);

			if (!m_picContainerApp.Visible())
			{
				m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, Properties.Resources.CheckInstallProgress, SeverityLevel.SL_INFO, false);
			}

			m_piInstaller = new PackageInstaller(listSwUpdates, this, m_piSwUpdates);
			m_piInstaller.ContinueInstall(nUpdateIndex);
			tsTracer.TraceInformation("[RejoinInstall] <==");
		}

		/// <summary>
		/// Only ever enables the page and never disables it. The enable flag is also passed to the
		/// container's check-for-updates control. The download flag is used only for tracing.
		/// </summary>
		public void UpdateUIForInstall(bool bEnable, bool bDownloadInProgress)
		{
			tsTracer.TraceInformation("[UpdateUIForInstall] ==> bEnable [{0}] bDownloadInProgress [{1}]",bEnable,bDownloadInProgress);

			if (bEnable)
			{
				this.IsEnabled = true;
			}

			m_picContainerApp.EnableCheckForUpdates(m_piSwUpdates, bEnable);
			tsTracer.TraceInformation("[UpdateUIForInstall] <==");
		}

		public void DisableInstallAll()
		{
			tsTracer.TraceInformation("[DisableInstallAll] ==>");
			tsTracer.TraceInformation("[DisableInstallAll] <==");
		}

		/// <summary>
		/// Runs after an install ends. It refreshes the list, reports any manual-install
		/// requirement or failed verification unless the install was cancelled, and always resets
		/// the plugin's installer.
		/// </summary>
		public void InstallComplete(bool bCancelled)
		{
			tsTracer.TraceInformation("[InstallComplete] ==> bCancelled [{0}]",bCancelled);

			UpdateUI(m_piSwUpdates.SwUpdatesList);

			if (!bCancelled)
			{
				if (m_piSwUpdates.ManualInstallRequred)
				{
					m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, Properties.Resources.InstallUpdatesIndividually, SeverityLevel.SL_INFO);
				}

				if (!m_piInstaller.VerifyInstallations())
				{
					String sCaption = Properties.Resources.PluginCaption;
					// A visible container gets one combined failure and reboot message. A hidden
					// one gets two separate warnings.
					if (m_picContainerApp.Visible())
					{
						String sMbMsg = Properties.Resources.InstallFailure + "\n" + Properties.Resources.PleaseReboot;
						m_piSwUpdates.DisplayMessage(sCaption, sMbMsg, SeverityLevel.SL_WARNING);
					}
					else
					{
						m_piSwUpdates.DisplayMessage(sCaption, Properties.Resources.InstallFailure, SeverityLevel.SL_WARNING);
						m_piSwUpdates.DisplayMessage(sCaption, Properties.Resources.PleaseReboot, SeverityLevel.SL_WARNING);
					}
				}
			}

			m_piSwUpdates.ResetInstaller();
			tsTracer.TraceInformation("[InstallComplete] <==");
		}

		/// <summary>
		/// Scrolls the selected row into view and gives it keyboard focus. It does nothing when
		/// there is no selection. ContainerFromIndex can return null for rows that have not been
		/// generated yet, and any exception is swallowed.
		/// </summary>
		public void SetListboxFocus()
		{
			try
			{
				System.Windows.Controls.ListBox lbox = m_lbSwUpdates;
				int nIndex = lbox.SelectedIndex;
				Object oListItem = lbox.SelectedItem;
				if ((nIndex >= 0) && (oListItem != null))
				{
					lbox.ScrollIntoView(oListItem);
					lbox.Focus();

					System.Windows.Controls.ListBoxItem lboxItem = (System.Windows.Controls.ListBoxItem)lbox.ItemContainerGenerator.ContainerFromIndex(nIndex);

					if (lboxItem != null)
					{
						Keyboard.Focus(lboxItem);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Applies plugin update changes to the list unless this page raised the change itself.
		/// After that, it counts the listed non-ignored updates into the static SwUpdateNums,
		/// including for changes this page raised. An unknown change type throws
		/// NotSupportedException.
		/// </summary>
		void SwUpdatesChangedHandler(object oSender, SwUpdatesChangedEventArgs args)
		{
			tsTracer.TraceInformation("[SwUpdatesChangedHandler] ==>");

			if (oSender != this)
			{
				switch (args.Change)
				{
					case SwUpdatesChangedEventArgs.ChangeType.N_UPDATE_IGNORED:
						RemoveSwUpdate(args.SwUpdate);
						break;

					case SwUpdatesChangedEventArgs.ChangeType.N_UPDATE_ACTIVATED:
						AddSwUpdate(args.SwUpdate);
						break;

					case SwUpdatesChangedEventArgs.ChangeType.N_SERVER_REFRESH:
						UpdateUI(m_piSwUpdates.SwUpdatesList);
						break;

					case SwUpdatesChangedEventArgs.ChangeType.N_UPDATES_MODIFIED:
						UpdateUIPreserveSelection(m_piSwUpdates.SwUpdatesList);
						break;

					default:
						throw new NotSupportedException("Unrecognized SwUpdatesChangedEventArgs.ChangeType! ");
				}
			}
            if (m_lbSwUpdates != null)
            {
                int cnt = 0;
                SwUpdate otherswu = null;
                for (int k = 0; k < m_lbSwUpdates.Items.Count; k++)
                {
                    otherswu = null;
                    otherswu = (SwUpdate)m_lbSwUpdates.Items[k];
                    if (otherswu != null && otherswu.Ignore != true)
                    {
                        cnt++;
                    }
                }
                SwUpdatesPlugin.SwUpdateNums = cnt;
            }

			tsTracer.TraceInformation("[SwUpdatesChangedHandler] <==");
		}

		void NotificationLevelChangedHandler(object oSender)
		{

		}

		/// <summary>
		/// Cancels every navigation inside the details browser except about:blank. http, https and
		/// mailto targets are handed to the shell instead. Other schemes are logged and dropped.
		/// </summary>
		private void Details_Navigating(object sender, NavigatingCancelEventArgs args)
		{
			if (args == null || null == args.Uri)
			{
				return;
			}
			String arg = args.Uri.ToString();
			tsTracer.TraceInformation("URL [{0}]", arg);

			if (arg != "about:blank")
			{
				args.Cancel = true;
				if (!IsWebLink(args.Uri))
				{
					tsTracer.TraceEvent(TraceEventType.Warning, 0, "[Details_Navigating] URL not opened [{0}]", arg);
					return;
				}
				try
				{
					Process.Start(new ProcessStartInfo() { UseShellExecute = true, FileName = arg });
				}
				catch (Exception e)
				{
					PluginLib.MessageBox.Show(e.Message, Properties.Resources.PluginCaption, MessageBoxButton.OK, MessageBoxImage.Error, null, true);
				}
			}
		}

		/// <summary>
		/// Last non-negative list selection. Selections are cleared right after use, so
		/// Install_Click falls back to this index.
		/// </summary>
		private int m_nLastSelectedIndex = -1;
        /*********************************************************************
* Event Handlers
********************************************************************/
        private void SwUpdates_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.m_lbSwUpdates.SelectedIndex != -1)
			{
				m_nLastSelectedIndex = this.m_lbSwUpdates.SelectedIndex;
            }

            LogHelper.WriteWithMethod("Enter SwUpdates_SelectedIndexChanged()");
			ListBox lbox = (ListBox)sender;

			if (lbox.SelectedIndex == -1)
			{
				return;
			}

			DisplaySwUpdateDetails(GetSelectedSwUpdate());
			ShowDetailForSelectedSwUpdate();
			lbox.SelectedIndex = -1;

			LogHelper.WriteWithMethod("Leave SwUpdates_SelectedIndexChanged()");
		}

		private void Settings_LinkClicked(object sender, RoutedEventArgs e)
		{
			tsTracer.TraceInformation("[Settings_LinkClicked] ==>");

			m_picContainerApp.SwitchPlugin(m_piSwUpdates, "SwUpdates.settings");

			tsTracer.TraceInformation("[Settings_LinkClicked] <==");
		}

		/// <summary>
		/// Sends the toggle's checked state to the plugin as the ignore flag for that row. In the
		/// available view the row is removed at once, and the list or empty panel is shown based on
		/// what remains.
		/// </summary>
		private void Ignore_Click(object sender, RoutedEventArgs e)
		{
			LogHelper.WriteWithMethod("Enter Ignore_Click()");
			try
			{
				SwUpdate swu = GetCurrentSwUpdateToggleBtn(sender);
				ToggleButton btnChoose = (ToggleButton)sender;
				// Passing this page as the sender makes SwUpdatesChangedHandler skip the resulting
				// event, so the list is not rebuilt a second time.
				m_piSwUpdates.IgnoreSwUpdate(this, swu, btnChoose.IsChecked.Value);
                if (currentSelectedIndex == 0 && m_lbSwUpdates.ItemsSource != null && m_lbSwUpdates.HasItems)
                {
                    ((ObservableCollection<SwUpdate>)m_lbSwUpdates.ItemsSource).Remove(swu);
				}
				// This uses the raw row count and does not subtract rejected updates as UpdateUI
				// does.
				m_nAvailableUpdatesNum = m_lbSwUpdates.Items.Count;
				if (m_nAvailableUpdatesNum > 0)
				{
					m_lbSwUpdates.Visibility = Visibility.Visible;
					m_EmptyList.Visibility = Visibility.Collapsed;
				}
				else
				{
					m_lbSwUpdates.Visibility = Visibility.Collapsed;
					m_EmptyList.Visibility = Visibility.Visible;
				}
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave Ignore_Click()");
        }

        /// <summary>
        /// Requires admin rights and a confirmation. It then installs every listed update directly
        /// when all package files exist. If any file is missing, it downloads the whole list as one
        /// job, and the job installs it once the download finishes.
        /// </summary>
        private void InstallAll_Click(object oSender, RoutedEventArgs e)
		{
			tsTracer.TraceInformation("[InstallAll_Click] ==>");

			try
			{
				if (!m_bUserIsAdmin)
				{
					throw new Exception(Properties.Resources.YouMustBeAdminToInstallMsg);
				}

				if (PluginLib.MessageBox.Show(Properties.Resources.MultiInstallWarningPrompt, Properties.Resources.PluginCaption, MessageBoxButton.YesNo, MessageBoxImage.Question, null, true) == MessageBoxResult.Yes)
				{
                    List<SwUpdate> listSwUpdates = GetAllSwUpdates();

                    bool bAllPackagesPresent = true;
                    foreach (SwUpdate swu in listSwUpdates)
                    {
                        if (SwUpdatesPlugin.DoesPackageFileExist(swu) == false)
                        {
                            bAllPackagesPresent = false;
                            break;
                        }
                    }
                    tsTracer.TraceInformation("bAllPackagesPresent [{0}]", bAllPackagesPresent);

                    if (bAllPackagesPresent)
                    {
                        InitiateInstall(listSwUpdates);
                    }
                    else
                    {
                        InitiateDownload(listSwUpdates);
                    }
				}
			}
			catch (Exception ex)
			{
				m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, ex.Message, SeverityLevel.SL_ERROR);
			}

			tsTracer.TraceInformation("[InstallAll_Click] <==");
		}

		private void Install_Click(object oSender, RoutedEventArgs args)
		{
			tsTracer.TraceInformation("[Install_Click] ==>");

			try
			{
				if (!m_bUserIsAdmin)
				{
					throw new Exception(Properties.Resources.YouMustBeAdminToInstallMsg);
				}

				// Uses the current selection, or the remembered last index if it is still inside
				// the list. Otherwise swu is null and is added to the list as null.
				SwUpdate swu = GetSelectedSwUpdate() ?? ((m_nLastSelectedIndex >= 0 && m_nLastSelectedIndex < m_lbSwUpdates.Items.Count) ? (SwUpdate)m_lbSwUpdates.Items[m_nLastSelectedIndex] : null);
           
				List<SwUpdate> listSwUpdates = new List<SwUpdate>(1);
				listSwUpdates.Add(swu);

                if (SwUpdatesPlugin.DoesPackageFileExist(swu))
                {
                    InitiateInstall(listSwUpdates);
                }
                else
                {
                    InitiateDownload(listSwUpdates);
                }
			}
			catch (Exception ex)
			{
				m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, ex.Message, SeverityLevel.SL_ERROR);
			}

			tsTracer.TraceInformation("[Install_Click] <==");
		}

        /// <summary>
        /// Switches between the available and all-updates views and rebuilds the list. A -1 index
        /// from clearing the combo box is ignored.
        /// </summary>
        public void swDisplayItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIndexChanged = ((ComboBox)e.Source).SelectedIndex;
            if (-1 == iIndexChanged)
            {
                return;
            }
            currentSelectedIndex = iIndexChanged;
            UpdateUI(m_piSwUpdates.SwUpdatesList);
        }

        /// <summary>
        /// Returns the index of the first listed update whose Name equals the string form of the
        /// clicked button's row content, or -1. Rows sharing a name resolve to the first one.
        /// </summary>
        private int GetCurrentSwUpdateItem(object sender)
        {
            SwUpdate swu = null;
            try
            {
                Object selectedItem = m_lbSwUpdates.ContainerFromElement((Button)sender);
                String strBtnName = ((ContentControl)selectedItem).Content.ToString();
                for (int k = 0; k < m_lbSwUpdates.Items.Count; k++)
                {
                    swu = (SwUpdate)m_lbSwUpdates.Items[k];

                    if (strBtnName.Equals(swu.Name))
                    {
                        return k;
                    }
                }
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex.Message);
            }
            return -1;
        }
        /// <summary>
        /// Same lookup for a Button, returning the matching update or null. Cast or lookup failures
        /// are logged as warnings.
        /// </summary>
        private SwUpdate GetCurrentSwUpdate(object sender)
        {
            SwUpdate swu = null;
			try
			{
				Object selectedItem = m_lbSwUpdates.ContainerFromElement((Button)sender);
				String strBtnName = ((ContentControl)selectedItem).Content.ToString();
				for (int k = 0; k < m_lbSwUpdates.Items.Count; k++)
				{
					swu = (SwUpdate)m_lbSwUpdates.Items[k];

					if (strBtnName.Equals(swu.Name))
					{
						return swu;
					}
				}
			}
			catch (Exception ex)
			{
				tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex.Message);
			}
			return null;
		}

        /// <summary>
        /// Same lookup for an Expander sender.
        /// </summary>
        private SwUpdate GetCurrentSwUpdateExpander(object sender)
        {
            SwUpdate swu = null;
            try
            {
                Object selectedItem = m_lbSwUpdates.ContainerFromElement((Expander)sender);
                String strBtnName = ((ContentControl)selectedItem).Content.ToString();
                for (int k = 0; k < m_lbSwUpdates.Items.Count; k++)
                {
                    swu = (SwUpdate)m_lbSwUpdates.Items[k];

                    if (strBtnName.Equals(swu.Name))
                    {
                        return swu;
                    }
                }
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Same lookup for a ToggleButton sender. The Ignore and download handlers use it.
        /// </summary>
        private SwUpdate GetCurrentSwUpdateToggleBtn(object sender)
        {
            SwUpdate swu = null;
            try
            {
                Object selectedItem = m_lbSwUpdates.ContainerFromElement((ToggleButton)sender);
                String strName = ((ContentControl)selectedItem).Content.ToString();
                for (int k = 0; k < m_lbSwUpdates.Items.Count; k++)
                {
                    swu = (SwUpdate)m_lbSwUpdates.Items[k];

                    if (strName.Equals(swu.Name))
                    {
                        return swu;
                    }
                }
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Posts the registered message to the process's main window and returns without waiting
        /// for it to be handled.
        /// </summary>
        private void CheckForUpdate_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter btnUpdate_Click()");
            try
            {
                Win32Type.PostMessage(Process.GetCurrentProcess().MainWindowHandle, WM_CHECKUPDATE_CLICK, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            LogHelper.WriteWithMethod("Leave btnUpdate_Click()");
        }

        /// <summary>
        /// Shows the download icon first, then checks admin rights. It installs immediately when
        /// the package file exists, otherwise it starts a download. If the row lookup returns null,
        /// the first property set throws before the try block.
        /// </summary>
        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter BtnDownload_Click()");
            SwUpdate swu = GetCurrentSwUpdateToggleBtn(sender);

            swu.IsDownloadIconVisible = true;
			swu.IsPackageDownload = true;
			try
			{
				if (!m_bUserIsAdmin)
				{
					throw new Exception(Properties.Resources.YouMustBeAdminToInstallMsg);
				}
		
				List<SwUpdate> listSwUpdates = new List<SwUpdate>(1);
				listSwUpdates.Add(swu);

                if (SwUpdatesPlugin.DoesPackageFileExist(swu))
                {
                    // The icon is hidden again because no download happens when the package is
                    // already present.
                    swu.IsPackageExist = true;
                    swu.IsDownloadIconVisible = false;
                    InitiateInstall(listSwUpdates);
                }
                else
                {
                    InitiateDownload(listSwUpdates);
				}
			}
            catch (Exception ex)
            {
                LogHelper.WriteWithMethod("Leave BtnDownload_Click(): swu.Nam = " + ex.Message);
                m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, ex.Message, SeverityLevel.SL_ERROR);
            }

            LogHelper.WriteWithMethod("Leave BtnDownload_Click(): swu.Nam = " + swu.Name);
        }

        /// <summary>
        /// Marks a row as rejected by swapping its icons, counts one more rejection and rebuilds
        /// the list so the available count is recomputed.
        /// </summary>
        private void BtnRejectClick(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter BtnRejectClick()");
            SwUpdate swu = GetCurrentSwUpdate(sender);
            swu.IsRejectIconVisible = false;
            swu.IsPlusIconVisible = true;
            swu.IsDownloadIconVisible = false;
            m_nRejectedUpdatesNum += 1;
            UpdateUI(m_piSwUpdates.SwUpdatesList);
            LogHelper.WriteWithMethod("Leave BtnRejectClick(): swu.Nam = " + swu.Name);
        }

        /// <summary>
        /// Reverses BtnRejectClick for the row and lowers the rejection count by one.
        /// </summary>
        private void BtnPlusClick(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter BtnPlusClick()");
            SwUpdate swu = GetCurrentSwUpdate(sender);
            swu.IsPlusIconVisible = false;
            swu.IsRejectIconVisible = true;
            swu.IsDownloadIconVisible = true;
            m_nRejectedUpdatesNum -= 1;
            UpdateUI(m_piSwUpdates.SwUpdatesList);
            LogHelper.WriteWithMethod("Leave BtnPlusClick(): swu.Nam = " + swu.Name);
        }

        /// <summary>
        /// Toggles the row's cancel icon and clears its download flags. It then cancels every
        /// downloader whose first update is this row. When no downloader exists, it marks a running
        /// installer as cancelled and resets it instead.
        /// </summary>
        private void BtnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteWithMethod("Enter BtnCancelDownload_Click()");
            SwUpdate swu = GetCurrentSwUpdate(sender);

            bool isCancelIconVisible = swu.IsCancelIconVisible;
            swu.IsCancelIconVisible = !isCancelIconVisible;
			swu.IsDownloadIconVisible = false;
			swu.IsPackageDownload = false;

            // With fewer than two downloaders, the one being cancelled is at most the only one, so
            // the check button can come back right away.
            if (m_pdDownList.Count < 2)
            {
                btnCheckForUpdate.IsEnabled = true;
            }
            if (m_pdDownList.Count > 0)
            {
                for (int i = 0; i < m_pdDownList.Count; i++)
                {
                    if (m_pdDownList[i] != null && m_pdDownList[i].m_listSwUpdates[0] == swu)
                    {
                        m_pdDownList[i].CancelDownload(m_pdDownList[i].getBitsManager());
                    }
                }
            }
            else if (m_piInstaller != null)
			{
				m_piInstaller.CancelledByUser = true;

				m_piSwUpdates.ResetInstaller();
				m_piSwUpdates.DisplayMessage(Properties.Resources.PluginCaption, Properties.Resources.InstallCancelled, SeverityLevel.SL_INFO, true);
			}

            LogHelper.WriteWithMethod("Leave BtnCancelDownload_Click(): swu.Nam = " + swu.Name);
        }

        /// <summary>
        /// Walks a fixed template shape: child 1 of the given visual, then that child's first
        /// child, then the first direct ScrollViewer below it, whose content is returned. Any shape
        /// mismatch or exception gives null.
        /// </summary>
        private Visual EnumVisual(Visual visual)
        {
            try
            {
                Visual rt = null;

                var border = (Visual)VisualTreeHelper.GetChild((Visual)VisualTreeHelper.GetChild(visual, 1), 0);
                int iCount = VisualTreeHelper.GetChildrenCount(border);
                for (int i = 0; i < iCount; i++)
                {
                    Visual child = (Visual)VisualTreeHelper.GetChild(border, i);
                    if (child != null && child.GetType() == typeof(ScrollViewer))
                    {
                        rt = (Visual)(child as ScrollViewer).Content;
                        break;
                    }
                }
                return rt;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens a hyperlink clicked in the details text through the shell, but only for http,
        /// https and mailto absolute URIs.
        /// </summary>
        private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (!IsWebLink(e.Uri))
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[link_RequestNavigate] URL not opened [{0}]", e.Uri);
                return;
            }
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Relative URIs and all other schemes, such as file, are rejected.
        /// </summary>
        private static bool IsWebLink(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto);
        }
        /// <summary>
        /// Builds the details for the expanded row, which writes the RTF file, then loads that file
        /// into the row's rich text box and deletes it. The file only hands the text from
        /// DisplaySwUpdateDetails to this method.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            SwUpdate swu = GetCurrentSwUpdateExpander(sender);
			DisplaySwUpdateDetails(swu);

			Expander exp = sender as Expander;
            var rt = EnumVisual(exp.Content as Visual);
            if (rt is RichTextBox)
            {
                altcurrentRtControl = rt as RichTextBox;
                // The handler is added each time a row expands, so a box that is expanded
                // repeatedly collects more than one handler.
                altcurrentRtControl.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(link_RequestNavigate));
                var path = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\webcontent.rtf";
                TextRange range = new TextRange(altcurrentRtControl.Document.ContentStart, altcurrentRtControl.Document.ContentEnd);
                // The file is read only if it exists, and with ReadWrite sharing so that another
                // open handle does not block the read.
                if (System.IO.File.Exists(path))
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    try
                    {
                        range.Load(fs, DataFormats.Rtf);
                        // Font size 14 and line height 21 replace whatever sizes came with the
                        // RTF.
                        range.ApplyPropertyValue(TextElement.FontSizeProperty, 14.0);
                        altcurrentRtControl.Document.LineHeight = 21;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex);
                    }
                }
			   	try
				{
					// Deleting the file afterwards means each expansion depends on a fresh write
					// from DisplaySwUpdateDetails.
					if (System.IO.File.Exists(path))
					{
						System.IO.File.Delete(path);
					}
				}
				catch
				{
				    LogHelper.Write("Delete webcontent.rtf file Failed");
				}

            } 
        }
        /// <summary>
        /// Creates or overwrites the file and writes the text as UTF-8 bytes. The new file grants
        /// full control to the current user and read access to the world SID. Failures are logged
        /// and not rethrown.
        /// </summary>
        public void CreateFileAccessRight(string sFilePath, string sFileContent)
        {
            try
            {
                FileSystemAccessRule accessRule = new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow);
                FileSystemAccessRule accessRule2 = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Read,AccessControlType.Allow);
                FileSecurity fileSecurity = new FileSecurity();
                fileSecurity.AddAccessRule(accessRule);
                fileSecurity.AddAccessRule(accessRule2);
                // FileMode.Create truncates an existing file. The ACL only applies when the file
                // is newly created, and the buffer size is 8 bytes.
                FileStream fileStream = new FileStream(sFilePath, FileMode.Create, FileSystemRights.Write, FileShare.None, 8, FileOptions.None, fileSecurity);
                byte[] contentToByte = Encoding.UTF8.GetBytes(sFileContent);
                fileStream.Write(contentToByte, 0, contentToByte.Length);
                fileStream.Close();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
    }
}
