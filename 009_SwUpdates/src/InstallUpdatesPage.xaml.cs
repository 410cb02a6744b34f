/*
 * Converts a bound pair of values into whether the selected update's package file is already on
 * disk. The first value is an install-selected flag and the second is an SwUpdate. The result is
 * false whenever either value is missing, cannot be parsed or is not set.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using QuataTec;
using FilterLib;

namespace SwUpdates
{
	public class IsDownloadedConverter : System.Windows.Data.IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            if (values == null || values.Length < 2)
                return false;

            bool fInstallSelected = false;
            // values[0] is read through ToString, so a bool and the text "True" parse the same
            // way.
            if (values[0] == null || !Boolean.TryParse(values[0].ToString(), out fInstallSelected) || !fInstallSelected)
                return false;

            SwUpdate swUpdate = values[1] as SwUpdate;
            // A null DataId counts as not downloaded, and the disk is not checked.
            if (swUpdate == null || swUpdate.DataId == null)
                return false;

            return (SwUpdatesPlugin.DoesPackageFileExist(swUpdate));
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The converter works one way only and produces no values back.
			return null;
		}
	}
}
