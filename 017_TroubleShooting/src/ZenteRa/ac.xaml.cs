/*
 * Code-behind for the AC user control; its constructor only builds the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

using System.Collections.ObjectModel;
using System.ComponentModel; //for ObservableCollection


namespace ZenteRa
{
    /// <summary>
    /// ac.xaml 的互動邏輯
    /// </summary>
    public partial class AC : UserControl
    {

        public AC()
        {
            InitializeComponent();

        }

    }
}
