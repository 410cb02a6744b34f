/*
 * Makes this list box generate a myListBoxItem as each item's container instead of the default
 * ListBoxItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alerts
{
    public class MyListBox: ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new myListBoxItem();
        }
    }
}
