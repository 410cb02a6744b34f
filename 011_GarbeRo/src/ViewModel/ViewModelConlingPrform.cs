/*
 * View model for the cooling performance test. InitDevice stores the UI object and creates a fresh
 * model plus a view model wrapping it, which GetViewModel returns later. The label property reads
 * and writes that shared static model. The parameterless constructor instead checks the
 * environment, starts checking against the main window handle and logs the start; a failed start
 * shows an internal-error dialog and ends the process.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using GarbeRo.Base;
using libGalbeNexInfo.Helper;
using GarbeRo.Model;
using GarbeRo.View;

namespace GarbeRo.ViewModel
{
	public class ViewModelConlingPrform:ModelBase
	{
        public static ColingPrformModel ColingPrformModel = null;
        public static ViewModelConlingPrform viewModelConlingPrform = null;
        private System.Windows.Forms.Timer timer;
        private static IUconColingPrformTesting uiElement;
		public string lblConPSecondArea
		{
			get{return ColingPrformModel.lblConPSecondArea;}
            // Raises the change notification only when the value actually differs.
            set
            {
                if (ColingPrformModel.lblConPSecondArea != value)
                {
                    ColingPrformModel.lblConPSecondArea = value;
                    OnPropertyChanged("lblConPSecondArea");
                }
            }
		}
        DateTime fiveM = new DateTime();
        SoltaVo logDetail = new SoltaVo();
        XmlHelper xmlDetail = new XmlHelper();

        public ViewModelConlingPrform()
        {
            OnStart();
            logDetail.AddtextDetail
          (App.App_LogType, App.App_LogCPFTitle, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), " Start test");
       }
        public static ViewModelConlingPrform GetViewModel()
        {
            return viewModelConlingPrform;
        }

        public ViewModelConlingPrform(ColingPrformModel _ColingPrformModel)
        {
            ColingPrformModel = _ColingPrformModel;
        }

        public static void InitDevice(IUconColingPrformTesting uiObject)
        {
            uiElement = uiObject;
            ColingPrformModel = new ColingPrformModel();
            viewModelConlingPrform = new ViewModelConlingPrform(ColingPrformModel);

        }

        /// <summary>
        /// Call to init the Test environment
        /// </summary>
        private void OnStart()
        {
            // Stays 0 if EnvironmentCheck throws, and Init.EnvironmentCheck then decides with that
            // value.
            int iRunEnvState = 0;
            try
            {
                Init.coolingChkProcess.EnvironmentCheck((string)App.Current.FindResource("IDS_TAB_DIAGNOSTIC"),
                    out iRunEnvState);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }


            if (Init.EnvironmentCheck(iRunEnvState))
            {
                // Starts false, so an exception from StartChecking is treated as a failed start.
                bool start_result = false;

                try
                {
                    Init.coolingChkProcess.StartChecking(MainWindow.hwnd, out start_result);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }

                if (!start_result)
                {
                    ElsaTecView message = new ElsaTecView((string)App.Current.FindResource("IDS_DT_COOLINGPERFORMANCE"),
                            (string)App.Current.FindResource("IDS_INTERNAL_ERROR"), VelveRa.OK);
                    message.ShowDialog();

                    // Ends the process right after the user dismisses the error dialog.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                   
            }  
        }
	}   
}
