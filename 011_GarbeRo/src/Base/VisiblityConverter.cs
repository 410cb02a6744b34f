/*
 * Turns a bound bool into a WPF Visibility for one-way bindings: true shows the control, while
 * false or null collapses it.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;

namespace GarbeRo.Base
{
    /// <summary>
    /// according to the the Bool value,change the visiablity of controls
    /// </summary>
    public class VisiblityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, such as an unset source, collapses the control; any non-bool value throws on
            // the cast below.
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            else if ((bool)value == false)
            {
                // Collapsed, unlike Hidden, also frees the control's layout space.
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so a TwoWay binding through this converter throws
            // when the target changes.
            throw new System.NotSupportedException();
        }
    }
}
