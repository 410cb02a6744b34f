/*
 * A ListBox whose generated item containers clear their own selection as soon as they become
 * selected, so no entry stays highlighted.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalvaTra
{
    public class myListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new myListBoxItem();
        }
    }

    public class myListBoxItem : ListBoxItem
    {
        protected override void OnSelected(RoutedEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;

            // Climbs the visual tree from the event's original source to the nearest ListBoxItem;
            // a source with no such ancestor returns early, leaving selection unchanged and
            // skipping base handling.
            while ((dep != null) && !(dep is ListBoxItem))
            {
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            }

            if (dep == null)
                return;

            ListBoxItem container = dep as ListBoxItem;

            // The found item is deselected before base.OnSelected runs.
            if (container.IsSelected)
            {
                container.IsSelected = !container.IsSelected;
            }
            base.OnSelected(e);
        }
    }
}
