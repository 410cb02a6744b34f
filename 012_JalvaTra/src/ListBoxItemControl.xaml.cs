/*
 * Row layout whose image and text parts HomePage.GenerateButton fills; its button handler leaves
 * the routed click unhandled so it keeps bubbling.
 */
using System.Windows.Controls;
using System.Windows;

namespace JalvaTra
{   /// <summary>
    /// ListBoxItemControl.xaml 的互動邏輯
    /// </summary>
    public partial class ListBoxItemControl : UserControl
    {
        public ListBoxItemControl()
        {
            InitializeComponent();
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
        }
    }
}
