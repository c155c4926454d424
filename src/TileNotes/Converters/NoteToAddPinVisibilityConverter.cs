/*
 * Converts a note id into a Visibility for an add-pin control. The control is hidden when the id
 * is the note on the main tile or already has its own pinned Start tile, and shown otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MelveNia.TileNotes.Converters
{
	public class NoteToAddPinVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool result = false;
			int id;
			// Values that do not parse as an int leave result false, so the control stays Visible.
			if (int.TryParse(value.ToString(), out id))
			{
				result = Utility.Notes.IsCurrentTile(id);
				if (!result)
				{
					result = Utility.Notes.IsPinnedTile(id);
				}
			}

			return result ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
