using System;
using System.Windows;
using System.Windows.Data;

namespace MelveNia.TileNotes.Converters
{
	/// <summary>
	/// Shows an element while a flag is set (or, with Invert, while it is not)
	/// </summary>
	public class BooleanToVisibilityConverter : IValueConverter
	{
		public bool Invert { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return (value is bool && (bool)value) != Invert ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
