/*
 * Code-behind for the list entry that GenerateButton builds, filling its image and text elements.
 */
using System.Windows.Controls;

namespace ElbeNor
{
    public partial class ListBoxItemControl : UserControl
    {
        #region Construction/Disconstruction
        public ListBoxItemControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
