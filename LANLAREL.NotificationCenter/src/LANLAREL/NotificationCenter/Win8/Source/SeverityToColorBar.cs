/*
 * Picks the color bar brush for a NotificationSeverity from application resources; null input, and
 * any severity other than the three listed cases, gives Transparent.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
namespace LANLAREL.NotificationCenter.Win8.Source{
	public  class SeverityToColorBar:IValueConverter{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			SolidColorBrush brush =Brushes.Transparent;
			if (value==null) {
				return brush;
			}
			NotificationSeverity severity = (NotificationSeverity)value;
			switch (severity) {
				case NotificationSeverity.Critical:
					// FindResource throws if the key is not in the application's resources, and
					// the as cast gives null when the resource found is not a SolidColorBrush.
					brush = Application.Current.FindResource("CriticalBarBrush") as SolidColorBrush;
					break;
				case NotificationSeverity.Recommended:
					brush = Application.Current.FindResource("RecommendedBarBrush") as SolidColorBrush;
					break;
				case NotificationSeverity.Optional:
					brush = Application.Current.FindResource("OptionalBarBrush") as SolidColorBrush;
					break;
			}
			return brush;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
