/*
 * Shows a small WPF popup that reports one diagnostic result. The constructor taking an
 * InitBoxState sets the message text from Item and the border colour, icon and title from Result.
 * It also makes the header draggable and adds a Loaded handler that places the window using
 * centerX and centerY. All strings come from Resources, so they follow its Culture setting. The
 * parameterless constructor only builds the XAML tree, so text, icons and position keep their XAML
 * defaults.
 */
namespace ZALVINIA.View
{
    #region Using Directives

    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;

    using ZALVINIA.Properties;

    using Image = System.Windows.Controls.Image;
    #endregion

    public partial class ZalviniaPopupBox : Window
    {
        public ZalviniaPopupBox()
        {
            InitializeComponent();
        }

        public ZalviniaPopupBox( InitBoxState initState )
        {
            InitializeComponent();

            //ポップアップの移動処理
            this.borderHeader.MouseLeftButtonDown += ( sdr, evnt ) =>
            {
                try
                {
                    // DragMove only works while the left button is down, so this check prevents
                    // calling it at any other time. Marking the event handled stops it from
                    // reaching other handlers. Any exception from the drag is swallowed, so the
                    // popup stays open.
                    if ( evnt.LeftButton == System.Windows.Input.MouseButtonState.Pressed )
                    {
                        this.DragMove();
                        evnt.Handled = true;
                    }
                }
                catch
                {
                    // ignored
                }   // 例外時は無視
            };

            // アイテムのアイコンを設定
            iconTitleItem.Content = (UserControl)Application.LoadComponent(
                new Uri( "UserControlXmal/icon_diagnostic_motherboard_s.xaml", UriKind.RelativeOrAbsolute ) );

            //Result取得
            switch ( initState.Item )
            {
                // Items 1 and 5 both show the fail text. Any value outside 1 to 5 leaves
                // txtResultMessage as the XAML set it.
                case 1:
                    txtResultMessage.Text = ZALVINIA.Properties.Resources.IDS_DT_MOTHERBOARD_RESULT_FAIL;
                    break;

                case 2:
                    txtResultMessage.Text = ZALVINIA.Properties.Resources.IDS_DT_MOTHERBOARD_RESULT_Q_PASS_F_NONE;
                    break;
                case 3:
                    txtResultMessage.Text = ZALVINIA.Properties.Resources.IDS_DT_MOTHERBOARD_RESULT_Q_PASS_F_FAIL;
                    break;
                case 4:
                    txtResultMessage.Text = ZALVINIA.Properties.Resources.IDS_DT_MOTHERBOARD_RESULT_PASS;
                    break;
                case 5:
                    txtResultMessage.Text = ZALVINIA.Properties.Resources.IDS_DT_MOTHERBOARD_RESULT_FAIL;
                    break;
            }

            // 結果アイコンを設定
            if ( initState.Result )
            {
                this.grdResult.BorderBrush = new SolidColorBrush
                    (
                     System.Windows.Media.Color.FromRgb( 128, 128, 128 )
                    );

                //アイコン情報取得
                this.iconResultTitle.Content = (UserControl)Application.LoadComponent(
                    new Uri( "UserControlXmal/ResultGood.xaml", UriKind.RelativeOrAbsolute ) );
                this.txtResultTitle.Text = ZALVINIA.Properties.Resources.IDS_DT_USB_TEST_PASS;
            }
            else
            {
                this.grdResult.BorderBrush = new SolidColorBrush
					(
                     System.Windows.Media.Color.FromRgb( 228, 193, 200 )
					);
                this.iconResultTitle.Content = (UserControl)Application.LoadComponent(
                    new Uri( "UserControlXmal/ResultPoor.xaml", UriKind.RelativeOrAbsolute ) );
                this.txtResultTitle.Text = ZALVINIA.Properties.Resources.IDS_DT_USB_TEST_FAIL;
            }

            //中央位置
            this.Loaded += ( o, _ ) =>
            {
                try
                {
                    // Positioning waits for Loaded because ActualWidth and ActualHeight are zero
                    // before layout. If either coordinate is zero or negative, the window is
                    // centred in the desktop work area instead.
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    if ( initState.centerX <= 0 || initState.centerY <= 0 )
                    {
                        //ポップアップ:メイン画面中央
                        this.Left = SystemParameters.WorkArea.Left + ( SystemParameters.WorkArea.Width - this.ActualWidth ) / 2;
                        this.Top = SystemParameters.WorkArea.Top + ( SystemParameters.WorkArea.Height - this.ActualHeight ) / 2;
                        return;
                    }

                    // 自ウィンドウの中心位置として設定する。
                    var left = initState.centerX - ( this.ActualWidth / 2 );
                    var top = initState.centerY - ( this.ActualHeight / 2 );

                    // ポップアップ表示位置設定
                    if ( left > 0 )
                    {
                        this.Left = left;
                    }
                    if ( top > 0 )
                    {
                        this.Top = top;
                    }
                }
                catch
                {
                    // ignored
                }
            };
        }

        private void BtnMinsize_Click( object sender, RoutedEventArgs e )
        {
            this.WindowState = WindowState.Minimized;

        }

        private void BtnClose_Click( object sender, RoutedEventArgs e )
        {
            this.Close();
        }

        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
        }

    }

    /// <summary>
    /// Input for the popup: Item picks the message text, Result picks pass or fail styling, and
    /// centerX and centerY give the screen point to centre on.
    /// </summary>
    public class InitBoxState
    {
        public int Item { get; set; }
        public bool Result { get; set; }
        public double centerX { get; set;} // 親ウィンドウ左座標Ｘ位置
        public double centerY { get; set; } // 親ウィンドウ上座標Ｙ位置
    }
}
