/*
 * Code-behind for a control that plays a looping animation and binds to ViewModelConlingPrform.
 * The constructor starts playback, hands the control to InitDevice, and only then sets the
 * DataContext to the shared view model from GetViewModel. StopElement and PlayElement pause and
 * resume the animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using libGalbeNexInfo.Helper;
using GarbeRo.ViewModel;

namespace GarbeRo
{
    /// <summary>
    /// UconColingPrformTesting.xaml 的交互逻辑
    /// </summary>
    public partial class UconColingPrformTesting
        : UserControl, IUconColingPrformTesting
    {
        public UconColingPrformTesting()
        {
            InitializeComponent();
            gifElement.Play();
            ViewModelConlingPrform.InitDevice(this);
            this.DataContext = ViewModelConlingPrform.GetViewModel();
        }

        //停止动画方法
        public void StopElement()
        {
            // The catch rethrows unchanged, so errors from the media element reach the caller.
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // The view model built here lives only in this local. The bound DataContext stays the
            // one from GetViewModel.
            ViewModelConlingPrform vmCP = new ViewModelConlingPrform();
        }
    }
}
