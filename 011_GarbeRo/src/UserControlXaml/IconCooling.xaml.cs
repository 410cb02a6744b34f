/*
 * Backs the XAML user control that ElsaTecView and ZalviniaFirstMessageBoxView load as the title
 * icon for category "CPF".
 */
using System.Windows.Controls;

namespace GarbeRo.ControlXaml
{
    /// <summary>
    /// IconCooling.xaml 的互動邏輯
    /// </summary>
    public partial class IconCooling : UserControl
    {
        public IconCooling()
        {
            InitializeComponent();
        }
    }
}
