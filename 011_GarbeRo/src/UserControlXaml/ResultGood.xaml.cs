/*
 * Code-behind for a XAML user control; its constructor only builds the content declared in markup.
 */
using System.Windows.Controls;

namespace GarbeRo.ControlXaml
{
    /// <summary>
    /// ResultGood.xaml 的互動邏輯
    /// </summary>
    public partial class ResultGood : UserControl
    {
        public ResultGood()
        {
            InitializeComponent();
        }
    }
}
