/*
 * Code-behind for a control that plays a looping animation and binds to ViewModelMotherboard,
 * logging each constructor step. The constructor starts playback, registers the control through
 * InitDevice and then takes the shared view model from GetViewModel as its DataContext, in that
 * order. StopElement and PlayElement pause and resume the animation and rethrow any error
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using libGalbeNexInfo.Helper;
using GarbeRo.ViewModel;

namespace GarbeRo
{
    /// <summary>
    /// UconMotherboardTesting.xaml 的交互逻辑
    /// </summary>
    public partial class UconMotherboardTesting
        : UserControl, IUconMotherboardTesting
    {
        private string Qiuck_Test;
        public UconMotherboardTesting()
        {
            LogHelper.WriteWithMethod("Enter UconMotherboardTesting()");
            InitializeComponent();
            LogHelper.WriteWithMethod("Start Play()");
            gifElement.Play();
            LogHelper.WriteWithMethod("End Play()");
            ViewModelMotherboard.InitDevice(this);
            this.DataContext = ViewModelMotherboard.GetViewModel();
            LogHelper.WriteWithMethod("Leave UconMotherboardTesting()");
        }

        //停止动画方法
        public void StopElement()
        {
            try
            {
                gifElement.Pause();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        
        //播放动画方法
        public void PlayElement()
        {
            try
            {
                gifElement.Play();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void element_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Reposition back to begining and give it one millisecond to fix a bug in the media engine.
            (sender as MediaElement).Position = TimeSpan.FromMilliseconds(1);

        }

        private static UconMotherboardTesting umb = null; 
        public ViewModelMotherboard viewbs = null;
        /// <summary>
        /// Each Loaded event replaces viewbs with a fresh view model, separate from the DataContext
        /// object set in the constructor.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            viewbs = new ViewModelMotherboard();
        }
    }
}
