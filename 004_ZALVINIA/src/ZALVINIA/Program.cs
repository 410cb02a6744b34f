/*
 * Starts the program. It reads a version from ServiceStation.ini and imports registry data, and it
 * may run an agreement program and stop. It then parses command-line switches and either runs the
 * main window as a new instance or signals the running one. Instances coordinate through named
 * kernel objects: an auto-reset event lets a later instance cut short the first instance's startup
 * delay, and a mutex held during hidden initialization makes the later instance wait before it
 * posts a registered broadcast message to show, exit or reject.
 */
namespace ZALVINIA
{
	using System;
	using System.Runtime.InteropServices;
	using System.Management;
	using System.Security.AccessControl;
	using System.Text;
	using Microsoft.Win32;
	using System.Windows;

	/// <summary>
	/// Named mutex used as a gate between processes: the instance initializing hidden holds it from
	/// InitBegin until InitEnd, and another instance blocks in WaitForInitComplete until then. A
	/// mutex is owned by a thread, so InitEnd has to run on the thread that called InitBegin or
	/// ReleaseMutex throws.
	/// </summary>
	internal class InitMutex
	{
		private System.Threading.Mutex m_mutexInitializing = null;
		private string m_sMutexName = "";

		public
		InitMutex(
			string sMutexName )
		{
			// An empty name would give an unnamed mutex that no other process can open, so it is
			// rejected up front.
			if ( String.IsNullOrEmpty( sMutexName ) )
			{
				throw( new System.ArgumentException( "Empty mutex name!" ) );
			}

			m_sMutexName = sMutexName;
			return;
		}

		public void
		InitBegin(
			)
		{
			// Initial ownership is requested, so the calling thread holds the mutex at once and
			// waiters block until InitEnd.
			m_mutexInitializing = new System.Threading.Mutex( true, m_sMutexName );
			return;
		}

		public void
		WaitForInitComplete(
			)
		{
			// Throws when no process has called InitBegin, for example when the first instance
			// started without /hide; Program.WaitForInitComplete swallows that and the caller
			// carries on.
			System.Threading.Mutex mutex = System.Threading.Mutex.OpenExisting( m_sMutexName );
			// Blocks until the initializing instance releases the mutex; releasing it again right
			// away lets other waiting instances through too. If the owner exited without
			// releasing, WaitOne throws AbandonedMutexException, which the caller also swallows.
			mutex.WaitOne();
			mutex.ReleaseMutex();
			return;
		}

		public void
		InitEnd(
			)
		{
			// Null unless InitBegin ran, which Main does only for a hidden new instance; otherwise
			// InitEnd does nothing.
			if ( m_mutexInitializing != null )
			{
				m_mutexInitializing.ReleaseMutex();
				m_mutexInitializing.Close();
			}
			return;
		}
	}

	/// <summary>
	/// Parses the process command line into flags that Main reads; the switches are /hide,
	/// /hide:&lt;seconds&gt;, /exit, /accept and /reject.
	/// </summary>
	public class ProgramArgs
	{
		private int m_nDelay = 0;
		private bool m_bExit = false;
		private bool m_bHide = false;
		private bool m_bAcceptAgreement = false;
		private bool m_bRejectAgreement = false;
		/// <summary>
		/// Static, so the two run-once values can be read without a ProgramArgs instance and remain
		/// set after Process returns.
		/// </summary>
		private static string m_RunOnceTsValue = null;
		private static string m_RunOnceStepValue = null;

		public int Delay
		{
			get { return( m_nDelay ); }
		}

		public bool Exit
		{
			get { return( m_bExit ); }
		}

		public bool Hide
		{
			get { return( m_bHide ); }
		}

		public bool AcceptAgreement
		{
			get { return( m_bAcceptAgreement ); }
		}

		public bool RejectAgreement
		{
			get { return( m_bRejectAgreement ); }
		}

		public static string RunOnceTsValue
		{
			get { return m_RunOnceTsValue; }
			set { m_RunOnceTsValue = value; }
		}

		public static string RunOnceStepValue
		{
			get { return m_RunOnceStepValue; }
			set { m_RunOnceStepValue = value; }
		}

		public
		bool
		Process(
			)
		{
			bool bArgValid = true;
			try
			{
				string[] sArgs = System.Environment.GetCommandLineArgs();
				// With at least three entries (program path plus two arguments), the first two
				// arguments are also kept as RunOnceTsValue and RunOnceStepValue, and they still
				// pass through the switch loop below.
				if( sArgs.Length > 2 )
				{
					m_RunOnceTsValue = sArgs[1];
					m_RunOnceStepValue = sArgs[2];
				}

				// The GUI defaults to shown; only the hide switches turn it off.
				MainWindow.m_bGUIDisplayed = true;
				LogHelper.WriteWithDateTime("Process()?>m_bGUIDisplayed_1=" + MainWindow.m_bGUIDisplayed.ToString());
				// Starts at 1 because entry 0 of GetCommandLineArgs is the program path.
				for ( int i = 1; i < sArgs.Length; ++i )
				{
					string sArg = sArgs[i];
					if ( sArg == "/hide" )
					{
						MainWindow.m_bGUIDisplayed = false;
						m_bHide = true;
						LogHelper.WriteWithDateTime("Process()?>m_bGUIDisplayed_2=" + MainWindow.m_bGUIDisplayed.ToString());
					}
					else if ( sArg.StartsWith( "/hide:" ) )
					{
						MainWindow.m_bGUIDisplayed = false;
						m_bHide = true;
						LogHelper.WriteWithDateTime("Process()?>m_bGUIDisplayed_3=" + MainWindow.m_bGUIDisplayed.ToString());
						string[] sArgSegments = sArg.Split( new char[] { ':' } );
						// short.Parse caps the delay at 32767 seconds. "/hide:45" gives 45, while
						// "/hide:" or "/hide:40000" throws, and the catch then marks the arguments
						// invalid.
						m_nDelay = short.Parse( sArgSegments[ 1 ] );
					}
					else if ( sArg == "/exit" )
					{
						m_bExit = true;
					}
					else if ( sArg == "/accept" )
					{
						// /accept also sets Hide, so Main takes the hidden start path for it.
						m_bAcceptAgreement = true;
						m_bHide = true;
					}
					else if ( sArg == "/reject" )
					{
						m_bRejectAgreement = true;
					}
					else
					{
						// An unrecognized argument ends parsing and any switches after it are
						// ignored; for "x /exit" the /exit is never seen.
						if ( sArgs.Length > 1 )
						{
							break;
						}
						bArgValid = false;
					}
				}
			}
			catch ( Exception )
			{
				// Any exception during parsing makes Main return without starting anything.
				bArgValid = false;
			}
			return( bArgValid );
		}
	}

	/// <summary>
	/// Reads and writes the program's agreement state in registry keys owned by a separate wizard,
	/// but only while that wizard marks itself present with TEWExist = 1.
	/// </summary>
	internal class SolvimexEulaWizard
	{
		private const string sTEWPath =      @"HKLM\Software\Solvimex\GardavanEULAWiz"       ;
		private const string sTEWStatePath = @"HKLM\Software\Solvimex\GardavanEULAWiz\State" ;

		static private System.Diagnostics.TraceSource tsTracer =
			new System.Diagnostics.TraceSource( "ZALVINIA.SolvimexEULAWizard" );

		public
		bool
		TEWActive(
			)
		{
			int value = 0;
			// True only if the read succeeds and the value is exactly 1; a missing value or any
			// other number means inactive.
			return( new libGalbeNexInfo.CMachInfo().ReadRegistry( out value, sTEWPath, "TEWExist" ) == libGalbeNexInfo.CMachInfo.ReturnCode.SUCCESS && value == 1  );
		}


		public
		bool?
		CheckEULAState(
			)
		{
			// Null means the wizard is not active, which is distinct from an explicit false.
			bool? bAccepted = null;
			if( TEWActive() )
			{
				int nAccepted = 0;
				// The return code is not checked here, so the value left in nAccepted decides, and
				// only 1 counts as accepted.
				new libGalbeNexInfo.CMachInfo().ReadRegistry( out nAccepted, sTEWStatePath, "ZALVINIA" );
				bAccepted = ( nAccepted == 1 );
			}
			return( bAccepted );
		}


		public
		bool
		SaveEULAState(
			uint nAccepted
			)
		{
			// With the wizard inactive nothing is written and the result stays true.
			bool bResult = true;
			if ( TEWActive() )
			{
				bResult = new libGalbeNexInfo.CMachInfo().WriteRegistryDword( sTEWStatePath, "ZALVINIA", nAccepted ) == libGalbeNexInfo.CMachInfo.ReturnCode.SUCCESS;
			}
			return( bResult );
		}
	}

	internal static class Program
	{
		/// <summary>
		/// Name of the auto-reset event that a later instance sets to end the first instance's
		/// startup delay early.
		/// </summary>
		private const string S_EVENT_WAIT_HANDLE = "Solvimex.SolvimexServiceStation.Initialize";
		private const string S_MUTEX_INITIALIZING = "Solvimex.SolvimexServiceStation.Hidden.Initializing";
		/// <summary>
		/// Shared by InitComplete and WaitForInitComplete; the wrapper exists from type load, but
		/// the kernel mutex is created only when InitBegin runs.
		/// </summary>
		static private InitMutex m_mutexInit = new InitMutex( S_MUTEX_INITIALIZING );
		/// <summary>
		/// True when DelayForVelocity ended because another instance signalled, false when it timed
		/// out or failed.
		/// </summary>
		static private bool m_bSignalled = false;
		static private bool m_bTEWActivated = false;
		/// <summary>
		/// AppUserModelID the toasts are raised under; the program's Start-menu shortcut carries it.
		/// </summary>
		static public readonly string sToastAppID = "Solvimex.QuaneLio";

		const string regTPHMPath = "SOFTWARE\\SOLVIMEX\\TPHM";
		const string sActive = "Active";
		const string regZALVINIAPath = "SOFTWARE\\SOLVIMEX\\TSU\\ZALVINIA";
		const string sAccessAgreementAccepted = "AccessAgreementAccepted";
		const string sRegTSSV2Path = "SOFTWARE\\SOLVIMEX\\TSU\\TSSV2";
		const string sInstallFlag = "InstallFlag";
		// Get Version From INI File
		static string sSectionName      = "ZALVINIAVersion";
		static string sKeyName          = "Version";
		static string sDefaultValue     = "";
		/// <summary>
		/// The INI file is looked up next to the executable, independent of the working directory.
		/// </summary>
		static string sIniFileName = System.AppDomain.CurrentDomain.BaseDirectory
																	+ "ServiceStation.ini";

		/// <summary>
		/// Win32 call that copies the value into retVal, truncated to size characters, or copies
		/// def when the section or key is missing.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		static extern long GetPrivateProfileString(string section,
				string key, string def,
				StringBuilder retVal, int size,
				string filePath);

		public static bool Signalled
		{
			get { return ( m_bSignalled ); }
		}

		public static bool TEWActivated

		{
			get { return ( m_bTEWActivated ); }
		}

		/// <summary>
		/// Shows the source, message, failing method and inner message in an error box. Main also
		/// calls it directly for exceptions caught around the WPF run loop, passing a null sender.
		/// </summary>
		private static void
		UnhandledExceptionHandler(
			object sender,
			UnhandledExceptionEventArgs args
			)
		{
			Exception e = ( Exception )args.ExceptionObject;
			Exception inner = e.InnerException;
			string innerMessage = ( inner != null ) ? inner.Message : "None";

			System.Windows.Forms.MessageBox.Show
			(
				String.Format( "Unhandled Program Exception!\n\nSource: {0}\n\nMessage: {1}\n\nTarget: {2}\n\nInner Exception: {3}",
					e.Source,
					e.Message,
					e.TargetSite,
					innerMessage ),
				Properties.Resources.IDS_TITLE_ZALVINIA,
				System.Windows.Forms.MessageBoxButtons.OK,
				System.Windows.Forms.MessageBoxIcon.Error
			);
		}


		[STAThread]
		static void
		Main(
			string[] args
			)
		{
			LogHelper.WriteWithMethod("Enter Main()");

			string sZALVINIAVer = "";
			// A missing INI file or key gives an empty version string, which is still passed to
			// the registry import.
			sZALVINIAVer = ReadIniData(sSectionName, sKeyName, sDefaultValue, sIniFileName);
			LogHelper.WriteWithMethod("sZALVINIAVer = " + sZALVINIAVer);

			InitializeZALVINIARegistry registry = new InitializeZALVINIARegistry();
			registry.ImportZALVINIAVer(sZALVINIAVer);
			// The TSS/TSU import runs only when HKCU\SOFTWARE\SOLVIMEX\TSU is absent.
			if (!IsTSURegistryExist())
			{
				registry.ImportTSSTSU(sZALVINIAVer);
			}
			System.Threading.Thread.Sleep(1000);

			bool bNeedShowEULA = false;
			bNeedShowEULA = IsNeedShowEULA();
			LogHelper.WriteWithMethod("bNeedShowEULA = " + bNeedShowEULA.ToString());

			// When no agreement is required, the HKCU install flag is set to 1 at once. Otherwise
			// a flag of 0 launches TAgree.exe, waits for it to close and rereads the flag, and
			// startup stops unless the flag is nonzero by then.
			if (!bNeedShowEULA)
			{
				SetInstallFlag(1);
			}
			else
			{
				if (0 == GetInstallFlag())
				{
					ShowEULA();
					System.Threading.Thread.Sleep(10);
					if (0 == GetInstallFlag())
					{
						return;
					}
				}

			}

			// The handler is attached only after the agreement step, so exceptions before this
			// point get no message box.
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.UnhandledException += UnhandledExceptionHandler;
			// HWND_BROADCAST lets PostMessage reach the other instance's top-level window without
			// knowing its handle.
			IntPtr hWnd = new IntPtr( NativeMethods.HWND_BROADCAST );

			// Register the private 'ShowOrigInstance' message.
			MainWindow.wm_ShowOrigInstance = NativeMethods.User32.RegisterWindowMessage( "ZALVINIAForm ShowOrigInstance" );
			// RegisterWindowMessage returns the same id in every process for the same string,
			// which is how both instances agree on the message. Adding it to the message filter
			// lets it cross UIPI between processes of different integrity levels.
			AddToMessageFilter( MainWindow.wm_ShowOrigInstance );
			// Register the private 'ExitOrigInstance' message.
			MainWindow.wm_ExitOrigInstance = NativeMethods.User32.RegisterWindowMessage( "ZALVINIAForm ExitOrigInstance" );
			AddToMessageFilter( MainWindow.wm_ExitOrigInstance );

			// Register the private 'RejectAgreement' message.
			MainWindow.wm_RejectAgreement = NativeMethods.User32.RegisterWindowMessage( "ZALVINIAForm RejectAgreement" );
			AddToMessageFilter( MainWindow.wm_RejectAgreement );

			ProgramArgs progArgs = new ProgramArgs();
			// Invalid arguments end the program before any window or singleton check.
			if ( progArgs.Process() == false )
			{
				return;
			}

			// Sets the working directory to the executable's folder, so relative paths used later
			// resolve there.
			ChangeWorkingDirectory();

			// Only /accept sets TEWActivated.
			m_bTEWActivated = progArgs.AcceptAgreement;


			PluginLib.Base.TssorPcd.IDS_TITLE = "SOLVIMEX QuaneLio";
			PluginLib.Base.TssorPcd.IDS_SHORTCUT_NAME = "QuaneLio";

			bool bNewInstance = Utility.SingletonApp.Run( Utility.SingletonApp.AppScope.Global,
				Utility.SingletonApp.AppOptions.None,
				ZALVINIA.Properties.Resources.IDS_TITLE_ZALVINIA );

			// The rest of Main branches on whether SingletonApp.Run reported a new instance.
			if ( bNewInstance )
			{
				System.Windows.Forms.Application.EnableVisualStyles();
				System.Windows.Forms.Application.SetCompatibleTextRenderingDefault( false );

				if ( progArgs.Hide == true )
				{
					// A hidden new instance takes the init mutex first, so a later instance waits
					// for it. With a delay it then sleeps for up to Delay seconds unless another
					// instance signals, and Signalled records which of these happened.
					m_mutexInit.InitBegin();

					if ( progArgs.Delay > 0 )
					{
						m_bSignalled = DelayForVelocity( progArgs.Delay );
					}

					try
					{
						App app = new App();
						// Run blocks until the application shuts down; MainWindow gets true for a
						// hidden start.
						app.Run( new MainWindow( true ) );
					}
					catch ( Exception e )
					{
						LogHelper.WriteException( e );
						UnhandledExceptionHandler( null, new UnhandledExceptionEventArgs( e, false ) );
					}
				}
				else if ( progArgs.Exit == false  && progArgs.RejectAgreement == false  )
				{
					try
					{
						App app = new App();
						app.Run( new MainWindow( false ) );
					}
					catch ( Exception e )
					{
						LogHelper.WriteException( e );
						UnhandledExceptionHandler( null, new UnhandledExceptionEventArgs( e, false ) );
					}
				}
				// Reached after the window closes, or directly when /exit or /reject skipped it.
				Utility.SingletonApp.Exit();
			}
			else
			{
				// A hidden later instance does nothing and exits.
				if ( progArgs.Hide ==  false )
				{
					// Setting the event first cuts short a first instance still waiting in
					// DelayForVelocity. WaitForInitComplete then holds until its hidden
					// initialization releases the mutex, so the posted message arrives after that
					// point.
					SignalFirstInstance();
					WaitForInitComplete();
					if ( progArgs.Exit )
					{
						NativeMethods.User32.PostMessage( hWnd, MainWindow.wm_ExitOrigInstance, IntPtr.Zero, IntPtr.Zero );
					}
					else if ( progArgs.RejectAgreement )
					{
						NativeMethods.User32.PostMessage( hWnd, MainWindow.wm_RejectAgreement, IntPtr.Zero, IntPtr.Zero );
					}
					else if ( CheckSessionId() )
					{
						NativeMethods.User32.PostMessage( hWnd, MainWindow.wm_ShowOrigInstance, IntPtr.Zero, IntPtr.Zero );
					}
					else
					{

						PluginLib.MessageBox.Show( ZALVINIA.Properties.Resources.PrevInstanceInDiffSession,
							ZALVINIA.Properties.Resources.IDS_TITLE_ZALVINIA,
							MessageBoxButton.OK,
							MessageBoxImage.Information,
							null,
							true );
					}
				}
			}

			LogHelper.WriteWithMethod("Leave Main()");
		}

		static private bool
		AddToMessageFilter(
			uint nMsg
			)
		{
			// Stays false on systems before Vista, where the call is skipped, and when the call
			// fails or throws.
			bool bResult = false;

			try
			{
				if ( IsVistaOrHigher() )
				{
					bResult = NativeMethods.User32.ChangeWindowMessageFilter( ( uint )nMsg, ( uint )NativeMethods.MSGFLT_ADD );
				}
			}
			catch ( Exception )
			{
			}

			return ( bResult );
		}

		static private bool
		DelayForVelocity(
			int nSeconds
			)
		{
			// The constructor creates the named event or opens it if it already exists, then waits
			// on it; nSeconds 30 waits up to 30000 ms. The result is true only if
			// SignalFirstInstance set the event in that time, and any exception counts as not
			// signalled.
			bool bSignalled = false;

			System.Threading.EventWaitHandle eventWaitHandle = null;
			try
			{
				eventWaitHandle = new System.Threading.EventWaitHandle
					(
						false,
						System.Threading.EventResetMode.AutoReset,
						S_EVENT_WAIT_HANDLE
					);
				bSignalled = eventWaitHandle.WaitOne( nSeconds * 1000, false );
			}
			catch ( Exception )
			{
			}
			finally
			{
				if ( eventWaitHandle != null )
				{
					eventWaitHandle.Close();
				}
			}

			return ( bSignalled );
		}


		static private bool
		IsVistaOrHigher(
			)
		{
			// Windows version 6 and higher covers Vista and later.
			return ( System.Environment.OSVersion.Version.Major >= 6 );
		}


		static private void
		SignalFirstInstance(
			)
		{
			System.Threading.EventWaitHandle eventWaitHandle = null;
			try
			{
				// When no first instance has created the event, OpenExisting throws, the exception
				// is swallowed and nothing is signalled.
				eventWaitHandle =
					System.Threading.EventWaitHandle.OpenExisting( S_EVENT_WAIT_HANDLE );
				eventWaitHandle.Set();
			}
			catch ( Exception )
			{
			}
			finally
			{
				if ( eventWaitHandle != null )
				{
					eventWaitHandle.Close();
				}
			}
		}


		static private void
		WaitForInitComplete(
			)
		{
			try
			{
				m_mutexInit.WaitForInitComplete();
			}
			catch ( Exception )
			{
			}
		}


		public static void
		ChangeWorkingDirectory(
			)
		{
			char[] slash = { '\\' };
			StringBuilder sb = new StringBuilder();
			// Rebuilds the executable's folder from its full path. "C:\Apps\Z\Tool.exe" splits
			// into "C:", "Apps", "Z" and "Tool.exe". Each segment not ending in ".exe" is appended
			// with a backslash, giving "C:\Apps\Z\", and the final backslash is then removed,
			// leaving "C:\Apps\Z".
			string[] sSegments = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Split( slash );

			// Need to omit the file name.
			foreach ( string sSegment in sSegments )
			{
				if ( sSegment.EndsWith( ".exe" ) == false )
				{
					sb.Append( sSegment );
					sb.Append( '\\' );
				}
			}

			sb = sb.Remove ( sb.Length - 1, 1 );

			try
			{
				// A failed directory change is ignored, and the previous working directory stays.
				System.IO.Directory.SetCurrentDirectory( sb.ToString() );
			}
			catch ( Exception )
			{
			}
		}


		static private bool
		CheckSessionId(
			)
		{
			int thisSession = System.Diagnostics.Process.GetCurrentProcess().SessionId;
			// Defaults to a match, so the result is true when no other instance is found (-1) or
			// when the other instance shares this session.
			bool match = true;

			int prevSession = PreviousInstanceSession();
			if ( prevSession > -1 )
			{
				match = ( thisSession == prevSession );
			}

			return ( match );
		}


		static public int
		PreviousInstanceSession(
			)
		{
			System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
			System.Diagnostics.Process[] instances = System.Diagnostics.Process.GetProcessesByName( currentProcess.ProcessName );

			int prevSession = -1;

			// Takes the session of the first process with the same name and a different id. A
			// process that throws while being inspected is skipped, and -1 means none was found.
			foreach ( System.Diagnostics.Process instance in instances )
			{
				try
				{
					if ( instance.Id != currentProcess.Id )
					{
						prevSession = instance.SessionId;
						break;
					}
				}
				catch ( Exception )
				{
				}
			}

			return ( prevSession );
		}


		static public
		void
		InitComplete(
			)
		{
			// Releases the init mutex, which only works from the thread on which Main called
			// InitBegin.
			m_mutexInit.InitEnd();
		}

		// Check whether need to show the EULA screen
		public static bool IsNeedShowEULA()
		{
			LogHelper.WriteWithMethod("Enter IsNeedShowEULA()");
			bool bNeedShowEULA = false;

			string sRegionCode = GetRegionCodeFromOEMString();
			LogHelper.WriteWithMethod("sRegionCode = " + sRegionCode);
			// An agreement is required only when the OEM region code is "N" or "J" and neither
			// HKLM TPHM\Active nor ZALVINIA\AccessAgreementAccepted exists; a null region after a
			// WMI failure means no agreement.
			if (sRegionCode == "N" || sRegionCode == "J")
			{
				bool isActiveExist = IsRegActiveExist();
				bool isAccessAgreementAcceptedExist = IsRegAccessAgreementAcceptedExist();
				LogHelper.WriteWithMethod("isActiveExist = " + isActiveExist.ToString());
				LogHelper.WriteWithMethod("isAccessAgreementAcceptedExist = " + isAccessAgreementAcceptedExist.ToString());
				if (!isActiveExist && !isAccessAgreementAcceptedExist)
				{
					bNeedShowEULA = true;
				}
			}

			LogHelper.WriteWithMethod("Leave IsNeedShowEULA()");
			return bNeedShowEULA;
		}

		 // Check 'Active' register existent 
		public static bool IsRegActiveExist()
		{
			bool isRegActiveExist = true;

			try
			{
				RegistryKey regKeyTSSV2 = null;
				if ((regKeyTSSV2 = Registry.LocalMachine.OpenSubKey(regTPHMPath)) != null)
				{
					// This read is only a presence test: GetValue returns null for a missing
					// value, ToString on null throws, and the catch turns that into false.
					regKeyTSSV2.GetValue(sActive).ToString();
					regKeyTSSV2.Close();
				}
				else
				{
					isRegActiveExist = false;
				}
			}
			catch (Exception e)
			{
				isRegActiveExist = false;
				LogHelper.WriteException(e);
			}
			return isRegActiveExist;
		}

		// Check 'AccessAgreementAccepted' register existent 
		public static bool IsRegAccessAgreementAcceptedExist()
		{
			bool isRegAccessAgreementAcceptedExist = true;

			try
			{
				RegistryKey regKey = null;
				if ((regKey = Registry.LocalMachine.OpenSubKey(regZALVINIAPath)) != null)
				{
					// The same presence test as IsRegActiveExist, applied to the ZALVINIA key.
					regKey.GetValue(sAccessAgreementAccepted).ToString();
					regKey.Close();
				}
				else
				{
					isRegAccessAgreementAcceptedExist = false;
				}
			}
			catch (Exception e)
			{
				isRegAccessAgreementAcceptedExist = false;
				LogHelper.WriteException(e);
			}
			return isRegAccessAgreementAcceptedExist;
		}

		public static string GetRegionCodeFromOEMString()
		{
			LogHelper.WriteWithMethod("Enter GetRegionCodeFromOEMString()");
			string sRegion = null;
			try
			{

				// Queries WMI's Win32_ComputerSystem; if several objects carry OEM strings, the
				// last one processed decides.
				ManagementObjectSearcher moSearch = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");

				foreach (ManagementObject moOR in moSearch.Get())
				{
					if (moOR["OEMStringArray"] != null)
					{
						string info = (string)((string[])moOR["OEMStringArray"]).GetValue(0);
						info.Trim();
						// The region is the sixth character of the first OEM string, so
						// "ABCDEN-01" yields "N". A string shorter than six characters throws, and
						// the region stays null.
						sRegion = info.Substring(5, 1);
						sRegion.ToUpper();
					}
				}
				
			}
			catch (Exception e)
			{
				LogHelper.WriteException(e);

			}
			LogHelper.WriteWithMethod("Leave GetValueWMI(): sRegion = " + sRegion);
			return sRegion;
		}

		// Set install flag to registry
		public static void SetInstallFlag(int iInstallFlag)
		{
			LogHelper.WriteWithMethod("Enter SetInstallFlag()");

			RegistryKey regKey = null;
			try
			{
				// CreateSubKey opens the HKCU key or creates it, so the write also works on a
				// first run; an int value is stored as a DWORD.
				regKey = Registry.CurrentUser.CreateSubKey(sRegTSSV2Path);
				regKey.SetValue(sInstallFlag, iInstallFlag);
			}
			catch (Exception e)
			{
				LogHelper.WriteException(e);
			}

			if (regKey != null)
			{
				regKey.Close();
			}

			LogHelper.WriteWithMethod("Leave SetInstallFlag()");
		}

		// Get install flag from registry
		static int GetInstallFlag()
		{
			int iInstallFlag = 0;

			RegistryKey regKey = null;
			try
			{
				// Opened read-only. A missing key leaves the flag at 0, and a missing value makes
				// the (int) cast of null throw, which also ends in 0.
				regKey = Registry.CurrentUser.OpenSubKey(sRegTSSV2Path, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);

				if (regKey != null)
				{
					iInstallFlag = (int)regKey.GetValue(sInstallFlag);
					regKey.Close();
				}
			}
			catch (Exception e)
			{
				LogHelper.WriteException(e);
			}

			return iInstallFlag;
		}

		// Show EULA
		public static void ShowEULA()
		{
			LogHelper.WriteWithMethod("Enter ShowEULA()");

			System.Diagnostics.Process p = new System.Diagnostics.Process();
			p.StartInfo.FileName = "TAgree.exe";
			p.StartInfo.UseShellExecute = false;

			try
			{
				p.Start();
			}
			catch (Exception e)
			{
				LogHelper.WriteException(e);
			}

			// Blocks until the agreement program closes, so Main rereads the install flag only
			// after it exits.
			p.WaitForExit();	// Wait EULA close
			LogHelper.WriteWithMethod("Leave ShowEULA()");
		}
		public static bool IsTSURegistryExist()
		{
			LogHelper.WriteWithMethod("Enter IsTSURegistryExist()");

			bool bExist = false;
			RegistryKey regKey = null;

			try
			{
				// Only the presence of the HKCU TSU key is checked; its values are not read.
				regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\SOLVIMEX\\TSU", RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
				if (regKey != null)
				{
					bExist = true;
					regKey.Close();
				}
			}
			catch (Exception e)
			{
				LogHelper.WriteException(e);
			}

			LogHelper.WriteWithMethod("Leave IsTSURegistryExist(): bExist = " + bExist.ToString());
			return bExist;
		}

		// Read INI file
		public static string ReadIniData(string Section, string Key, string NoText, string iniFilePath)
		{
			string sData = string.Empty;
			// A missing file returns an empty string, not NoText.
			if (System.IO.File.Exists(iniFilePath))
			{
				// Values are cut to 1023 characters to fit the 1024-character buffer along with
				// its terminating null.
				StringBuilder stringBuilder = new StringBuilder(1024);
				GetPrivateProfileString(Section, Key, NoText, stringBuilder, 1024, iniFilePath);
				sData = stringBuilder.ToString();
			}
			return sData;
		}
	}
}
