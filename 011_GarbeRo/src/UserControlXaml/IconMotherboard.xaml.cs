/*
 * Backs the XAML user control that both message dialogs load as the title icon for category "MBS".
 */
using System.Windows.Controls;

namespace GarbeRo.ControlXaml
{
    /// <summary>
    /// IconMotherboard.xaml 的互動邏輯
    /// </summary>
    public partial class IconMotherboard : UserControl
    {
        public IconMotherboard()
        {
            InitializeComponent();
        }
    }
}
