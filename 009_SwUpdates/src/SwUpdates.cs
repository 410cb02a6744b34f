/*
 * WPF value converters and a list box used by the update UI's bindings. CategoryTypeConverter maps
 * update categories to display labels, while ReVisibleConverter and EnableConvert invert a bool
 * into a visibility string or an enabled flag. MyListBox generates myListBoxItem containers that
 * clear selection as soon as it happens. Every converter is one-way; ConvertBack throws.
 */
using System;
using System.Web;
using QuataTec;
using PluginLib;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using BitsLib;
using FilterLib;
using SwUpdates.Properties;

namespace SwUpdates
{
    class CategoryTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed without a check, so a value that is not a CategoryType throws
            // before the switch; a category outside the four cases throws NotSupportedException.
            switch ((SwUpdate.CategoryType)value)
            {
                case SwUpdate.CategoryType.Application:
                    return "App";

                case SwUpdate.CategoryType.Bios:
                    return "BIOS";

                case SwUpdate.CategoryType.Driver:
                    return "DRIVER";

                case SwUpdate.CategoryType.Utility:
                    return "UTILITY";

                default:
                    throw new NotSupportedException("Unrecognized nCategory!");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class ReVisibleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // True gives "Hidden" and false gives "Visible"; the converter returns a string, not a
            // Visibility value.
            if ((bool)value)
            {
                return "Hidden";
            }
            else
            {
                return "Visible";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class EnableConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the negation of the bound bool.
            if ((bool)value)
            {
                return false;
            }
            else {
                return true;
            }
            }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class MyListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a myListBoxItem, so the OnSelected override applies to
            // each row.
            return new myListBoxItem();
        }
    }
    public class myListBoxItem : ListBoxItem
    {
        protected override void OnSelected(RoutedEventArgs e)
        {

            // Walks up the visual tree from the event's original source to the nearest
            // ListBoxItem; if none is found, the base handler is skipped.
            DependencyObject source = (DependencyObject)e.OriginalSource;
            while (source != null && !(source is ListBoxItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }
            if (source == null)
            {
                return;
            }
            else
            {
                ListBoxItem item1 = (ListBoxItem)source;
                // Clearing IsSelected at once means a row never stays selected; base.OnSelected
                // still runs afterwards.
                if (item1.IsSelected)
                    item1.IsSelected = !item1.IsSelected;
                base.OnSelected(e);
            }
        }
    }
}
