/*
 * Code-behind for a XAML user control; its constructor only builds the content declared in markup.
 */
using System.Windows.Controls;

namespace GarbeRo.ControlXaml
{
    /// <summary>
    /// ResultPoor.xaml 的互動邏輯
    /// </summary>
    public partial class ResultPoor : UserControl
    {
        public ResultPoor()
        {
            InitializeComponent();
        }
    }
}
