/*
 * One-way WPF converter from a path or URI string to a BitmapImage for image bindings; null or
 * whitespace input yields null without touching Uri.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Torritix.Client.Framework;
using NotificationCenter.ServiceProxy.Interfaces;

namespace LANLAREL.NotificationCenter.Win8.Source {
	public class  PathToBitImage:IValueConverter{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			BitmapImage image = null;
			if (value!=null && !String.IsNullOrWhiteSpace(value.ToString())) {
				// The Uri and image are built inside Tryblock.Run; if either constructor throws,
				// image keeps its null value.
				Tryblock.Run(()=>{
					image = new BitmapImage(new Uri(value.ToString()));
				});
			}
			return image;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
