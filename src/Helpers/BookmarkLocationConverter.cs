using System;
using System.Globalization;
using System.Windows.Data;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Helpers
{
	/// <summary>
	/// Shows a bookmark's location (BookmarkItem.GetLocation) in the main window.
	/// </summary>
	public class BookmarkLocationConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything that is not a BookmarkItem, null included, shows no location.
			var item = value as BookmarkItem;
			return item == null ? null : item.GetLocation();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding is one-way only.
			throw new NotSupportedException();
		}
	}
}
