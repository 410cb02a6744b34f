/*
 * Drives a branching troubleshooting wizard in which App.current_category supplies the steps and
 * App.current_step_index picks the step that UpdateStep shows. The constructor wires every step's
 * buttons once and renders the first step. Each click in btn_Click logs a detail record, maps the
 * button's step number to a list index through App.directoryNum2Index, may run a hardware or
 * registry check that redirects the index, and then calls UpdateStep again. Restart steps write a
 * relaunch command to the registry and rename the detail file between the T.ZALVINIA and R.ZALVINIA suffixes
 * so that a later run can pick it up again. Closing past the first step asks for confirmation,
 * then deletes the file and the SetFlag value and kills the process.
 */
using System; 
using System.Diagnostics; 
using System.IO; 
using System.Linq; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Data; 
using System.Windows.Input; 
using System.Windows.Shapes;
using TroubleShooting.Base;
using TroubleShooting.Model;
using System.Runtime.Remoting.Messaging;
using TroubleShooting.View;
using libGalbeNexInfo.Helper;
using System.ComponentModel;



namespace TroubleShooting
{
	/// <summary>  
	/// MainWindow.xaml  
	/// </summary>  
	public partial class MainWindow : Window
    {
        /// <summary>
        /// Created in MainWindow_Loaded, not in the constructor, and used by the camera-count
        /// checks in btn_Click.
        /// </summary>
        private TGetDeviceInfo tgetDev;
        /// <summary>
        /// Holds the CheckErrNextStep of the peak-shift step, so that the eco-charge check can jump
        /// back to it after Current_step has moved on.
        /// </summary>
        private int _CheckErrNextStep6;
        TroubleShooting.Model.XmlHelper _xmlhelper = new XmlHelper();
		private RegistryBase regBase = new RegistryBase();
		SoltaVo UpDetailData = new SoltaVo();

		/// <summary>  
		/// State  
		/// </summary>  
		private enum UpdateStepState
		{
			IsInit,
			IsNormal
		}
		/// <summary>
		/// Iscrollview, returnValue and Restart_testime are declared but never read or written in
		/// this class.
		/// </summary>
		private bool Iscrollview = false;
		/// <summary>
		/// Becomes true after the first log-directory scan, so UpdateStep scans
		/// C:\ProgramData\...\ZALVINIALog at most once per run.
		/// </summary>
		private bool IsReStart = false;
		/// <summary>
		/// Becomes false again never; the first RestFlag step renames deleTxtPath and later
		/// RestFlag steps rename TroSrcName instead.
		/// </summary>
		private bool ISetFlagReStart = false;
        private static string Restart_testime;
        public static int hwnd = 0;
		public static int returnValue = -1;
		/// <summary>
		/// Step number, not list index, of the selected radio button; it is used when the clicked
		/// button has INextStep 0.
		/// </summary>
		private int IRadNextStepIndex = 0;
		string result = "";
		string resultFullPath = "";
		/// <summary>
		/// Path of the current detail file, kept in step with every rename so that ClosedWindows
		/// deletes the file under its current name.
		/// </summary>
		string deleTxtPath = "";
		/// <summary>
		/// Path returned by the last AddtextDetail call in btn_Click; it stays empty until a
		/// non-Cancel button has been clicked.
		/// </summary>
		string TroSrcName = "";
		public String sMainProcessName = "dravaliaServiceStation.exe";

        //メインウィンドウ
        public MainWindow()
		{
			InitializeComponent();
			// Clears any relaunch commands left by an earlier run before this run decides whether
			// to write new ones.
			regBase.DeleteRegistry("TTSNextStep");
			regBase.DeleteRegistry("SetFlag");
			Loaded += MainWindow_Loaded;
			item_title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = App.current_category });
			iconTitleItem.Content = Application.LoadComponent(new Uri(App.current_category.IconSource, UriKind.RelativeOrAbsolute)) as UserControl;
			// Current_step doubles as the binding converter, so the Layout string is turned into a
			// Dock value by the step object itself.
			Presenter.SetBinding(DockPanel.DockProperty, new Binding("Current_step.Layout") { Source = App.current_category, Converter = App.current_category.Current_step });

			// Handlers are attached once for every step's controls, because UpdateStep re-adds the
			// same control instances each time a step is shown.
			foreach (Step st in App.current_category.steps)
			{
				if (st.buttons != null)
				{
					foreach (CustomizedButton btn in st.buttons)
					{
						btn.Style = Resources["style_Newbutton"] as Style;
						btn.Click += btn_Click;
					}
				}
                if (st.Radbuttons != null)
                {
                    // Checking the first radio button up front means a radio step always has a
                    // choice, and UpdateStep reads IRadNextStepIndex from it.
                    st.Radbuttons[0].IsChecked = true;
                    foreach (CustomizedRadioButton btn in st.Radbuttons)
                    {
                        btn.Style = Resources[ "style_RadioButton"] as Style;
                        btn.Click += radio_Checked;
                    }
                }
                if(st.linkButtons!=null)
                {
                    foreach (CustomizedLinkButton btn in st.linkButtons)
                    {
                        btn.Click += linkButton_Click;
                    }
                }
            }
            UpdateStep(UpdateStepState.IsInit);
		}
        
        private void SetPosition()
        {
            try
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                // If either centre coordinate is 0 or less, the window is simply centred on the
                // screen.
                if (App.current_centerX <= 0 || App.current_centerY <= 0)
                {
                    this.Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
                    this.Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
                }
                else
                {
                    // For example, a centre X of 800 with an ActualWidth of 560 gives Left = 520;
                    // a result of 0 or less leaves Left unchanged.
                    double newLeft = App.current_centerX - this.ActualWidth / 2;
                    double newTop = App.current_centerY - this.ActualHeight / 2;

                    if (newLeft > 0)
                    {
                        this.Left = newLeft;
                    }
                    if (newTop > 0)
                    {
                        this.Top = newTop;
                    }
                }
            }
            catch{ }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // SetPosition runs here because ActualWidth and ActualHeight are only measured once
            // the window has loaded.
            tgetDev = new TGetDeviceInfo();
            SetPosition();
        }

        /// <summary>  
        /// Change the content of the window (Update all controls)  
        /// </summary>  
        /// <param name="state">Init or just Update some controls</param>  
        private void UpdateStep(UpdateStepState state)
        {
			LogHelper.WriteWithMethod("Enter UpdateStep()");
			LogHelper.WriteWithMethod("App.current_step_index = " + App.current_step_index);
			LogHelper.WriteWithMethod("App.current_category.steps.Count = " + App.current_category.steps.Count);
			// An index at or past the end, such as an unmapped step, leaves the current content on
			// screen.
			if (App.current_step_index >= App.current_category.steps.Count)
			{
				return;
			}
			if (IsReStart == false)
			{
				if (System.IO.Directory.Exists("C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog"))
				{
					GetFiles(new DirectoryInfo("C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog"), "*.ZALVINIA");
					IsReStart = true;
				}
			}
			//获取json声明类对象的当前步骤  
			App.current_category.Current_step = App.current_category.steps[App.current_step_index];
			LogHelper.WriteWithMethod("App.current_category.Current_step.RestFlag = " + App.current_category.Current_step.RestFlag);
			// A step with RestFlag writes a SetFlag command of the form "<quoted exe path>
			// -<Identity> -Step_<index>", using the current list index, and marks the detail file
			// with the R.ZALVINIA suffix.
			if (App.current_category.Current_step.RestFlag != null)
			{
				//获取程序当前bin目录的上一级目录一定是dravaliaServiceStation.exe的所在目录根目录
				string binnextpath = System.IO.Directory.GetParent(System.IO.Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FullName).FullName;
				String strExePath = "\"" + binnextpath + System.IO.Path.DirectorySeparatorChar + sMainProcessName + "\"";
				LogHelper.WriteWithMethod("strExePath = " + strExePath);
				String testdata = strExePath + " -" + App.current_category.Identity + " -Step_" + App.current_step_index;
				regBase.WriteRegistry("SetFlag", testdata);
				String Src_Name = "";
				if (ISetFlagReStart == false)
				{
					Src_Name = deleTxtPath.Replace("T.ZALVINIA", "R.ZALVINIA");
					deleTxtPath = UpDetailData.ChangeFileName(deleTxtPath, Src_Name);
					ISetFlagReStart = true;
				}
				else
				{
					Src_Name = TroSrcName.Replace("T.ZALVINIA", "R.ZALVINIA");
					deleTxtPath = UpDetailData.ChangeFileName(TroSrcName, Src_Name);
				}
                App.ISetFlag = true;
            }
            else
			{
				// Leaving a RestFlag step renames the file back from R.ZALVINIA to T.ZALVINIA once, and the
				// SetFlag value is removed on every non-RestFlag step.
				if (App.ISetFlag == true)
				{
					String Src_Name = TroSrcName.Replace("R.ZALVINIA", "T.ZALVINIA");
					deleTxtPath = UpDetailData.ChangeFileName(TroSrcName, Src_Name);
					App.ISetFlag = false;
				}
				regBase.DeleteRegistry("SetFlag");
			}
			if (App.current_category.Current_step.Image_path != null)
			{
                string uri;
                if (System.IO.Path.IsPathRooted(App.current_category.Current_step.Image_path))
                {
                    uri = App.current_category.Current_step.Image_path;
                }
                else
                {
                    uri = App.current_category.Current_step.Image_path;
                }
                // The Downup layout shrinks the description so the 509x195 presenter fits below
                // it.
                if (App.current_category.Current_step.Layout == "Downup")
                {
                    scrollviweerdes.Height = 70;
                }
                Presenter.Width = 509;
                Presenter.Height = 195;

                Presenter.Content = Application.LoadComponent(new Uri(uri, UriKind.RelativeOrAbsolute)) as UserControl;
				Presenter.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				Presenter.Visibility = System.Windows.Visibility.Hidden;
                // Without an image, the description height depends on the step: 240 for a plain
                // Normal step, 150 when link buttons follow, and 60 when radio buttons follow.
                if (App.current_category.Current_step.Layout == "Normal" && App.current_category.Current_step.Radbuttons == null && App.current_category.Current_step.linkButtons == null)
                {
                    scrollviweerdes.Height = 240;
                }
                else if (App.current_category.Current_step.linkButtons != null)
                {
                    scrollviweerdes.Height = 150;
                }
                else if (App.current_category.Current_step.Radbuttons != null)
                {
                    scrollviweerdes.Height = 60;
                }
            }

            description.Text = App.current_category.Current_step.Description;

			// On init the panels are still empty, so only later updates clear the previous step's
			// controls before the new ones are added.
			if (state != UpdateStepState.IsInit)
			{
				button_panel.Children.Clear();
                button_Radio.Children.Clear();
                item_layout1.Children.Clear();
                item_layout2.Children.Clear();
			}

			if (App.current_category.Current_step.buttons != null)
			{
				foreach (var btn in App.current_category.Current_step.buttons)
				{
					button_panel.Children.Add(btn);
				}
			}
            if (App.current_category.Current_step.Radbuttons != null)
            {
                foreach (var RadBtn in App.current_category.Current_step.Radbuttons)
                {
                    // Re-reads the checked radio button so that a step shown again keeps its
                    // earlier choice as the Next target.
                    if (RadBtn.IsChecked == true)
                    {
                        IRadNextStepIndex = RadBtn.IRadNextStep;
                    }
                    button_Radio.Children.Add(RadBtn);
                }
            }


            if (App.current_category.Current_step.textblocks != null)
			{
				foreach (var textblocks in App.current_category.Current_step.textblocks)
				{
					item_layout1.Children.Add(textblocks);
				}
			}
            if (App.current_category.Current_step.linkButtons != null)
            {
                foreach (var linkButtons in App.current_category.Current_step.linkButtons)
                {
                    item_layout2.Children.Add(linkButtons);
                }
            }
            LogHelper.WriteWithMethod("Leave UpdateStep()");
		}

		/// <summary>
		/// Walks the directory tree and, for each *.ZALVINIA file whose name has R just before the last
		/// dot (for example "…R.ZALVINIA"), stores the 14-digit stamp after "ZALVINIAImproveLog" in
		/// App.current_category_testime and renames the file to the T.ZALVINIA suffix.
		/// </summary>
		public void GetFiles(DirectoryInfo directory, string pattern)
		{
			if (directory.Exists || pattern.Trim() != string.Empty)
			{
				foreach (FileInfo file in directory.GetFiles(pattern))
				{
					result = file.Name;
					resultFullPath = file.FullName;
					int lastindex = result.LastIndexOf('.');
					// The character just before the last dot marks the file; files ending in T.ZALVINIA
					// are left untouched.
					if (result.Substring(lastindex - 1, 1) == "R")
					{
						App.current_category_testime = result.Substring(18, 14);
						String Src_Name = resultFullPath.Replace("R.ZALVINIA", "T.ZALVINIA");
						// If several R files exist, deleTxtPath ends up holding the path of the
						// last one renamed.
						deleTxtPath = UpDetailData.ChangeFileName(resultFullPath, Src_Name);
					}
				}
				foreach (DirectoryInfo subDirectory in directory.GetDirectories())
				{
					GetFiles(subDirectory, pattern);
				}
			}
		}

		private void linkButton_Click(object sender, RoutedEventArgs e)
		{
			var btn = sender as CustomizedLinkButton;
			if (btn == null)
				return;
			Execute(btn.linkcommd);
		}

		/// <summary>
		/// Runs the command through a hidden cmd.exe and appends "&amp;exit" so that the shell ends
		/// after the command; the call does not wait for it to finish.
		/// </summary>
		public void Execute(String command)
		{
			Process process = new Process
			{
				StartInfo =
				{
					FileName = "cmd.exe",
					UseShellExecute = false,
					RedirectStandardInput = true,
					RedirectStandardOutput = false,
					RedirectStandardError = false,
					CreateNoWindow = true
				}
			};
			process.Start();
			process.StandardInput.WriteLine(command + "&exit");
			process.StandardInput.AutoFlush = true;
			process.Dispose();
		}

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            var btn = sender as CustomizedRadioButton;
            if (btn == null)
                return;
            IRadNextStepIndex = btn.IRadNextStep;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
		{
			LogHelper.WriteWithMethod("btn_Click( )");
			var btn = sender as CustomizedButton;
			// Read before any branch changes Current_step, so the logged text belongs to the step
			// on which the button was clicked.
			string log_string = App.current_category.Current_step.LogString;
			LogHelper.WriteWithMethod("btn.sType = " + btn.sType);
			LogHelper.WriteWithMethod("btn.SResult = " + btn.SResult);
			LogHelper.WriteWithMethod("btn.INextStep = " + btn.INextStep);
            if (btn.sType != "Cancel")
			{
				LogHelper.WriteWithMethod("btn.sType != Cancel");
				LogHelper.WriteWithMethod("App.current_category.TitleDefault != " + App.current_category.TitleDefault);
				LogHelper.WriteWithMethod("DateTime.Now = " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
				LogHelper.WriteWithMethod("log_string = " + log_string);
				// Every non-Cancel click, Back included, appends a detail record and makes its
				// returned path the current file.
				TroSrcName = UpDetailData.AddtextDetail("TroubleShooting", App.current_category.TitleDefault, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " " + log_string);
				deleTxtPath = TroSrcName;
				LogHelper.WriteWithMethod("deleTxtPath = " + deleTxtPath);
				LogHelper.WriteWithMethod("Leave Cancel");
			}
            // Restart maps INextStep through directoryNum2Index (0 if the number is absent),
            // writes the TTSNextStep relaunch command with that index, and reboots; UpdateStep is
            // skipped at the end.
            if (btn.sType == "Restart")
			{
				String Src_Name = TroSrcName.Replace("T.ZALVINIA", "R.ZALVINIA");
				deleTxtPath = UpDetailData.ChangeFileName(TroSrcName, Src_Name);
				int takeindex = 0;
				App.directoryNum2Index.TryGetValue(btn.INextStep, out takeindex);
				//获取程序当前bin目录的上一级目录一定是dravaliaServiceStation.exe的所在目录根目录
				string binnextpath = System.IO.Directory.GetParent(System.IO.Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FullName).FullName;
				String strExePath = "\"" + binnextpath + System.IO.Path.DirectorySeparatorChar + sMainProcessName + "\"";
				LogHelper.WriteWithMethod("strExePath = " + strExePath);
				String testdata = strExePath + " -" + App.current_category.Identity + " -Step_" + takeindex;
				regBase.WriteRegistry("TTSNextStep", testdata);
				RebootSystem();
			}
			// A button with a result records it in XML, uploads it together with the returned
			// code, and ends the process, so no later branch runs.
			if (btn.SResult != null)
			{
				string ucode = _xmlhelper.addXMLItem(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), (string)Application.Current.FindResource("IDS_TAB_TROUBLESHOOTING"), App.current_category.Title, btn.SResult, App.current_category.TestItemID, btn.DefaultSting);
                UpDetailData.GetPCinfoUploadData(App.current_category.TestItemID, btn.DefaultSting, ucode);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
			if (btn.sType == "Cancel")
			{
				Close();
			}
			else if (btn.INextStep == 0 && btn.sType != "Back")
			{
				LogHelper.WriteWithMethod("btn.INextStep == 0 && btn.sType != Back");
				int takeindex = 0;
				App.directoryNum2Index.TryGetValue(IRadNextStepIndex, out takeindex);
				App.current_step_index = takeindex;
				LogHelper.WriteWithMethod("Leave btn.INextStep == 0 && btn.sType != Back");

			}
			else if (btn.sType == "Back")
			{
				LogHelper.WriteWithMethod("btn.sType == Back");
				int takeindex = 0;
				App.directoryNum2Index.TryGetValue(btn.INextStep, out takeindex);
                App.current_step_index = takeindex;
                LogHelper.WriteWithMethod("Leave btn.sType == Back " + App.current_step_index);
                LogHelper.WriteWithMethod("Leave btn.sType == Back");
			}
			else
			{
				LogHelper.WriteWithMethod("else");
				int takeindex = 0;
				App.directoryNum2Index.TryGetValue(btn.INextStep, out takeindex);
				App.current_step_index = takeindex;
				// Current_step is set here so that its CheckType can decide on the step before it
				// is displayed.
				App.current_category.Current_step = App.current_category.steps[App.current_step_index];
				if (App.current_category.Current_step.CheckType != null)
				{
					// With peak shift on, the index becomes btn.INextStep through the
					// directoryNum2Index mapping; otherwise it moves to the step's
					// CheckErrNextStep, and that step may in turn run the eco-charge registry
					// check.
					if (App.current_category.Current_step.CheckType == "BATTERY_PEAKSHIFT_HCI")
					{
						TBIOSCall biosCall = new TBIOSCall();
						if (biosCall.IsPeakShiftEnabled())
						{
							App.current_step_index = takeindex;
						}
						else
						{
							App.current_step_index = (int)App.current_category.Current_step.CheckErrNextStep;
							_CheckErrNextStep6 = (int)App.current_category.Current_step.CheckErrNextStep;
							App.current_category.Current_step = App.current_category.steps[App.current_step_index];
							if (App.current_category.Current_step.CheckType == "BATTERY_BATTERYLIFECYCLE_REG")
							{
								TGetRegistry tgetReg = new TGetRegistry();
                                if (tgetReg.IsEcoChargeModeEnabled())
                                {
                                    // With eco charge on, the index goes back to the peak-shift
                                    // step's CheckErrNextStep, which is the step already selected.
                                    App.current_step_index = _CheckErrNextStep6;
                                }
                                else
                                {
                                    App.current_step_index = (int)App.current_category.Current_step.CheckErrNextStep;
                                }
                            }
						}
					}
					// With no camera the index becomes the mapped btn.INextStep; otherwise the
					// CheckErrNextStep step becomes current, so the two-camera check below applies
					// to that new step.
					if (App.current_category.Current_step.CheckType == "WEBCAMERA_NUM_CHECK_0")
					{
						if (tgetDev.getCamearCount() == 0)
						{
							App.current_step_index = takeindex;
						}
						else
						{
							App.current_step_index = (int)App.current_category.Current_step.CheckErrNextStep;
							App.current_category.Current_step = App.current_category.steps[App.current_step_index];
						}
					}
					if (App.current_category.Current_step.CheckType == "WEBCAMERA_NUM_CHECK_2")
					{
						// With fewer than two cameras the index moves to CheckErrNextStep; with
						// two or more it stays where it is.
						if (tgetDev.getCamearCount() < 2)
						{
							App.current_step_index = (int)App.current_category.Current_step.CheckErrNextStep;
						}
					}
                }
			}
            LogHelper.WriteWithMethod("App.current_step_index = " + App.current_step_index);
			if (btn.sType != "Restart")
			{
				UpdateStep(UpdateStepState.IsNormal);
			}
			LogHelper.WriteWithMethod("Leave btn_Click()");
		}

		//PCリブートさせる  
		private void RebootSystem()
		{
			// shutdown /r /t 0 restarts the PC with no delay; the TTSNextStep value written just
			// before this call carries the step to resume.
			Process.Start(new System.Diagnostics.ProcessStartInfo(@"C:\Windows\System32\shutdown.exe", "/r /t 0")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				CreateNoWindow = true,
				WindowStyle = ProcessWindowStyle.Hidden
			});
		}
		//マウスで画面を移動  
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		private void HypeLink1_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Any failure to start the process is logged.
				Process.Start("rundll32.exe", "shell32.dll,Control_RunDLL desk.cpl,,3");
			}
			catch (Exception ex)
			{
				LogHelper.WriteException(ex);
			}
		}

		private void ButtonClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		//ウィンドウを閉じる時の確認  
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			LogHelper.WriteWithMethod("Enter Window_Closing()");
			bool IsDeleteReg = false;
            // On the first step the window closes without a prompt, and neither the file nor the
            // registry value is removed.
            if (App.current_step_index != 0)
			{
				ZalviniaTrMessage tsssmesg = new ZalviniaTrMessage(App.current_category.Title, (string)Application.Current.FindResource("IDS_TS_EXIT"), VelveRa.YesNo);
				tsssmesg.Owner = this;
				tsssmesg.ShowDialog();
				LogHelper.WriteWithMethod("tsssmesg.DialogResult = " + tsssmesg.DialogResult.ToString());
				if (tsssmesg.DialogResult == true)
				{
					// Only a Yes answer leads to ClosedWindows, which kills the process, so
					// Closing never returns normally in that case.
					IsDeleteReg = true;
					e.Cancel = false;
				}
				else
				{
					e.Cancel = true;
				}
			}
			LogHelper.WriteWithMethod("e.Cancel = " + e.Cancel.ToString());
			LogHelper.WriteWithMethod("IsDeleteReg = " + IsDeleteReg.ToString());
			if (IsDeleteReg == true)
			{
				ClosedWindows();
			}
			LogHelper.WriteWithMethod("Leave Window_Closing()");
		}

		//ウィンドウを閉じる時の処理  
		private void ClosedWindows()
		{
			LogHelper.WriteWithMethod("Enter ClosedWindows()");
			regBase.DeleteRegistry("SetFlag");
			UpDetailData.DeleFile(deleTxtPath);
			LogHelper.WriteWithMethod("Leave ClosedWindows()");
			// Killing the process ends the application at once rather than finishing the close.
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The handle is available only after the window has loaded, so the owner is set here
			// rather than in the constructor.
			hwnd = (int)new System.Windows.Interop.WindowInteropHelper(this).Handle;
			setParentWnd(hwnd);
		}

		private void setParentWnd(Int32 hWndChild)
		{
			LogHelper.WriteWithMethod("Enter setParentWnd()");
			try
			{
				IntPtr hWndParent = IntPtr.Zero;
				hWndParent = (IntPtr)Win32Type.FindWindow(null, (string)Application.Current.FindResource("IDS_TITLE_ZALVINIA"));
				// Setting GWL_HWNDPARENT makes the window whose title matches IDS_TITLE_ZALVINIA the
				// owner, so this window stays above that one and is minimised with it.
				Win32Type.SetWindowLong((IntPtr)hWndChild, (int)Win32Type.GetWindowLongFields.GWL_HWNDPARENT, hWndParent);
			}
			catch (Exception e)
			{
				LogHelper.WriteException(e);
			}
			LogHelper.WriteWithMethod("Leave setParentWnd()");
		}
	}
}
