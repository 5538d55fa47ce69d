/*
 * One-way converter that shows a DateTimeOffset as its month-day pattern followed by the year;
 * other values show their ToString text.
 */
using System.Globalization;
using System.Windows.Data;

namespace MessageCenterUI.Views.Converters
{
    class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTimeOffset dateTimeOffset)
            {
                // The current thread culture, not the culture argument, decides the month-day
                // pattern that M produces.
                return $"{dateTimeOffset:M} {dateTimeOffset.Year}";
            }

            // Null becomes an empty string.
            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Converting from friendly time to DateTime is unsupported.");
        }
    }
}
