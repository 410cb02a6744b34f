/*
 * Backs the XAML user control that both message dialogs load as the title icon for "UST".
 */
using System.Windows.Controls;

namespace GarbeRo.ControlXaml
{
    /// <summary>
    /// IconUsb.xaml 的互動邏輯
    /// </summary>
    public partial class IconUsb : UserControl
    {
        public IconUsb()
        {
            InitializeComponent();
        }
    }
}
