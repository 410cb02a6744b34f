/*
 * A list item that, when it is selected, walks up from the event source to the nearest ListBoxItem
 * and clears that item's selection before base handling raises the Selected event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Alerts
{
    public class myListBoxItem : ListBoxItem
    {
        protected override void OnSelected(RoutedEventArgs e)
        {
            DependencyObject obj = (DependencyObject)e.OriginalSource;
            while ((obj != null) && !(obj is ListBoxItem))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            if (obj == null) return;

            ListBoxItem item = (ListBoxItem)obj;
            if (item.IsSelected)
                item.IsSelected = !item.IsSelected;
            base.OnSelected(e);
        }

    }
}
